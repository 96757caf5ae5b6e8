// Stand-in for the game's immediate-mode UI, commands and player messages: not the real game.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public abstract partial class Window
    {
        public bool closeOnClickedOutside, doCloseButton, forcePause;
        public abstract void DoWindowContents(Rect inRect);
        public virtual void Close(bool doCloseSound = true) => Find.WindowStack.TryRemove(this, doCloseSound);
    }

    public partial class WindowStack
    {
        public readonly List<Window> Windows = new List<Window>();
        public void Add(Window window) => Windows.Add(window);
        /// <summary>
        /// doCloseSound is ignored and PostClose is never called here; the game plays the close
        /// sound and calls PostClose once the window is removed.
        /// </summary>
        public bool TryRemove(Window window, bool doCloseSound = true)
        {
            if (!Windows.Remove(window)) return false;
            window.PreClose();
            return true;
        }
    }

    public static partial class Find
    {
        public static readonly WindowStack WindowStack = new WindowStack();
    }

    public enum GameFont { Tiny, Small, Medium }

    public static partial class Text
    {
        public static GameFont Font = GameFont.Small;
    }

    public partial class Drawn
    {
        public string kind, text;
        public Rect rect;
        public Texture texture;
        public bool on;
        public override string ToString() => kind + " " + text;
    }

    public static partial class Widgets
    {
        public static readonly List<Drawn> drawn = new List<Drawn>();
        public static Vector2? click;
        private static readonly Stack<Vector2> offsets = new Stack<Vector2>();
        private static Vector2 offset;

        public static bool Record(string kind, Rect rect, string text = null, Texture texture = null, bool on = false, bool button = false)
        {
            rect.x += offset.x;
            rect.y += offset.y;
            drawn.Add(new Drawn { kind = kind, rect = rect, text = text, texture = texture, on = on });
            if (!button || !(click is Vector2 c) || c.x < rect.x || c.y < rect.y || c.x >= rect.xMax || c.y >= rect.y + rect.height) return false;
            click = null;
            return true;
        }

        public static void BeginScrollView(Rect outRect, ref Vector2 scrollPosition, Rect viewRect)
        {
            offsets.Push(offset);
            offset = new Vector2(offset.x + outRect.x - scrollPosition.x, offset.y + outRect.y - scrollPosition.y);
        }

        public static void EndScrollView() => offset = offsets.Count > 0 ? offsets.Pop() : Vector2.zero;

        public static void Label(Rect rect, string label) => Record("Label", rect, label);

        public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn, bool disabled = false, Texture2D texChecked = null, Texture2D texUnchecked = null, bool placeCheckboxNearText = false)
        {
            if (Record("Checkbox", rect, label, null, checkOn, !disabled)) checkOn = !checkOn;
        }

        public static bool RadioButtonLabeled(Rect rect, string labelText, bool chosen) => Record("Radio", rect, labelText, null, chosen, true);
    }

    public abstract partial class Gizmo
    {
        public float Order;
    }

    public abstract partial class Command : Gizmo
    {
        public string defaultLabel, defaultDesc;
        public Texture icon;
        public virtual void ProcessInput(Event ev) { }
    }

    public partial class Command_Action : Command
    {
        public Action action;
        public override void ProcessInput(Event ev) => action();
    }

    public partial class MessageTypeDef : Def { }

    public partial class LookTargets
    {
        public TargetInfo target;
        public static implicit operator LookTargets(Thing t) => new LookTargets { target = t };
        public static implicit operator LookTargets(TargetInfo t) => new LookTargets { target = t };
    }

    public partial class Message
    {
        public string text;
        public LookTargets lookTargets;
        public MessageTypeDef def;
    }

    public static partial class Messages
    {
        public static readonly List<Message> sent = new List<Message>();
        /// <summary>
        /// Every call is stored and historical is ignored; the game skips a message that repeats
        /// one shown moments before.
        /// </summary>
        public static void Message(string text, LookTargets lookTargets, MessageTypeDef def, bool historical = true) =>
            sent.Add(new Message { text = text, lookTargets = lookTargets, def = def });
        public static void Message(string text, MessageTypeDef def, bool historical = true) => sent.Add(new Message { text = text, def = def });
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static partial class MessageTypeDefOf
    {
        public static MessageTypeDef CautionInput, PositiveEvent;
    }
}
