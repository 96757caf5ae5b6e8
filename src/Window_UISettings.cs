/*
 * Draws a paused settings window for one pawn. The top section edits global mod settings: small
 * UI, minimized buttons, hiding combat buttons when undrafted, and AI mode. Below it, every
 * learned ability of the given classes gets an icon and a checkbox whose state lives in the pawn's
 * UISettings. The scroll view's content height is measured while drawing each frame and used as
 * the view size on the next frame. Closing the window writes the mod settings to disk.
 */
using System.Collections.Generic;
using Verse;
using RimWorld;
using UnityEngine;
using TaranMagicFramework;

namespace NarutoMod
{
    [HotSwappable]
    public class Window_UISettings : Window
    {
        public Pawn pawn;
        public CompAbilities comp;
        public UISettings uiSettings;
        public List<AbilityClassDef> abilityClasses;

        public Window_UISettings(Pawn pawn, List<AbilityClassDef> abilityClasses)
        {
            this.pawn = pawn;
            this.comp = pawn.GetComp<CompAbilities>();
            this.abilityClasses = abilityClasses;
            // This is the pawn's own settings object, so checkbox changes edit it in place with no
            // separate save step.
            this.uiSettings = Pawn_ExposeData_Patch.GetUISettingsData(pawn);

            this.closeOnClickedOutside = true;
            this.doCloseButton = true;
            this.forcePause = true;
        }
        private Vector2 scrollPos;
        /// <summary>
        /// A very large starting height keeps the first frame from clipping before a real height
        /// has been measured.
        /// </summary>
        private float scrollHeight = 100000000;

