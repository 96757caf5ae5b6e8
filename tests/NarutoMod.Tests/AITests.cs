/*
 * Checks the mod's weather-dependent chakra stats, the mood thoughts tied to class level, and the
 * hostile, duty, flee and tend AI, each time on a game freshly built by Game.NewGame. Time moves
 * only through GameHost.Tick, and results are read from ability fields such as lastActivatedTick,
 * which holds -99999 until the first cast. The AI mode is static state in NarutoModSettings: a
 * test may switch it, followed by ApplySettings, and Dispose restores Normal after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Xunit;

namespace NarutoMod.Tests
{
    /// <summary>
    /// xUnit creates one instance per test and disposes it afterwards, so the AI mode a test sets
    /// never carries over into the next test.
    /// </summary>
    public class AITests : IDisposable
    {
        /// <summary>
        /// Shorthand for looking up an ability def by its defName.
        /// </summary>
        static AbilityDef Def(string name) => DefDatabase<AbilityDef>.GetNamed(name);

        public void Dispose()
        {
            // Every mode change in this class is followed by ApplySettings, and the reset is no
            // exception.
            NarutoModSettings.AIMode = AIMode.Normal;
            WN_Utils.ApplySettings();
        }

        /// <summary>
        /// The AI tests call this right after NewGame and before spawning the enemy, so the enemy's
        /// first 60-tick window already runs under Hard.
        /// </summary>
        static void HardAI()
        {
            NarutoModSettings.AIMode = AIMode.Hard;
            WN_Utils.ApplySettings();
        }

        // The stat on a colonist without, then with the tree unlocked, under the given weather.
        static (float, float) Stat(StatDef stat, AbilityTreeDef tree, string weather)
        {
            var pawn = Game.Colonist();
            // The weather field is set before the first reading, so both readings use the same
            // weather and differ only in the tree unlock.
            pawn.Map.weatherManager.curWeather = DefDatabase<WeatherDef>.GetNamed(weather);
            float before = pawn.GetStatValue(stat);
            var abilityClass = pawn.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Ninjutsu);
            // Both the class flag and the tree entry are set before the second reading.
            abilityClass.Unlocked = true;
            abilityClass.UnlockedTrees.Add(tree);
            return (before, pawn.GetStatValue(stat));
        }

        [Fact]
        public void J_StatFire_a_fire_within_10_cells_adds_02_for_the_fire_tree()
        {
            var map = Game.NewGame();
            // A fire 11 cells away lies outside the range, so both readings in the next assert
            // stay at 1.
            GenSpawn.Spawn(ThingDefOf.Fire, Game.Colonist().Position + new IntVec3(0, 0, 11), map);
            Assert.Equal((1f, 1f), Stat(WN_DefOf.WN_ChakraDamageMultiplier, WN_DefOf.WN_NinjutsuFire, "Clear"));
            GenSpawn.Spawn(ThingDefOf.Fire, Game.Colonist().Position + new IntVec3(0, 0, 10), map);
            // A second fire at exactly 10 cells raises the stat to 1.2, so the 10-cell bound is
            // inclusive. The colonist still has the fire tree that Stat unlocked.
            Assert.Equal(1.2f, Game.Colonist().GetStatValue(WN_DefOf.WN_ChakraDamageMultiplier), 3);
            // The first stat part gives the translated fire-tree text as its explanation line.
            Assert.Equal("WN.FireTreeBoost".Translate(), WN_DefOf.WN_ChakraDamageMultiplier.parts[0].ExplanationPart(StatRequest.For(Game.Colonist())));
        }

        [Fact]
        public void J_StatWater_rain_takes_02_off_chakra_usage_for_the_water_tree()
        {
            Game.NewGame();
            Assert.Equal((1f, 1f), Stat(WN_DefOf.WN_ChakraUsageMultiplier, WN_DefOf.WN_NinjutsuWater, "Clear"));
            // Rain brings usage down to 0.8, and the weather stays on Rain for the cast below.
            Assert.Equal(0.8f, Stat(WN_DefOf.WN_ChakraUsageMultiplier, WN_DefOf.WN_NinjutsuWater, "Rain").Item2, 3);
            var bullet = Game.Learn(Game.Colonist(), Def("WN_WaterBullet"));
            Game.Cast(Game.Colonist(), bullet.def, new IntVec3(20, 0, 20));
            // The cast spends 16 of the 100 energy, under the rain multiplier and the unlocked
            // water tree left by the previous Stat call.
            Assert.Equal(100f - 16f, bullet.abilityResource.energy, 3);
        }

        [Fact]
        public void J_StatWind_clear_weather_takes_01_off_cast_time_for_the_wind_tree()
        {
            Game.NewGame();
            Assert.Equal((1f, 1f), Stat(WN_DefOf.WN_ChakraCastTimeMultiplier, WN_DefOf.WN_NinjutsuWind, "Rain"));
            // The weather stays on Clear from this call, so the cast below runs with the 0.9
            // multiplier.
            Assert.Equal(0.9f, Stat(WN_DefOf.WN_ChakraCastTimeMultiplier, WN_DefOf.WN_NinjutsuWind, "Clear").Item2, 3);
            var slash = Game.Learn(Game.Colonist(), Def("WN_WindSlash"));
            Game.Cast(Game.Colonist(), slash.def);
            // After 26 ticks the cast has not gone off yet. It lands on the 27th tick, when
            // lastActivatedTick becomes the current game tick.
            GameHost.Tick(26);
            Assert.Equal(-99999, slash.lastActivatedTick);
            GameHost.Tick(1);
            Assert.Equal(Find.TickManager.TicksGame, slash.lastActivatedTick);
        }

        [Fact]
        public void J_StatLightning_a_thunderstorm_takes_025_off_cooldown_for_the_lightning_tree()
        {
            Game.NewGame();
            Assert.Equal((1f, 1f), Stat(WN_DefOf.WN_ChakraSkillCooldown, WN_DefOf.WN_NinjutsuLightning, "Rain"));
            // The thunderstorm lowers cooldown to 0.75 and stays in force for the charge check
            // below.
            Assert.Equal(0.75f, Stat(WN_DefOf.WN_ChakraSkillCooldown, WN_DefOf.WN_NinjutsuLightning, "RainyThunderstorm").Item2, 3);
            var chidori = Game.Learn(Game.Colonist(), Def("WN_ChidoriCurrent"));
            Game.Cast(Game.Colonist(), chidori.def);
            // The charge is still gone 449 ticks after the cast and comes back on tick 450.
            GameHost.Tick(449);
            Assert.False(chidori.HasCharge);
            GameHost.Tick(1);
            Assert.True(chidori.HasCharge);
        }

        // The level thought's stage (null: none) at class levels 5, 6, 14 and 15, and at 15 with the class locked.
        static int?[] LevelThought(string def, string thought)
        {
            // Each call starts its own game, so the three thought tests do not share a colonist.
            Game.NewGame();
            var pawn = Game.Colonist();
            var abilityClass = pawn.GetComp<CompAbilities>().GetAbilityClass(DefDatabase<AbilityClassDef>.GetNamed(def));
            abilityClass.Unlocked = true;
            // Gathers the pawn's current situational thoughts and returns the stage of the one
            // with the given defName. SingleOrDefault gives null when the thought is absent.
            int? Stage()
            {
                var thoughts = new List<Thought_Situational>();
                pawn.needs.mood.thoughts.situational.AppendMoodThoughts(thoughts);
                return thoughts.SingleOrDefault(t => t.def.defName == thought)?.CurStageIndex;
            }
            // Select is lazy, and ToList runs it here, so each SetLevel happens right before its
            // own reading. This must run before the class is locked on the next line.
            var stages = new[] { 5, 6, 14, 15 }.Select(level => { abilityClass.SetLevel(level); return Stage(); }).ToList();
            abilityClass.Unlocked = false;
            // The fifth entry is read while still at level 15 but with the class locked.
            stages.Add(Stage());
            return stages.ToArray();
        }

        /// <summary>
        /// Expected: no thought at level 5, stage 0 at 6 and still at 14, stage 1 at 15, and none
        /// once the class is locked.
        /// </summary>
        [Fact]
        public void J_ThoughtGenjutsu_stage_0_from_level_6_and_stage_1_from_15() =>
            Assert.Equal(new int?[] { null, 0, 0, 1, null }, LevelThought("WN_Genjutsu", "WN_GenjutsuLevel"));

        [Fact]
        public void J_ThoughtNinjutsu_stage_0_from_level_6_and_stage_1_from_15() =>
            Assert.Equal(new int?[] { null, 0, 0, 1, null }, LevelThought("WN_Ninjutsu", "WN_NinjutsuLevel"));

        [Fact]
        public void J_ThoughtTaijutsu_stage_0_from_level_6_and_stage_1_from_15() =>
            Assert.Equal(new int?[] { null, 0, 0, 1, null }, LevelThought("WN_Taijutsu", "WN_TaijutsuLevel"));

        // Ability_Kai is not in the build yet: the hostile casts the plain ability through the tier's worker.
        [Fact]
        public void J_AIKai_a_hostile_casts_kai_on_itself_only_in_a_mental_state()
        {
            // Passing true to Spawn makes the pawn hostile; this test and the AI tests below use
            // that flag for the enemy.
            Game.NewGame();
            var enemy = Game.Spawn(new IntVec3(30, 0, 30), true);
            var kai = Game.Learn(enemy, Def("WN_Kai"));
            GameHost.Tick(60);
            // The first 60 ticks pass without a cast, because the enemy is not yet in a mental
            // state.
            Assert.Equal(-99999, kai.lastActivatedTick);
            enemy.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.PanicFlee);
            GameHost.Tick(60);
            // Once panic sets in, the cast is expected on tick 120, the end of the second wait,
            // and it targets the caster itself.
            Assert.Equal(120, kai.lastActivatedTick);
            Assert.Same(enemy, kai.curTarget.Thing);
        }

        // Ability_ChidoriCurrent is not in the build yet: the hostile casts the plain ability through the tier's worker.
        [Fact]
        public void J_AIChidoriCurrent_a_hostile_casts_it_when_a_colonist_is_in_its_4x4_square()
        {
            Game.NewGame();
            var enemy = Game.Spawn(new IntVec3(10, 0, 12), true);
            var chidori = Game.Learn(enemy, Def("WN_ChidoriCurrent"));
            GameHost.Tick(60);
            Assert.Equal(-99999, chidori.lastActivatedTick);
            // Moving the enemy one cell, from z 12 to z 11, is what brings a colonist into the
            // square and triggers the cast.
            enemy.Position = new IntVec3(10, 0, 11);
            GameHost.Tick(60);
            Assert.Equal(120, chidori.lastActivatedTick);
            Assert.Same(enemy, chidori.curTarget.Thing);
        }

        // Ability_MajesticFlameDestroyer is not in the build yet: the hostile casts the plain ability through the tier's worker.
        [Fact]
        public void J_AIFlameCone_a_hostile_aims_at_a_colonist_in_range_unless_an_ally_stands_in_the_cone()
        {
            Game.NewGame();
            HardAI();
            var enemy = Game.Spawn(new IntVec3(3, 0, 16), true);
            // This ally stands in the cone toward the colonists, so the first window passes
            // without a cast.
            var ally = Game.Spawn(new IntVec3(7, 0, 13), true);
            var flame = Game.Learn(enemy, Def("WN_MajesticFlameDestroyer"));
            GameHost.Tick(60);
            Assert.Equal(-99999, flame.lastActivatedTick);
            // Once the ally is moved to (3, 0, 20), out of the cone, the enemy aims at colonist 0.
            ally.Position = new IntVec3(3, 0, 20);
            GameHost.Tick(60);
            Assert.Equal(120, flame.lastActivatedTick);
            Assert.Same(Game.Colonist(0), flame.curTarget.Thing);
        }

        [Fact]
        public void J_AIPalms_a_hostile_strikes_when_two_colonists_are_within_the_radius()
        {
            Game.NewGame();
            HardAI();
            var enemy = Game.Spawn(new IntVec3(12, 0, 15), true);
            var palms = Game.Learn(enemy, Def("WN_SixtyFourPalms"));
            GameHost.Tick(60);
            Assert.False(palms.Active);
            // At z 15 fewer than two colonists are in range. One cell closer, the strike goes off
            // and all three colonists end up stunned.
            enemy.Position = new IntVec3(12, 0, 14);
            GameHost.Tick(60);
            Assert.True(palms.Active);
            Assert.All(new[] { 0, 1, 2 }, i => Assert.True(Game.Colonist(i).stances.stunner.Stunned));
        }

        [Fact]
        public void J_AIBreach_a_hostile_throws_rocks_at_a_wall_not_at_colonists()
        {
            var map = Game.NewGame();
            HardAI();
            var enemy = Game.Spawn(new IntVec3(30, 0, 30), true);
            var rock = Game.Learn(enemy, Def("WN_RockThrow"));
            GameHost.Tick(60);
            Assert.Equal(-99999, rock.lastActivatedTick);
            // No colonist is targeted in the first window. A wall spawned afterwards becomes the
            // rock's target.
            var wall = GenSpawn.Spawn(ThingDefOf.Wall, new IntVec3(20, 0, 20), map);
            GameHost.Tick(60);
            Assert.Same(wall, rock.curTarget.Thing);
        }

        [Fact]
        public void J_AIDifficulty_with_the_ai_off_a_raider_casts_nothing()
        {
            Game.NewGame();
            NarutoModSettings.AIMode = AIMode.Off;
            WN_Utils.ApplySettings();
            var enemy = Game.Spawn(new IntVec3(12, 0, 14), true);
            var trick = Game.Learn(enemy, Def("WN_FlameTrick"));
            // The palms ability is learned with the extra argument 1. Even so, neither ability
            // fires over 120 ticks while the AI is off.
            var palms = Game.Learn(enemy, Def("WN_SixtyFourPalms"), 1);
            GameHost.Tick(120);
            Assert.Equal(-99999, trick.lastActivatedTick);
            Assert.False(palms.Active);
        }

        [Fact]
        public void J_FightAuto_the_assault_duty_sends_a_gunman_to_a_spot_in_range_of_the_nearest_colonist()
        {
            Game.NewGame();
            var enemy = Game.Spawn(new IntVec3(45, 0, 45), true);
            // The revolver gives the enemy a ranged weapon, so the duty sends it to a cell within
            // range instead of straight to the target.
            enemy.equipment.AddEquipment((ThingWithComps)ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("Gun_Revolver")));
            // The duty's think node is asked for a job directly, with default issue parameters,
            // and records colonist 2 as the enemy target.
            var job = WN_DefOf.WN_AssaultThings.thinkNode.TryIssueJobPackage(enemy, default).Job;
            Assert.Same(Game.Colonist(2), enemy.mindState.enemyTarget);
            Assert.Equal(JobDefOf.Goto, job.def);
            Assert.InRange(job.targetA.Cell.DistanceTo(Game.Colonist(2).Position), 0f, 25.9f);
        }

        [Fact]
        public void J_Flee_in_the_flee_state_a_raider_runs_for_the_map_edge_and_a_colonist_away()
        {
            Game.NewGame();
            var root = DefDatabase<ThinkTreeDef>.GetNamed("WN_FleeMentalState").thinkRoot;
            var enemy = Game.Spawn(new IntVec3(35, 0, 30), true);
            // Outside the flee state the tree gives no valid job.
            Assert.False(root.TryIssueJobPackage(enemy, default).IsValid);
            enemy.mindState.mentalStateHandler.TryStartMentalState(WN_DefOf.WN_Flee);
            var job = root.TryIssueJobPackage(enemy, default).Job;
            // The hostile gets a Flee job to (49, 0, 30), on its own row, and leaves the map on
            // arrival.
            Assert.Equal((JobDefOf.Flee, new IntVec3(49, 0, 30), true), (job.def, job.targetA.Cell, job.exitMapOnArrival));
            var pawn = Game.Colonist();
            pawn.mindState.mentalStateHandler.TryStartMentalState(WN_DefOf.WN_Flee);
            job = root.TryIssueJobPackage(pawn, default).Job;
            // A colonist in the same state also flees, but stays on the map, moves to a different
            // cell, and does not target itself as targetB.
            Assert.Equal((JobDefOf.Flee, false), (job.def, job.exitMapOnArrival));
            Assert.NotEqual(pawn.Position, job.targetA.Cell);
            Assert.NotSame(pawn, job.targetB.Thing);
        }

        [Fact]
        public void J_Tend_the_slug_tends_an_injured_colonist_once_in_bed()
        {
            var map = Game.NewGame();
            var patient = Game.Colonist(1);
            patient.TakeDamage(new DamageInfo(DamageDefOf.Cut, 5f));
            // The patient has a 5-point cut but is not in bed, so the slug tree gives colonist 0
            // no job.
            Assert.Null(WN_DefOf.WN_Slug.thinkRoot.TryIssueJobPackage(Game.Colonist(), default).Job);
            GenSpawn.Spawn(DefDatabase<ThingDef>.GetNamed("Bed"), patient.Position, map);
            // The posture is set by hand, with no job to lie down, so the bed and the posture are
            // the only changes between the two queries.
            patient.jobs.posture = PawnPosture.LayingInBed;
            var job = WN_DefOf.WN_Slug.thinkRoot.TryIssueJobPackage(Game.Colonist(), default).Job;
            Assert.Equal((JobDefOf.TendPatient, patient), (job.def, job.targetA.Thing));
        }
    }
}
