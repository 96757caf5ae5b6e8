/*
 * Casts the mod's eye powers (Sharingan, Mangekyou, Byakugan) and the Gentle Fist techniques on a
 * fresh game, then checks their effects on hediffs, needs, factions, fire, fog and spawned things.
 * Game.Cast returns the ability's command: its disabledReason carries the refusal text, and null
 * means no gizmo is shown, so refusals are checked as values, not as errors. Game.Mangekyou sets
 * up a power for use with the Mangekyou, and several tests wait 600 ticks before casting a power
 * again. Body parts are found by defName, and On lists hediff parts in hediff order, so array
 * comparisons also check order.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Xunit;

namespace NarutoMod.Tests
{
    public class CastingTests
    {
        static AbilityDef Def(string name) => DefDatabase<AbilityDef>.GetNamed(name);
        /// <summary>
        /// Every body part with the given defName, in body order, for example both eyes.
        /// </summary>
        static BodyPartRecord[] Parts(Pawn pawn, string def) => pawn.RaceProps.body.AllParts.Where(p => p.def.defName == def).ToArray();
        /// <summary>
        /// The parts carrying hediffs of the given def, or null for whole-body hediffs, in the
        /// order of the hediff list.
        /// </summary>
        static BodyPartRecord[] On(Pawn pawn, HediffDef def) => pawn.health.hediffSet.hediffs.Where(h => h.def == def).Select(h => h.Part).ToArray();
        /// <summary>
        /// Finds the one command whose label matches the translated key. Single throws if none or
        /// several match.
        /// </summary>
        static Command Button(Pawn pawn, string key) => pawn.GetGizmos().OfType<Command>().Single(c => c.defaultLabel == key.Translate());

        [Fact]
        public void J_SharinganEyes_toggle_swaps_eye_parts_and_is_refused_without_eyes()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var tomoe = Game.Learn(pawn, WN_DefOf.WN_SharinganTomoe);
            // A learned tomoe has a regen rate of -2, meaning it drains its resource.
            Assert.Equal(-2f, tomoe.ResourceRegenRate);
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            var eyes = Parts(pawn, "Eye");
            // A Byakugan implant on the first eye shows that switching the Sharingan on replaces
            // another eye implant, and switching it off restores it.
            var other = pawn.health.AddHediff(WN_DefOf.WN_Byakugan_Implant, eyes[0]);
            Game.Cast(pawn, WN_DefOf.WN_SharinganTomoe);
            Assert.True(tomoe.Active);
            Assert.Equal(eyes, On(pawn, WN_DefOf.WN_SharinganTomoe_Implant));
            // Switching on puts tomoe implants on both eyes and removes the other implant.
            Assert.DoesNotContain(other, pawn.health.hediffSet.hediffs);
            Game.Cast(pawn, WN_DefOf.WN_SharinganTomoe);
            Assert.False(tomoe.Active);
            Assert.Empty(On(pawn, WN_DefOf.WN_SharinganTomoe_Implant));
            // Switching off restores the same hediff object, not a new one.
            Assert.Contains(other, pawn.health.hediffSet.hediffs);
            GameHost.Tick(600);
            foreach (var eye in eyes) pawn.health.AddHediff(HediffDefOf.MissingBodyPart, eye);
            // With both eyes missing, the cast is refused with the eye-implant text.
            Assert.Equal("WN.SharinganEyeMustBeImplanted".Translate(), Game.Cast(pawn, WN_DefOf.WN_SharinganTomoe).disabledReason);
        }

        [Fact]
        public void J_TomoeProgress_mental_breaks_raise_the_tomoe_until_L3_awakens_the_mangekyou()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            // The witnessed-death trigger flag together with four panic breaks, each started and
            // recovered, raises the tomoe to level 3.
            pawn.GetTriggersData().witnessedDeathOfCloseOnes = true;
            for (int i = 0; i < 4; i++)
            {
                pawn.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.PanicFlee);
                pawn.MentalState.RecoverFromState();
            }
            var tomoe = pawn.GetAbility(WN_DefOf.WN_SharinganTomoe);
            Assert.Equal(3, tomoe.LevelHumanReadable);
            Assert.True(tomoe.abilityClass.Learned(WN_DefOf.WN_Mangekyou));
            // Removing the tomoe also unlearns the Mangekyou.
            tomoe.abilityClass.RemoveAbility(tomoe);
            Assert.False(tomoe.abilityClass.Learned(WN_DefOf.WN_Mangekyou));
        }

        [Fact]
        public void J_MangekyouAwakening_needs_tomoe_L3_and_no_false_sharingan()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var tomoe = Game.Learn(pawn, WN_DefOf.WN_SharinganTomoe, 1);
            var triggers = pawn.GetTriggersData();
            // Triggers run at the learned level 1 do not awaken the Mangekyou.
            triggers.DoTriggers(pawn);
            Assert.False(tomoe.abilityClass.Learned(WN_DefOf.WN_Mangekyou));
            tomoe.ChangeLevel(2);
            // After ChangeLevel(2) the false sharingan hediff alone blocks the awakening; once it
            // is removed, the same trigger pass learns the Mangekyou.
            var fake = pawn.health.AddHediff(WN_DefOf.WN_FalseSharingan);
            triggers.DoTriggers(pawn);
            Assert.False(tomoe.abilityClass.Learned(WN_DefOf.WN_Mangekyou));
            pawn.health.RemoveHediff(fake);
            triggers.DoTriggers(pawn);
            Assert.True(tomoe.abilityClass.Learned(WN_DefOf.WN_Mangekyou));
        }

        [Fact]
        public void J_MangekyouRules_gizmos_need_the_mangekyou_on_eternal_halves_cost_blind_eye_refuses()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            Game.Learn(pawn, WN_DefOf.WN_Mangekyou);
            var power = Game.Learn(pawn, Def("WN_Distortion"));
            // The power shows no gizmo until the Mangekyou has been cast on.
            Assert.Null(Game.Cast(pawn, power.def));
            Game.Cast(pawn, WN_DefOf.WN_Mangekyou);
            Assert.Equal(20f, power.EnergyCost);
            var eyes = Parts(pawn, "Eye");
            pawn.health.AddHediff(WN_DefOf.WN_EternalMangekyou, eyes[0]);
            // The eternal hediff on one eye halves the cost, from 20 to 10.
            Assert.Equal(10f, power.EnergyCost);
            // With the eternal hediff on eyes[0], a full -1 offset puts blindness only on eyes[1],
            // and the power is then refused for lost sight.
            Ability_Mangekyou.OffsetEyeEfficiency(pawn, -1f);
            Assert.Equal(new[] { eyes[1] }, On(pawn, WN_DefOf.WN_MangekyouBlindness));
            Assert.Equal("WN.PawnLostSight".Translate(pawn.Named("PAWN")), Game.Cast(pawn, power.def).disabledReason);
        }

        [Fact]
        public void J_MangekyouRules_a_toggle_power_without_the_mangekyou_shows_no_gizmo()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var power = Game.Mangekyou(pawn, "WN_Susano");
            var tomoe = Game.Learn(pawn, WN_DefOf.WN_SharinganTomoe);
            // Removing the tomoe unlearns the Mangekyou, so the toggle power shows no gizmo.
            tomoe.abilityClass.RemoveAbility(tomoe);
            Assert.Null(Game.Cast(pawn, power.def));
        }

        [Fact]
        public void J_EyeStrainOnCast_each_cast_lowers_eye_efficiency_and_the_tooltip_says_so()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var power = Game.Mangekyou(pawn, "WN_Distortion");
            Game.Cast(pawn, power.def);
            GameHost.Tick(600);
            Game.Cast(pawn, power.def);
            var blindness = pawn.health.hediffSet.hediffs.OfType<Hediff_MangekyouBlindness>().ToList();
            // Two casts leave one blindness hediff per eye, each at -0.1. That is two casts at the
            // -5% shown in the tooltip, added into the same hediff.
            Assert.Equal(2, blindness.Count);
            Assert.All(blindness, b => Assert.Equal(-0.1f, b.eyeEfficiencyOffset, 3));
            Assert.Contains("WN.EyeEfficiencyOffsetOnCast".Translate("-5%"), power.GetAbilityInfo(true));
        }

        [Fact]
        public void J_Amaterasu_rains_16_black_fires_until_cancelled()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var power = (Ability_Amaterasu)Game.Mangekyou(pawn, "WN_Amaterasu");
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            Game.Cast(pawn, power.def, enemy);
            // Casting on the enemy launches 16 projectiles and turns the power on.
            Assert.Equal(16, power.blackFiresProjectiles.Count);
            Assert.True(power.Active);
            // After 33 ticks every projectile has been destroyed and 16 black fires exist, while
            // the power stays active until it is cancelled.
            GameHost.Tick(33);
            Assert.All(power.blackFiresProjectiles, p => Assert.True(p.Destroyed));
            Assert.Equal(16, power.blackFires.Count);
            Assert.True(power.Active);
            // The cancel command destroys the tracked fires and turns the power off.
            Button(pawn, "WN.CancelAmaterasu").ProcessInput(null);
            Assert.All(power.blackFires, f => Assert.True(f.Destroyed));
            Assert.False(power.Active);
        }

        [Fact]
        public void J_BlackFire_no_swat_puts_it_out_and_the_amaterasu_cancel_leaves_none_burning()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var power = (Ability_Amaterasu)Game.Mangekyou(pawn, "WN_Amaterasu");
            Game.Cast(pawn, power.def, new IntVec3(30, 0, 30));
            GameHost.Tick(600);
            var fire = power.blackFires[0];
            float size = fire.fireSize;
            // Beating the fire leaves its size unchanged.
            new Verb_BeatFire { caster = pawn }.TryStartCastOn(fire);
            Assert.Equal(size, fire.fireSize);
            Button(pawn, "WN.CancelAmaterasu").ProcessInput(null);
            // After the cancel, no black fire is left anywhere on the map.
            Assert.Empty(map.listerThings.ThingsOfDef(WN_DefOf.WN_BlackFire));
        }

        [Fact]
        public void J_AmaterasuProj_sets_black_fire_on_what_it_hits_or_on_the_ground()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            // Here the power is only learned, not set up with the Mangekyou, because the
            // projectiles are spawned and launched by hand.
            var power = (Ability_Amaterasu)Game.Learn(pawn, Def("WN_Amaterasu"));
            var enemy = Game.Spawn(new IntVec3(10, 0, 16), true);
            var bed = GenSpawn.Spawn(DefDatabase<ThingDef>.GetNamed("Bed"), new IntVec3(16, 0, 10), map);
            foreach (var target in new LocalTargetInfo[] { enemy, bed })
            {
                var projectile = (AmaterasuProjectile)GenSpawn.Spawn(WN_DefOf.WN_AmaterasuProjectile, pawn.Position, map);
                projectile.ability = power;
                projectile.Launch(pawn, target, target, ProjectileHitFlags.IntendedTarget);
            }
            GameHost.Tick(12);
            // After 12 ticks there is one fire per projectile, in launch order. The first is
            // attached to the enemy; the second has no parent and sits on the ground at the bed's
            // cell.
            Assert.Equal(2, power.blackFires.Count);
            Assert.Same(enemy, power.blackFires[0].parent);
            Assert.Null(power.blackFires[1].parent);
            Assert.Equal(new IntVec3(16, 0, 10), power.blackFires[1].Position);
            // The bed is left at 90 hit points.
            Assert.Equal(90, bed.HitPoints);
        }

        [Fact]
        public void J_Kagutsuchi_stays_active_with_its_hediff_or_fires_and_the_cancel_puts_them_out()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var power = (Ability_Kagutsuchi)Game.Mangekyou(pawn, "WN_Kagutsuchi");
            Game.Cast(pawn, power.def);
            var hediff = (HediffAbility)pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Kagutsuchi);
            // The hediff added by the cast points back to the power.
            Assert.Same(power, hediff.ability);
            Assert.True(power.Active);
            var fire = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, new IntVec3(20, 0, 20), map, 1f);
            power.blackFires.Add(fire);
            // With a black fire tracked, removing the hediff does not turn the power off. Only the
            // cancel command destroys the fire and ends it.
            pawn.health.RemoveHediff(hediff);
            Assert.True(power.Active);
            Button(pawn, "WN.CancelKagutsuchi").ProcessInput(null);
            Assert.True(fire.Destroyed);
            Assert.False(power.Active);
        }

        [Fact]
        public void J_Distortion_stuns_every_hostile_on_the_map_and_is_refused_without_energy()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var power = Game.Mangekyou(pawn, "WN_Distortion");
            var enemy = Game.Spawn(new IntVec3(45, 0, 45), true);
            // At 5 energy the cast is refused with the not-enough-energy text and has no effect.
            power.abilityResource.energy = 5f;
            Assert.Equal("TMF.NotEnoughEnergy".Translate(), Game.Cast(pawn, power.def).disabledReason);
            Assert.False(enemy.stances.stunner.Stunned);
            power.abilityResource.energy = 100f;
            Game.Cast(pawn, power.def);
            // The enemy at the far corner is stunned for 7500 ticks, while colonist 1 is not
            // stunned.
            Assert.Equal(7500, enemy.stances.stunner.StunTicksLeft);
            Assert.False(Game.Colonist(1).stances.stunner.Stunned);
        }

        [Fact]
        public void J_KamuiTeleport_moves_the_caster_to_the_picked_cell()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_KamuiTeleportation").def, new IntVec3(30, 0, 35));
            Assert.Equal(new IntVec3(30, 0, 35), pawn.Position);
        }

        [Fact]
        public void J_KamuiTarget_destroys_one_body_part_of_the_target()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_KamuiTarget").def, enemy);
            // Either outcome passes, since destroying a vital part can kill the target.
            Assert.True(enemy.Dead || enemy.health.hediffSet.hediffs.OfType<Hediff_MissingPart>().Any());
        }

        [Fact]
        public void J_KotoEnslave_enslaves_a_non_colonist_for_40_goodwill_and_refuses_colonists()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var power = Game.Mangekyou(pawn, "WN_KotoamatsukamiEnslave");
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            Game.Cast(pawn, power.def, Game.Colonist(1));
            // Targeting a colonist only posts this message and does not enslave.
            Assert.Equal("WN.MustTargetNonColonists".Translate(), Messages.sent.Last().text);
            Assert.False(Game.Colonist(1).IsSlave);
            Game.Cast(pawn, power.def, enemy);
            Assert.True(enemy.IsSlave);
            Assert.Same(pawn.Faction, enemy.guest.HostFaction);
            // The enemy becomes a slave hosted by the caster's faction, and its faction's goodwill
            // with the caster ends at -40.
            Assert.Equal(-40, enemy.Faction.GoodwillWith(pawn.Faction));
        }

        [Fact]
        public void J_KotoRecruit_moves_the_target_into_the_casters_faction()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            // The faction is saved before the cast, because enemy.Faction changes to the caster's
            // faction.
            var pirates = enemy.Faction;
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_KotoamatsukamiRecruit").def, enemy);
            Assert.Same(pawn.Faction, enemy.Faction);
            Assert.Equal(0, pirates.GoodwillWith(pawn.Faction));
        }

        [Fact]
        public void J_Reflect_has_charge_only_with_the_eternal_mangekyou()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var power = Game.Mangekyou(pawn, "WN_Reflect");
            // Without the eternal hediff the power has no charge and is refused as on cooldown.
            Assert.Equal("TMF.OnCooldown".Translate(), Game.Cast(pawn, power.def).disabledReason);
            pawn.health.AddHediff(WN_DefOf.WN_EternalMangekyou, Parts(pawn, "Eye")[0]);
            Game.Cast(pawn, power.def);
            Assert.NotNull(pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Reflect));
        }

        [Fact]
        public void J_Timelapse_ages_the_target_to_100_with_old_age_conditions()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_Timelapse").def, enemy);
            // 360,000,000 ticks is 100 years at 3,600,000 ticks per year.
            Assert.Equal(360000000L, enemy.ageTracker.AgeBiologicalTicks);
            // Each old-age condition is checked on every part of its kind: frailty on the spine,
            // bad back on the torso, cataract on each eye and hearing loss on each ear.
            Assert.Equal(Parts(enemy, "Spine"), On(enemy, HediffDefOf.Frail));
            Assert.Equal(Parts(enemy, "Torso"), On(enemy, HediffDefOf.BadBack));
            Assert.Equal(Parts(enemy, "Eye"), On(enemy, HediffDefOf.Cataract));
            Assert.Equal(Parts(enemy, "Ear"), On(enemy, WN_DefOf.HearingLoss));
        }

        [Fact]
        public void J_Transfer_moves_the_casters_wounds_to_the_target_unless_it_lacks_the_part()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            var torso = Parts(pawn, "Torso")[0];
            var ear = Parts(pawn, "Ear")[0];
            pawn.TakeDamage(new DamageInfo(DamageDefOf.Cut, 5f, 0f, -1f, null, torso));
            var lostEar = pawn.health.AddHediff(HediffDefOf.MissingBodyPart, ear);
            // The enemy already lacks this ear, so the caster's missing-ear hediff is not given to
            // it.
            enemy.health.AddHediff(HediffDefOf.MissingBodyPart, ear);
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_Transfer").def, enemy);
            // The caster keeps no injury and no missing part. The enemy gains only the torso
            // injury.
            Assert.DoesNotContain(pawn.health.hediffSet.hediffs, h => h is Hediff_Injury || h is Hediff_MissingPart);
            Assert.Equal(new[] { torso }, enemy.health.hediffSet.hediffs.OfType<Hediff_Injury>().Select(h => h.Part));
            Assert.DoesNotContain(lostEar, enemy.health.hediffSet.hediffs);
        }

        [Fact]
        public void J_WickedAmaterasu_chills_hostiles_near_the_target_cell()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var near = Game.Spawn(new IntVec3(30, 0, 30), true);
            var far = Game.Spawn(new IntVec3(40, 0, 40), true);
            var ally = Game.Spawn(new IntVec3(31, 0, 31));
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_WickedAmaterasu").def, new IntVec3(32, 0, 30));
            // The enemy about two cells from the target cell reaches hypothermia severity 0.99.
            // The far enemy and the non-hostile pawn get none.
            Assert.Equal(0.99f, near.health.hediffSet.GetFirstHediffOfDef(HediffDefOf.Hypothermia).Severity);
            Assert.False(far.health.hediffSet.HasHediff(HediffDefOf.Hypothermia));
            Assert.False(ally.health.hediffSet.HasHediff(HediffDefOf.Hypothermia));
        }

        [Fact]
        public void J_WickedEyes_makes_hostiles_near_the_target_flee_in_panic()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var near = Game.Spawn(new IntVec3(30, 0, 30), true);
            var far = Game.Spawn(new IntVec3(40, 0, 40), true);
            near.jobs.StartJob(JobMaker.MakeJob(JobDefOf.Wait_Combat));
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_WickedEyes").def, new IntVec3(32, 0, 30));
            // The near enemy's combat wait is ended and it enters panic flee. The enemy at (40, 0,
            // 40) is not affected.
            Assert.Null(near.CurJob);
            Assert.Equal(MentalStateDefOf.PanicFlee, near.MentalState.def);
            Assert.False(far.InMentalState);
        }

        [Fact]
        public void J_Tsukuyomi_puts_the_target_in_a_3_day_catatonia_with_no_rest_or_food()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_Tsukuyomi").def, enemy);
            var catatonia = enemy.health.hediffSet.GetFirstHediffOfDef(HediffDefOf.CatatonicBreakdown);
            // 180,000 ticks is 3 days at 60,000 ticks per day. Rest and food are both set to 0.
            Assert.Equal(180000, catatonia.TryGetComp<HediffComp_Disappears>().ticksToDisappear);
            Assert.Equal(0f, enemy.needs.rest.CurLevel);
            Assert.Equal(0f, enemy.needs.food.CurLevel);
        }

        [Fact]
        public void J_Byakugan_toggle_sets_tattoo_and_eye_implants_and_is_refused_when_blind()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var byakugan = Game.Learn(pawn, WN_DefOf.WN_Byakugan);
            // Like the Sharingan, a learned Byakugan drains its resource at -2.
            Assert.Equal(-2f, byakugan.ResourceRegenRate);
            pawn.genes.AddGene(WN_DefOf.WN_ByakuganGene, false);
            Game.Cast(pawn, WN_DefOf.WN_Byakugan);
            Assert.Same(WN_DefOf.WN_ByakuganTattoo, pawn.style.FaceTattoo);
            Assert.Equal(Parts(pawn, "Eye"), On(pawn, WN_DefOf.WN_Byakugan_Implant));
            Game.Cast(pawn, WN_DefOf.WN_Byakugan);
            // Switching off clears the tattoo and removes the implants from both eyes.
            Assert.Null(pawn.style.FaceTattoo);
            Assert.Empty(On(pawn, WN_DefOf.WN_Byakugan_Implant));
            GameHost.Tick(600);
            foreach (var eye in Parts(pawn, "Eye")) pawn.health.AddHediff(HediffDefOf.MissingBodyPart, eye);
            // With both eyes missing, the toggle is refused for lost sight.
            Assert.Equal("WN.PawnLostSight".Translate(pawn.Named("PAWN")), Game.Cast(pawn, WN_DefOf.WN_Byakugan).disabledReason);
        }

        [Fact]
        public void J_ByakuganXRay_unfogs_within_30_cells_every_60_ticks_and_the_flag_stays()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var byakugan = (Ability_Byakugan)Game.Learn(pawn, WN_DefOf.WN_Byakugan);
            Game.Cast(pawn, WN_DefOf.WN_Byakugan);
            // Two cells are fogged by hand. After 60 ticks with X-ray on, only the one within 30
            // cells of the pawn has been unfogged.
            map.fogGrid.fogged.UnionWith(new[] { new IntVec3(35, 0, 10), new IntVec3(45, 0, 45) });
            Button(pawn, "WN.XRay").ProcessInput(null);
            GameHost.Tick(60);
            Assert.Equal(new[] { new IntVec3(45, 0, 45) }, map.fogGrid.fogged);
            Game.Cast(pawn, WN_DefOf.WN_Byakugan);
            // Turning the Byakugan off leaves the X-ray flag set.
            Assert.True(byakugan.xrayEnabled);
        }

        [Fact]
        public void J_MoonBeam_shows_with_byakugan_L2_on_and_drops_a_beam_on_the_cell()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            Game.Learn(pawn, WN_DefOf.WN_Byakugan, 1);
            var beam = Game.Learn(pawn, Def("WN_MoonBeam"));
            // With the Byakugan learned at level 1 but off, the beam shows no gizmo.
            Assert.Null(Game.Cast(pawn, beam.def));
            Game.Cast(pawn, WN_DefOf.WN_Byakugan);
            Game.Cast(pawn, beam.def, new IntVec3(30, 0, 30));
            var mote = map.listerThings.AllThings.OfType<MoonBeam>().Single();
            Assert.Equal(new IntVec3(30, 0, 30), mote.Position);
            // The cast spawns one MoonBeam at the chosen cell, set to deal damage after 60 ticks
            // and pointing back to the casting ability.
            Assert.Equal(60, mote.tickToDamage);
            Assert.Same(beam, mote.sourceAbility);
        }

        [Fact]
        public void J_MoonBeamMote_burns_everyone_in_the_radius_after_60_ticks()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var beam = Game.Learn(pawn, Def("WN_MoonBeam"));
            var enemy = Game.Spawn(new IntVec3(30, 0, 30), true);
            var ally = Game.Spawn(new IntVec3(31, 0, 31));
            var far = Game.Spawn(new IntVec3(40, 0, 40), true);
            // The beam is made through MakeAnimation and spawned by hand, so the test does not
            // depend on casting it.
            var mote = (MoonBeam)beam.MakeAnimation(WN_DefOf.WN_MoonBeam);
            mote.tickToDamage = 60;
            GenSpawn.Spawn(mote, new IntVec3(30, 0, 30), map);
            GameHost.Tick(60);
            // Nothing is hurt after 60 ticks; the damage lands on the next tick.
            Assert.Empty(enemy.health.hediffSet.hediffs);
            GameHost.Tick(1);
            // The 61st tick spawns the beam mote at scale 30 and hurts both the enemy and the
            // allied pawn, but not the pawn at (40, 0, 40).
            var beamMote = map.listerThings.AllThings.OfType<Mote>().Single(m => m.def == WN_DefOf.WN_Mote_MoonBeam);
            Assert.Equal(30f, beamMote.Scale);
            Assert.All(new[] { enemy, ally }, p => Assert.NotEmpty(p.health.hediffSet.hediffs));
            Assert.Empty(far.health.hediffSet.hediffs);
        }

        [Fact]
        public void J_GentleFist_toggles_on_for_its_cost_and_off()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var fist = Game.Learn(pawn, WN_DefOf.WN_GentleFist);
            Game.Cast(pawn, WN_DefOf.WN_GentleFist);
            Assert.True(fist.Active);
            // Switching on spends 20 of the 100 energy.
            Assert.Equal(80f, fist.abilityResource.energy);
            Game.Cast(pawn, WN_DefOf.WN_GentleFist);
            Assert.False(fist.Active);
        }

        [Fact]
        public void J_Rotation_knocks_back_stuns_and_hits_adjacent_pawns_every_tick()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            Game.Learn(pawn, WN_DefOf.WN_Rotation);
            var enemy = Game.Spawn(pawn.Position + new IntVec3(1, 0, 0), true);
            Game.Cast(pawn, WN_DefOf.WN_Rotation);
            GameHost.Tick(1);
            // After a single tick the adjacent enemy has been pushed at least 2 cells away,
            // stunned and injured.
            Assert.True(enemy.Position.DistanceTo(pawn.Position) >= 2f);
            Assert.True(enemy.stances.stunner.Stunned);
            Assert.NotEmpty(enemy.health.hediffSet.hediffs.OfType<Hediff_Injury>());
        }

        [Fact]
        public void J_SixtyFourPalms_stuns_the_hostiles_around_and_strikes_each_in_turn()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var palms = Game.Learn(pawn, Def("WN_SixtyFourPalms"));
            var enemies = new[] { Game.Spawn(new IntVec3(13, 0, 13), true), Game.Spawn(new IntVec3(7, 0, 12), true), Game.Spawn(new IntVec3(10, 0, 14), true) };
            // Walls on every cell within 1.5 of the third enemy close it in, yet it is still
            // stunned and struck like the other two.
            foreach (var c in GenRadial.RadialCellsAround(enemies[2].Position, 1.5f, false)) GenSpawn.Spawn(ThingDefOf.Wall, c, map);
            Game.Cast(pawn, palms.def);
            // The cast spawns exactly one SixtyFourPalms thing.
            Assert.Single(map.listerThings.AllThings.OfType<SixtyFourPalms>());
            Assert.All(enemies, e => Assert.True(e.stances.stunner.Stunned));
            GameHost.Tick(300);
            // After 300 ticks all three enemies carry chakra mute, and the ability has turned off.
            Assert.All(enemies, e => Assert.True(e.health.hediffSet.HasHediff(WN_DefOf.WN_ChakraMute)));
            Assert.False(palms.Active);
        }

        [Fact]
        public void J_PalmsBuilding_vanishes_181_ticks_after_it_spawns()
        {
            var map = Game.NewGame();
            var palms = GenSpawn.Spawn(WN_DefOf.WN_SixtyFourPalms, new IntVec3(20, 0, 20), map);
            // The thing survives 180 ticks and is destroyed on tick 181.
            GameHost.Tick(180);
            Assert.False(palms.Destroyed);
            GameHost.Tick(1);
            Assert.True(palms.Destroyed);
        }

        [Fact]
        public void J_MangekyouBlindness_offsets_add_up_lower_sight_and_survive_a_save()
        {
            Game.NewGame();
            Ability_Mangekyou.OffsetEyeEfficiency(Game.Colonist(), -0.2f);
            // The two offsets add up to -0.5 on each eye.
            Ability_Mangekyou.OffsetEyeEfficiency(Game.Colonist(), -0.3f);
            GameHost.SaveAndLoad();
            // The colonist is fetched after the reload, so the checks read the loaded pawn.
            var pawn = Game.Colonist();
            var blindness = pawn.health.hediffSet.hediffs.OfType<Hediff_MangekyouBlindness>().ToList();
            Assert.Equal(Parts(pawn, "Eye"), blindness.Select(h => h.Part));
            Assert.All(blindness, h => Assert.Equal(-0.5f, h.CurStage.partEfficiencyOffset, 3));
            // Both eyes at -0.5 efficiency leave the sight capacity at 0.5.
            Assert.Equal(0.5f, pawn.health.capacities.GetLevel(PawnCapacityDefOf.Sight), 3);
        }
    }
}
