// Stand-in for the game's mod classes and settings files: not the real game.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public partial class ModContentPack
    {
        public string RootDir;
        public string Name;
        public string PackageId;
    }

    public abstract partial class Mod
    {
        private ModSettings modSettings;
        public ModContentPack Content { get; }

        protected Mod(ModContentPack content) { Content = content; }

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = LoadedModManager.ReadModSettings<T>(Content.PackageId, GetType().Name);
                modSettings.Mod = this;
            }
            return (T)modSettings;
        }

        public virtual void WriteSettings()
        {
            if (modSettings != null) LoadedModManager.WriteModSettings(Content.PackageId, GetType().Name, modSettings);
        }

        public virtual void DoSettingsWindowContents(Rect inRect) { }
        public virtual string SettingsCategory() => "";
    }

    public abstract partial class ModSettings : IExposable
    {
        public Mod Mod;
        public virtual void ExposeData() { }
    }

    public static partial class LoadedModManager
    {
        public static T GetMod<T>() where T : Mod => GameHost.mods.OfType<T>().FirstOrDefault();

        private static string GetSettingsFilename(string modIdentifier, string modHandleName) =>
            Path.Combine(GenFilePaths.ConfigFolderPath, "Mod_" + modIdentifier + "_" + modHandleName + ".xml");

        public static T ReadModSettings<T>(string modIdentifier, string modHandleName) where T : ModSettings, new()
        {
            string path = GetSettingsFilename(modIdentifier, modHandleName);
            var settings = new T();
            if (File.Exists(path)) Scribe.LoadFromElement(XElement.Load(path), () => Scribe_Deep.Look(ref settings, "ModSettings"));
            return settings ?? new T();
        }

        public static void WriteModSettings(string modIdentifier, string modHandleName, ModSettings settings)
        {
            Directory.CreateDirectory(GenFilePaths.ConfigFolderPath);
            Scribe.SaveToElement("SettingsBlock", () => Scribe_Deep.Look(ref settings, "ModSettings")).Save(GetSettingsFilename(modIdentifier, modHandleName));
        }
    }

    public static partial class GenFilePaths
    {
        /// <summary>
        /// The folder comes from an environment variable or a folder under the user's application
        /// data, not from the game's own config folder.
        /// </summary>
        public static string ConfigFolderPath =
            System.Environment.GetEnvironmentVariable("RIMWORLD_CONFIG_DIR") ??
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "RimWorldStandIn", "Config");
    }
}
