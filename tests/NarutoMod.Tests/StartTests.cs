/*
 * Checks the mod's start-up state; the constructor runs Game.Start before each test, as xUnit
 * makes a new instance per test. It verifies that the mod object and its settings exist, that each
 * Harmony patch class in the mod's assembly has a patch applied under the NarutoMod owner, that
 * settings round-trip through the config file and fall back to defaults, that the DefOf fields
 * bind, and that derived tables such as custom fires, scroll lists, saved AI workers and gate
 * exclusions are built. Tests that change static settings put them back at the end, because
 * statics persist across tests.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    public class StartTests
    {
        public StartTests() => Game.Start();

        [Fact]
        public void J_ModStart_constructs_the_mod_and_applies_every_patch()
        {
            Assert.Single(GameHost.mods.OfType<global::NarutoMod.NarutoMod>());
            Assert.NotNull(global::NarutoMod.NarutoMod.settings);
            // Only types carrying the attribute directly count, since inherit is false.
            var patchClasses = typeof(WN_Utils).Assembly.GetTypes().Where(t => t.IsDefined(typeof(HarmonyPatch), false)).ToList();
            var applied = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
                .SelectMany(i => i.Prefixes.Concat(i.Postfixes).Concat(i.Transpilers)).Where(p => p.owner == "NarutoMod")
                .Select(p => p.PatchMethod.DeclaringType).ToList();
            // Except leaves patch classes that own no applied prefix, postfix or transpiler; an
            // empty result means every one was applied.
            Assert.Empty(patchClasses.Except(applied));
            // Start-up must not have logged any error.
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void J_SettingsData_saves_and_loads_the_mod_config()
        {
            var mod = LoadedModManager.GetMod<global::NarutoMod.NarutoMod>();
            NarutoModSettings.smallUIMode = true;
            NarutoModSettings.hideCombatAbilitiesWhenNotDrafted = false;
            NarutoModSettings.AIMode = AIMode.Hard;
            // Written with these values, then changed in memory, so the read below has to restore
            // them from the file.
            mod.WriteSettings();
            NarutoModSettings.smallUIMode = false;
            NarutoModSettings.AIMode = AIMode.Off;
            LoadedModManager.ReadModSettings<NarutoModSettings>(mod.Content.PackageId, "NarutoMod");
            Assert.True(NarutoModSettings.smallUIMode);
            Assert.False(NarutoModSettings.hideCombatAbilitiesWhenNotDrafted);
            Assert.Equal(AIMode.Hard, NarutoModSettings.AIMode);
            // A config without these keys gives the defaults back.
            File.WriteAllText(Path.Combine(Game.ConfigDir, "Mod_" + mod.Content.PackageId + "_NarutoMod.xml"), "<SettingsBlock><ModSettings /></SettingsBlock>");
            LoadedModManager.ReadModSettings<NarutoModSettings>(mod.Content.PackageId, "NarutoMod");
            Assert.True(NarutoModSettings.hideCombatAbilitiesWhenNotDrafted);
            Assert.Equal(AIMode.Normal, NarutoModSettings.AIMode);
            Assert.False(NarutoModSettings.smallUIMode);
            // Pushes the restored defaults back into the defs, such as the AI workers for Normal
            // mode.
            WN_Utils.ApplySettings();
        }

        [Fact]
        public void J_DefBinding_every_field_gets_its_def()
        {
            var fields = typeof(WN_DefOf).GetFields().Concat(typeof(WN_DefOfAbilityTiers).GetFields());
            // Any null field is a def left unbound; the field names are collected so a failure
            // shows which.
            Assert.Empty(fields.Where(f => f.GetValue(null) == null).Select(f => f.Name));
            Assert.Equal("WN_Byakugan", WN_DefOf.WN_ByakuganGene.defName);
            // The gene field binds to a different def even though it shares the ability's name.
            Assert.NotSame((Def)WN_DefOf.WN_Byakugan, WN_DefOf.WN_ByakuganGene);
        }

        [Fact]
        public void J_DefIndex_lists_fires_scrolls_trade_goods_and_ai_workers()
        {
            Assert.Contains(WN_DefOf.WN_BlackFire, WN_Utils.customFires);
            Assert.Contains(WN_DefOf.WN_NinjutsuScroll, WN_Utils.scrollDefs);
            Assert.Contains(WN_DefOf.WN_Headband, WN_Utils.tradeableItems);
            // savedAIWorkers keeps each tier's original worker type so ApplySettings can restore
            // it after clearing it.
            Assert.Equal(typeof(AIAbilityWorker), WN_Utils.savedAIWorkers[WN_DefOfAbilityTiers.WN_Fireball_Tier1]);
            // Both animal-handling stat descriptions get the insect tame line appended after a
            // newline.
            Assert.EndsWith("\n" + "WN.BugHostInsectTameChance".Translate(), StatDefOf.TameAnimalChance.description);
            Assert.EndsWith("\n" + "WN.BugHostInsectTameChance".Translate(), StatDefOf.TrainAnimalChance.description);
        }

        [Fact]
        public void J_GateExclusions_block_ninjutsu_and_genjutsu_tiers_only()
        {
            // Tiers 4, 5 and 6 of the Eight Inner Gates.
            var gates = new[] { WN_DefOf.WN_EightInnerGates_Tier4, WN_DefOf.WN_EightInnerGates_Tier5, WN_DefOf.WN_EightInnerGates_Tier6 };
            Assert.Equal(gates, WN_DefOfAbilityTiers.WN_Fireball_Tier2.cannotBeActiveWithHediffs);
            Assert.Equal(gates, WN_DefOfAbilityTiers.WN_Daze_Tier1.cannotBeActiveWithHediffs);
            // A Taijutsu tier such as Kick gets no exclusion list at all: null, not an empty one.
            Assert.Null(WN_DefOfAbilityTiers.WN_Kick_Tier1.cannotBeActiveWithHediffs);
        }

        [Fact]
        public void J_UndraftedVisibility_follows_the_settings_checkbox()
        {
            NarutoModSettings.hideCombatAbilitiesWhenNotDrafted = true;
            Assert.Contains(WN_DefOf.WN_FlameTrick, WN_Utils.abilitiesDontShowWhenNonDrafted);
            Assert.DoesNotContain(WN_DefOf.WN_Byakugan, WN_Utils.abilitiesDontShowWhenNonDrafted);
            var pos = UnityEngine.Vector2.zero;
            // The test expects the hide checkbox at (10, 60) in a 300-wide listing; each
            // MainSettings call toggles it once.
            Widgets.click = new UnityEngine.Vector2(10, 60);
            Window_UISettings.MainSettings(300, ref pos);
            Assert.False(NarutoModSettings.hideCombatAbilitiesWhenNotDrafted);
            // Toggling the setting recomputes showWhenNotDrafted for abilities in the hide list.
            Assert.True(WN_DefOf.WN_FlameTrick.showWhenNotDrafted);
            pos = UnityEngine.Vector2.zero;
            Widgets.click = new UnityEngine.Vector2(10, 60);
            Window_UISettings.MainSettings(300, ref pos);
            Assert.True(NarutoModSettings.hideCombatAbilitiesWhenNotDrafted);
            Assert.False(WN_DefOf.WN_FlameTrick.showWhenNotDrafted);
            // Byakugan is not in the hide list, so it stays visible either way.
            Assert.True(WN_DefOf.WN_Byakugan.showWhenNotDrafted);
        }

        [Fact]
        public void J_AIDifficulty_clears_and_restores_the_tier_workers()
        {
            // Kai tier 1 has a worker on Normal and above; Combo tier 2 gets one only on Hard.
            var normal = WN_DefOfAbilityTiers.WN_Kai_Tier1;
            var hard = WN_DefOfAbilityTiers.WN_Combo_Tier2;
            NarutoModSettings.AIMode = AIMode.Off;
            WN_Utils.ApplySettings();
            Assert.Null(normal.aiAbilityWorker);
            Assert.Null(hard.aiAbilityWorker);
            NarutoModSettings.AIMode = AIMode.Normal;
            WN_Utils.ApplySettings();
            Assert.NotNull(normal.aiAbilityWorker);
            Assert.Null(hard.aiAbilityWorker);
            NarutoModSettings.AIMode = AIMode.Hard;
            WN_Utils.ApplySettings();
            Assert.NotNull(hard.aiAbilityWorker);
            // Normal is restored so later tests see the default workers.
            NarutoModSettings.AIMode = AIMode.Normal;
            WN_Utils.ApplySettings();
        }

        [Fact]
        public void J_DungeonLoot_adds_the_item_to_the_ancient_room_loot()
        {
            var table = (ThingSetMaker_RandomOption)ThingSetMakerDefOf.MapGen_AncientComplexRoomLoot_Default.root;
            // The table holds exactly one option, weighted by the scroll's
            // ancientDungeonSpawnChance.
            var option = Assert.Single(table.options);
            Assert.Equal(WN_DefOf.WN_NinjutsuScroll.GetModExtension<ThingExtension>().ancientDungeonSpawnChance, option.weight);
            var loot = Assert.Single(table.Generate());
            Assert.Same(WN_DefOf.WN_NinjutsuScroll, loot.def);
            // Each roll gives a stack of 1 or 2 scrolls.
            Assert.InRange(loot.stackCount, 1, 2);
        }
    }
}
