// Stand-in for the game's log, translation and text helpers: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Verse
{
    public static partial class Log
    {
        public static readonly List<string> messages = new List<string>();
        public static readonly List<string> errors = new List<string>();
        private static readonly HashSet<int> usedKeys = new HashSet<int>();

        public static void Message(string text) => messages.Add(text);
        public static void Warning(string text) => messages.Add("Warning: " + text);
        public static void Error(string text)
        {
            errors.Add(text);
            messages.Add("Error: " + text);
        }
        public static void ErrorOnce(string text, int key)
        {
            if (usedKeys.Add(key)) Error(text);
        }
        public static void WarningOnce(string text, int key)
        {
            if (usedKeys.Add(key)) Warning(text);
        }
    }

    public partial struct TaggedString
    {
        private readonly string rawText;
        public TaggedString(string text) { rawText = text; }
        public string RawText => rawText ?? "";
        /// <summary>
        /// Returns the raw text with its tags untouched; the game's Resolve turns those tags into
        /// final text.
        /// </summary>
        public string Resolve() => RawText;
        public TaggedString CapitalizeFirst() => new TaggedString(RawText.CapitalizeFirst());
        public bool NullOrEmpty() => RawText.Length == 0;
        public static implicit operator string(TaggedString s) => s.RawText;
        public static implicit operator TaggedString(string s) => new TaggedString(s);
        public static TaggedString operator +(TaggedString a, string b) => new TaggedString(a.RawText + b);
        public static TaggedString operator +(string a, TaggedString b) => new TaggedString(a + b.RawText);
        public static TaggedString operator +(TaggedString a, TaggedString b) => new TaggedString(a.RawText + b.RawText);
        public override string ToString() => RawText;
    }

    public partial struct NamedArgument
    {
        public object arg;
        public string label;
        public NamedArgument(object arg, string label) { this.arg = arg; this.label = label; }
        public static implicit operator NamedArgument(string s) => new NamedArgument(s, null);
        public static implicit operator NamedArgument(int i) => new NamedArgument(i, null);
        public static implicit operator NamedArgument(float f) => new NamedArgument(f, null);
        public static implicit operator NamedArgument(TaggedString s) => new NamedArgument(s.RawText, null);
        public static implicit operator NamedArgument(Def d) => new NamedArgument(d?.label, null);
        public static implicit operator NamedArgument(Thing t) => new NamedArgument(t, null);
        public override string ToString() => arg is Thing t ? t.LabelShort : arg is Def d ? d.label : arg?.ToString() ?? "";
    }

    public static partial class LanguageDatabase
    {
        public static readonly Dictionary<string, string> keyed = new Dictionary<string, string>();
    }

    public static partial class Translator
    {
        public static TaggedString Translate(this string key)
        {
            return LanguageDatabase.keyed.TryGetValue(key, out var text) ? text : key;
        }

        public static TaggedString Translate(this string key, params NamedArgument[] args)
        {
            string text = Translate(key);
            for (int i = 0; i < args.Length; i++)
            {
                text = text.Replace("{" + i + "}", args[i].ToString());
                // Any suffix after the label, such as one asking for a pronoun, still gets the
                // argument's plain text here; the game resolves each suffix to its own form.
                if (args[i].label != null) text = Regex.Replace(text, "\\{" + args[i].label + "(_\\w+)?\\}", args[i].ToString());
            }
            return text;
        }

        public static bool CanTranslate(this string key) => LanguageDatabase.keyed.ContainsKey(key);
    }

    public static partial class GenText
    {
        public static string CapitalizeFirst(this string s)
        {
            // A null string gives an empty string here, where the game hands the null back
            // unchanged.
            if (string.IsNullOrEmpty(s)) return s ?? "";
            return char.ToUpperInvariant(s[0]) + s.Substring(1);
        }

        public static bool NullOrEmpty(this string s) => string.IsNullOrEmpty(s);

        public static NamedArgument Named(this object arg, string label) => new NamedArgument(arg, label);
    }
}
