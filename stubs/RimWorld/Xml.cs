// Stand-in for the game's XML reading (defs and values from text): not the real game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public static partial class GenTypes
    {
        private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        public static IEnumerable<Type> AllTypes =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            });

        public static Type GetTypeInAnyAssembly(string name)
        {
            if (cache.TryGetValue(name, out var found)) return found;
            var candidates = AllTypes.Where(t => t.FullName == name).ToList();
            if (candidates.Count == 0)
            {
                candidates = AllTypes.Where(t => t.Name == name && !t.IsNested).ToList();
                var game = candidates.Where(t => t.Namespace == "Verse" || t.Namespace == "RimWorld").ToList();
                if (game.Count > 0) candidates = game;
            }
            return cache[name] = candidates.FirstOrDefault();
        }
    }

    public static partial class ParseHelper
    {
        public static object FromString(string str, Type type)
        {
            str = str.Trim();
            if (type == typeof(string)) return str.Replace("\\n", "\n");
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return str.Length == 0 ? null : FromString(str, type.GetGenericArguments()[0]);
            }
            if (type.IsEnum) return Enum.Parse(type, str);
            if (type == typeof(bool)) return bool.Parse(str);
            if (type == typeof(Type)) return GenTypes.GetTypeInAnyAssembly(str);
            if (typeof(RimWorld.QuestGen.ISlateRef).IsAssignableFrom(type)) return Activator.CreateInstance(type, str);
            if (type == typeof(IntVec3) || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(CurvePoint))
            {
                float[] v = str.Trim('(', ')').Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                if (type == typeof(IntVec3)) return new IntVec3((int)v[0], (int)v[1], (int)v[2]);
                if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
                if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
                if (type == typeof(CurvePoint)) return new CurvePoint(v[0], v[1]);
                return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
            }
            if (type == typeof(IntRange) || type == typeof(FloatRange))
            {
                string[] parts = str.Split('~');
                float min = float.Parse(parts[0], CultureInfo.InvariantCulture);
                float max = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : min;
                return type == typeof(IntRange) ? (object)new IntRange((int)min, (int)max) : new FloatRange(min, max);
            }
            if (typeof(Def).IsAssignableFrom(type)) return GenDefDatabase.GetDef(type, str);
            return Convert.ChangeType(str, type, CultureInfo.InvariantCulture);
        }

        public static T FromString<T>(string str) => (T)FromString(str, typeof(T));

        public static string ToText(object value)
        {
            switch (value)
            {
                case null: return "";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case Def def: return def.defName;
                case Type t: return t.FullName;
                case IFormattable fm: return fm.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public static bool IsValueType(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Type) || ParsesFromText(type);

        private static bool ParsesFromText(Type type) =>
            type == typeof(IntVec3) || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(CurvePoint) ||
            typeof(RimWorld.QuestGen.ISlateRef).IsAssignableFrom(type) ||
            type == typeof(IntRange) || type == typeof(FloatRange) || type == typeof(decimal) ||
            (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
    }

    public static partial class DirectXmlToObject
    {
        // Def references are set once every def is loaded.
        private static readonly List<Action> pendingRefs = new List<Action>();

        public static object ObjectFromXml(XElement node, Type type)
        {
            var cls = node.Attribute("Class");
            if (cls != null)
            {
                type = GenTypes.GetTypeInAnyAssembly(cls.Value);
                if (type == null)
                {
                    Log.Error("Could not find type " + cls.Value);
                    return null;
                }
            }
            if (ParseHelper.IsValueType(type)) return ParseHelper.FromString(node.Value, type);
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var dict = (IDictionary)Activator.CreateInstance(type);
                Type[] kv = type.GetGenericArguments();
                foreach (var li in node.Elements("li"))
                {
                    string key = li.Element("key").Value.Trim();
                    object value = ObjectFromXml(li.Element("value"), kv[1]);
                    // Every entry, whatever its key type, is added only when ResolvePendingRefs
                    // runs, so the dictionary stays empty until then. RimWorld fills entries whose
                    // key and value are not defs at once and defers only def references.
                    pendingRefs.Add(() => dict[ParseHelper.FromString(key, kv[0])] = value);
                }
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                Type itemType = type.GetGenericArguments()[0];
                // A count of a thing def may be written <DefName>count</DefName>.
                foreach (var e in node.Elements().Where(e => itemType == typeof(RimWorld.ThingDefCountClass) && e.Name != "li"))
                {
                    var entry = new RimWorld.ThingDefCountClass { count = ParseHelper.FromString<int>(e.Value) };
                    pendingRefs.Add(() => entry.thingDef = (ThingDef)GenDefDatabase.GetDef(typeof(ThingDef), e.Name.LocalName));
                    list.Add(entry);
                }
                foreach (var li in node.Elements("li"))
                {
                    if (typeof(Def).IsAssignableFrom(itemType) && li.Attribute("Class") == null && !li.HasElements)
                    {
                        string name = li.Value.Trim();
                        int index = list.Count;
                        list.Add(null);
                        pendingRefs.Add(() => list[index] = GenDefDatabase.GetDef(itemType, name));
                    }
                    else list.Add(ObjectFromXml(li, itemType));
                }
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            foreach (var child in node.Elements())
            {
                var field = type.GetField(child.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null)
                {
                    Log.Error("XML error: " + type.Name + " has no field " + child.Name.LocalName);
                    continue;
                }
                if (typeof(Def).IsAssignableFrom(field.FieldType) && child.Attribute("Class") == null && !child.HasElements)
                {
                    string name = child.Value.Trim();
                    pendingRefs.Add(() => field.SetValue(obj, GenDefDatabase.GetDef(field.FieldType, name)));
                }
                else field.SetValue(obj, ObjectFromXml(child, field.FieldType));
            }
            return obj;
        }

        public static void ResolvePendingRefs()
        {
            foreach (var action in pendingRefs) action();
            pendingRefs.Clear();
        }
    }
}
