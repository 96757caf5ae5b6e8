// Stand-in for the game's mod classes and settings files: not the real game.
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public class ModContentPack
    {
        public string RootDir;
        public string Name;
        public string PackageId;
    }

    public abstract class Mod
    {
        private ModSettings modSettings;
        public ModContentPack Content { get; }

        protected Mod(ModContentPack content) { Content = content; }

        private string SettingsPath => Path.Combine(GenFilePaths.ConfigFolderPath, "Mod_" + Content.PackageId + "_" + GetType().Name + ".xml");

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                var settings = new T { Mod = this };
                if (File.Exists(SettingsPath))
                {
                    Scribe.LoadFromElement(XElement.Load(SettingsPath), () => Scribe_Deep.Look(ref settings, "ModSettings"));
                    settings.Mod = this;
                }
                modSettings = settings;
            }
            return (T)modSettings;
        }

        public virtual void WriteSettings()
        {
            if (modSettings == null) return;
            var settings = modSettings;
            Directory.CreateDirectory(GenFilePaths.ConfigFolderPath);
            Scribe.SaveToElement("SettingsBlock", () => Scribe_Deep.Look(ref settings, "ModSettings")).Save(SettingsPath);
        }

        public virtual void DoSettingsWindowContents(Rect inRect) { }
        public virtual string SettingsCategory() => "";
    }

    public abstract class ModSettings : IExposable
    {
        public Mod Mod;
        public virtual void ExposeData() { }
        public void Write() => Mod.WriteSettings();
    }

    public static class GenFilePaths
    {
        public static string ConfigFolderPath =
            System.Environment.GetEnvironmentVariable("RIMWORLD_CONFIG_DIR") ??
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "RimWorldStandIn", "Config");
    }
}
