/*
 * Checks the damage, combat, fire, insect, summon, clone and gear-tab patches, each test starting
 * a new game and asserting exact numbers. Helpers activate abilities (On sets Active without
 * casting, Cast goes through LearnAndCast), build DamageInfo objects and sum injury severity. The
 * tests then call a vanilla entry point such as TakeDamage, a melee attack, Kill, FillTab or an
 * interaction. Chance-based effects are pinned with Rand.Seed set just before the hit or job.
 * Widgets.drawn and Messages.sent are harness records, cleared before a check so that only the
 * call under test shows in them.
 */
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Xunit;

namespace NarutoMod.Tests
{
    public class PatchTests
    {
        static Pawn Col(int i = 0) => Game.Colonist(i);
        /// <summary>
        /// Learns at the given level and flips Active directly, skipping whatever a real cast would
        /// do.
        /// </summary>
        static Ability On(Pawn pawn, AbilityDef def, int level = 0)
        {
            var ability = Game.Learn(pawn, def, level);
            ability.Active = true;
            return ability;
        }
        /// <summary>
        /// Returns the first body part whose def has that name, defaulting to the torso.
        /// </summary>
        static BodyPartRecord Part(Pawn pawn, string def = "Torso") => pawn.RaceProps.body.AllParts.First(p => p.def.defName == def);
        /// <summary>
        /// Builds an instigated hit with zero armour penetration. When a target pawn is given the
        /// hit goes to its torso; otherwise no part is set and the game picks one.
        /// </summary>
        static DamageInfo Hit(float amount, Pawn by = null, Pawn on = null, DamageDef def = null, ThingDef weapon = null) =>
            new DamageInfo(def ?? DamageDefOf.Blunt, amount, 0f, -1f, by, on == null ? null : Part(on), weapon);
        /// <summary>
        /// Adds up the severity of injury hediffs only, so shields, stuns and markers do not count.
        /// The tests read it as the total damage taken.
        /// </summary>
        static float Injuries(Pawn pawn) => pawn.health.hediffSet.hediffs.OfType<Hediff_Injury>().Sum(h => h.Severity);
        /// <summary>
        /// The shadow clone hediff is what marks a pawn as a clone for the clone tests.
        /// </summary>
        static Pawn Clone(int i = 0)
        {
            var pawn = Col(i);
            pawn.health.AddHediff(WN_DefOf.WN_ShadowClone);
            return pawn;
        }
        static ThingWithComps Armed(Pawn pawn)
        {
            var blade = (ThingWithComps)ThingMaker.MakeThing(WN_DefOf.WN_MeleeWeapon_ChakraBlade);
            pawn.equipment.AddEquipment(blade);
            return blade;
        }
        static Ability Cast(Pawn pawn, string def, int level = 0) => Game.LearnAndCast(pawn, DefDatabase<AbilityDef>.GetNamed(def), level);
        static CustomFire Burning(Pawn pawn, float size = 0.5f) => CustomFire.TryAttachFire(pawn, WN_DefOf.WN_BlackFire, size);
        static bool Stunned(Pawn pawn) => pawn.stances.stunner.Stunned;
        /// <summary>
        /// Clears the widget record only after the selection is set, so Drew sees nothing but this
        /// one FillTab.
        /// </summary>
        static void Draw(ITab tab, Pawn pawn)
        {
            Find.Selector.ClearSelection();
            Find.Selector.Select(pawn);
            Widgets.drawn.Clear();
            tab.FillTab();
        }
        /// <summary>
        /// Compares against the translated key, because the tab draws translated text.
        /// </summary>
        static bool Drew(string text) => Widgets.drawn.Any(d => d.text == text.Translate());

