using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Xunit;

namespace NarutoMod.Tests
{
    public class MeleeTests
    {
        static AbilityDef Def(string name) => DefDatabase<AbilityDef>.GetNamed(name);

        // Learns the ability at the tier index and switches it on with its gizmo.
        static Ability On(Pawn pawn, string name, int level = 0)
        {
            var ability = Game.Learn(pawn, Def(name), level);
            Game.Cast(pawn, ability.def);
            return ability;
        }

        // One swing of the pawn's own melee verb at the target, as the game's melee attack makes it.
        static void Hit(Pawn pawn, Thing target) => pawn.meleeVerbs.TryGetMeleeVerb(target).TryStartCastOn(target);

        static Thing Wall(IntVec3 cell) => GenSpawn.Spawn(DefDatabase<ThingDef>.GetNamed("Wall"), cell, Find.CurrentMap);
        static float[] Wounds(Pawn pawn, BodyPartRecord part = null) =>
            pawn.health.hediffSet.hediffs.OfType<Hediff_Injury>().Where(h => part == null || h.Part == part).Select(h => h.Severity).ToArray();
        static Mote_Animation[] Motes(AnimationDef def) => Find.CurrentMap.listerThings.AllThings.OfType<Mote_Animation>().Where(m => m.def == def).ToArray();

        // A wall next to the pawn, struck once with the named on-hit ability on; the fist alone takes 1 hit point.
        static Thing StrikeWall(string ability, int level = 0)
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            On(pawn, ability, level);
            var wall = Wall(pawn.Position + new IntVec3(1, 0, 0));
            Hit(pawn, wall);
            return wall;
        }

        [Fact]
        public void J_SwordOfKarasuOnHit_adds_18_burn_to_each_melee_hit()
        {
            Assert.Equal(100 - 1 - 18, StrikeWall("WN_SwordOfKarasuAbility").HitPoints);
            Assert.Empty(Patch_DamageInfosToApply.meleeDamages);
        }

        [Fact]
        public void J_AddFireOnHit_L1_adds_1_burn_L2_a_hit_animation_and_1_to_2()
        {
            Assert.Equal(100 - 1 - 1, StrikeWall("WN_AddFire").HitPoints);
            var wall = StrikeWall("WN_AddFire", 1);
            Assert.InRange(wall.HitPoints, 100 - 1 - 2, 100 - 1 - 1);
            Assert.Same(wall, Motes(DefDatabase<AnimationDef>.GetNamed("WN_FireAddHit")).Single().attachedTo);
        }

        [Fact]
        public void J_AddWindOnHit_L1_adds_1_cut_L2_2_to_3()
        {
            Assert.Equal(100 - 1 - 1, StrikeWall("WN_AddWind").HitPoints);
            Assert.InRange(StrikeWall("WN_AddWind", 1).HitPoints, 100 - 1 - 3, 100 - 1 - 2);
        }

        [Fact]
        public void J_LightningModeOnHit_each_hit_sets_off_a_50_EMP_blast_round_the_attacker()
        {
            var wall = StrikeWall("WN_LightningChakraMode");
            GameHost.Tick(2);
            Assert.Equal(100 - 1 - 50, wall.HitPoints);
        }

        [Fact]
        public void J_KagutsuchiOnHit_adds_10_burn_and_half_the_time_a_tracked_black_fire()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            On(pawn, "WN_Mangekyou");
            var power = (Ability_Kagutsuchi)On(pawn, "WN_Kagutsuchi");
            var wall = Wall(pawn.Position + new IntVec3(1, 0, 0));
            Rand.Seed = 10;
            Hit(pawn, wall);
            Assert.Equal(100 - 1 - 10, wall.HitPoints);
            Assert.Empty(power.blackFires);
            Rand.Seed = 1;
            Hit(pawn, wall);
            Assert.Equal(WN_DefOf.WN_BlackFire, power.blackFires.Single().def);
        }
    }
}
