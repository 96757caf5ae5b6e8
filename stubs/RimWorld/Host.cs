// Stand-in for the host game's start: loads a mod folder the way the game does. Not the real game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Verse
{
    public static partial class GameHost
    {
        public static ModContentPack mod;
        public static readonly List<Assembly> modAssemblies = new List<Assembly>();
        public static readonly List<Mod> mods = new List<Mod>();
        public static int defsLoaded;

        // Steps 1 to 6 of the game's start; a second call does nothing.
        public static void Start(string modRoot, string configFolder = null)
        {
            if (mod != null) return;
            if (configFolder != null) GenFilePaths.ConfigFolderPath = configFolder;
            var about = XElement.Load(Path.Combine(modRoot, "About", "About.xml"));
            mod = new ModContentPack
            {
                RootDir = modRoot,
                Name = (string)about.Element("name"),
                PackageId = ((string)about.Element("packageId")).ToLowerInvariant(),
            };
            LoadAssemblies(Path.Combine(modRoot, "Assemblies"));
            LoadDefs(modRoot);
            LoadKeyed(Path.Combine(modRoot, "Languages", "English", "Keyed"));
            foreach (var type in modAssemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Mod).IsAssignableFrom(t) && !t.IsAbstract))
            {
                mods.Add((Mod)Activator.CreateInstance(type, mod));
            }
            BindDefOfs();
            foreach (var type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }

        // Step 7: a new game with the game components, a player and a hostile faction, and a map with colonists.
        public static Game NewGame(int colonists = 3)
        {
            var game = new Game();
            game.FillComponents();
            var player = new RimWorld.Faction { def = DefDatabase<RimWorld.FactionDef>.GetNamed("PlayerColony"), loadID = 0, Name = "Colony" };
            game.factionManager.Add(player);
            game.factionManager.Add(new RimWorld.Faction { def = DefDatabase<RimWorld.FactionDef>.GetNamed("Pirate"), loadID = 1, Name = "Pirates", hostileToPlayer = true });
            var map = NewMap();
            for (int i = 0; i < colonists; i++)
            {
                var pawn = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed("Colonist"), player);
                GenSpawn.Spawn(pawn, new IntVec3(10 + i * 2, 0, 10), map);
            }
            return game;
        }

        public static Map NewMap(int size = 50)
        {
            var map = new Map { uniqueID = Find.Maps.Count, Size = new IntVec3(size, 1, size) };
            Find.Maps.Add(map);
            return map;
        }

        public static void Tick(int ticks)
        {
            for (int i = 0; i < ticks; i++) Find.TickManager.DoSingleTick();
        }

        // Saves the running game to XML and loads it back as the current game.
        public static XElement SaveAndLoad()
        {
            var game = Current.Game;
            var saved = Scribe.SaveToElement("savegame", () => Scribe_Deep.Look(ref game, "game"));
            Current.Game = null;
            Scribe.LoadFromElement(saved, () => Scribe_Deep.Look(ref game, "game"));
            return saved;
        }

        private static void LoadAssemblies(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (var path in Directory.GetFiles(folder, "*.dll").OrderBy(p => p))
            {
                Assembly assembly;
                try { assembly = Assembly.Load(AssemblyName.GetAssemblyName(path)); }
                catch (FileNotFoundException) { assembly = Assembly.LoadFrom(path); }
                modAssemblies.Add(assembly);
                // The mods it depends on (the framework, Harmony) are loaded before it, as the game does.
                foreach (var reference in assembly.GetReferencedAssemblies()) Assembly.Load(reference);
            }
        }

        private static void LoadDefs(string modRoot)
        {
            var nodes = XmlRoots(r => !r.Contains(".Keyed."), Path.Combine(modRoot, "Defs"), SearchOption.AllDirectories).SelectMany(x => x.Elements()).ToList();
            // Two nodes with the same Name make ToDictionary throw here, where the game logs an
            // error and goes on.
            var named = nodes.Where(n => n.Attribute("Name") != null).ToDictionary(n => n.Attribute("Name").Value);
            var defs = new List<Def>();
            foreach (var node in nodes.Where(n => (string)n.Attribute("Abstract") != "True"))
            {
                var resolved = Inherit(node, named);
                var type = GenTypes.GetTypeInAnyAssembly(resolved.Name.LocalName);
                if (type == null || !typeof(Def).IsAssignableFrom(type))
                {
                    Log.Error("No def type " + resolved.Name.LocalName);
                    continue;
                }
                var def = (Def)DirectXmlToObject.ObjectFromXml(resolved, type);
                if (def == null) continue;
                def.modContentPack = mod;
                GenDefDatabase.AddDef(def);
                defs.Add(def);
            }
            DirectXmlToObject.ResolvePendingRefs();
            foreach (var def in defs) def.ResolveReferences();
            foreach (var def in defs) def.PostLoad();
            defsLoaded = defs.Count;
        }

        private static XElement Inherit(XElement node, Dictionary<string, XElement> named)
        {
            var parentName = node.Attribute("ParentName")?.Value;
            if (parentName == null) return node;
            var parent = Inherit(named[parentName], named);
            var result = new XElement(node);
            if (result.Attribute("Class") == null && parent.Attribute("Class") != null) result.SetAttributeValue("Class", parent.Attribute("Class").Value);
            foreach (var child in parent.Elements())
            {
                // Only top-level elements missing from the child are copied from the parent; the
                // game merges inheritance recursively, so nested fields and list entries also
                // combine.
                if (result.Element(child.Name) == null) result.Add(new XElement(child));
            }
            return result;
        }

        // The stand-in's own strings (other mods' keys that src shows) first, then the mod's folder.
        private static void LoadKeyed(string folder)
        {
            foreach (var e in XmlRoots(r => r.Contains(".Keyed."), folder, SearchOption.TopDirectoryOnly).SelectMany(x => x.Elements()))
            {
                LanguageDatabase.keyed[e.Name.LocalName] = e.Value;
            }
        }

        // The root elements of the stand-in's own XML resources that pass the filter, then of the folder's files, each in name order.
        private static IEnumerable<XElement> XmlRoots(Func<string, bool> resourceFilter, string folder, SearchOption search)
        {
            var own = typeof(GameHost).Assembly;
            foreach (var res in own.GetManifestResourceNames().Where(r => r.EndsWith(".xml") && resourceFilter(r)).OrderBy(r => r))
            {
                using (var s = own.GetManifestResourceStream(res)) yield return XElement.Load(s);
            }
            if (!Directory.Exists(folder)) yield break;
            foreach (var file in Directory.GetFiles(folder, "*.xml", search).OrderBy(p => p)) yield return XElement.Load(file);
        }

        private static void BindDefOfs()
        {
            foreach (var type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(RimWorld.DefOf), false)))
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    string name = field.GetCustomAttribute<RimWorld.DefAlias>()?.defName ?? field.Name;
                    var def = GenDefDatabase.GetDef(field.FieldType, name, false);
                    if (def == null && !field.IsDefined(typeof(MayRequireAttribute), false))
                    {
                        Log.Error("Failed to find " + field.FieldType.Name + " named " + name + " for " + type.Name + "." + field.Name);
                    }
                    field.SetValue(null, def);
                }
            }
        }
    }
}