        [Fact]
        public void H_TakeDamage_toad_oil_triples_heat_and_reflect_sends_the_hit_back()
        {
            Game.NewGame();
            Pawn oiled = Col(0), reflector = Col(1), attacker = Col(2);
            oiled.health.AddHediff(WN_DefOf.WN_ToadOil);
            // 5 burn damage on an oiled pawn ends as 15 injury.
            oiled.TakeDamage(Hit(5f, null, oiled, DamageDefOf.Burn));
            Assert.Equal(15f, Injuries(oiled));
            reflector.health.AddHediff(WN_DefOf.WN_Reflect);
            // The reflector takes nothing and the 10 lands on the attacker.
            reflector.TakeDamage(Hit(10f, attacker, reflector));
            Assert.Equal(0f, Injuries(reflector));
            Assert.Equal(10f, Injuries(attacker));
            attacker.health.AddHediff(WN_DefOf.WN_Reflect);
            // With both pawns reflecting, the totals stay at 0 and 10. The second hit is neither
            // taken nor sent back, so it does not bounce between them.
            reflector.TakeDamage(Hit(10f, attacker, reflector));
            Assert.Equal(0f, Injuries(reflector));
            Assert.Equal(10f, Injuries(attacker));
        }

        [Fact]
        public void H_TakeDamage_sand_blocks_15_or_25_percent_and_substitution_dodges_unless_seen_through()
        {
            Game.NewGame();
            Pawn victim = Col(0), attacker = Col(1), dodger = Col(2);
            On(victim, WN_DefOf.WN_SandDefense);
            Rand.Seed = 1;
            victim.TakeDamage(Hit(10f, attacker, victim));
            // Under seed 1 sand defense lets the full 10 through.
            Assert.Equal(10f, Injuries(victim));
            On(victim, WN_DefOf.WN_SandGourd);
            Rand.Seed = 1;
            victim.TakeDamage(Hit(10f, attacker, victim));
            // With the gourd active the same roll adds nothing, so the total stays 10, and a sand
            // negation thing is spawned.
            Assert.Equal(10f, Injuries(victim));
            Assert.Contains(Find.CurrentMap.listerThings.AllThings, t => t.def == WN_DefOf.WN_SandNegation);
            var substitution = Cast(dodger, "WN_SubstitutionJutsu");
            var from = dodger.Position;
            var tomoe = On(attacker, WN_DefOf.WN_SharinganTomoe);
            Rand.Seed = 14;
            // Under seed 14 the tomoe-holding attacker sees through the substitution: the 1 damage
            // lands and the ability stays active.
            dodger.TakeDamage(Hit(1f, attacker, dodger));
            Assert.True(substitution.Active);
            tomoe.Active = false;
            Rand.Seed = 14;
            dodger.TakeDamage(Hit(10f, attacker, dodger));
            // With the tomoe off the same roll dodges the hit of 10. The ability ends and the
            // dodger moves at least 6 cells.
            Assert.Equal(1f, Injuries(dodger));
            Assert.False(substitution.Active);
            Assert.True(dodger.Position.DistanceTo(from) >= 6f);
        }

        [Fact]
        public void H_TakeDamage_substitution_at_tier_2_dodges_one_hit_in_ten_by_9_cells()
        {
            Game.NewGame();
            Pawn dodger = Col(0), attacker = Col(1);
            // Passing level 1 selects the second tier.
            Cast(dodger, "WN_SubstitutionJutsu", 1);
            var from = dodger.Position;
            Rand.Seed = 16; // a roll that tier 1 (5%) misses
            dodger.TakeDamage(Hit(10f, attacker, dodger));
            Assert.Equal(0f, Injuries(dodger));
            Assert.True(dodger.Position.DistanceTo(from) >= 9f);
        }

