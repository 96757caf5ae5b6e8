// Stand-in for the game's def system (Def, DefDatabase, DefOf attributes): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public partial class Def
    {
        public string defName = "UnnamedDef";
        public string label;
        public string description;
        public ModContentPack modContentPack;
        public List<DefModExtension> modExtensions;
        public ushort shortHash;
        public int index = -1;

        public TaggedString LabelCap => label.CapitalizeFirst();

        public T GetModExtension<T>() where T : DefModExtension => modExtensions?.OfType<T>().FirstOrDefault();
        public bool HasModExtension<T>() where T : DefModExtension => GetModExtension<T>() != null;
        public virtual void ResolveReferences() { }
        public virtual void PostLoad() { }
        public override string ToString() => defName;
    }

    public partial class DefModExtension { }

    public static partial class DefDatabase<T> where T : Def
    {
        private static readonly List<T> defsList = new List<T>();
        private static readonly Dictionary<string, T> defsByName = new Dictionary<string, T>();

        public static IEnumerable<T> AllDefs => defsList;
        public static List<T> AllDefsListForReading => defsList;
        public static int DefCount => defsList.Count;

        public static void Add(T def)
        {
            // A def whose name is taken is dropped silently in this stub, while the game logs an
            // error and adds it under a changed name.
            if (defsByName.ContainsKey(def.defName))
            {
                return;
            }
            def.index = defsList.Count;
            defsList.Add(def);
            defsByName[def.defName] = def;
        }

        public static T GetNamed(string defName, bool errorOnFail = true)
        {
            if (defName != null && defsByName.TryGetValue(defName, out var def))
            {
                return def;
            }
            if (errorOnFail)
            {
                Log.Error("Failed to find " + typeof(T) + " named " + defName);
            }
            return null;
        }

        public static T GetNamedSilentFail(string defName) => GetNamed(defName, false);

    }

    public static partial class GenDefDatabase
    {
        public static Def GetDef(Type defType, string defName, bool errorOnFail = true)
        {
            var db = typeof(DefDatabase<>).MakeGenericType(defType);
            return (Def)db.GetMethod("GetNamed").Invoke(null, new object[] { defName, errorOnFail });
        }

        public static void AddDef(Def def)
        {
            for (var t = def.GetType(); t != typeof(Def) && t != null; t = t.BaseType)
            {
                typeof(DefDatabase<>).MakeGenericType(t).GetMethod("Add").Invoke(null, new object[] { def });
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class MayRequireAttribute : Attribute
    {
        public string modId;
        public MayRequireAttribute(string modId) { this.modId = modId; }
    }

    public partial class MayRequireIdeologyAttribute : MayRequireAttribute
    {
        public MayRequireIdeologyAttribute() : base("Ludeon.RimWorld.Ideology") { }
    }

    public partial class MayRequireRoyaltyAttribute : MayRequireAttribute
    {
        public MayRequireRoyaltyAttribute() : base("Ludeon.RimWorld.Royalty") { }
    }

    public partial class MayRequireBiotechAttribute : MayRequireAttribute
    {
        public MayRequireBiotechAttribute() : base("Ludeon.RimWorld.Biotech") { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class StaticConstructorOnStartup : Attribute { }
}

namespace RimWorld
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class DefAlias : Attribute
    {
        public string defName;
        public DefAlias(string defName) { this.defName = defName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class DefOf : Attribute { }
}
