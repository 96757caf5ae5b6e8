// Stand-in for the game's inspect tabs, tab headers, dialogs, mod settings page and the GUI bits they draw with: not the real game.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Verse;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }

    public partial struct Rect
    {
        public float yMax => y + height;
        public Vector2 position => new Vector2(x, y);
    }

    public partial struct Vector2
    {
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    public partial struct Color
    {
        public static Color black => new Color(0, 0, 0);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
    }

    public static partial class GUI
    {
        public static Color color = Color.white;
    }
}

namespace Verse
{
    public static partial class Text
    {
        public static TextAnchor Anchor = TextAnchor.UpperLeft;
    }

    public static partial class GenUI
    {
        public static Rect ContractedBy(this Rect rect, float margin) => new Rect(rect.x + margin, rect.y + margin, rect.width - 2 * margin, rect.height - 2 * margin);
    }

    public static partial class Widgets
    {
        public static void BeginGroup(Rect rect)
        {
            offsets.Push(offset);
            offset = new Vector2(offset.x + rect.x, offset.y + rect.y);
        }

        public static void EndGroup() => EndScrollView();

        public static bool ButtonText(Rect rect, string label, bool drawBackground = true, bool doMouseoverSound = true, bool active = true) =>
            Record("Button", rect, label, null, active, active);

        public static bool ButtonImage(Rect butRect, Texture2D tex, bool doMouseoverSound = true) => Record("ButtonImage", butRect, null, tex, false, true);

        // The fill fraction is kept as the drawn text.
        public static void FillableBar(Rect rect, float fillPercent) => Record("Bar", rect, fillPercent.ToString(CultureInfo.InvariantCulture));
    }

    public static partial class TooltipHandler
    {
        public static void TipRegion(Rect rect, string tip) => Widgets.Record("Tip", rect, tip);
    }

    public partial class TabRecord
    {
        public string label;
        public Action clickedAction;
        public Func<bool> selectedGetter;
        public TabRecord(string label, Action clickedAction, Func<bool> selected) { this.label = label; this.clickedAction = clickedAction; selectedGetter = selected; }
        public bool Selected => selectedGetter != null && selectedGetter();
    }

    // Headers sit in a row just above baseRect; a clicked header runs its action.
    public static partial class TabDrawer
    {
        public static TTabRecord DrawTabs<TTabRecord>(Rect baseRect, List<TTabRecord> tabs, float maxTabWidth = 200f) where TTabRecord : TabRecord
        {
            TTabRecord clicked = null;
            float width = Math.Min(baseRect.width / tabs.Count, maxTabWidth);
            for (int i = 0; i < tabs.Count; i++)
            {
                if (Widgets.Record("Tab", new Rect(baseRect.x + i * width, baseRect.y - 32f, width, 32f), tabs[i].label, null, tabs[i].Selected, true)) clicked = tabs[i];
            }
            clicked?.clickedAction();
            return clicked;
        }
    }

    public abstract partial class Window
    {
        public virtual Vector2 InitialSize => new Vector2(500f, 500f);
        public virtual void PreClose() { }

        // The window stack drawing this window at the screen's corner: its contents, then its close button.
        public void WindowOnGUI()
        {
            var inRect = new Rect(0f, 0f, InitialSize.x, InitialSize.y).ContractedBy(18f);
            DoWindowContents(inRect);
            if (doCloseButton && Widgets.ButtonText(new Rect(inRect.width / 2f - 60f, inRect.yMax - 40f, 120f, 40f), "CloseButton".Translate())) Close();
        }
    }

    public partial class Dialog_MessageBox : Window
    {
        public TaggedString text;
        public string buttonAText, buttonBText;
        public Action buttonAAction, buttonBAction;

        public Dialog_MessageBox(TaggedString text, string buttonAText = null, Action buttonAAction = null, string buttonBText = null, Action buttonBAction = null)
        {
            this.text = text;
            this.buttonAText = buttonAText;
            this.buttonAAction = buttonAAction;
            this.buttonBText = buttonBText;
            this.buttonBAction = buttonBAction;
        }

        public override void DoWindowContents(Rect inRect)
        {
            Widgets.Label(new Rect(0f, 0f, inRect.width, inRect.height - 45f), text);
            float width = inRect.width / 2f - 10f;
            if (Widgets.ButtonText(new Rect(0f, inRect.height - 35f, width, 35f), buttonAText ?? "OK".Translate()))
            {
                buttonAAction?.Invoke();
                Close();
            }
            if (buttonBText != null && Widgets.ButtonText(new Rect(width + 20f, inRect.height - 35f, width, 35f), buttonBText))
            {
                buttonBAction?.Invoke();
                Close();
            }
        }
    }

    // The options page of one mod: its title and its own drawing; closing it writes the mod's settings.
    public partial class Dialog_ModSettings : Window
    {
        public Mod mod;
        public Dialog_ModSettings(Mod mod) { this.mod = mod; doCloseButton = true; }

        public override void DoWindowContents(Rect inRect)
        {
            Widgets.Label(new Rect(0f, 0f, inRect.width, 35f), mod.SettingsCategory());
            mod.DoSettingsWindowContents(new Rect(0f, 40f, inRect.width, inRect.height - 40f));
        }

        public override void PreClose() => mod.WriteSettings();
    }

    public partial class ThingDef
    {
        public List<RimWorld.InspectTabBase> inspectorTabsResolved = new List<RimWorld.InspectTabBase>();
    }

    public partial class Thing
    {
        public virtual IEnumerable<RimWorld.InspectTabBase> GetInspectTabs() => def.inspectorTabsResolved;
    }

    public static partial class Find
    {
        public static readonly RimWorld.Selector Selector = new RimWorld.Selector();
    }

    public enum ToStringStyle { FloatTwo, PercentZero }

    public static partial class GenText
    {
        public static string ToStringByStyle(this float f, ToStringStyle style) =>
            style == ToStringStyle.PercentZero ? (f * 100f).ToString("F0", CultureInfo.InvariantCulture) + "%" : f.ToString("F2", CultureInfo.InvariantCulture);
    }
}

namespace RimWorld
{
    public partial class StatDef
    {
        public ToStringStyle toStringStyle;
    }

    public static partial class StatDefOf
    {
        public static StatDef MoveSpeed;
    }

    public abstract partial class InspectTabBase
    {
        public Vector2 size;
        public virtual bool IsVisible => true;
        public virtual void FillTab() { }
        public virtual void UpdateSize() { }

        // The inspect pane drawing the open tab.
        public void DoTabGUI()
        {
            UpdateSize();
            FillTab();
        }
    }

    public abstract partial class ITab : InspectTabBase
    {
        public Thing SelThing => Find.Selector.SingleSelectedThing;
    }

    public partial class Selector
    {
        private readonly List<object> selected = new List<object>();
        public Thing SingleSelectedThing => selected.Count == 1 ? selected[0] as Thing : null;
        public void ClearSelection() => selected.Clear();
        /// <summary>
        /// Each call adds the object, even null or one that is already selected. Unlike the game,
        /// the sound and designator flags are ignored, so no select sound plays.
        /// </summary>
        public void Select(object obj, bool playSound = true, bool forceDesignatorDeselect = true) => selected.Add(obj);
    }
}