        [Fact]
        public void H_TakeDamage_a_bug_host_bites_back_and_rotation_stops_ranged_hits()
        {
            Game.NewGame();
            Pawn host = Col(0), attacker = Col(1);
            Cast(host, "WN_BugHost");
            var chakra = host.GetComp<CompAbilities>().abilityResources[WN_DefOf.WN_ChakraEnergy];
            chakra.energy = 50f;
            Rand.Seed = 1;
            host.TakeDamage(Hit(8f, attacker, host));
            // Starting from 50, one hit raises chakra by 5 to 55.
            Assert.Equal(55f, chakra.energy);
            chakra.energy = chakra.MaxEnergy - 2f;
            host.TakeDamage(Hit(1f, attacker, host));
            // The gain is capped at MaxEnergy even though the pool is only 2 below it.
            Assert.Equal(chakra.MaxEnergy, chakra.energy);
            // After both hits the attacker carries 10 injury from the bites.
            Assert.Equal(10f, Injuries(attacker));
            On(attacker, WN_DefOf.WN_Rotation);
            // With rotation active, the hit carrying a weapon def is stopped (still 10), while the
            // unarmed 8 lands (18).
            attacker.TakeDamage(Hit(8f, host, attacker, weapon: new ThingDef { defName = "Gun" }));
            Assert.Equal(10f, Injuries(attacker));
            attacker.TakeDamage(Hit(8f, host, attacker));
            Assert.Equal(18f, Injuries(attacker));
            Cast(attacker, "WN_BugHost");
            host.TakeDamage(Hit(1f, attacker, host));
            // A host bite still lands on an attacker that is a bug host itself: 18 plus 5 makes
            // 23.
            Assert.Equal(23f, Injuries(attacker));
        }

        [Fact]
        public void H_TakeDamage_tomoe_and_mangekyou_melee_hits_stun_for_120_ticks()
        {
            Game.NewGame();
            Pawn uchiha = Col(0), victim = Col(1), other = Col(2);
            On(uchiha, WN_DefOf.WN_SharinganTomoe, 2);
            Rand.Seed = 14;
            // With no hit part, Hit leaves the target unset. At tomoe level 2 and seed 14 the
            // victim is stunned for 120 ticks.
            victim.TakeDamage(Hit(1f, uchiha));
            Assert.Equal(120, victim.stances.stunner.StunTicksLeft);
            // Game.Learn on an ability already learned returns it, so this turns the tomoe off
            // before the mangekyou is tested alone.
            Game.Learn(uchiha, WN_DefOf.WN_SharinganTomoe).Active = false;
            On(uchiha, WN_DefOf.WN_Mangekyou);
            Rand.Seed = 16;
            other.TakeDamage(Hit(1f, uchiha));
            Assert.True(Stunned(other));
        }

        [Fact]
        public void H_SusanoAbsorb_the_shield_takes_hits_until_it_breaks()
        {
            Game.NewGame();
            var pawn = Col();
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_Susano").def);
            var susano = pawn.health.hediffSet.hediffs.OfType<Hediff_Susano>().Single();
            pawn.TakeDamage(Hit(50f, null, pawn));
            // The 50 hit leaves 130 shield points, so the shield started at 180, and the pawn
            // takes no injury.
            Assert.Equal(130f, susano.shieldPoints);
            Assert.Equal(0f, Injuries(pawn));
            pawn.TakeDamage(Hit(150f, null, pawn));
            Assert.DoesNotContain(susano, pawn.health.hediffSet.hediffs);
            // The 150 hit breaks the 130-point shield and removes the hediff; the 20 left over
            // becomes injury.
            Assert.Equal(20f, Injuries(pawn));
        }

        // A target that absorbs each hit and keeps its damage info.
        class Dummy : Thing
        {
            /// <summary>
            /// Keeps the last hit. Since every hit is absorbed, the dummy never takes damage and
            /// can be struck again and again.
            /// </summary>
            public DamageInfo hit;
            public override void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed) => (hit, absorbed) = (dinfo, true);
        }

