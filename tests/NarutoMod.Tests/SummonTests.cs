/*
 * Plays the summoning, sage mode, linking and teleport abilities in a live game and checks their
 * effects tick by tick. Small helpers find eye parts, hediffs by def and the ticks left on a
 * disappearing hediff, and Summon casts a summon and walks it through its overlay until the animal
 * spawns. Most effects are timed: overlays act after a fixed count of ticks, link hediffs expire,
 * and reverse summons wait in the game component's queue until their tick comes. Expected cells
 * follow from where the test game places pawns, such as the first colonist at (10, 0, 10).
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using TaranMagicFramework;
using Verse;
using Verse.AI.Group;
using Xunit;

namespace NarutoMod.Tests
{
    public class SummonTests
    {
        static Ability Learn(Pawn pawn, string name) => Game.Learn(pawn, DefDatabase<AbilityDef>.GetNamed(name));
        /// <summary>
        /// Both eye parts in body order; tests index them as [0] and [1].
        /// </summary>
        static BodyPartRecord[] Eyes(Pawn pawn) => pawn.RaceProps.body.GetPartsWithDef(BodyPartDefOf.Eye).ToArray();
        /// <summary>
        /// One entry per hediff of the def, in hediff list order, so duplicates on a part would
        /// show twice.
        /// </summary>
        static BodyPartRecord[] On(Pawn pawn, HediffDef def) => pawn.health.hediffSet.hediffs.Where(h => h.def == def).Select(h => h.Part).ToArray();
        static T Get<T>(Pawn pawn, HediffDef def) where T : Hediff => (T)pawn.health.hediffSet.GetFirstHediffOfDef(def);
        /// <summary>
        /// Ticks left before the hediff's disappear comp removes it.
        /// </summary>
        static int Left(Hediff h) => h.TryGetComp<HediffComp_Disappears>().ticksToDisappear;
        static IEnumerable<Thing> Things(ThingDef def) => Find.CurrentMap.listerThings.AllThings.Where(t => t.def == def);
        static Pawn NewPawn(string kind = "Colonist") => PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed(kind), Faction.OfPlayer);

        /// <summary>
        /// A lasting link using the plain caster and target hediffs, with no duration.
        /// </summary>
        static void Link(Pawn caster, Pawn target) => WN_Utils.LinkTarget(caster, target, WN_DefOf.WN_ChakraEnhanced_Caster, WN_DefOf.WN_ChakraEnhanced_Target);

        // Casts the summon: its pawn waits in a summoning overlay on the caster's cell, then spawns with the overlay's action.
        static Pawn Summon(Pawn pawn, string ability, float scale, int ticks)
        {
            var summon = (Ability_SummonBase)Learn(pawn, ability);
            Game.Cast(pawn, summon.def);
            var animal = summon.summonedAnimal;
            var hediff = Get<Hediff_Summoned>(animal, WN_DefOf.WN_Summoned);
            // The summoned hediff carries the overlay scale and the lifetime in ticks, checked
            // before the animal spawns.
            Assert.Equal((scale, ticks), (hediff.overlayScale, Left(hediff)));
            var overlay = Find.CurrentMap.listerThings.AllThings.OfType<SummoningOverlay>().Single();
            // The overlay stands on the caster's cell and holds the pawn it will spawn.
            Assert.Equal((animal, scale, pawn.Position), (overlay.pawn, overlay.Scale, overlay.Position));
            // 30 ticks cover the overlay's action, which the overlay test shows firing on tick 27.
            GameHost.Tick(30);
            Assert.True(animal.Spawned);
            // The spawned summon belongs to the caster's faction.
            Assert.Same(pawn.Faction, animal.Faction);
            return animal;
        }

        // A hostile whose psychic sensitivity is 1 plus the offset (through a hediff stage).
        static Pawn Sensitive(int x, float offset)
        {
            var pawn = Game.Spawn(new IntVec3(x, 0, 30), true);
            // A single stage whose offset adds to psychic sensitivity, starting from 1.
            var stage = new HediffStage { statOffsets = new List<StatModifier> { new StatModifier { stat = StatDefOf.PsychicSensitivity, value = offset } } };
            // A def built in code for this test only, not loaded from XML.
            pawn.health.AddHediff(new HediffDef { defName = "Sensitivity", stages = new List<HediffStage> { stage } });
            return pawn;
        }

        [Fact]
        public void J_SageMode_toggle_sets_tattoo_eyes_and_full_chakra_and_ends_when_its_hediff_goes()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // A prior tattoo is set so the test can check it comes back when sage mode ends.
            pawn.style.FaceTattoo = WN_DefOf.WN_ByakuganTattoo;
            var eyes = Eyes(pawn);
            // eyes[0] is removed, so the sage eyes may only go on eyes[1].
            pawn.health.AddHediff(HediffDefOf.MissingBodyPart, eyes[0]);
            var sage = Game.Learn(pawn, WN_DefOf.WN_FrogSageMode);
            // Energy starts at 50 to show that the cast fills it to 100.
            sage.abilityResource.energy = 50f;
            Game.Cast(pawn, sage.def);
            Assert.Equal(100f, sage.abilityResource.energy);
            Assert.Same(WN_DefOf.WN_FrogSageModeTattoo, pawn.style.FaceTattoo);
            Assert.Equal(new[] { eyes[1] }, On(pawn, WN_DefOf.WN_FrogSageEyes));
            // Removing the tier's hediff, rather than toggling the ability, has to end sage mode
            // on the next tick and undo the tattoo and eyes.
            pawn.health.RemoveHediff(pawn.health.hediffSet.GetFirstHediffOfDef(sage.AbilityTier.hediffProps.hediff));
            GameHost.Tick(1);
            Assert.False(sage.Active);
            Assert.Empty(On(pawn, WN_DefOf.WN_FrogSageEyes));
            Assert.Same(WN_DefOf.WN_ByakuganTattoo, pawn.style.FaceTattoo);
        }

        [Fact]
        public void J_FrogSage_strike_deals_10_blunt_and_attaches_an_impact_animation()
        {
            Game.NewGame();
            var frog = (Ability_FrogSageMode)Game.Learn(Game.Colonist(), WN_DefOf.WN_FrogSageMode);
            var enemy = Game.Spawn(new IntVec3(11, 0, 11), true);
            var torso = enemy.RaceProps.body.corePart;
            frog.DamagePawn(enemy, torso);
            // Exactly one injury on the torso, with severity 10.
            Assert.Equal(10f, enemy.health.hediffSet.hediffs.OfType<Hediff_Injury>().Single(h => h.Part == torso).Severity);
            // One impact mote is spawned, attached to the struck pawn.
            Assert.Same(enemy, Things(WN_DefOf.WN_ImpactAnimation).OfType<Mote>().Single().attachedTo);
        }

        [Fact]
        public void J_SnakeSage_puts_on_the_snake_tattoo_and_eyes_and_off_takes_them_away()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            Game.Cast(pawn, Game.Learn(pawn, WN_DefOf.WN_SnakeSageMode).def);
            Assert.Same(WN_DefOf.WN_SnakeSageModeTattoo, pawn.style.FaceTattoo);
            Assert.Equal(Eyes(pawn), On(pawn, WN_DefOf.WN_SnakeSageEyes));
            // A second cast toggles the mode off.
            Game.Cast(pawn, WN_DefOf.WN_SnakeSageMode);
            Assert.Null(pawn.style.FaceTattoo);
            Assert.Empty(On(pawn, WN_DefOf.WN_SnakeSageEyes));
        }

        [Fact]
        public void J_AnimaSage_gives_the_anima_tattoo_and_eyes_but_not_on_an_implanted_eye()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var eyes = Eyes(pawn);
            // The implant on eyes[1] keeps the anima eyes to eyes[0] only.
            pawn.health.AddHediff(WN_DefOf.WN_Byakugan_Implant, eyes[1]);
            Game.Cast(pawn, Learn(pawn, "WN_AnimaSageMode").def);
            Assert.Same(WN_DefOf.WN_AnimaSageModeTattoo, pawn.style.FaceTattoo);
            Assert.Equal(new[] { eyes[0] }, On(pawn, WN_DefOf.WN_AnimaSageEyes));
        }

        [Fact]
        public void J_MechanitorSage_links_the_control_group_mechs_and_recharges_them_every_2500_ticks()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.mechanitor = new Pawn_MechanitorTracker(pawn);
            var mech = Game.Spawn(new IntVec3(12, 0, 12), false, "Mech_Militor");
            // The mech goes into the first control group, where the sage mode finds mechs to link.
            pawn.mechanitor.controlGroups[0].AssignedMechs.Add(new AssignedMech(mech));
            mech.needs.energy.CurLevel = 0.5f;
            Game.Cast(pawn, Learn(pawn, "WN_MechanitorSageMode").def);
            Assert.Same(pawn, Get<Hediff_LinkTarget>(mech, WN_DefOf.WN_ChakraEnhanced_Target).caster);
            Assert.Same(WN_DefOf.WN_ChakraEnhanced_Target, Get<Hediff_LinkCaster>(pawn, WN_DefOf.WN_ChakraEnhanced_Caster).targets[mech]);
            // Energy stays at 0.5 through tick 2499; on tick 2500 it rises by 0.1 to 0.6, compared
            // to 3 decimal places.
            GameHost.Tick(2499);
            Assert.Equal(0.5f, mech.needs.energy.CurLevel);
            GameHost.Tick(1);
            Assert.Equal(0.6f, mech.needs.energy.CurLevel, 3);
        }

        [Fact]
        public void J_AnimaScream_stuns_pains_and_cuts_hostiles_by_psychic_sensitivity()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // Sensitivity 1 - 0.5 = 0.5; this pawn is not stunned at all.
            var dull = Sensitive(30, -0.5f);
            // Sensitivities 1, 1.5, 1.875 and 2.
            var hit = new[] { Sensitive(32, 0f), Sensitive(34, 0.5f), Sensitive(36, 0.875f), Sensitive(38, 1f) };
            Game.Cast(pawn, Learn(pawn, "WN_AnimaScream").def);
            Assert.False(dull.stances.stunner.Stunned);
            // The stun lasts 480 ticks at sensitivity 1 and 600 at each higher one.
            Assert.Equal(new[] { 480, 600, 600, 600 }, hit.Select(p => p.stances.stunner.StunTicksLeft));
            // The scream hediff, with 600 ticks, appears only above sensitivity 1; a missing
            // hediff counts as 0.
            Assert.Equal(new[] { 0, 600, 600, 600 }, hit.Select(p => Get<Hediff>(p, WN_DefOf.WN_AnimaScream) is Hediff h ? Left(h) : 0));
            var cuts = hit.Select(p => p.health.hediffSet.hediffs.OfType<Hediff_Injury>().SingleOrDefault(h => h.Part == p.health.hediffSet.GetBrain() && h.TryGetComp<HediffComp_GetsPermanent>().IsPermanent));
            // Permanent brain cuts of 4 and 9 appear only at 1.875 and 2; the pawns at 1 and 1.5
            // get none.
            Assert.Equal(new[] { 0f, 0f, 4f, 9f }, cuts.Select(h => h?.Severity ?? 0f));
            // The caster's own colonist ally is not stunned.
            Assert.False(Game.Colonist(1).stances.stunner.Stunned);
        }

        [Fact]
        public void J_ReverseSummon_queues_the_return_in_7_days_and_is_hidden_once_the_sage_mode_is_known()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var other = Game.Colonist(1);
            Learn(other, "WN_ReverseSummonToad");
            Game.Learn(other, WN_DefOf.WN_FrogSageMode);
            // Cast gives null for a pawn that already knows the frog sage mode, so the reverse
            // summon is not offered to it.
            Assert.Null(Game.Cast(other, DefDatabase<AbilityDef>.GetNamed("WN_ReverseSummonToad")));
            var toad = Learn(pawn, "WN_ReverseSummonToad");
            var pos = pawn.Position;
            Game.Cast(pawn, toad.def);
            // The caster leaves the map at once.
            Assert.False(pawn.Spawned);
            var data = GameComponent_Naruto.Instance.reverseSummonDatas.Single();
            // Queued with the caster, its map and cell, 420000 ticks (7 days of 60000) and the
            // ability that sent it.
            Assert.Equal((pawn, map, pos, 420000, toad), (data.pawn, data.map, data.pos, data.tickToAppear, (Ability)data.sourceAbility));
            // A desummon overlay plays where the caster stood.
            Assert.Equal(pos, Things(WN_DefOf.WN_DesummoningOverlay).Single().Position);
        }

        [Fact]
        public void J_ReverseSummonReturn_brings_the_pawn_back_and_teaches_the_sage_mode_by_ninjutsu_level()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var pos = pawn.Position;
            var snake = Learn(pawn, "WN_ReverseSummonSnake");
            var queue = GameComponent_Naruto.Instance.reverseSummonDatas;
            Game.Cast(pawn, snake.def);
            // Makes the return due, so the next tick takes the entry out of the queue.
            queue[0].tickToAppear = 1;
            GameHost.Tick(1);
            Assert.Empty(queue);
            // The first return leaves toxic buildup of 0.9.
            Assert.Equal(0.9f, pawn.health.hediffSet.GetFirstHediffOfDef(HediffDefOf.ToxicBuildup).Severity, 3);
            // 30 more ticks let the return overlay act, putting the pawn back on its old cell.
            GameHost.Tick(30);
            Assert.Equal(pos, pawn.Position);
            // At class level 20 the next return also teaches the snake sage mode.
            snake.abilityClass.level = 20;
            GameHost.Tick(600);
            Game.Cast(pawn, snake.def);
            // A tick of 0 is already due; 31 ticks cover both the dequeue and the overlay's
            // action.
            queue[0].tickToAppear = 0;
            GameHost.Tick(31);
            Assert.True(pawn.Spawned);
            Assert.NotNull(pawn.GetAbility(WN_DefOf.WN_SnakeSageMode));
        }

        [Fact]
        public void J_SummonGamabunta_brings_a_trained_toad_for_20000_ticks_and_only_one()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var toad = Summon(pawn, "WN_SummonGamabunta", 8f, 20000);
            Assert.Same(WN_DefOf.WN_Gamabunta, toad.kindDef);
            // Gamabunta arrives with every trainable learned and set to follow its master when
            // drafted.
            Assert.Equal(DefDatabase<TrainableDef>.AllDefs, toad.training.learned);
            Assert.True(toad.playerSettings.followDrafted);
            GameHost.Tick(600);
            // While the first toad lives, a second cast is disabled with the cannot-summon-more
            // reason naming its kind.
            Assert.Equal("WN.CannotSummonMoreThan".Translate(toad.kindDef.label), Game.Cast(pawn, DefDatabase<AbilityDef>.GetNamed("WN_SummonGamabunta")).disabledReason);
        }

        [Fact]
        public void J_SummonKatsuyu_brings_katsuyu_for_20000_ticks()
        {
            Game.NewGame();
            Assert.Same(WN_DefOf.WN_Katsuyu, Summon(Game.Colonist(), "WN_SummonKatsuyu", 8f, 20000).kindDef);
        }

        [Fact]
        public void H_MentalBreakTomoe_a_summoned_katsuyu_without_genes_goes_berserk()
        {
            Game.NewGame();
            var katsuyu = Summon(Game.Colonist(), "WN_SummonKatsuyu", 8f, 20000);
            // TryStartMentalState returning true shows berserk is allowed for this summoned
            // Katsuyu.
            Assert.True(katsuyu.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Berserk));
        }

        [Fact]
        public void J_SummonManda_brings_manda_for_20000_ticks()
        {
            Game.NewGame();
            Assert.Same(WN_DefOf.WN_Manda, Summon(Game.Colonist(), "WN_SummonManda", 8f, 20000).kindDef);
        }

        [Fact]
        public void J_AspectOfThrumbo_summons_a_linked_thrumbo_that_assists_the_colony_at_the_caster()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var thrumbo = Summon(pawn, "WN_AspectOfThrumbo", 8f, 12500);
            Assert.Same(PawnKindDefOf.Thrumbo, thrumbo.kindDef);
            // A temporary link back to the caster, holding the same ticks left as the summoned
            // hediff, so both end together.
            var link = Get<Hediff_LinkTarget>(thrumbo, WN_DefOf.WN_ChakraEnhanced_Target_Temporary);
            Assert.Same(pawn, link.caster);
            Assert.Equal(Left(Get<Hediff>(thrumbo, WN_DefOf.WN_Summoned)), Left(link));
            // The assist-colony lord falls back to the caster's cell.
            Assert.Equal(pawn.Position, ((LordJob_AssistColony)thrumbo.GetLord().curJob).fallbackLocation);
        }

        [Fact]
        public void J_SummonSwarm_summons_two_megaspiders_and_two_spelopedes_under_one_assault_lord()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            Game.Cast(pawn, Learn(pawn, "WN_SummonSwarm").def);
            // Each swarm member waits in its own overlay, so the overlay list gives the pawns in
            // summon order.
            var overlays = map.listerThings.AllThings.OfType<SummoningOverlay>().ToList();
            var swarm = overlays.Select(o => o.pawn).ToList();
            // Two Megaspiders then two Spelopedes, each overlay at scale 1 and each summon lasting
            // 25000 ticks.
            Assert.Equal(new[] { "Megaspider", "Megaspider", "Spelopede", "Spelopede" }, swarm.Select(p => p.kindDef.defName));
            Assert.All(overlays, o => Assert.Equal(1f, o.Scale));
            Assert.All(swarm, p => Assert.Equal(25000, Left(Get<Hediff>(p, WN_DefOf.WN_Summoned))));
            GameHost.Tick(30);
            // Once spawned, all four share one lord running the auto assault job, each on the
            // assault duty.
            var lord = swarm[0].GetLord();
            Assert.IsType<LordJob_AssaultThings_Auto>(lord.curJob);
            Assert.Equal(swarm, lord.ownedPawns);
            Assert.All(swarm, p => Assert.Same(WN_DefOf.WN_AssaultThings, p.mindState.duty.def));
        }

        [Fact]
        public void J_BugContract_tames_and_links_an_insect_until_the_toggle_ends_it()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var bug = Game.Spawn(new IntVec3(20, 0, 20), true, "Megascarab");
            var pirates = bug.Faction;
            var contract = Learn(pawn, "WN_BugContract");
            // A colonist target gets no link, so the contract does not take it.
            Game.Cast(pawn, contract.def, Game.Colonist(1));
            Assert.False(Game.Colonist(1).health.hediffSet.HasHediff(WN_DefOf.WN_ChakraEnhanced_Target));
            Game.Cast(pawn, contract.def, bug);
            Assert.True(contract.Active);
            // On the bug the contract turns active, moves it into the caster's faction and trains
            // it.
            Assert.Same(pawn.Faction, bug.Faction);
            Assert.NotEmpty(bug.training.learned);
            // Casting again with no target ends the contract and returns the bug to its old
            // faction.
            Game.Cast(pawn, contract.def);
            Assert.False(contract.Active);
            Assert.Same(pirates, bug.Faction);
        }

        [Fact]
        public void J_AttackOrder_sets_bugs_on_the_target_for_the_tier_duration()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            Game.Cast(pawn, Learn(pawn, "WN_AttackOrder").def, enemy);
            // The bug attack hediff lasts 600 ticks and goes on the target, not on the caster.
            Assert.Equal(600, Left(Get<Hediff_BugAttack>(enemy, WN_DefOf.WN_BugAttack)));
            Assert.Null(pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_BugAttack));
        }

        [Fact]
        public void J_MechTakeover_gives_a_hostile_mech_to_the_mechanitor_for_5000_ticks_until_ended()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.mechanitor = new Pawn_MechanitorTracker(pawn);
            var mech = Game.Spawn(new IntVec3(20, 0, 20), true, "Mech_Militor");
            var takeover = Learn(pawn, "WN_MechTakeover");
            // A colonist target does not start the takeover.
            Game.Cast(pawn, takeover.def, Game.Colonist(1));
            Assert.False(takeover.Active);
            Game.Cast(pawn, takeover.def, mech);
            Assert.True(takeover.Active);
            Assert.Same(Faction.OfPlayer, mech.Faction);
            Assert.Same(pawn, mech.GetOverseer());
            // The mech joins the player with the caster as overseer and a temporary link of 5000
            // ticks.
            Assert.Equal(5000, Left(Get<Hediff>(mech, WN_DefOf.WN_ChakraEnhanced_Target_Temporary)));
            Game.Cast(pawn, takeover.def);
            Assert.False(takeover.Active);
            // Ending it makes the mech hostile again, with no overseer.
            Assert.True(mech.HostileTo(pawn));
            Assert.Null(mech.GetOverseer());
        }

        [Fact]
        public void J_SummonMech_calls_only_a_pawn_linked_to_the_caster_to_its_side()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var bug = Game.Spawn(new IntVec3(30, 0, 30), true, "Megascarab");
            var summon = Learn(pawn, "WN_SummonMech");
            // An unlinked bug stays where it is.
            Game.Cast(pawn, summon.def, bug);
            Assert.True(bug.Spawned);
            // The bug contract links the bug, after which the summon takes it.
            Game.Cast(pawn, Learn(pawn, "WN_BugContract").def, bug);
            Game.Cast(pawn, summon.def, bug);
            Assert.False(bug.Spawned);
            // The desummon overlay plays on the bug's old cell; 30 ticks later the bug stands on
            // the caster's cell.
            Assert.Equal(new IntVec3(30, 0, 30), Things(WN_DefOf.WN_DesummoningOverlay).Single().Position);
            GameHost.Tick(30);
            Assert.Equal(pawn.Position, bug.Position);
        }

        [Fact]
        public void J_AllyTeleport_moves_the_caster_beside_an_ally_after_the_overlay_plays()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var ally = Game.Spawn(new IntVec3(30, 0, 30));
            var teleport = Learn(pawn, "WN_Teleport");
            // A hostile target does not start the teleport.
            Game.Cast(pawn, teleport.def, Game.Spawn(new IntVec3(40, 0, 40), true));
            Assert.False(teleport.Active);
            Game.Cast(pawn, teleport.def, ally);
            // The caster waits in a stance while the overlay plays.
            Assert.IsType<Stance_Wait>(pawn.stances.curStance);
            // Still on the start cell after 53 ticks; on tick 54 the caster lands at (29, 0, 29),
            // next to the ally at (30, 0, 30), and the ability ends.
            GameHost.Tick(53);
            Assert.Equal(new IntVec3(10, 0, 10), pawn.Position);
            GameHost.Tick(1);
            Assert.Equal(new IntVec3(29, 0, 29), pawn.Position);
            Assert.False(teleport.Active);
        }

        [Fact]
        public void J_WorldTeleport_picks_a_map_with_colonists_then_an_ally_and_moves_there()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var empty = GameHost.NewMap();
            var other = GameHost.NewMap();
            var ally = GenSpawn.Spawn(NewPawn(), new IntVec3(20, 0, 20), other);
            var teleport = Learn(pawn, "WN_TeleportWorld");
            Game.Cast(pawn, teleport.def);
            // A map with none of the player's colonists is refused; the map holding the ally is
            // accepted.
            Assert.False(Find.WorldTargeter.Pick(new GlobalTargetInfo(empty.Parent)));
            Assert.True(Find.WorldTargeter.Pick(new GlobalTargetInfo(other.Parent)));
            // Picking the ally on that map completes the targeting.
            Find.Targeter.Pick(ally);
            // Energy reads 80 once the target is picked.
            Assert.Equal(80f, teleport.abilityResource.energy);
            // After 54 ticks the caster is on the other map, at (19, 0, 19), next to the ally at
            // (20, 0, 20).
            GameHost.Tick(54);
            Assert.Same(other, pawn.Map);
            Assert.Equal(new IntVec3(19, 0, 19), pawn.Position);
        }

        [Fact]
        public void J_FlyingRaijin_the_kunai_hit_takes_the_caster_beside_the_target()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(30, 0, 10), true);
            Game.Cast(pawn, Learn(pawn, "WN_FlyingRaijin").def, enemy);
            // After 20 ticks the kunai has hit, so the enemy is injured and the caster waits.
            GameHost.Tick(20);
            Assert.IsType<Stance_Wait>(pawn.stances.curStance);
            Assert.NotEmpty(enemy.health.hediffSet.hediffs.OfType<Hediff_Injury>());
            // 54 more ticks place the caster at (29, 0, 10), next to the enemy's cell (30, 0, 10).
            GameHost.Tick(54);
            Assert.Equal(new IntVec3(29, 0, 10), pawn.Position);
        }

        [Fact]
        public void J_FlyingRaijinRasengan_on_arrival_knocks_back_and_strikes_with_a_known_rasengan()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(30, 0, 10), true);
            Game.Learn(pawn, WN_DefOf.WN_Rasengan);
            Game.Cast(pawn, Learn(pawn, "WN_FlyingRaijinRasengan").def, enemy);
            GameHost.Tick(20);
            // Knowing Rasengan adds a Rasengan overlay during the approach.
            Assert.Single(Things(WN_DefOf.WN_RasenganOverlay));
            GameHost.Tick(54);
            Assert.Equal(new IntVec3(29, 0, 10), pawn.Position);
            // On arrival the enemy is knocked back at least 6 cells and either dies or loses a
            // part.
            Assert.True(enemy.Position.DistanceTo(new IntVec3(30, 0, 10)) >= 6f);
            Assert.True(enemy.Dead || enemy.health.hediffSet.hediffs.OfType<Hediff_MissingPart>().Any());
        }

        [Fact]
        public void J_SummoningOverlay_spawns_its_pawn_on_its_cell_at_the_action()
        {
            var map = Game.NewGame();
            var pawn = NewPawn();
            var overlay = (SummoningOverlay)ThingMaker.MakeThing(WN_DefOf.WN_SummoningOverlay);
            overlay.pawn = pawn;
            GenSpawn.Spawn(overlay, new IntVec3(25, 0, 25), map);
            // Nothing spawns through tick 26; the pawn appears on tick 27 on the overlay's cell
            // and map.
            GameHost.Tick(26);
            Assert.False(pawn.Spawned);
            GameHost.Tick(1);
            Assert.Equal((map, new IntVec3(25, 0, 25)), (pawn.Map, pawn.Position));
        }

        [Fact]
        public void J_TeleportOverlay_hands_its_target_to_the_flying_raijin_at_the_action()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var raijin = Learn(pawn, "WN_FlyingRaijin");
            // MakeAnimation ties the overlay to the Raijin ability, which receives the target at
            // the overlay's action.
            var overlay = (Teleport_Overlay)raijin.MakeAnimation(WN_DefOf.WN_TeleportOverlay);
            overlay.target = Game.Colonist(2);
            GenSpawn.Spawn(overlay, pawn.Position, map);
            GameHost.Tick(54);
            // After 54 ticks the caster has moved to (13, 0, 10).
            Assert.Equal(new IntVec3(13, 0, 10), pawn.Position);
        }

        [Fact]
        public void J_AssaultToil_gives_idle_pawns_a_spawned_thing_to_assault_every_300_ticks()
        {
            var map = Game.NewGame();
            var bugs = new[] { Game.Spawn(new IntVec3(20, 0, 20), true, "Megascarab"), Game.Spawn(new IntVec3(22, 0, 20), true, "Megascarab") };
            var walls = new[] { new IntVec3(30, 0, 30), new IntVec3(32, 0, 30) }.Select(c => GenSpawn.Spawn(ThingDefOf.Wall, c, map)).ToList();
            // Making the lord gives each bug a duty focused on one of the two walls.
            LordMaker.MakeNewLord(bugs[0].Faction, new LordJob_AssaultThings_Auto(bugs[0].Faction, walls, 1f, false), map, bugs);
            Assert.All(bugs, b => Assert.Contains(b.mindState.duty.focus.Thing, walls));
            walls[0].Destroy();
            // A destroyed focus is replaced on the next tick by the remaining wall.
            GameHost.Tick(1);
            Assert.All(bugs, b => Assert.Same(walls[1], b.mindState.duty.focus.Thing));
            walls[1].Destroy();
            // With no wall left the stale focus stays for 299 more ticks.
            GameHost.Tick(299);
            Assert.All(bugs, b => Assert.Same(walls[1], b.mindState.duty.focus.Thing));
            // On the 300th tick the focus is cleared, since there is nothing spawned to assault.
            GameHost.Tick(1);
            Assert.All(bugs, b => Assert.False(b.mindState.duty.focus.IsValid));
        }

        [Fact]
        public void J_LinkCaster_stays_while_a_live_target_is_linked_and_unlinks_all_when_removed()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var a = Game.Spawn(new IntVec3(20, 0, 20), false, "Megascarab");
            var b = Game.Spawn(new IntVec3(22, 0, 20), false, "Megascarab");
            Link(pawn, a);
            Link(pawn, b);
            // Killing one target leaves the caster's hediff in place while b is still alive.
            a.Kill();
            GameHost.Tick(1);
            // Removing the caster's hediff strips the link from every remaining target.
            pawn.health.RemoveHediff(Get<Hediff_LinkCaster>(pawn, WN_DefOf.WN_ChakraEnhanced_Caster));
            Assert.False(b.health.hediffSet.HasHediff(WN_DefOf.WN_ChakraEnhanced_Target));
            Link(pawn, b);
            // Removing the last target's hediff drops the caster's hediff on the next tick.
            b.health.RemoveHediff(Get<Hediff>(b, WN_DefOf.WN_ChakraEnhanced_Target));
            GameHost.Tick(1);
            Assert.False(pawn.health.hediffSet.HasHediff(WN_DefOf.WN_ChakraEnhanced_Caster));
        }

        [Fact]
        public void J_LinkTarget_takes_the_pawn_into_the_casters_faction_until_the_caster_dies_or_time_runs_out()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            var other = Game.Spawn(new IntVec3(22, 0, 20), true);
            var pirates = enemy.Faction;
            // The enemy starts in a pirate lord; linking takes it out of that lord.
            var lord = LordMaker.MakeNewLord(pirates, new LordJob_AssistColony(pirates, enemy.Position), map, new[] { enemy });
            Link(pawn, enemy);
            // other gets a temporary link lasting 2 ticks.
            WN_Utils.LinkTarget(pawn, other, WN_DefOf.WN_ChakraEnhanced_Caster, WN_DefOf.WN_ChakraEnhanced_Target_Temporary, 2);
            Assert.Equal((pawn.Faction, pawn.Faction, null), (enemy.Faction, other.Faction, enemy.GetLord()));
            // After 2 ticks the temporary link has ended and other is back with the pirates; the
            // lasting link holds.
            GameHost.Tick(2);
            Assert.Equal((pawn.Faction, pirates), (enemy.Faction, other.Faction));
            // The caster's death ends the lasting link: the enemy returns to its faction and its
            // former lord.
            pawn.Kill();
            GameHost.Tick(1);
            Assert.Equal((pirates, lord), (enemy.Faction, enemy.GetLord()));
        }

        [Fact]
        public void J_SummonedHediff_at_its_end_plays_the_desummon_overlay_at_its_scale_and_removes_the_pawn()
        {
            Game.NewGame();
            var manda = Summon(Game.Colonist(), "WN_SummonManda", 8f, 20000);
            // Forces the summoned hediff to end on the next tick.
            Get<Hediff>(manda, WN_DefOf.WN_Summoned).TryGetComp<HediffComp_Disappears>().ticksToDisappear = 1;
            GameHost.Tick(1);
            Assert.True(manda.Destroyed);
            var overlay = (Mote)Things(WN_DefOf.WN_DesummoningOverlay).Single();
            // The desummon overlay plays at scale 8 on Manda's cell.
            Assert.Equal((8f, new IntVec3(10, 0, 10)), (overlay.Scale, overlay.Position));
        }

        [Fact]
        public void J_SplitSlug_katsuyu_splits_into_8_tame_slugs_that_keep_its_scale_and_time()
        {
            var map = Game.NewGame();
            var katsuyu = Summon(Game.Colonist(), "WN_SummonKatsuyu", 8f, 20000);
            // Read before the split so the splits can be compared against it.
            int left = Left(Get<Hediff>(katsuyu, WN_DefOf.WN_Summoned));
            Game.Cast(katsuyu, DefDatabase<AbilityDef>.GetNamed("WN_SplitSlug"));
            Assert.True(katsuyu.Destroyed);
            var splits = map.mapPawns.AllPawnsSpawned.Where(p => p.kindDef == WN_DefOf.WN_KatsuyuSplit).ToList();
            Assert.Equal(8, splits.Count);
            // All eight stand on Katsuyu's cell in the player faction, keeping scale 8 and the
            // same ticks left.
            Assert.All(splits, p => Assert.Equal((katsuyu.Position, Faction.OfPlayer, 8f, left), (p.Position, p.Faction, Get<Hediff_Summoned>(p, WN_DefOf.WN_Summoned).overlayScale, Left(Get<Hediff>(p, WN_DefOf.WN_Summoned)))));
        }
    }
}
