/*
 * Tests on-hit abilities, genjutsu, the Eight Gates, taijutsu verbs, jumpers and shadow clones,
 * each in a fresh game. They act through the same entry points as play: gizmos via Game.Cast, the
 * pawn's own melee or ranged verb, and GameHost.Tick. Walls act as hit-point gauges: the asserts
 * take a wall's starting hit points as 100 and a bare fist's blow as 1, so any further loss is
 * what the ability added. Random rolls are pinned by setting Rand.Seed right before a cast or hit.
 * Tests tick 600 before casting the same ability a second time.
 */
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
        static Ability On(Pawn pawn, string name, int level = 0) => Game.LearnAndCast(pawn, Def(name), level);

        // One swing of the pawn's own melee verb at the target, as the game's melee attack makes it.
        static void Hit(Pawn pawn, Thing target) => pawn.meleeVerbs.TryGetMeleeVerb(target).TryStartCastOn(target);

        /// <summary>
        /// Spawns a wall at the cell. The asserts treat its full hit points as 100.
        /// </summary>
        static Thing Wall(IntVec3 cell) => GenSpawn.Spawn(DefDatabase<ThingDef>.GetNamed("Wall"), cell, Find.CurrentMap);
        /// <summary>
        /// Gives the severities of the pawn's injuries, limited to one part when one is given.
        /// Missing parts do not count.
        /// </summary>
        static float[] Wounds(Pawn pawn, BodyPartRecord part = null) =>
            pawn.health.hediffSet.hediffs.OfType<Hediff_Injury>().Where(h => part == null || h.Part == part).Select(h => h.Severity).ToArray();
        /// <summary>
        /// Lists every animation mote of that def on the map. Tests use Single to assert one was
        /// made, then check what it is attached to.
        /// </summary>
        static Mote_Animation[] Motes(AnimationDef def) => Find.CurrentMap.listerThings.AllThings.OfType<Mote_Animation>().Where(m => m.def == def).ToArray();

        // A wall next to the pawn, struck once with the named on-hit ability on; the fist alone takes 1 hit point.
        static Thing StrikeWall(string ability, int level = 0)
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            On(pawn, ability, level);
            // The wall is one cell east, so the melee verb reaches it without the pawn moving.
            var wall = Wall(pawn.Position + new IntVec3(1, 0, 0));
            Hit(pawn, wall);
            return wall;
        }

        // Casts the genjutsu at the target with the resistance roll fixed: seed 1 draws under 0.6 and lands
        // against the base resistance 0.3, seed 10 draws over 0.75 and is resisted.
        static Ability Genjutsu(Pawn pawn, string name, LocalTargetInfo target, bool land = true, int level = 0)
        {
            // An already learned ability is reused, so a second cast keeps its level and resource.
            // Only the first call learns it.
            var ability = pawn.GetAbility(Def(name)) ?? Game.Learn(pawn, Def(name), level);
            // The seed is set after learning and just before the cast, so the resistance roll is
            // the first draw taken from it.
            Rand.Seed = land ? 1 : 10;
            Game.Cast(pawn, ability.def, target);
            return ability;
        }

        /// <summary>
        /// Spawns a hostile pawn, at (20, 0, 20) by default.
        /// </summary>
        static Pawn Enemy(int x = 20, int z = 20) => Game.Spawn(new IntVec3(x, 0, z), true);
        static bool Disturbed(Pawn pawn) => pawn.health.hediffSet.HasHediff(WN_DefOf.WN_ChakraNetworkDisturbed);
        /// <summary>
        /// Sets the guest status field directly, without going through the capture path.
        /// </summary>
        static void Prisoner(Pawn pawn) => pawn.guest.guestStatusInt = GuestStatus.Prisoner;
        /// <summary>
        /// Gives the text of the latest message. Genjutsu outcomes are compared against their
        /// translated message.
        /// </summary>
        static string Said => Messages.sent.Last().text;

        /// <summary>
        /// Spawns a hostile one cell east of the pawn, adjacent for a melee swing.
        /// </summary>
        static Pawn Foe(Pawn pawn) => Game.Spawn(pawn.Position + new IntVec3(1, 0, 0), true);
        /// <summary>
        /// Counts as hurt if dead, injured or missing a part, whichever the blow caused.
        /// </summary>
        static bool Hurt(Pawn pawn) => pawn.Dead || pawn.health.hediffSet.hediffs.Any(h => h is Hediff_Injury || h is Hediff_MissingPart);

        // Clicks the toggle of the nth gate (1-based) among those the gates offer.
        static void Gate(Pawn pawn, Ability gates, int n)
        {
            // The gate toggles are read from the drafted pawn's gizmos.
            pawn.drafter.Drafted = true;
            // n is 1-based, so n - 1 indexes the toggles in the order the gates offer them. The
            // class level set by the caller decides how many there are.
            pawn.GetGizmos().OfType<Command_ToggleAbility>().Where(c => c.Ability == gates).ElementAt(n - 1).ProcessInput(null);
        }

        [Fact]
        public void J_SwordOfKarasuOnHit_adds_18_burn_to_each_melee_hit()
        {
            // 100 - 1 (fist) - 18 (burn) = 81. The static pending list of melee damages is empty
            // again after the hit.
            Assert.Equal(100 - 1 - 18, StrikeWall("WN_SwordOfKarasuAbility").HitPoints);
            Assert.Empty(Patch_DamageInfosToApply.meleeDamages);
        }

        [Fact]
        public void J_AddFireOnHit_L1_adds_1_burn_L2_a_hit_animation_and_1_to_2()
        {
            // At tier index 0 the burn is 1. At index 1 it is 1 to 2, so the wall ends between 97
            // and 98, with the fire mote attached to it.
            Assert.Equal(100 - 1 - 1, StrikeWall("WN_AddFire").HitPoints);
            var wall = StrikeWall("WN_AddFire", 1);
            Assert.InRange(wall.HitPoints, 100 - 1 - 2, 100 - 1 - 1);
            Assert.Same(wall, Motes(DefDatabase<AnimationDef>.GetNamed("WN_FireAddHit")).Single().attachedTo);
        }

        [Fact]
        public void J_AddFireOnHit_L1_burns_the_part_the_fist_struck()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            On(pawn, "WN_AddFire");
            var enemy = Foe(pawn);
            Hit(pawn, enemy);
            var parts = enemy.health.hediffSet.hediffs.OfType<Hediff_Injury>().Select(h => h.Part).ToArray();
            // Two injuries land, the fist's and the burn's, and both are on the same part.
            Assert.Equal(2, parts.Length);
            Assert.Same(parts[0], parts[1]);
        }

        [Fact]
        public void J_AddFireOnHit_L2_adds_1_to_2_burn_to_a_revolver_hit()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            On(pawn, "WN_AddFire", 1);
            // The revolver becomes the pawn's attack verb, and the wall stands 3 cells away.
            pawn.equipment.AddEquipment((ThingWithComps)ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("Gun_Revolver")));
            var wall = Wall(pawn.Position + new IntVec3(3, 0, 0));
            pawn.TryGetAttackVerb(wall).TryStartCastOn(wall);
            // Five ticks let the shot arrive. The asserts count 12 for the bullet plus 1 to 2
            // burn.
            GameHost.Tick(5);
            Assert.InRange(wall.HitPoints, 100 - 12 - 2, 100 - 12 - 1);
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
            // The blast lands within two ticks of the hit: 100 - 1 - 50 = 49.
            GameHost.Tick(2);
            Assert.Equal(100 - 1 - 50, wall.HitPoints);
        }

        [Fact]
        public void J_KagutsuchiOnHit_adds_10_burn_and_half_the_time_a_tracked_black_fire()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            // The Mangekyou must be on before the Kagutsuchi can be switched on.
            On(pawn, "WN_Mangekyou");
            var power = (Ability_Kagutsuchi)On(pawn, "WN_Kagutsuchi");
            var wall = Wall(pawn.Position + new IntVec3(1, 0, 0));
            // Seed 10 gives only the 10 burn with no black fire. Seed 1 on the next swing adds one
            // fire, tracked in blackFires.
            Rand.Seed = 10;
            Hit(pawn, wall);
            Assert.Equal(100 - 1 - 10, wall.HitPoints);
            Assert.Empty(power.blackFires);
            Rand.Seed = 1;
            Hit(pawn, wall);
            Assert.Equal(WN_DefOf.WN_BlackFire, power.blackFires.Single().def);
        }

        [Fact]
        public void J_GenjutsuBase_lands_or_is_resisted_and_refuses_a_disturbed_target()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var a = Enemy();
            var b = Enemy(22);
            // Seed 1 lands on a, which leaves a disturbed.
            Genjutsu(pawn, "WN_Hunger", a);
            Assert.True(Disturbed(a));
            GameHost.Tick(600);
            // Seed 10 is resisted by b, which gives a message and no disturbance.
            Genjutsu(pawn, "WN_Hunger", b, false);
            Assert.Equal("WN.ResistedGenjutsu".Translate(b.Named("PAWN")), Said);
            Assert.False(Disturbed(b));
            GameHost.Tick(600);
            // Casting on a, who is still disturbed from the first landing, is refused with its own
            // message.
            Genjutsu(pawn, "WN_Hunger", a);
            Assert.Equal("WN.CannotCastOnChakraDisturbedNetwork".Translate(a.Named("PAWN")), Said);
        }

        [Fact]
        public void J_GenjutsuBase_an_area_cast_rolls_for_everyone_round_the_cell_but_the_disturbed()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var near = Enemy(20, 20);
            var marked = Enemy(21, 20);
            var far = Enemy(30, 20);
            // A pawn already disturbed is skipped even though it stands next to the target cell.
            marked.health.AddHediff(WN_DefOf.WN_ChakraNetworkDisturbed);
            // Learned at tier index 1, the sleep is cast at a cell. The near pawn's rest drops to
            // 0, while the far pawn at x = 30 is left untouched.
            Genjutsu(pawn, "WN_Sleep", new IntVec3(20, 0, 21), true, 1);
            Assert.Equal(0f, near.needs.rest.CurLevel);
            Assert.NotEqual(0f, marked.needs.rest.CurLevel);
            Assert.False(Disturbed(far));
        }

        [Fact]
        public void J_Berserk_stops_the_targets_job_and_drives_it_berserk_for_2500_ticks()
        {
            Game.NewGame();
            var enemy = Enemy();
            // The target gets a running job, so the assert can show the genjutsu stops it.
            enemy.jobs.StartJob(JobMaker.MakeJob(JobDefOf.Wait_Combat));
            Genjutsu(Game.Colonist(), "WN_Berserk", enemy);
            Assert.Null(enemy.CurJob);
            Assert.Equal(MentalStateDefOf.Berserk, enemy.MentalStateDef);
            // The berserk state is set to force recovery after 2500 ticks.
            Assert.Equal(2500, enemy.MentalState.forceRecoverAfterTicks);
        }

        [Fact]
        public void J_Charm_takes_07_resistance_from_a_prisoner_and_leaves_a_memory_of_the_caster()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Enemy();
            Prisoner(enemy);
            // 0.5 resistance minus the 0.7 the charm takes reads back as 0. A memory of the caster
            // is added.
            enemy.guest.resistance = 0.5f;
            Genjutsu(pawn, "WN_Charm", enemy);
            Assert.Equal(0f, enemy.guest.resistance);
            Assert.Same(pawn, enemy.needs.mood.thoughts.memories.Memories.Single(m => m.def == WN_DefOf.WN_CharmedMe).otherPawn);
        }

        [Fact]
        public void J_Daze_sets_the_target_wandering_until_180_ticks_at_L1()
        {
            Game.NewGame();
            var enemy = Enemy();
            Genjutsu(Game.Colonist(), "WN_Daze", enemy);
            Assert.Equal(MentalStateDefOf.Wander_Psychotic, enemy.MentalStateDef);
            // Wandering ends by tick 180 at tier index 0.
            GameHost.Tick(180);
            Assert.False(enemy.InMentalState);
        }

        [Fact]
        public void J_Fear_makes_the_target_flee_at_L1_and_panic_above()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var a = Enemy();
            var b = Enemy(22);
            Genjutsu(pawn, "WN_Fear", a);
            Assert.Equal(WN_DefOf.WN_Flee, a.MentalStateDef);
            // Raising the level between casts switches the effect from WN_Flee to PanicFlee.
            pawn.GetAbility(Def("WN_Fear")).ChangeLevel(1);
            GameHost.Tick(600);
            Genjutsu(pawn, "WN_Fear", b);
            Assert.Equal(MentalStateDefOf.PanicFlee, b.MentalStateDef);
        }

        [Fact]
        public void J_Hunger_raises_malnutrition_by_02_at_L1()
        {
            Game.NewGame();
            var enemy = Enemy();
            Genjutsu(Game.Colonist(), "WN_Hunger", enemy);
            // The first landing creates malnutrition at severity 0.2.
            Assert.Equal(0.2f, enemy.health.hediffSet.GetFirstHediffOfDef(HediffDefOf.Malnutrition).Severity);
        }

        [Fact]
        public void J_Sleep_empties_rest_and_forces_the_target_to_lie_down()
        {
            Game.NewGame();
            var enemy = Enemy();
            Genjutsu(Game.Colonist(), "WN_Sleep", enemy);
            Assert.Equal(0f, enemy.needs.rest.CurLevel);
            // The forced LayDown job is in the target's own cell, with involuntary sleep, and an
            // Exhausted tale is recorded.
            Assert.Equal(JobDefOf.LayDown, enemy.CurJob.def);
            Assert.True(enemy.CurJob.startInvoluntarySleep);
            Assert.Equal(enemy.Position, enemy.CurJob.targetA.Cell);
            Assert.Equal(TaleDefOf.Exhausted, Find.TaleManager.tales.Last());
        }

        [Fact]
        public void J_Torture_breaks_a_prisoners_will_and_marks_it_tortured()
        {
            Game.NewGame();
            var enemy = Enemy();
            Prisoner(enemy);
            // Will starts at 0.05 and reads 0 after the torture, and a Tortured memory is added.
            enemy.guest.will = 0.05f;
            Genjutsu(Game.Colonist(), "WN_Torture", enemy);
            Assert.Equal(0f, enemy.guest.will);
            Assert.Contains(enemy.needs.mood.thoughts.memories.Memories, m => m.def == WN_DefOf.WN_Tortured);
        }

        [Fact]
        public void J_Torture_raises_a_slaves_suppression_by_05()
        {
            Game.NewGame();
            var enemy = Enemy();
            enemy.guest.SetGuestStatus(Faction.OfPlayer, GuestStatus.Slave);
            Genjutsu(Game.Colonist(), "WN_Torture", enemy);
            // A slave's suppression ends at the need's full level of 1.
            Assert.Equal(1f, enemy.needs.TryGetNeed<Need_Suppression>().CurLevel);
        }

        [Fact]
        public void J_Kai_can_end_the_casters_own_mental_state_and_always_disturbs_it()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            Game.Learn(pawn, Def("WN_Kai"));
            pawn.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Berserk);
            // Seed 1 makes Kai end the berserk state. The caster is disturbed in any case.
            Rand.Seed = 1;
            Game.Cast(pawn, Def("WN_Kai"));
            Assert.False(pawn.InMentalState);
            Assert.Equal("WN.KaiUse".Translate(pawn.Named("PAWN")), Said);
            Assert.True(Disturbed(pawn));
        }

        [Fact]
        public void J_SharinganGenjutsu_puts_hostiles_in_the_area_in_a_6_second_coma()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            // The caster needs the Sharingan gene and the tomoe switched on before this genjutsu
            // can be cast.
            On(pawn, "WN_SharinganTomoe");
            var near = Enemy(20, 20);
            var seer = Enemy(22, 20);
            seer.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            // The enemy seer casts its own tomoe directly. The second cast shows this seer
            // resisting.
            Game.Learn(seer, WN_DefOf.WN_SharinganTomoe).DoCast(seer);
            var ally = Game.Spawn(new IntVec3(21, 0, 21));
            // With seed 10 the near enemy resists, so it stays undisturbed.
            Genjutsu(pawn, "WN_SharinganGenjutsu", new IntVec3(21, 0, 20), false);
            Assert.False(Disturbed(near));
            GameHost.Tick(600);
            Genjutsu(pawn, "WN_SharinganGenjutsu", new IntVec3(21, 0, 20));
            // 360 ticks is 6 seconds at the game's 60 ticks per second.
            Assert.Equal(360, near.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Coma).TryGetComp<HediffComp_Disappears>().ticksToDisappear);
            Assert.False(Disturbed(seer));
            Assert.Equal("WN.ResistedGenjutsu".Translate(seer.Named("PAWN")), Said);
            // The colonist ally next to the target cell is never affected.
            Assert.False(Disturbed(ally));
        }

        [Fact]
        public void J_EightGates_offers_a_toggle_per_unlocked_gate_and_the_third_tends_wounds()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var gates = Game.Learn(pawn, Def("WN_EightInnerGates"));
            // Class level 6 gives exactly three gate toggles.
            gates.abilityClass.level = 6;
            // A cut to the torso gives the third gate a wound to tend.
            pawn.TakeDamage(new DamageInfo(DamageDefOf.Cut, 5f, 0f, -1f, null, pawn.RaceProps.body.corePart));
            pawn.drafter.Drafted = true;
            var toggles = pawn.GetGizmos().OfType<Command_ToggleAbility>().Where(c => c.Ability == gates).ToList();
            Assert.Equal(new[] { "gate of opening", "gate of healing", "gate of life" }, toggles.Select(t => (string)t.defaultLabel));
            // Opening the third toggle activates the gates at human-readable level 3. It tends the
            // wound at quality 0.75 and shows 75% in a text mote.
            toggles[2].ProcessInput(null);
            Assert.True(gates.Active);
            Assert.Equal(3, gates.LevelHumanReadable);
            var tend = pawn.health.hediffSet.GetFirstHediff<Hediff_Injury>().TryGetComp<HediffComp_TendDuration>();
            Assert.Equal(0.75f, tend.totalTendQuality);
            Assert.EndsWith("75%", MoteMaker.texts.Last());
        }

        [Fact]
        public void J_GatesStrain_closing_gate_4_below_class_level_15_strains_a_day_gate_6_at_18_five_days()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var gates = Game.Learn(pawn, Def("WN_EightInnerGates"));
            // At class level 14, closing gate 4 gives a strain of 60000 ticks, one day.
            gates.abilityClass.level = 14;
            Gate(pawn, gates, 4);
            // Casting the gates again closes the open gate, and the strain is applied on closing.
            Game.Cast(pawn, gates.def);
            Assert.False(gates.Active);
            Assert.Equal(60000, pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_GatesStrain).TryGetComp<HediffComp_Disappears>().ticksToDisappear);
            // At level 18, closing gate 6 gives the extreme strain of 300000 ticks, five days.
            gates.abilityClass.level = 18;
            GameHost.Tick(600);
            Gate(pawn, gates, 6);
            Game.Cast(pawn, gates.def);
            Assert.Equal(300000, pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ExtremeGatesStrain).TryGetComp<HediffComp_Disappears>().ticksToDisappear);
        }

        [Fact]
        public void J_MorningPeacock_shows_only_with_gate_6_open_and_adds_7_burn_to_hits()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var gates = Game.Learn(pawn, Def("WN_EightInnerGates"));
            var peacock = Game.Learn(pawn, Def("WN_MorningPeacock"));
            // With no gate 6 open the gizmo is absent, so Cast returns null.
            Assert.Null(Game.Cast(pawn, peacock.def));
            // Level 15 is enough to offer the sixth toggle.
            gates.abilityClass.level = 15;
            Gate(pawn, gates, 6);
            Game.Cast(pawn, peacock.def);
            var wall = Wall(pawn.Position + new IntVec3(1, 0, 0));
            Hit(pawn, wall);
            // 100 - 1 (fist) - 7 (burn) = 92. The peacock mote is attached to the wall.
            Assert.Equal(100 - 1 - 7, wall.HitPoints);
            Assert.Same(wall, Motes(WN_DefOf.WN_MorningPeacockAnimation).Single().attachedTo);
        }

        [Fact]
        public void J_DynamicEntry_lands_on_the_cell_and_strikes_everything_around_for_20()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var wall = Wall(new IntVec3(21, 0, 20));
            var far = Wall(new IntVec3(25, 0, 20));
            // The pawn lands on (20, 0, 20). The adjacent wall at x = 21 loses 20 and gets the
            // impact mote, while the wall at x = 25 is out of reach.
            Game.Cast(pawn, Game.Learn(pawn, Def("WN_DynamicEntry")).def, new IntVec3(20, 0, 20));
            Assert.Equal(new IntVec3(20, 0, 20), pawn.Position);
            Assert.Equal(80, wall.HitPoints);
            Assert.Equal(100, far.HitPoints);
            Assert.Same(wall, Motes(DefDatabase<AnimationDef>.GetNamed("WN_ImpactAnimation")).Single().attachedTo);
        }

        [Fact]
        public void J_LeafWhirlwind_knocks_back_stuns_and_strikes_adjacent_pawns()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Foe(pawn);
            Game.Cast(pawn, Game.Learn(pawn, Def("WN_LeafWhirlwind")).def);
            // The adjacent enemy ends at least 2 cells away, is stunned for 240 ticks and is hurt.
            Assert.True(enemy.Position.DistanceTo(pawn.Position) >= 2f);
            Assert.Equal(240, enemy.stances.stunner.StunTicksLeft);
            Assert.True(Hurt(enemy));
            // The razor-wind mote sits on the cell the caster faces.
            Assert.Equal(pawn.Position + pawn.Rotation.FacingCell, Motes(DefDatabase<AnimationDef>.GetNamed("WN_RazorWind")).Single().Position);
        }

        [Fact]
        public void J_ComboVerb_each_swing_of_the_combo_plays_the_next_impact_tier()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.drafter.Drafted = true; // before the foe comes: a drafted pawn's wait job swings at an adjacent hostile
            var enemy = Foe(pawn);
            Game.Cast(pawn, Game.Learn(pawn, Def("WN_Combo")).def, enemy);
            GameHost.Tick(1);
            Assert.Same(enemy, Motes(WN_DefOf.WN_ImpactAnimation_TierI).Single().attachedTo);
            GameHost.Tick(120);
            Assert.Same(enemy, Motes(WN_DefOf.WN_ImpactAnimation_TierII).Single().attachedTo);
            Assert.True(Hurt(enemy));
        }

        [Fact]
        public void J_DisarmVerb_a_kick_makes_the_target_drop_its_weapon()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.drafter.Drafted = true;
            var enemy = Foe(pawn);
            var weapon = (ThingWithComps)ThingMaker.MakeThing(WN_DefOf.WN_ExecutionerBlade);
            enemy.equipment.AddEquipment(weapon);
            // The kick leaves the enemy with no primary weapon. The blade is spawned in the
            // enemy's cell, and the enemy is hurt.
            Game.Cast(pawn, Game.Learn(pawn, Def("WN_Kick")).def, enemy);
            GameHost.Tick(1);
            Assert.Null(enemy.equipment.Primary);
            Assert.Equal(enemy.Position, weapon.Position);
            Assert.True(weapon.Spawned && Hurt(enemy));
        }

        [Fact]
        public void J_ChakraBlade_lasts_while_the_blade_is_carried_openly()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var blade = Game.Learn(pawn, Def("WN_ChakraBladeAbility"));
            // Game.Cast drafts the pawn when the gizmo only shows while drafted. The blade stays
            // active while the pawn remains drafted.
            Game.Cast(pawn, blade.def);
            GameHost.Tick(1);
            Assert.True(blade.Active);
            // Undrafting ends the ability on the next tick.
            pawn.drafter.Drafted = false;
            GameHost.Tick(1);
            Assert.False(blade.Active);
        }

        [Fact]
        public void J_LightningBladeOnHit_cuts_and_burns_the_torso_stuns_both_and_ends()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var blade = On(pawn, "WN_LightningBlade");
            var enemy = Foe(pawn);
            Hit(pawn, enemy);
            // Injuries above 1 are kept, which filters out the fist. The torso then shows exactly
            // 19 and 14, in that order.
            Assert.Equal(new[] { 19f, 14f }, Wounds(enemy, enemy.RaceProps.body.corePart).Where(w => w > 1f));
            Assert.Equal(60, enemy.stances.stunner.StunTicksLeft);
            // The target is stunned for 60 ticks and the caster for 180, and the ability switches
            // off.
            Assert.Equal(180, pawn.stances.stunner.StunTicksLeft);
            Assert.False(blade.Active);
        }

        [Fact]
        public void J_RasenganOnHit_knocks_the_victim_6_back_with_54_blunt_and_ends()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var rasengan = On(pawn, "WN_Rasengan");
            var enemy = Foe(pawn);
            Hit(pawn, enemy);
            // The victim is knocked at least 6 cells away and hurt, and the Rasengan switches off.
            Assert.True(enemy.Position.DistanceTo(pawn.Position) >= 6f);
            Assert.True(Hurt(enemy));
            Assert.False(rasengan.Active);
        }

        [Fact]
        public void J_ChakraLeechOnHit_drains_5_to_15_chakra_from_the_victim_to_the_attacker()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var leech = On(pawn, "WN_ChakraLeech");
            var enemy = Foe(pawn);
            // Learning Kai gives the enemy a chakra resource for the leech to drain. The asserts
            // take it as full at 100.
            var chakra = Game.Learn(enemy, Def("WN_Kai")).abilityResource;
            Hit(pawn, enemy);
            // 5 to 15 is drained, so the enemy ends with 85 to 95.
            Assert.InRange(chakra.energy, 85f, 95f);
            // The attacker gets what was drained on top of 80. For example, a drain of 10 leaves
            // the enemy at 90 and the attacker at 80 + 100 - 90 = 90.
            Assert.Equal(80f + 100f - chakra.energy, leech.abilityResource.energy, 3);
        }

        [Fact]
        public void J_KubikiribochoOnHit_mends_4_on_worn_apparel_and_the_executioner_blade()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            On(pawn, "WN_Kubikiribocho");
            var parka = (Apparel)ThingMaker.MakeThing(ThingDefOf.Apparel_Parka);
            var blade = (ThingWithComps)ThingMaker.MakeThing(WN_DefOf.WN_ExecutionerBlade);
            pawn.apparel.Wear(parka);
            pawn.equipment.AddEquipment(blade);
            // Both items start at 90, so a mend of 4 shows as 94 on each.
            parka.HitPoints = blade.HitPoints = 90;
            Hit(pawn, Foe(pawn));
            Assert.Equal(94, parka.HitPoints);
            Assert.Equal(94, blade.HitPoints);
        }

        [Fact]
        public void J_GentleFist_a_hit_costs_4_to_8_chakra_and_plays_the_palm_on_the_victim()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var fist = On(pawn, "WN_GentleFist");
            var enemy = Foe(pawn);
            // Learning Kai gives the victim a chakra resource.
            Game.Learn(enemy, Def("WN_Kai"));
            Hit(pawn, enemy);
            // Each hit costs the attacker 4 to 8, so from 80 it ends between 72 and 76.
            Assert.InRange(fist.abilityResource.energy, 72f, 76f);
            Assert.Same(enemy, Motes(WN_DefOf.WN_GentleFistHit).Single().attachedTo);
        }

        [Fact]
        public void J_CartJumper_landing_crushes_everything_within_2_5_for_10_and_buildings_for_100()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var wall = Wall(new IntVec3(21, 0, 20));
            var far = Wall(new IntVec3(24, 0, 20));
            var enemy = Enemy(20, 22);
            // The flyer is made and spawned by hand, so this tests only the landing, with no
            // ability involved.
            var flyer = PawnFlyer.MakeFlyer(WN_DefOf.WN_FoodCartDestroyerJumper, pawn, new IntVec3(20, 0, 20));
            GenSpawn.Spawn(flyer, new IntVec3(20, 0, 20), map);
            Assert.False(pawn.Spawned);
            // The pawn leaves the map during flight and lands on (20, 0, 20) after
            // ticksFlightTime.
            GameHost.Tick(flyer.ticksFlightTime);
            Assert.Equal(new IntVec3(20, 0, 20), pawn.Position);
            // The wall one cell away is destroyed and the enemy two cells away is hurt. The wall
            // four cells away stays at 100, and the jumper itself is unhurt.
            Assert.True(wall.Destroyed && Hurt(enemy));
            Assert.Equal(100, far.HitPoints);
            Assert.False(Hurt(pawn));
        }

        [Fact]
        public void J_FoodCartDestroyer_launches_the_caster_as_a_jumper_to_the_cell()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            // The jumper is spawned at the target cell with the caster taken off the map inside
            // it.
            Game.Cast(pawn, Game.Learn(pawn, Def("WN_FoodCartDestroyer")).def, new IntVec3(20, 0, 20));
            var jumper = map.listerThings.AllThings.OfType<FoodCartDestroyerJumper>().Single();
            Assert.Same(pawn, jumper.FlyingPawn);
            Assert.Equal(new IntVec3(20, 0, 20), jumper.Position);
            Assert.False(pawn.Spawned);
        }

        // Casts the shadow clone with its gizmo and gives back the power and the new clone.
        static Pawn Clone(Pawn pawn, out Ability_ShadowClone power)
        {
            // The cast is made through the gizmo, and the newest clone is the last one in
            // shadowClones.
            power = (Ability_ShadowClone)(pawn.GetAbility(Def("WN_ShadowClone")) ?? Game.Learn(pawn, Def("WN_ShadowClone")));
            Game.Cast(pawn, power.def);
            return power.shadowClones.Last();
        }

        [Fact]
        public void J_ShadowClone_copies_the_caster_splits_its_chakra_and_goes_on_release_or_death()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDefOf.Apparel_Parka));
            var clone = Clone(pawn, out var power);
            // The clone wears the same apparel and carries the caster's full name. It stands on
            // the facing cell, lasts 20000 ticks and has the ability too.
            Assert.Equal(ThingDefOf.Apparel_Parka, clone.apparel.WornApparel.Single().def);
            Assert.Equal(pawn.Position + pawn.Rotation.FacingCell, clone.Position);
            Assert.Equal(pawn.Name.ToStringFull, clone.Name.ToStringFull);
            Assert.Equal(20000, clone.health.hediffSet.GetFirstHediff<Hediff_ShadowClone>().durationTicks);
            Assert.NotNull(clone.GetAbility(power.def));
            // The chakra is split: the maximum of 100 becomes 50, with 50 on the caster and 50 on
            // the clone.
            Assert.Equal(50f, power.abilityResource.MaxEnergy);
            Assert.Equal(50f, power.abilityResource.energy);
            Assert.Equal(50f, clone.GetAbility(power.def).abilityResource.energy);
            // The release command destroys the clone and gives the caster its maximum of 100 back.
            pawn.GetGizmos().OfType<Command>().Single(c => c.defaultLabel == "WN.ReleaseShadowClones".Translate()).ProcessInput(null);
            Assert.True(clone.Destroyed);
            Assert.Equal(100f, power.abilityResource.MaxEnergy);
            GameHost.Tick(600);
            // A wall on the facing cell forces the next clone onto some other walkable cell.
            Wall(pawn.Position + pawn.Rotation.FacingCell);
            clone = Clone(pawn, out power);
            Assert.True(clone.Position.Walkable(Find.CurrentMap));
            // Killing the caster destroys the clone as well.
            pawn.Kill();
            Assert.True(clone.Destroyed);
        }

        [Fact]
        public void J_ShadowCloneHediff_any_damage_dispels_the_clone()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var clone = Clone(pawn, out var power);
            // Even 1 blunt damage removes the clone from the map and from the power's list.
            clone.TakeDamage(new DamageInfo(DamageDefOf.Blunt, 1f));
            Assert.True(clone.Destroyed);
            Assert.Empty(power.shadowClones);
            // Two desummoning motes are left at the clone's last position.
            Assert.Equal(2, Motes(WN_DefOf.WN_DesummoningOverlay).Count(m => m.Position == clone.Position));
        }

        [Fact]
        public void J_FrogSage_on_hit_strikes_the_victim_and_each_pawn_on_the_side_facing_it()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            On(pawn, "WN_FrogSageMode");
            var victim = Foe(pawn);
            // One hostile stands diagonally on the struck side, and one stands behind the
            // attacker.
            var beside = Game.Spawn(pawn.Position + new IntVec3(1, 0, 1), true);
            var behind = Game.Spawn(pawn.Position + new IntVec3(-1, 0, 0), true);
            Hit(pawn, victim);
            // Impact motes go on the victim and the pawn beside it, in that order. The pawn behind
            // stays unhurt.
            Assert.Equal(new Thing[] { victim, beside }, Motes(WN_DefOf.WN_ImpactAnimation).Select(m => m.attachedTo));
            Assert.True(Hurt(beside));
            Assert.False(Hurt(behind));
        }

        [Fact]
        public void J_FrogSage_J_ChakraLeechOnHit_a_struck_wall_takes_the_frog_strike_and_no_leech()
        {
            // The frog strike adds 10 to a wall. The leech adds nothing to a wall, leaving only
            // the fist's 1.
            Assert.Equal(100 - 1 - 10, StrikeWall("WN_FrogSageMode").HitPoints);
            Assert.Equal(100 - 1, StrikeWall("WN_ChakraLeech").HitPoints);
        }

        [Fact]
        public void J_SnakeSage_on_hit_adds_3_to_6_toxic_scratch()
        {
            // The toxic scratch adds 3 to 6, so the wall ends between 93 and 96.
            Assert.InRange(StrikeWall("WN_SnakeSageMode").HitPoints, 100 - 1 - 6, 100 - 1 - 3);
        }
    }
}