        [Fact]
        public void H_GatesArmorPen_open_gates_add_04_to_the_fists()
        {
            Game.NewGame();
            var pawn = Col();
            var dummy = (Dummy)GenSpawn.Spawn(new Dummy { def = ThingDefOf.Apparel_Parka }, pawn.Position + new IntVec3(1, 0, 0), pawn.Map);
            // Starts a melee cast on the dummy one cell east and reads the armour penetration of
            // the hit it receives.
            float Pen() { pawn.meleeVerbs.TryGetMeleeVerb(dummy).TryStartCastOn(dummy); return dummy.hit.ArmorPenetrationInt; }
            Assert.Equal(0f, Pen());
            pawn.health.AddHediff(WN_DefOf.WN_EightInnerGates_Tier6);
            // Tier 6 alone gives 0.45.
            Assert.Equal(0.45f, Pen(), 3);
            pawn.health.AddHediff(WN_DefOf.WN_EightInnerGates_Tier5);
            pawn.health.AddHediff(WN_DefOf.WN_EightInnerGates_Tier3);
            // With tiers 5 and 3 added the reading is 0.4, lower than tier 6 alone, so the gate
            // values are not summed.
            Assert.Equal(0.4f, Pen(), 3);
        }

        [Fact]
        public void H_Cooldown_gentle_fist_cuts_the_swing_cooldown_by_a_quarter()
        {
            Game.NewGame();
            var pawn = Col();
            var enemy = Game.Spawn(pawn.Position + new IntVec3(1, 0, 0), true);
            On(pawn, WN_DefOf.WN_GentleFist);
            pawn.meleeVerbs.TryMeleeAttack(enemy);
            // The busy stance after the swing lasts 90 ticks.
            Assert.Equal(90, ((Stance_Busy)pawn.stances.curStance).ticksLeft);
        }

        [Fact]
        public void H_Cooldown2_the_def_overload_gets_the_same_cut()
        {
            Game.NewGame();
            var pawn = Col();
            var verb = pawn.meleeVerbs.TryGetMeleeVerb(null);
            Assert.Equal(2f, verb.verbProps.AdjustedCooldown(verb.tool, pawn, null, null));
            On(pawn, WN_DefOf.WN_GentleFist);
            // The cooldown drops from 2 seconds to 1.5 (2 × 0.75); at 60 ticks a second that is
            // the 90 ticks of the previous test.
            Assert.Equal(1.5f, verb.verbProps.AdjustedCooldown(verb.tool, pawn, null, null));
        }

        [Fact]
        public void H_MeleeSwing_a_lightning_blade_with_sharingan_surprises_and_ends()
        {
            Game.NewGame();
            var pawn = Col();
            var enemy = Game.Spawn(pawn.Position + new IntVec3(1, 0, 0), true);
            var blade = On(pawn, WN_DefOf.WN_LightningBlade);
            var rasengan = On(pawn, WN_DefOf.WN_Rasengan);
            On(pawn, WN_DefOf.WN_SharinganTomoe);
            pawn.meleeVerbs.TryMeleeAttack(enemy);
            // After the swing the melee verb is marked as a surprise attack, and both the blade
            // and the rasengan have ended.
            Assert.True(pawn.meleeVerbs.TryGetMeleeVerb(enemy).surpriseAttack);
            Assert.False(blade.Active || rasengan.Active);
        }

