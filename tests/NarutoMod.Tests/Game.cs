// Shared helpers: start the stand-in game with the mod once per run.
using System;
using System.IO;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NarutoMod.Tests
{
    public static class Game
    {
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "narutomod-tests-config");

        public static void Start()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "About", "About.xml"))) dir = Path.GetDirectoryName(dir);
            if (GameHost.mod == null && Directory.Exists(ConfigDir)) Directory.Delete(ConfigDir, true);
            GameHost.Start(dir, ConfigDir);
        }
    }
}
