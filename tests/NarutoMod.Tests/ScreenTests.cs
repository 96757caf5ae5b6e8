/*
 * Drives the mod's screens through a recording widget layer: each frame records what it draws in
 * Widgets.drawn, and a click is simulated by setting Widgets.click inside a drawn rectangle and
 * drawing the next frame. The tests cover the mod settings page, the ninja inspect tab with its
 * classes, trees, icons and XP bar, the Taijutsu specialisation button with its confirmation
 * dialog, and the per-pawn ability settings window. The settings file path is rebuilt here so
 * tests can check that closing a window writes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    public class ScreenTests
    {
        // One frame of a screen; what it drew.
        static List<Drawn> Draw(Action draw)
        {
            // Clearing first keeps only this frame's records in the returned list.
            Widgets.drawn.Clear();
            draw();
            // The click is consumed by this one frame, so later frames do not repeat it.
            Widgets.click = null;
            return Widgets.drawn.ToList();
        }

        // The player clicks the widget a frame showed; the next frame acts on it.
        static List<Drawn> Click(Action draw, Func<Drawn, bool> which)
        {
            // Last picks the latest record when several match; the point sits 1 unit inside the
            // rect's top-left corner so it falls within the widget.
            var d = Draw(draw).Last(which);
            Widgets.click = new Vector2(d.rect.x + 1, d.rect.y + 1);
            return Draw(draw);
        }

        static ITab_Ninja OpenTab(Pawn pawn)
        {
            // Selection decides which pawn the inspect tabs belong to.
            Find.Selector.ClearSelection();
            Find.Selector.Select(pawn);
            // Single throws unless exactly one visible ITab_Ninja exists for the selected pawn.
            return pawn.GetInspectTabs().OfType<ITab_Ninja>().Single(t => t.IsVisible);
        }

        /// <summary>
        /// Same path as the one StartTests writes to: Mod_, the package id, then _NarutoMod.xml, in
        /// the config folder.
        /// </summary>
        static string SettingsFile => Path.Combine(Game.ConfigDir, "Mod_" + GameHost.mod.PackageId + "_NarutoMod.xml");

        [Fact]
        public void J_ModSettingsPage_tick_and_close_writes_settings_and_reapplies_ai_workers()
        {
            Game.Start();
            var mod = LoadedModManager.GetMod<NarutoMod>();
            var page = new Dialog_ModSettings(mod);
            Find.WindowStack.Add(page);
            Assert.Contains(Draw(page.WindowOnGUI), d => d.text == "Naruto Mod");
            // Ticks small UI mode and picks Off for the AI; the Fireball worker is still set right
            // after, so the choice only takes effect when the page closes.
            Click(page.WindowOnGUI, d => d.text == "WN.SmallUIMode".Translate());
            Click(page.WindowOnGUI, d => d.text == "Off");
            Assert.NotNull(WN_DefOfAbilityTiers.WN_Fireball_Tier1.aiAbilityWorker);
            Click(page.WindowOnGUI, d => d.text == "CloseButton");
            // Closing applied AI mode Off, which drops the tier's AI worker, and wrote the ticked
            // setting to disk.
            Assert.Null(WN_DefOfAbilityTiers.WN_Fireball_Tier1.aiAbilityWorker);
            Assert.Contains("<smallUIMode>True</smallUIMode>", File.ReadAllText(SettingsFile));
            // Static settings outlive the test, so they are set back to the defaults and written
            // again.
            NarutoModSettings.smallUIMode = false;
            NarutoModSettings.AIMode = AIMode.Normal;
            mod.WriteSettings();
        }

        [Fact]
        public void J_ITabNinja_shows_classes_trees_icons_level_and_xp()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var ability = Game.Learn(pawn, WN_DefOf.WN_FlameTrick);
            Game.Learn(pawn, DefDatabase<AbilityDef>.GetNamed("WN_Fireball"));
            ability.abilityClass.UnlockedTrees.Add(WN_DefOf.WN_NinjutsuFire);
            ability.abilityClass.GainXP(1500);
            var tab = OpenTab(pawn);
            // The returned frame is the one drawn after the Ninjutsu tab was clicked.
            var drawn = Click(tab.DoTabGUI, d => d.text == "Ninjutsu");
            Assert.Equal(new[] { "Ninjutsu", "Genjutsu", "Taijutsu", "Clan" }, drawn.Where(d => d.kind == "Tab").Select(d => d.text));
            // The first tab, Ninjutsu, is drawn as selected.
            Assert.True(drawn.First(d => d.kind == "Tab").on);
            Assert.Equal(6, drawn.Count(d => d.kind == "Texture" && d.rect.width == 200));
            var tip = drawn.Single(d => d.kind == "Tip" && d.text == ability.GetAbilityInfo(true));
            Assert.NotNull(ability.def.icon);
            var icons = drawn.Where(d => d.texture == ability.def.icon).Select(d => d.rect).ToList();
            // FlameTrick's icon is drawn at two distinct rects, the first starting at x 255.5; the
            // tooltip covers that first one.
            Assert.Equal((2, 255.5f), (icons.Distinct().Count(), icons[0].x));
            Assert.Equal(icons[0], tip.rect);
            Assert.Contains(drawn, d => d.texture == ContentFinder<Texture2D>.Get("UI/Icons/Passives/FireNinjutsuDamageBoost"));
            Assert.Contains(drawn, d => d.text == "Level 1");
            // The bar's text is the XP fraction: 500 / 2000 = 0.25.
            Assert.Contains(drawn, d => d.text == "XP: 500 / 2000");
            Assert.Contains(drawn, d => d.kind == "Bar" && d.text == "0.25");
        }

        [Fact]
        public void J_TaijutsuSpecialize_button_and_confirmation_grant_the_trait()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var comp = pawn.GetComp<CompAbilities>();
            comp.GetAbilityClass(WN_DefOf.WN_Taijutsu).SetLevel(5);
            comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu).SetLevel(5);
            var tab = OpenTab(pawn);
            Click(tab.DoTabGUI, d => d.text == "Taijutsu");
            int windows = Find.WindowStack.Windows.Count;
            string button = "WN.SpecializeTaijutsu".Translate();
            Click(tab.DoTabGUI, d => d.text == button);
            // With Ninjutsu also at 5 the button opens nothing, so the window count is unchanged.
            Assert.Equal(windows, Find.WindowStack.Windows.Count);
            // Lowering Ninjutsu to 4 lets the same button open a confirmation box.
            comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu).SetLevel(4);
            Click(tab.DoTabGUI, d => d.text == button);
            var dialog = (Dialog_MessageBox)Find.WindowStack.Windows.Last();
            // The frame after Confirm is expected to start with a record naming the pawn.
            Assert.Contains(pawn.LabelShort, Click(dialog.WindowOnGUI, d => d.text == "Confirm")[0].text);
            Assert.True(pawn.story.traits.HasTrait(WN_DefOf.WN_TaijutsuSpecialist));
            // Once specialised, the tab draws the specialised label.
            Assert.Contains(Draw(tab.DoTabGUI), d => d.text == "WN.SpecializedTaijutsu".Translate());
        }

        [Fact]
        public void J_PawnAbilitySettings_cog_opens_window_and_unticking_hides_the_gizmo()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var ability = Game.Learn(pawn, WN_DefOf.WN_Byakugan);
            // A freshly learned Byakugan shows up as a gizmo.
            Assert.Contains(pawn.GetGizmos(), g => g is CommandAbility c && c.Ability == ability);
            Click(OpenTab(pawn).DoTabGUI, d => d.kind == "ButtonImage");
            var window = (Window_UISettings)Find.WindowStack.Windows.Last();
            Assert.Same(pawn, window.pawn);
            // Deleted so the final Exists check proves closing the window wrote the file.
            File.Delete(SettingsFile);
            Click(window.WindowOnGUI, d => d.text == "Byakugan");
            // Unticking stores false for this ability in the pawn's UI data, and the gizmo
            // disappears at once.
            Assert.False(Pawn_ExposeData_Patch.GetUISettingsData(pawn).abilityStates[ability.def]);
            Assert.DoesNotContain(pawn.GetGizmos(), g => g is CommandAbility c && c.Ability == ability);
            Click(window.WindowOnGUI, d => d.text == "CloseButton");
            Assert.True(File.Exists(SettingsFile));
        }
    }
}