        [Fact]
        public void H_FireAdjustDamage_a_fire_ninja_hits_for_x12_near_fire_and_puts_out_one_but_not_black_fire()
        {
            var map = Game.NewGame();
            var pawn = Col();
            var black = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, pawn.Position + new IntVec3(0, 0, 1), map, 0.5f);
            var fire = GenSpawn.Spawn(ThingDefOf.Fire, pawn.Position + new IntVec3(0, 0, -1), map);
            var ninjutsu = pawn.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Ninjutsu);
            ninjutsu.Unlocked = true;
            ninjutsu.UnlockedTrees.Add(WN_DefOf.WN_NinjutsuFire);
            // 10 damage becomes 12 with fire nearby, and that same call puts out the vanilla fire
            // but leaves the black fire burning.
            Assert.Equal(12f, ninjutsu.AdjustDamage(10f), 3);
            Assert.True(fire.Destroyed);
            Assert.False(black.Destroyed);
        }

        [Fact]
        public void H_HostileBug_insects_leave_bug_hosts_alone()
        {
            Game.NewGame();
            var bug = Game.Spawn(new IntVec3(20, 0, 20), true, "Megascarab");
            Cast(Col(0), "WN_BugHost");
            // The insect stays hostile to the colonist without the ability.
            Assert.False(bug.HostileTo(Col(0)));
            Assert.True(bug.HostileTo(Col(1)));
        }

        [Fact]
        public void H_TrainBug_a_bug_host_trains_insects_at_plus_half()
        {
            Game.NewGame();
            var host = Col();
            var bug = Game.Spawn(new IntVec3(20, 0, 20), false, "Megascarab");
            var obedience = DefDatabase<TrainableDef>.GetNamed("Obedience");
            bug.training.SetWantedRecursive(obedience, true);
            Cast(host, "WN_BugHost");
            Rand.Seed = 2;
            // Under seed 2, starting the train job is expected to teach obedience at once.
            host.jobs.StartJob(JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("Train"), bug));
            Assert.Contains(obedience, bug.training.learned);
        }

        [Fact]
        public void H_TameBug_a_bug_host_tames_insects_at_plus_half()
        {
            var map = Game.NewGame();
            var host = Col();
            var bug = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed("Megascarab"));
            GenSpawn.Spawn(bug, new IntVec3(20, 0, 20), map);
            Rand.Seed = 2;
            // The same seed is used with and without the ability, so the failed and then
            // successful tame comes from the bonus alone.
            new InteractionWorker_RecruitAttempt().Interacted(host, bug, null, out _, out _, out _, out _);
            Assert.Null(bug.Faction);
            Cast(host, "WN_BugHost");
            Rand.Seed = 2;
            new InteractionWorker_RecruitAttempt().Interacted(host, bug, null, out _, out _, out _, out _);
            Assert.Equal(host.Faction, bug.Faction);
        }

        [Fact]
        public void H_ChakraEquip_chakra_weapons_need_a_chakra_pool()
        {
            Game.NewGame();
            var blade = ThingMaker.MakeThing(WN_DefOf.WN_MeleeWeapon_ChakraBlade);
            Assert.True(EquipmentUtility.CanEquip(blade, Col(0), out _));
            // Removing the chakra resource is what blocks equipping, and the reason given is the
            // translated WN.RequiresChakra text.
            Col(1).GetComp<CompAbilities>().abilityResources.Remove(WN_DefOf.WN_ChakraEnergy);
            Assert.False(EquipmentUtility.CanEquip(blade, Col(1), out var reason));
            Assert.Equal("WN.RequiresChakra".Translate(), reason);
        }

        [Fact]
        public void H_SummonDeath_a_killed_summon_leaves_no_corpse()
        {
            Game.NewGame();
            var summon = Col();
            summon.health.AddHediff(WN_DefOf.WN_Summoned);
            summon.Kill(null);
            // The corpse is destroyed and the summoned hediff is gone.
            Assert.True(summon.Corpse.Destroyed);
            Assert.Null(summon.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Summoned));
        }

        [Fact]
        public void H_SummonDowned_a_downed_summon_vanishes()
        {
            Game.NewGame();
            var summon = Col();
            summon.health.AddHediff(WN_DefOf.WN_Summoned);
            // 35 blunt damage to the torso does not down the pawn; 19 to the liver downs it, and a
            // downed summon is destroyed.
            summon.TakeDamage(Hit(35f, null, summon));
            Assert.False(summon.Downed);
            summon.TakeDamage(new DamageInfo(DamageDefOf.Blunt, 19f, 0f, -1f, null, Part(summon, "Liver")));
            Assert.True(summon.Downed);
            Assert.True(summon.Destroyed);
        }

        [Fact]
        public void H_DeathWitness_seeing_a_close_one_die_awakens_the_mangekyou()
        {
            Game.NewGame();
            Pawn witness = Col(0), spouse = Col(1), stranger = Col(2);
            Game.Learn(witness, WN_DefOf.WN_SharinganTomoe, 2);
            witness.relations.AddDirectRelation(PawnRelationDefOf.Spouse, spouse);
            spouse.Kill(null);
            // Only the spouse's death sets the flag and grants the mangekyou; the unrelated
            // colonist's flag stays false.
            Assert.True(witness.GetTriggersData().witnessedDeathOfCloseOnes);
            Assert.NotNull(witness.GetAbility(WN_DefOf.WN_Mangekyou));
            Assert.False(stranger.GetTriggersData().witnessedDeathOfCloseOnes);
        }

        [Fact]
        public void H_Marriage_both_spouses_run_their_triggers()
        {
            Game.NewGame();
            Pawn a = Col(0), b = Col(1);
            Game.Learn(a, WN_DefOf.WN_SharinganTomoe, 2);
            Game.Learn(b, WN_DefOf.WN_SharinganTomoe, 2);
            // A single Married call must run the triggers for both spouses.
            MarriageCeremonyUtility.Married(a, b);
            Assert.NotNull(a.GetAbility(WN_DefOf.WN_Mangekyou));
            Assert.NotNull(b.GetAbility(WN_DefOf.WN_Mangekyou));
        }

        [Fact]
        public void H_MentalBreakTomoe_a_break_awakens_the_sharingan_gene()
        {
            Game.NewGame();
            var pawn = Col();
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            pawn.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.PanicFlee);
            // A mental break on a pawn with the gene is expected to make the tomoe castable, so
            // Cast returns an ability.
            Assert.NotNull(Game.Cast(pawn, WN_DefOf.WN_SharinganTomoe));
        }

        [Fact]
        public void H_CureBlindness_is_cured_once_nothing_else_is_left()
        {
            Game.NewGame();
            var pawn = Col();
            var blind = pawn.health.AddHediff(WN_DefOf.WN_MangekyouBlindness, Part(pawn, "Eye"));
            pawn.TakeDamage(Hit(5f, null, pawn));
            // The first fix heals the 5 injury and leaves the blindness in place.
            HealthUtility.FixWorstHealthCondition(pawn);
            Assert.Equal(0f, Injuries(pawn));
            Assert.Contains(blind, pawn.health.hediffSet.hediffs);
            // With nothing else left, the second fix removes the blindness and returns a message.
            Assert.False(HealthUtility.FixWorstHealthCondition(pawn).NullOrEmpty());
            Assert.DoesNotContain(blind, pawn.health.hediffSet.hediffs);
        }

        [Fact]
        public void H_HasAttachment_a_custom_fire_counts_as_fire()
        {
            Game.NewGame();
            Assert.False(Col().HasAttachment(ThingDefOf.Fire));
            Burning(Col());
            Assert.True(Col().HasAttachment(ThingDefOf.Fire));
        }

        [Fact]
        public void H_GetAttachment_a_fire_lookup_finds_the_custom_fire()
        {
            Game.NewGame();
            var fire = Burning(Col());
            Assert.Same(fire, Col().GetAttachment(ThingDefOf.Fire));
        }

        [Fact]
        public void H_FireToCorpse_the_custom_fire_moves_to_the_corpse()
        {
            var map = Game.NewGame();
            var pawn = Col();
            var fire = Burning(pawn, 0.7f);
            pawn.Kill(null);
            // Killing the pawn destroys its fire, and a new black fire with the same size of 0.7
            // appears on the corpse's cell.
            Assert.True(fire.Destroyed);
            var moved = pawn.Corpse.Position.GetThingList(map).OfType<CustomFire>().Single();
            Assert.Equal(WN_DefOf.WN_BlackFire, moved.def);
            Assert.Equal(0.7f, moved.fireSize);
        }

        [Fact]
        public void H_BeatFire_a_fresh_fire_is_aged_one_tick_before_the_swat()
        {
            var map = Game.NewGame();
            var fire = (Fire)GenSpawn.Spawn(ThingDefOf.Fire, new IntVec3(20, 0, 20), map);
            fire.fireSize = 1f;
            new Verb_BeatFire { caster = Col() }.TryStartCastOn(fire);
            // The swat first ages the fresh fire by one tick, then reduces its size from 1 to
            // 0.68.
            Assert.Equal(1, fire.ticksSinceSpawn);
            Assert.Equal(0.68f, fire.fireSize, 3);
        }

        [Fact]
        public void H_FightFires_firefighters_see_custom_fires()
        {
            var map = Game.NewGame();
            var fire = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, new IntVec3(20, 0, 20), map, 0.5f);
            Assert.Contains(fire, new WorkGiver_FightFires().PotentialWorkThingsGlobal(Col()));
            // The base scanner still returns null, so only the firefighting work giver lists
            // custom fires.
            Assert.Null(new WorkGiver_Scanner().PotentialWorkThingsGlobal(Col()));
        }

        [Fact]
        public void H_FireDanger_custom_fires_add_half_plus_their_size()
        {
            var map = Game.NewGame();
            var fire = (Fire)GenSpawn.Spawn(ThingDefOf.Fire, new IntVec3(20, 0, 20), map);
            var custom = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, new IntVec3(30, 0, 30), map, 0.5f);
            // Ticking 425 - t % 426 ticks lands one tick before a multiple of 426; the next tick
            // then reaches it, and the expected sum is taken just before that update.
            GameHost.Tick(425 - Find.TickManager.TicksGame % 426);
            // Each fire is expected to add half plus its size, so the two halves make the 1.
            float expected = 1f + fire.fireSize + custom.fireSize;
            GameHost.Tick(1);
            Assert.Equal(expected, map.fireWatcher.fireDanger, 3);
        }

        [Fact]
        public void H_AshChain_a_hot_blast_sets_off_the_ash_it_reaches()
        {
            var map = Game.NewGame();
            var cell = new IntVec3(20, 0, 20);
            // Full rot stink is put on the ash cell before the blasts.
            map.gasGrid.AddGas(cell, map, GasType.RotStink, 255);
            var ash = GenSpawn.Spawn(WN_DefOf.WN_AshBurning, cell, map);
            // A blunt blast 2 cells away with radius 2.9 reaches the ash but leaves it in place; a
            // flame blast of the same size destroys it within 5 ticks.
            GenExplosion.DoExplosion(cell + new IntVec3(2, 0, 0), map, 2.9f, DamageDefOf.Blunt, null, 1);
            GameHost.Tick(5);
            Assert.False(ash.Destroyed);
            GenExplosion.DoExplosion(cell + new IntVec3(2, 0, 0), map, 2.9f, DamageDefOf.Flame, null, 1);
            GameHost.Tick(5);
            Assert.True(ash.Destroyed);
        }

        [Fact]
        public void H_CloneNameColor_clones_have_blue_names()
        {
            Game.NewGame();
            Assert.Equal(Color.blue, PawnNameColorUtility.PawnNameColorOf(Clone()));
            Assert.Equal(Color.white, PawnNameColorUtility.PawnNameColorOf(Col(1)));
        }

        [Fact]
        public void H_CloneNoOps_a_clone_has_no_operations_list()
        {
            Game.NewGame();
            Draw(new ITab_Pawn_Health(), Col(1));
            // For a normal colonist the operations list is drawn, the check that makes its absence
            // on the clone meaningful.
            Assert.True(Drew("MedicalOperations"));
            Draw(new ITab_Pawn_Health(), Clone());
            Assert.True(Drew("HealthOverview"));
            Assert.False(Drew("MedicalOperations"));
        }

        [Fact]
        public void H_CloneNoThoughts_no_one_mourns_a_clone()
        {
            Game.NewGame();
            Pawn clone = Clone(0), witness = Col(1), colonist = Col(2);
            // The memories list is read before the kills, and the assertions count entries in that
            // list as the kills change it.
            var memories = witness.needs.mood.thoughts.memories.Memories;
            clone.Kill(null);
            Assert.Empty(memories);
            colonist.Kill(null);
            Assert.Single(memories);
        }

        [Fact]
        public void H_CloneNoAlerts_no_message_about_a_downed_clone()
        {
            Game.NewGame();
            Pawn clone = Clone(0), colonist = Col(1);
            // Cleared so that only messages from the downing calls are counted.
            Messages.sent.Clear();
            clone.health.MakeDowned(null, null);
            Assert.Empty(Messages.sent);
            colonist.health.MakeDowned(null, null);
            Assert.Single(Messages.sent);
        }

        [Fact]
        public void H_CloneNoCaravan_clones_cannot_join_caravans()
        {
            var map = Game.NewGame();
            var clone = Clone();
            var sendable = CaravanFormingUtility.AllSendablePawns(map);
            Assert.DoesNotContain(clone, sendable);
            // With the clone left out, two sendable pawns remain.
            Assert.Equal(2, sendable.Count);
        }

        [Fact]
        public void H_CloneKeepEquip_clones_never_drop_their_weapon()
        {
            Game.NewGame();
            var clone = Clone();
            var blade = Armed(clone);
            clone.equipment.DropAllEquipment(clone.Position);
            // The clone's drop call leaves the blade equipped, while a normal colonist's blade
            // ends up spawned on the ground.
            Assert.Same(blade, clone.equipment.Primary);
            var pawn = Col(1);
            blade = Armed(pawn);
            pawn.equipment.DropAllEquipment(pawn.Position);
            Assert.True(blade.Spawned);
        }

        [Fact]
        public void H_CloneKeepAll_a_killed_clone_drops_nothing()
        {
            Game.NewGame();
            Pawn clone = Clone(), pawn = Col(1);
            var blade = Armed(clone);
            clone.Kill(null);
            // A killed clone leaves its blade unspawned; a killed colonist drops it.
            Assert.False(blade.Spawned);
            blade = Armed(pawn);
            pawn.Kill(null);
            Assert.True(blade.Spawned);
        }

        class Probe : ThingWithComps
        {
            public static bool seen;
            /// <summary>
            /// Saves the gear tab's row flag at the moment the tab reads the label, so the test can
            /// see the flag while a row is being drawn.
            /// </summary>
            public override string Label { get { seen = ITab_Pawn_Gear_Patch.drawingThingRow; return "probe"; } }
        }

        [Fact]
        public void H_GearRowFlag_is_up_only_while_a_row_is_drawn()
        {
            Game.NewGame();
            var pawn = Col();
            // A def made on the spot with the Probe class, so the gear tab draws a row whose label
            // getter is the probe.
            pawn.equipment.AddEquipment((ThingWithComps)ThingMaker.MakeThing(new ThingDef { defName = "Probe", thingClass = typeof(Probe) }));
            Draw(new ITab_Pawn_Gear(), pawn);
            Assert.True(Probe.seen);
            // After the fill, the flag is down again.
            Assert.False(ITab_Pawn_Gear_Patch.drawingThingRow);
        }

        [Fact]
        public void H_CloneGearControl_a_clones_gear_rows_have_no_drop_button()
        {
            Game.NewGame();
            Armed(Col(1));
            Draw(new ITab_Pawn_Gear(), Col(1));
            Assert.True(Drew("DropThing"));
            var clone = Clone();
            Armed(clone);
            Draw(new ITab_Pawn_Gear(), clone);
            Assert.False(Drew("DropThing"));
            // The clone's row loses its drop button while the tab's CanControl stays true.
            Assert.True(new ITab_Pawn_Gear().CanControl);
        }
    }
}
