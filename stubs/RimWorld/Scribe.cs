// Stand-in for the game's save system (Scribe to XML and back): not the real game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Verse
{
    public interface IExposable
    {
        void ExposeData();
    }

    public interface ILoadReferenceable
    {
        string GetUniqueLoadID();
    }

    public enum LoadSaveMode { Inactive, Saving, LoadingVars, ResolvingCrossRefs, PostLoadInit }

    public enum LookMode { Undefined, Value, Deep, Reference, Def, LocalTargetInfo, TargetInfo, GlobalTargetInfo, BodyPart }

    public static partial class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        internal static XElement cur;
        private static readonly List<KeyValuePair<IExposable, XElement>> loaded = new List<KeyValuePair<IExposable, XElement>>();
        private static readonly Dictionary<string, ILoadReferenceable> refs = new Dictionary<string, ILoadReferenceable>();

        public static XElement SaveToElement(string rootName, Action expose)
        {
            var root = new XElement(rootName);
            mode = LoadSaveMode.Saving;
            cur = root;
            try { expose(); }
            finally { mode = LoadSaveMode.Inactive; cur = null; }
            return root;
        }

        public static void LoadFromElement(XElement root, Action expose)
        {
            loaded.Clear();
            refs.Clear();
            try
            {
                mode = LoadSaveMode.LoadingVars;
                cur = root;
                expose();
                foreach (var pair in loaded.ToList())
                {
                    if (pair.Key is ILoadReferenceable r && r.GetUniqueLoadID() is string id) refs[id] = r;
                }
                foreach (var m in new[] { LoadSaveMode.ResolvingCrossRefs, LoadSaveMode.PostLoadInit })
                {
                    mode = m;
                    cur = root;
                    expose();
                    foreach (var pair in loaded.ToList())
                    {
                        cur = pair.Value;
                        pair.Key.ExposeData();
                    }
                }
            }
            finally { mode = LoadSaveMode.Inactive; cur = null; loaded.Clear(); }
        }

        internal static XElement Child(string label) => cur?.Element(label);

        internal static void Write(string label, XElement node)
        {
            node.Name = label;
            cur.Add(node);
        }

        internal static object ReadDeep(XElement node, Type type, object[] ctorArgs)
        {
            if (node == null || node.Attribute("IsNull") != null) return null;
            if (ParseHelper.IsValueType(type)) return ParseHelper.FromString(node.Value, type);
            var cls = node.Attribute("Class");
            if (cls != null) type = GenTypes.GetTypeInAnyAssembly(cls.Value);
            object obj = ctorArgs != null && ctorArgs.Length > 0 ? Activator.CreateInstance(type, ctorArgs) : Activator.CreateInstance(type, true);
            if (obj is IExposable ex)
            {
                var parent = cur;
                cur = node;
                ex.ExposeData();
                cur = parent;
                loaded.Add(new KeyValuePair<IExposable, XElement>(ex, node));
            }
            return obj;
        }

        internal static XElement WriteDeep(object obj, Type declared)
        {
            var node = new XElement("li");
            if (obj == null)
            {
                node.SetAttributeValue("IsNull", "True");
                return node;
            }
            if (obj.GetType() != declared) node.SetAttributeValue("Class", obj.GetType().FullName);
            var parent = cur;
            cur = node;
            ((IExposable)obj).ExposeData();
            cur = parent;
            return node;
        }

        // A saved def name goes through the back-compatibility renames first.
        internal static Def DefFromName(Type type, string name) => name == "null" ? null : GenDefDatabase.GetDef(type, RimWorld.BackCompatibility.BackCompatibleDefName(type, name));

        internal static object Resolve(string id) => id != null && refs.TryGetValue(id, out var r) ? r : null;

        internal static object ReadItem(XElement node, Type type, LookMode look, object[] ctorArgs)
        {
            switch (look)
            {
                case LookMode.Deep: return ReadDeep(node, type, ctorArgs);
                case LookMode.Def: return DefFromName(type, node.Value);
                case LookMode.Reference: return Resolve(node.Value);
                default: return ParseHelper.FromString(node.Value, type);
            }
        }

        internal static XElement WriteItem(object item, Type type, LookMode look)
        {
            switch (look)
            {
                case LookMode.Deep: return WriteDeep(item, type);
                case LookMode.Def: return new XElement("li", item == null ? "null" : ((Def)item).defName);
                case LookMode.Reference: return new XElement("li", (item as ILoadReferenceable)?.GetUniqueLoadID() ?? "null");
                default: return new XElement("li", ParseHelper.ToText(item));
            }
        }

        internal static LookMode Infer(Type type)
        {
            if (typeof(Def).IsAssignableFrom(type)) return LookMode.Def;
            if (typeof(IExposable).IsAssignableFrom(type)) return LookMode.Deep;
            return LookMode.Value;
        }
    }

    public static partial class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (forceSave || !Equals(value, defaultValue)) Scribe.Write(label, new XElement("li", ParseHelper.ToText(value)));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                var node = Scribe.Child(label);
                value = node == null ? defaultValue : (T)ParseHelper.FromString(node.Value, typeof(T));
            }
        }
    }

    public static partial class Scribe_Defs
    {
        public static void Look<T>(ref T value, string label) where T : Def
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                Scribe.Write(label, new XElement("li", value?.defName ?? "null"));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                var node = Scribe.Child(label);
                value = node == null ? null : (T)Scribe.DefFromName(typeof(T), node.Value);
            }
        }
    }

    public static partial class Scribe_Deep
    {
        public static void Look<T>(ref T target, string label, params object[] ctorArgs)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                Scribe.Write(label, Scribe.WriteDeep(target, typeof(T)));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                target = (T)Scribe.ReadDeep(Scribe.Child(label), typeof(T), ctorArgs);
            }
        }
    }

    public static partial class Scribe_References
    {
        public static void Look<T>(ref T refee, string label, bool saveDestroyedThings = false) where T : ILoadReferenceable
        {
            // The saveDestroyedThings flag is ignored, so a destroyed thing is saved by its ID
            // like any other, while the game saves null for it unless the flag is set. A null
            // reference writes no node at all, and loading reads that as null.
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (refee != null) Scribe.Write(label, new XElement("li", refee.GetUniqueLoadID()));
            }
            else if (Scribe.mode == LoadSaveMode.ResolvingCrossRefs)
            {
                refee = (T)Scribe.Resolve(Scribe.Child(label)?.Value);
            }
        }
    }

    public static partial class Scribe_Collections
    {
        public static void Look<T>(ref List<T> list, string label, LookMode lookMode = LookMode.Undefined, params object[] ctorArgs)
        {
            IList l = list;
            LookList(ref l, typeof(T), label, lookMode, ctorArgs, () => new List<T>());
            list = (List<T>)l;
        }

        public static void Look<T>(ref HashSet<T> set, string label, LookMode lookMode = LookMode.Undefined)
        {
            List<T> list = set?.ToList();
            Look(ref list, label, lookMode);
            if (Scribe.mode == LoadSaveMode.LoadingVars || (Scribe.mode == LoadSaveMode.ResolvingCrossRefs && lookMode == LookMode.Reference))
            {
                set = list == null ? null : new HashSet<T>(list);
            }
        }

        public static void Look<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyLookMode = LookMode.Undefined, LookMode valueLookMode = LookMode.Undefined)
        {
            List<K> keys = dict?.Keys.ToList();
            List<V> values = dict?.Values.ToList();
            Look(ref dict, label, keyLookMode, valueLookMode, ref keys, ref values);
        }

        public static void Look<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyLookMode, LookMode valueLookMode, ref List<K> keysWorkingList, ref List<V> valuesWorkingList)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (dict == null) return;
                keysWorkingList = dict.Keys.ToList();
                valuesWorkingList = dict.Values.ToList();
            }
            var parent = Scribe.cur;
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                var node = new XElement(label);
                Scribe.cur.Add(node);
                Scribe.cur = node;
            }
            else
            {
                var node = Scribe.Child(label);
                if (node == null)
                {
                    if (Scribe.mode == LoadSaveMode.LoadingVars) dict = null;
                    return;
                }
                Scribe.cur = node;
            }
            Look(ref keysWorkingList, "keys", keyLookMode);
            Look(ref valuesWorkingList, "values", valueLookMode);
            Scribe.cur = parent;
            if (Scribe.mode == LoadSaveMode.LoadingVars || Scribe.mode == LoadSaveMode.ResolvingCrossRefs)
            {
                dict = new Dictionary<K, V>();
                for (int i = 0; i < keysWorkingList.Count; i++)
                {
                    if (keysWorkingList[i] != null) dict[keysWorkingList[i]] = valuesWorkingList[i];
                }
            }
        }

        private static void LookList(ref IList list, Type itemType, string label, LookMode lookMode, object[] ctorArgs, Func<IList> make)
        {
            if (lookMode == LookMode.Undefined) lookMode = Scribe.Infer(itemType);
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (list == null) return;
                var node = new XElement(label);
                foreach (var item in list) node.Add(Scribe.WriteItem(item, itemType, lookMode));
                Scribe.cur.Add(node);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars || (Scribe.mode == LoadSaveMode.ResolvingCrossRefs && lookMode == LookMode.Reference))
            {
                var node = Scribe.Child(label);
                if (node == null)
                {
                    list = null;
                    return;
                }
                list = make();
                foreach (var li in node.Elements("li")) list.Add(Scribe.ReadItem(li, itemType, lookMode, ctorArgs));
            }
        }
    }
}