        public override void DoWindowContents(Rect inRect)
        {
            // The view rect uses last frame's measured height. The field is then zeroed and set
            // again from pos.y once all rows are drawn.
            Rect viewRect = new Rect(inRect.x, inRect.y, inRect.width - 16f, this.scrollHeight);
            this.scrollHeight = 0f;

            // Adjust width for labels and checkboxes, considering scrollbar
            float entryWidth = inRect.width - 20f;
            // The bottom 50 pixels are kept out of the scroll area, where the close button sits.
            Widgets.BeginScrollView(new Rect(inRect.x, inRect.y, inRect.width, inRect.height - 50), ref this.scrollPos, viewRect);

            Text.Font = GameFont.Small;

            Vector2 pos = new Vector2(0f, 0f); 

            MainSettings(entryWidth, ref pos);

            // Ability rows are narrower because each checkbox is shifted 29 pixels right to make
            // room for its icon.
            entryWidth -= 30;

            Widgets.Label(new Rect(pos.x, pos.y, entryWidth, 24f), "WN.EnabledAbilities".Translate());
            pos.y += 24f;

            foreach (AbilityClassDef abilityClassDef in this.abilityClasses)
            {
                List<Ability> abilities = comp.GetAbilityClass(abilityClassDef).LearnedAbilities;
                foreach (Ability ability in abilities)
                {
                    string text = ability.def.LabelCap;
                    // Abilities without a label get no row.
                    if (text == null || text.Length <= 0) continue;

                    bool enabled = true;
                    // An ability missing from the dictionary defaults to enabled and is recorded.
                    // Every listed ability therefore gains an entry the first time it is shown.
                    if (!uiSettings.abilityStates.TryGetValue(ability.def, out enabled))
                    {
                        uiSettings.abilityStates[ability.def] = enabled = true;
                    }

                    // Display icon to the left of the checkbox
                    GUI.DrawTexture(new Rect(pos.x, pos.y, 24f, 24f), ability.AbilityIcon());

                    // Adjust checkbox position to account for the icon
                    Widgets.CheckboxLabeled(new Rect(pos.x + 24 + 5, pos.y, entryWidth, 24f), text, ref enabled, false, null, null, false);

                    // The checkbox result is written back every frame, whether or not it changed.
                    uiSettings.abilityStates[ability.def] = enabled;
                    pos.y += 24f;
                }
            }
            this.scrollHeight = pos.y;
            Widgets.EndScrollView();
        }
        /// <summary>
        /// Draws the global settings rows from pos and advances pos.y past them by 111 pixels in
        /// total (24 + 24 + 24 + 39). The ability list then starts below them.
        /// </summary>
        public static void MainSettings(float entryWidth, ref Vector2 pos)
        {
            Widgets.CheckboxLabeled(new Rect(pos.x, pos.y, entryWidth, 24), "WN.SmallUIMode".Translate(), ref NarutoModSettings.smallUIMode);
            pos.y += 24f;
            Widgets.CheckboxLabeled(new Rect(pos.x, pos.y, entryWidth, 24), "WN.MinimizeAbilityButtons".Translate(), ref NarutoModSettings.minimizeGizmos);
            pos.y += 24f;

            // The old value is kept so the ability defs are rewritten only on the frame the
            // checkbox actually toggles.
            bool wasHidden = NarutoModSettings.hideCombatAbilitiesWhenNotDrafted;

            Widgets.CheckboxLabeled(new Rect(pos.x, pos.y, entryWidth, 24), "WN.HideCombatAbilityButtonsWhenNotDrafted".Translate(), ref NarutoModSettings.hideCombatAbilitiesWhenNotDrafted);

            if (wasHidden != NarutoModSettings.hideCombatAbilitiesWhenNotDrafted)
            {
                // Turning hiding on affects only the abilities in abilitiesDontShowWhenNonDrafted
                // that belong to this mod's group. Turning it off shows every def in the group,
                // including ones that were never hidden.
                if (NarutoModSettings.hideCombatAbilitiesWhenNotDrafted)
                {
                    foreach (AbilityDef abilityDef in WN_Utils.abilitiesDontShowWhenNonDrafted)
                    {
                        if (abilityDef.abilityModGroup == WN_DefOf.WN_NarutoMod)
                            abilityDef.showWhenNotDrafted = false;
                    }
                }
                else
                {
                    foreach (AbilityDef abilityDef in DefDatabase<AbilityDef>.AllDefsListForReading)
                    {
                        if (abilityDef.abilityModGroup == WN_DefOf.WN_NarutoMod)
                            abilityDef.showWhenNotDrafted = true;
                    }
                }
            }

            pos.y += 24f;

            // AI mode row: a 150-pixel label, then three 75-pixel radio buttons at offsets 190,
            // 280 and 370 from pos.x (label end + 40, then 15-pixel gaps).
            Rect labelRect = new Rect(pos.x, pos.y, 150f, 24f);

            Widgets.Label(labelRect, "WN.AIMode".Translate());
            Rect offRect = new Rect(labelRect.xMax + 40f, labelRect.y, 75f, labelRect.height);
            if (Widgets.RadioButtonLabeled(offRect, "Off".Translate(), NarutoModSettings.AIMode == AIMode.Off))
            {
                NarutoModSettings.AIMode = AIMode.Off;
            }

            Rect normalRect = new Rect(offRect.xMax + 15, labelRect.y, 75f, labelRect.height);
            if (Widgets.RadioButtonLabeled(normalRect, "WN.Normal".Translate(), NarutoModSettings.AIMode == AIMode.Normal))
            {
                NarutoModSettings.AIMode = AIMode.Normal;
            }

            Rect hardRect = new Rect(normalRect.xMax + 15, labelRect.y, 75f, labelRect.height);
            if (Widgets.RadioButtonLabeled(hardRect, "WN.Hard".Translate(), NarutoModSettings.AIMode == AIMode.Hard))
            {
                NarutoModSettings.AIMode = AIMode.Hard;
            }

            // The extra 15 pixels beyond a normal row leave a gap before whatever follows.
            pos.y += 39f;
        }
		public override void Close(bool doCloseSound = true)
		{
			base.Close(doCloseSound);
            // Settings are saved after the base close runs, so any close that goes through this
            // method persists the changes.
            LoadedModManager.GetMod<NarutoMod>().WriteSettings();
		}
	}
}
