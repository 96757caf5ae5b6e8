// Shared helpers: start the stand-in game with the mod once per run, a fresh game per test.
using System;
using System.IO;
using System.Linq;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NarutoMod.Tests
{
    public static class Game
    {
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "narutomod-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);

        public static void Start()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "About", "About.xml"))) dir = Path.GetDirectoryName(dir);
            if (GameHost.mod == null && Directory.Exists(ConfigDir)) Directory.Delete(ConfigDir, true);
            GameHost.Start(dir, ConfigDir);
        }

        public static Map NewGame()
        {
            Start();
            GameHost.NewGame();
            return Find.CurrentMap;
        }

        public static Pawn Colonist(int i = 0) => Find.CurrentMap.listerThings.AllThings.OfType<Pawn>().Where(p => p.IsColonist).ElementAt(i);
    }
}
