/*
 * Tests the mod's jutsu abilities, projectiles and spawned things on a fresh map. Each fact calls
 * Game.NewGame first, places pawns, beds, fires or ash with the static helpers, then casts an
 * ability or launches a projectile. It then advances time with GameHost.Tick and asserts on hit
 * points, injury severity, hediffs, gas, weather, gizmos or which things exist. All targets are
 * absolute cells, so most asserts rely on where each thing is placed relative to the cast target.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    /// <summary>
    /// Beds here start at 100 hit points, as the untouched bed in the flame cone test shows, so
    /// every bed assert reads as damage taken, e.g. 85 means 15.
    /// </summary>
    public class ElementTests
    {
        /// <summary>
        /// Looks the ability def up by name and hands it to Game.Learn, returning the learned
        /// ability so a test can read its cost or state without casting.
        /// </summary>
        static Ability Learn(Pawn pawn, string def, int level = 0) => Game.Learn(pawn, DefDatabase<AbilityDef>.GetNamed(def), level);
        /// <summary>
        /// Learns and casts in one call; with no pawn given the caster is Game.Colonist(), which is
        /// why later asserts on Game.Colonist() or Game.Colonist(0) check that the caster was
        /// spared.
        /// </summary>
        static Ability Cast(string def, LocalTargetInfo? target = null, int level = 0, Pawn pawn = null) => Game.LearnAndCast(pawn ?? Game.Colonist(), DefDatabase<AbilityDef>.GetNamed(def), level, target);
        /// <summary>
        /// The cast to T throws if the def's thing class is not a T, so a def pointing at the wrong
        /// class fails here rather than at an assert.
        /// </summary>
        static T Make<T>(string def, IntVec3 c) where T : Thing => (T)GenSpawn.Spawn(DefDatabase<ThingDef>.GetNamed(def), c, Find.CurrentMap);
        static Thing Bed(int x, int z) => Make<Thing>("Bed", new IntVec3(x, 0, z));
        /// <summary>
        /// Uses the "Colonist" kind unless another is named; tests pass "Mech_Militor" to get a
        /// mechanoid target.
        /// </summary>
        static Pawn Enemy(int x, int z, string kind = "Colonist") => Game.Spawn(new IntVec3(x, 0, z), true, kind);
        /// <summary>
        /// Counts only death, injuries and missing parts, so breathing, tornado or coffin hediffs
        /// do not make a pawn hurt; tests check those separately with Has.
        /// </summary>
        static bool Hurt(Pawn p) => p.Dead || p.health.hediffSet.hediffs.Any(h => h is Hediff_Injury || h is Hediff_MissingPart);
        /// <summary>
        /// Sums injury severity only and ignores missing parts, which gives the exact totals
        /// asserted later, such as 6 from an ash cloud or 28 from a sand coffin.
        /// </summary>
        static float Injury(Pawn p) => p.health.hediffSet.hediffs.OfType<Hediff_Injury>().Sum(h => h.Severity);
        static bool Has(Pawn p, HediffDef def) => p.health.hediffSet.HasHediff(def);
        static Thing Fire(int x, int z) => GenSpawn.Spawn(ThingDefOf.Fire, new IntVec3(x, 0, z), Find.CurrentMap);
        /// <summary>
        /// Single throws when there are zero or several things of type T on the map, so a test
        /// using it also asserts that exactly one was spawned.
        /// </summary>
        static T One<T>() => Find.CurrentMap.listerThings.AllThings.OfType<T>().Single();
        /// <summary>
        /// Spawns the projectile at (10, 20) and launches it straight from Game.Colonist() with no
        /// cast and no energy spent; only a Bullet_Ability gets the ability reference, which stays
        /// null unless one is passed.
        /// </summary>
        static Projectile Shoot(string def, LocalTargetInfo target, Ability ability = null)
        {
            var p = Make<Projectile>(def, new IntVec3(10, 0, 20));
            if (p is Bullet_Ability b) b.ability = ability;
            p.Launch(Game.Colonist(), target, target, ProjectileHitFlags.IntendedTarget);
            return p;
        }
        /// <summary>
        /// Puts rot stink at density 255 under the ash before spawning it, because ash spawned
        /// without the gas is asserted to be destroyed within 120 ticks.
        /// </summary>
        static AshBurning Ash(int x, int z)
        {
            var map = Find.CurrentMap;
            map.gasGrid.AddGas(new IntVec3(x, 0, z), map, GasType.RotStink, 255);
            return Make<AshBurning>("WN_AshBurning", new IntVec3(x, 0, z));
        }

        [Fact]
        public void J_AshCone_leaves_ash_and_rot_stink_in_a_cone_toward_the_target()
        {
            // The cast aims at (20, 10); after 11 ticks (15, 11) must hold both ash and rot stink,
            // while (10, 15) and (16, 14) must stay clear of ash.
            var map = Game.NewGame();
            Cast("WN_AshBurning", new IntVec3(20, 0, 10));
            GameHost.Tick(11);
            Assert.NotNull(new IntVec3(15, 0, 11).GetFirstThing<AshBurning>(map));
            Assert.True(new IntVec3(15, 0, 11).AnyGas(map, GasType.RotStink));
            Assert.Null(new IntVec3(10, 0, 15).GetFirstThing<AshBurning>(map));
            Assert.Null(new IntVec3(16, 0, 14).GetFirstThing<AshBurning>(map));
        }

        [Fact]
        public void J_AshCloud_burns_pawns_blows_up_joined_ash_on_fire_and_fades()
        {
            // The three ash cells in a row at z = 30 touch each other, the one at (30, 40) stands
            // alone and the one at (40, 40) has no rot stink under it.
            var map = Game.NewGame();
            Ash(30, 30); Ash(31, 30); Ash(32, 30);
            var lone = Ash(30, 40);
            var noGas = Make<AshBurning>("WN_AshBurning", new IntVec3(40, 0, 40));
            // Standing on the first joined ash cell, this pawn takes the cloud's burn damage,
            // which the test requires to total exactly 6 after 120 ticks.
            var enemy = Enemy(30, 30);
            GameHost.Tick(120);
            Assert.True(noGas.Destroyed);
            Assert.Equal(6f, Injury(enemy));
            // Blind smoke is added to the middle joined cell before the fire is lit. This lets the
            // test show that the blast clears rot stink there but leaves other gas alone.
            map.gasGrid.AddGas(new IntVec3(31, 0, 30), map, GasType.BlindSmoke, 100);
            Fire(32, 30);
            GameHost.Tick(3);
            // After the fire touches the row, the joined ash is gone and one ash remains, which is
            // the lone one still waiting to fade.
            Assert.Single(map.listerThings.ThingsOfDef(WN_DefOf.WN_AshBurning));
            Assert.False(new IntVec3(31, 0, 30).AnyGas(map, GasType.RotStink));
            Assert.True(new IntVec3(31, 0, 30).AnyGas(map, GasType.BlindSmoke));
            Assert.True(enemy.Dead || enemy.health.hediffSet.hediffs.OfType<Hediff_MissingPart>().Any());
            // The lone ash must be gone 1203 ticks after it spawned (120 + 3 + 1080), though it
            // never touched fire.
            GameHost.Tick(1080);
            Assert.True(lone.Destroyed);
        }

        [Fact]
        public void J_FlameTrick_toggling_on_detonates_every_ash()
        {
            var map = Game.NewGame();
            Ash(30, 30); Ash(40, 40);
            var enemy = Enemy(40, 40);
            // Active is read straight after the cast, and every ash is already gone on the next
            // line, so the detonation happens at cast time, not on a tick.
            Assert.True(Cast("WN_FlameTrick").Active);
            Assert.Empty(map.listerThings.ThingsOfDef(WN_DefOf.WN_AshBurning));
            // The enemy standing on the ash at (40, 40) is only checked two ticks later, so the
            // blast damage lands after the ash is removed.
            GameHost.Tick(2);
            Assert.True(Hurt(enemy));
        }

        [Fact]
        public void J_MajesticFlameDestroyer_burns_a_cone_for_58_and_keeps_its_effecter()
        {
            var map = Game.NewGame();
            // The first bed lies on the line toward the target at (10, 20); the second lies off to
            // the side as a control.
            var inCone = Bed(10, 16);
            var aside = Bed(16, 10);
            var power = Cast("WN_MajesticFlameDestroyer", new IntVec3(10, 0, 20));
            // Right after the cast the maintained spew effecter must have exactly 30 ticks left,
            // which the test name calls keeping its effecter.
            Assert.Equal(30, power.maintainedEffecters.Single(e => e.def == WN_DefOf.WN_Fire_SpewLong).ticksLeft);
            GameHost.Tick(14);
            // After 14 ticks the bed in the cone is at 42 hit points, which is 58 damage (100 -
            // 58), while the bed to the side keeps all 100.
            Assert.Equal(42, inCone.HitPoints);
            Assert.Equal(100, aside.HitPoints);
            Assert.False(Hurt(Game.Colonist()));
            Assert.NotNull(new IntVec3(10, 0, 14).GetFirstThing<Fire>(map));
        }

        [Fact]
        public void J_FireAbsorption_puts_out_near_fires_but_black_ones_for_capped_energy()
        {
            var map = Game.NewGame();
            // The three near fires surround the caster's area, the fire at (30, 30) is out of
            // reach, and the black fire is close by but must survive.
            var near = new[] { Fire(12, 12), Fire(13, 10), Fire(10, 14) };
            var far = Fire(30, 30);
            var black = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, new IntVec3(11, 0, 11), map, 1f);
            var power = Cast("WN_FireAbsorption");
            Assert.All(near, f => Assert.True(f.Destroyed));
            Assert.False(far.Destroyed || black.Destroyed);
            // Absorbing fires is asserted to leave energy at exactly 100, so gains past that value
            // are dropped.
            Assert.Equal(100f, power.abilityResource.energy);
        }

        [Fact]
        public void J_CrashingWave_douses_fire_knocks_back_and_hits_everything()
        {
            Game.NewGame();
            var enemy = Enemy(31, 30);
            var fire = Fire(30, 31);
            var bed = Bed(29, 30);
            // The fire, enemy and bed each sit one cell from the target at (30, 30), so one wave
            // must reach all three.
            Cast("WN_CrashingWave", new IntVec3(30, 0, 30));
            Assert.True(fire.Destroyed);
            // The enemy started at (31, 30) and must end at least 4 cells from there.
            Assert.True(enemy.Position.DistanceTo(new IntVec3(31, 0, 30)) >= 4f);
            Assert.True(Has(enemy, WN_DefOf.WN_CrashingWaveBreathingDifficulties) && Hurt(enemy));
            // 85 hit points means the wave deals 15 to buildings.
            Assert.Equal(85, bed.HitPoints);
            // The breathing hediff must clear by itself within 600 ticks.
            GameHost.Tick(600);
            Assert.False(Has(enemy, WN_DefOf.WN_CrashingWaveBreathingDifficulties));
        }

        [Fact]
        public void J_WaterDragon_spares_the_caster_and_hits_the_rest_for_20()
        {
            Game.NewGame();
            var enemy = Enemy(12, 12);
            var fire = Fire(11, 9);
            var bed = Bed(9, 11);
            // The target (11, 10) has the fire, bed and enemy on nearby cells; the bed at 80 hit
            // points shows 20 damage.
            Cast("WN_WaterDragon", new IntVec3(11, 0, 10));
            Assert.True(fire.Destroyed);
            Assert.Equal(80, bed.HitPoints);
            Assert.True(Has(enemy, WN_DefOf.WN_WaterDragonBreathingDifficulties) && Hurt(enemy));
            // The caster must stay unhurt even though the dragon hits everything else around the
            // target.
            Assert.False(Hurt(Game.Colonist()));
            GameHost.Tick(600);
            Assert.False(Has(enemy, WN_DefOf.WN_WaterDragonBreathingDifficulties));
        }

        [Fact]
        public void J_Rain_turns_the_weather_to_rain()
        {
            var map = Game.NewGame();
            Cast("WN_Rain");
            Assert.Same(WN_DefOf.Rain, map.weatherManager.curWeather);
        }

        [Fact]
        public void J_Blizzard_snows_and_offers_only_a_cancel_while_its_overlay_runs()
        {
            var map = Game.NewGame();
            var power = Cast("WN_Blizzard");
            Assert.Same(WN_DefOf.SnowGentle, map.weatherManager.curWeather);
            // While the blizzard is active the ability offers one gizmo, the translated cancel
            // command, in place of its usual cast command.
            var cancel = (Command)power.GetGizmos().Single();
            Assert.Equal("WN.CancelBlizzard".Translate(), cancel.defaultLabel);
            // ProcessInput is given a null event, which is enough to cancel; after that the single
            // gizmo is a CommandAbility again.
            cancel.ProcessInput(null);
            Assert.False(power.Active);
            Assert.IsType<CommandAbility>(power.GetGizmos().Single());
        }

        [Fact]
        public void J_IceMirrorTurret_the_mirror_leaves_its_abilitys_list_when_destroyed()
        {
            Game.NewGame();
            // The cast result is cast to Ability_IceMirror so the test can read the list of
            // mirrors it keeps.
            var power = (Ability_IceMirror)Cast("WN_IceMirror", new IntVec3(20, 0, 20));
            var mirror = power.iceMirrors.Single();
            Assert.Equal(new IntVec3(20, 0, 20), mirror.Position);
            // Destroying the mirror must also remove it from the ability's list, which ends up
            // empty.
            mirror.Destroy();
            Assert.Empty(power.iceMirrors);
        }

        [Fact]
        public void J_IceMirrorTeleport_moves_onto_a_mirror_and_refuses_other_targets()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var mirror = Make<IceMirror>("WN_IceMirror", new IntVec3(30, 0, 30));
            // Targeting a bed must be refused with the translated must-target message as the last
            // sent message, and the pawn must not move.
            Cast("WN_IceMirror_Teleport", Bed(20, 20));
            Assert.Equal("WN.MustTargetIceMirror".Translate(), Messages.sent.Last().text);
            // 600 ticks pass before the same ability is cast a second time, now at a real mirror.
            GameHost.Tick(600);
            Cast("WN_IceMirror_Teleport", mirror);
            Assert.Equal(mirror.Position, pawn.Position);
        }

        [Fact]
        public void J_Tornado_spawns_a_tornado_that_the_cancel_removes()
        {
            Game.NewGame();
            var power = Cast("WN_Tornado", new IntVec3(30, 0, 30));
            var tornado = One<WindTornado>();
            // Tuple equality checks the three values the cast sets on the tornado together: 5000
            // ticks to disappear, radius 3 and the tier 1 hediff.
            Assert.Equal((5000, 3f, WN_DefOf.WN_Tornado_Tier1), (tornado.ticksLeftToDisappear, tornado.radius, tornado.hediff));
            Assert.True(power.Active);
            // The cancel command is picked by its translated label from the ability's gizmos,
            // since the ability can show other commands too.
            power.GetGizmos().OfType<Command>().Single(c => c.defaultLabel == "WN.CancelTornado".Translate()).ProcessInput(null);
            Assert.True(tornado.Destroyed);
            Assert.False(power.Active);
        }

        [Fact]
        public void J_WindTornado_pulls_pawns_in_then_dissipates_with_a_message()
        {
            var map = Game.NewGame();
            // The tornado is made and set up by hand with only 60 ticks left so that the test sees
            // it dissipate.
            var tornado = (WindTornado)ThingMaker.MakeThing(WN_DefOf.WN_Tornado);
            tornado.radius = 3f;
            tornado.hediff = WN_DefOf.WN_Tornado_Tier1;
            tornado.ticksLeftToDisappear = 60;
            GenSpawn.Spawn(tornado, new IntVec3(30, 0, 30), map);
            var enemy = Enemy(32, 30);
            GameHost.Tick(45);
            // An enemy starting 2 cells away must be pulled onto the tornado's own cell within 45
            // ticks.
            Assert.Equal(tornado.Position, enemy.Position);
            Assert.True(Has(enemy, WN_DefOf.WN_Tornado_Tier1));
            // At this point the wind comp must read 1.875, compared to three decimal places.
            Assert.Equal(1.875f, tornado.GetComp<CompWindSource>().wind, 3);
            // Moving the pawn out of the radius must remove the tornado hediff within the next 15
            // ticks.
            enemy.Position = new IntVec3(40, 0, 40);
            GameHost.Tick(15);
            Assert.False(Has(enemy, WN_DefOf.WN_Tornado_Tier1));
            // By tick 60 the dissipation message is sent, yet the tornado still needs up to 120
            // more ticks before it is destroyed.
            Assert.Equal("MessageTornadoDissipated".Translate(), Messages.sent.Last().text);
            GameHost.Tick(120);
            Assert.True(tornado.Destroyed);
        }

        [Fact]
        public void J_RazorWind_spawns_a_6x6_mote_for_180_ticks()
        {
            Game.NewGame();
            Cast("WN_RazorWind", new IntVec3(30, 0, 30));
            var mote = One<RazorWind>();
            // The tuple checks that the mote is 6 wide, expires at tick 180 and sits on the target
            // cell.
            Assert.Equal((6f, 180, new IntVec3(30, 0, 30)), (mote.Scale, mote.expireInTick, mote.Position));
        }

        [Fact]
        public void J_RazorWindMote_cuts_everyone_in_its_square_caster_included()
        {
            Game.NewGame();
            // Colonist 0 casts on its own cell; colonist 1 must be inside the mote's square and
            // colonist 2 outside it.
            Pawn a = Game.Colonist(0), b = Game.Colonist(1), c = Game.Colonist(2);
            Learn(a, "WN_RazorWind");
            // The probe stands for the mote made next; waiting for its pulse tick makes the mote pulse on its last, 180th tick.
            var probe = ThingMaker.MakeThing(WN_DefOf.WN_RazorWind_TierI);
            // The ID bump is what makes the probe's hash interval match the mote that the next
            // cast spawns.
            probe.thingIDNumber++;
            while (!probe.IsHashIntervalTick(60)) GameHost.Tick(1);
            Game.Cast(a, DefDatabase<AbilityDef>.GetNamed("WN_RazorWind"), a.Position);
            // Stopping at tick 179 and counting colonist 1's hediffs then isolates the damage of
            // the final pulse on tick 180.
            GameHost.Tick(179);
            int before = b.health.hediffSet.hediffs.Count;
            GameHost.Tick(1);
            // Both the caster and colonist 1 take the pulse, colonist 2 does not, and the mote is
            // gone right after it.
            Assert.True(Hurt(a) && b.health.hediffSet.hediffs.Count > before);
            Assert.False(Hurt(c));
            Assert.Empty(Find.CurrentMap.listerThings.AllThings.OfType<RazorWind>());
        }

        [Fact]
        public void J_ChidoriCurrent_shocks_and_stuns_pawns_around_the_caster()
        {
            var map = Game.NewGame();
            var mech = Enemy(12, 12, "Mech_Militor");
            Cast("WN_ChidoriCurrent");
            // The current's animation mote must have scale 4; several Mote_Animation things may
            // exist, so it is picked by def.
            Assert.Equal(4f, map.listerThings.AllThings.OfType<Mote_Animation>().Single(m => m.def == WN_DefOf.WN_ChidoriCurrent).Scale);
            // A pawn near the caster is stunned for exactly 240 ticks, while the caster and
            // colonist 2 stay unhurt.
            Assert.Equal(240, Game.Colonist(1).stances.stunner.StunTicksLeft);
            Assert.True(Hurt(Game.Colonist(1)));
            Assert.False(Hurt(Game.Colonist(0)) || Hurt(Game.Colonist(2)));
            // The mech either dies or takes exactly 20 injury with a 360 tick stun, which is 1.5
            // times the 240 ticks a pawn gets.
            Assert.True(mech.Dead || Injury(mech) == 20f && mech.stances.stunner.StunTicksLeft == 360);
        }

        [Fact]
        public void J_ChidoriSpear_holds_the_caster_until_its_spear_lands()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Enemy(20, 20);
            var power = Cast("WN_ChidoriSpear", enemy);
            var spear = One<ChidoriSpear>();
            // Draw is called before the overlay is read, because the asserts expect the overlay to
            // exist by then.
            spear.Draw();
            Assert.Same(power, spear.ability);
            // Until the spear lands the caster is held in Stance_Ability; within 30 ticks the
            // spear and overlay are destroyed and the caster is back in Stance_Mobile.
            Assert.IsType<Stance_Ability>(pawn.stances.curStance);
            Assert.Equal(2f, spear.overlay.Scale);
            GameHost.Tick(30);
            Assert.True(spear.Destroyed && spear.overlay.Destroyed);
            Assert.IsType<Stance_Mobile>(pawn.stances.curStance);
            Assert.True(Hurt(enemy));
        }

        [Fact]
        public void J_ChidoriSpearProj_stuns_pawns_and_hits_mechs_double()
        {
            Game.NewGame();
            var enemy = Enemy(20, 20);
            var mech = Enemy(25, 20, "Mech_Militor");
            // Launched through Shoot, so the spear projectile is tested apart from the ability and
            // its stance handling.
            Shoot("WN_ChidoriSpear_TierI", enemy);
            Shoot("WN_ChidoriSpear_TierI", mech);
            GameHost.Tick(30);
            // A range is used because the stun has been counting down since the spear hit
            // somewhere in the 30 ticks.
            Assert.InRange(enemy.stances.stunner.StunTicksLeft, 200, 240);
            Assert.True(Hurt(enemy));
            Assert.True(mech.Dead);
        }

        [Fact]
        public void J_Kirin_strikes_the_square_but_the_caster_and_stuns()
        {
            Game.NewGame();
            // Kirin is aimed at the caster's own cell; the first strike stuns colonist 1 for
            // exactly 180 ticks but leaves the caster unhurt.
            Cast("WN_Kirin", Game.Colonist().Position);
            Assert.Equal(180, Game.Colonist(1).stances.stunner.StunTicksLeft);
            Assert.True(Hurt(Game.Colonist(1)));
            Assert.False(Hurt(Game.Colonist(0)));
        }

        [Fact]
        public void J_KirinMote_strikes_again_after_180_ticks_caster_included()
        {
            Game.NewGame();
            Cast("WN_Kirin", Game.Colonist().Position);
            // The caster is still unhurt at tick 179 and hurt at tick 180, so the second strike
            // comes from the mote left behind and no longer spares the caster.
            GameHost.Tick(179);
            Assert.False(Hurt(Game.Colonist(0)));
            GameHost.Tick(1);
            Assert.True(Hurt(Game.Colonist(0)));
        }

        [Fact]
        public void J_EarthDevour_grips_legs_for_12_and_skips_the_legless()
        {
            Game.NewGame();
            var enemy = Enemy(31, 30);
            var mech = Enemy(29, 29, "Mech_Militor");
            Cast("WN_EarthDevour", new IntVec3(30, 0, 30));
            // Single means the devour must cause exactly one injury on the enemy: severity 12 on a
            // part whose def is named Leg.
            var injury = enemy.health.hediffSet.hediffs.OfType<Hediff_Injury>().Single();
            Assert.Equal(("Leg", 12f), (injury.Part.def.defName, injury.Severity));
            Assert.True(Has(enemy, WN_DefOf.WN_EarthDevour_Tier1));
            // The mech next to the target gets neither the grip hediff nor any injury.
            Assert.False(Has(mech, WN_DefOf.WN_EarthDevour_Tier1) || Hurt(mech));
        }

        [Fact]
        public void J_MountainCrush_crushes_unroofs_and_drops_rocks_in_the_middle()
        {
            var map = Game.NewGame();
            var enemy = Enemy(31, 30);
            // A constructed roof is placed two cells north of the target so that the unroofing can
            // be checked.
            map.roofGrid.SetRoof(new IntVec3(30, 0, 32), DefDatabase<RoofDef>.GetNamed("RoofConstructed"));
            Cast("WN_MountainCrush", new IntVec3(30, 0, 30));
            // Exactly one hediff on the enemy means the crush is a single injury.
            Assert.Single(enemy.health.hediffSet.hediffs);
            Assert.Null(new IntVec3(30, 0, 32).GetRoof(map));
            // Nine collapsed rock things must be spawned around the target, with rubble filth
            // reaching (33, 30).
            Assert.Equal(9, map.listerThings.ThingsOfDef(ThingDefOf.CollapsedRocks).Count);
            Assert.NotNull(new IntVec3(33, 0, 30).GetFirstThing(map, ThingDefOf.Filth_RubbleRock));
        }

        [Fact]
        public void J_MountainCrush_at_the_map_edge_keeps_to_the_map()
        {
            var map = Game.NewGame();
            // With the target at x = 0 only 6 collapsed rocks appear, three fewer than in the
            // open, so cells off the map are skipped.
            Cast("WN_MountainCrush", new IntVec3(0, 0, 10));
            Assert.Equal(6, map.listerThings.ThingsOfDef(ThingDefOf.CollapsedRocks).Count);
        }

        [Fact]
        public void J_Quake_spawns_a_2500_tick_quake_zone_at_the_target()
        {
            Game.NewGame();
            var power = Cast("WN_Quake", new IntVec3(30, 0, 30));
            var quake = One<Quake>();
            // The quake zone must expire at tick 2500, carry the tier 1 hediff, stand on the
            // target cell and keep a reference to the casting ability.
            Assert.Equal((2500, WN_DefOf.WN_Quake_Tier1, new IntVec3(30, 0, 30)), (quake.expireInTick, quake.hediff, quake.Position));
            Assert.Same(power, quake.ability);
        }

        [Fact]
        public void J_QuakeZone_shakes_buildings_and_pawns_until_it_ends()
        {
            var map = Game.NewGame();
            Cast("WN_Quake", new IntVec3(30, 0, 30));
            var bed = Bed(31, 31);
            var enemy = Enemy(28, 28);
            GameHost.Tick(100);
            // After 100 ticks the bed is at 90, so the zone has dealt it 10 damage by then.
            Assert.Equal(90, bed.HitPoints);
            Assert.True(Has(enemy, WN_DefOf.WN_Quake_Tier1));
            // Moving the enemy out of the zone must drop its quake hediff within 50 ticks.
            enemy.Position = new IntVec3(40, 0, 40);
            GameHost.Tick(50);
            Assert.False(Has(enemy, WN_DefOf.WN_Quake_Tier1));
            // Filth must show up in x 26 to 33, the band around the target at x = 30.
            Assert.Contains(map.listerThings.AllThings, t => t is Filth && t.Position.x >= 26 && t.Position.x <= 33);
            // 100 + 50 + 2350 is exactly the zone's 2500 tick life, after which no Quake remains.
            GameHost.Tick(2350);
            Assert.Empty(map.listerThings.AllThings.OfType<Quake>());
        }

        [Fact]
        public void J_Mole_burrows_for_energy_per_cell_and_stops_when_drained()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var mole = Cast("WN_Mole");
            // The cast must dig one hole, on the caster's own cell.
            var hole = map.listerThings.ThingsOfDef(WN_DefOf.WN_Hole).Single();
            Assert.Equal(pawn.Position, hole.Position);
            pawn.Position += new IntVec3(1, 0, 0);
            GameHost.Tick(1);
            // After the caster moves one cell and one tick passes, energy must read 76.
            Assert.Equal(76f, mole.abilityResource.energy, 1);
            // Energy is dropped to 3 so the next cell cannot be paid for; the ability must then
            // turn off and its hole be destroyed.
            mole.abilityResource.energy = 3f;
            pawn.Position += new IntVec3(1, 0, 0);
            GameHost.Tick(1);
            Assert.False(mole.Active);
            Assert.True(hole.Destroyed);
        }

        [Fact]
        public void J_EarthDiscount_earth_jutsu_cost_less_near_rubble()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var quake = Learn(pawn, "WN_Quake");
            // The base cost of 20 falls to 16, a fifth less, once rubble filth lies at (19, 10).
            Assert.Equal(20f, quake.EnergyCost);
            FilthMaker.TryMakeFilth(new IntVec3(19, 0, 10), map, ThingDefOf.Filth_RubbleRock);
            Assert.Equal(16f, quake.EnergyCost);
        }

        [Fact]
        public void J_SandTsunami_knocks_back_entombs_and_hits_for_45()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // The caster learns Sand Coffin before the tsunami, and the asserts then expect the
            // coffin hediff on the enemy.
            Learn(pawn, "WN_SandCoffin");
            var enemy = Enemy(31, 30);
            var bed = Bed(29, 30);
            Cast("WN_SandTsunami", new IntVec3(30, 0, 30));
            // 55 hit points means 45 damage, and the enemy must end at least 5 cells from where it
            // stood.
            Assert.Equal(55, bed.HitPoints);
            Assert.True(Has(enemy, WN_DefOf.WN_SandCoffin) && Hurt(enemy));
            Assert.True(enemy.Position.DistanceTo(new IntVec3(31, 0, 30)) >= 5f);
            Assert.False(Hurt(pawn));
        }

        [Fact]
        public void J_SandBurial_crushes_everyone_in_a_sand_coffin()
        {
            Game.NewGame();
            var mech = Enemy(30, 30, "Mech_Militor");
            var other = Enemy(35, 35, "Mech_Militor");
            // The hediff is added by hand so that only this mech counts as entombed; the mech at
            // (35, 35) has none and must stay unhurt.
            mech.health.AddHediff(WN_DefOf.WN_SandCoffin);
            Cast("WN_SandBurial");
            Assert.False(Has(mech, WN_DefOf.WN_SandCoffin));
            Assert.True(mech.Dead);
            Assert.False(Hurt(other));
        }

        [Fact]
        public void J_SandCoffinHediff_crushes_its_pawn_for_28()
        {
            Game.NewGame();
            var mech = Enemy(30, 30, "Mech_Militor");
            // The crush happens as soon as the hediff is added, with no tick in between, and
            // totals exactly 28 severity.
            mech.health.AddHediff(WN_DefOf.WN_SandCoffin);
            Assert.Equal(28f, Injury(mech));
        }

        [Fact]
        public void J_SandDefense_while_on_sand_blocks_some_pawn_hits()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Enemy(30, 30);
            // Sand Defense is a toggled ability and must report Active right after the cast.
            Assert.True(Cast("WN_SandDefense", pawn: pawn).Active);
            // Sixty blunt hits of 1 damage come from the enemy as instigator, so they count as
            // pawn hits.
            for (int i = 0; i < 60; i++) pawn.TakeDamage(new DamageInfo(DamageDefOf.Blunt, 1f, 0f, -1f, enemy));
            int blocked = map.listerThings.AllThings.Count(t => t.def == WN_DefOf.WN_SandNegation);
            // Each blocked hit leaves a WN_SandNegation thing; the range only demands that some
            // hits, but not all, were blocked.
            Assert.InRange(blocked, 1, 59);
            // Every unblocked hit must add its own injury hediff, so the two counts sum to 60.
            Assert.Equal(60 - blocked, pawn.health.hediffSet.hediffs.OfType<Hediff_Injury>().Count());
        }

        [Fact]
        public void J_SandDiscount_sand_jutsu_cost_less_with_the_gourd_on()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var shuriken = Learn(pawn, "WN_SandShuriken");
            // Wearing the gourd cuts the shuriken's cost from 20 to 16, the same fifth as the
            // earth discount.
            Assert.Equal(20f, shuriken.EnergyCost);
            Cast("WN_SandGourd", pawn: pawn);
            Assert.Equal(16f, shuriken.EnergyCost);
        }

        [Fact]
        public void J_IceSenbon_chills_the_pawn_it_hits()
        {
            Game.NewGame();
            var enemy = Enemy(16, 16);
            Cast("WN_IceSenbon", enemy);
            GameHost.Tick(20);
            // After 20 ticks the hit pawn has hypothermia with severity between 0.05 and 0.08.
            Assert.InRange(enemy.health.hediffSet.GetFirstHediffOfDef(HediffDefOf.Hypothermia).Severity, 0.05f, 0.08f);
        }

        [Fact]
        public void J_PhoenixFlower1_sets_about_half_of_its_targets_alight()
        {
            Game.NewGame();
            // Sixteen enemies stand in a row from x = 20 to x = 35, and one projectile is launched
            // at each.
            var enemies = Enumerable.Range(0, 16).Select(i => Enemy(20 + i, 30)).ToList();
            foreach (var e in enemies) Shoot("WN_PhoenixFlower1", e);
            GameHost.Tick(40);
            var burning = enemies.Where(e => e.GetAttachment(ThingDefOf.Fire) is Fire f && f.fireSize == 0.5f).Count();
            // A fire of size 0.5 must be attached to at least one target and to fewer than all
            // sixteen, since igniting is left to chance.
            Assert.InRange(burning, 1, 15);
        }

        [Fact]
        public void J_PhoenixFlower2_always_sets_its_target_alight()
        {
            Game.NewGame();
            var enemy = Enemy(16, 16);
            // Level 1 is passed to the cast, and at that level the hit target must always end up
            // with a 0.5 size fire.
            Cast("WN_PhoenixFlower", enemy, 1);
            GameHost.Tick(20);
            Assert.Equal(0.5f, ((Fire)enemy.GetAttachment(ThingDefOf.Fire)).fireSize);
        }

        [Fact]
        public void J_RockThrown_splashes_everything_around_the_hit()
        {
            Game.NewGame();
            var enemy = Enemy(16, 16);
            var near = Enemy(16, 17);
            var bed = Bed(17, 16);
            // The rock aims at the enemy at (16, 16); the second enemy and the bed are one cell
            // off, so they take splash damage.
            Cast("WN_RockThrow", enemy);
            GameHost.Tick(20);
            Assert.Equal(85, bed.HitPoints);
            // The bed at 85 took 15, and the pawn next to the hit is both hurt and staggered.
            Assert.True(Hurt(enemy) && Hurt(near) && near.stances.stagger.Staggered);
        }

        [Fact]
        public void J_ToadOil_spreads_oil_and_coats_pawns_for_5000_ticks()
        {
            var map = Game.NewGame();
            var enemy = Enemy(31, 30);
            Cast("WN_ToadOil", new IntVec3(30, 0, 30));
            GameHost.Tick(50);
            // After 50 ticks oil filth lies two cells north of the target cell.
            Assert.NotNull(new IntVec3(30, 0, 32).GetFirstThing(map, WN_DefOf.WN_ToadOilFilth));
            // The coat lasts 5000 ticks; the range allows for whenever in those 50 ticks it was
            // applied.
            Assert.InRange(enemy.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ToadOil).TryGetComp<HediffComp_Disappears>().ticksToDisappear, 4960, 5000);
        }

        [Fact]
        public void H_FireSpawn_a_fire_on_toad_oil_explodes()
        {
            var map = Game.NewGame();
            var enemy = Enemy(30, 31);
            // The fire is lit on the same cell as the oil filth, and the enemy next to that cell
            // must be hurt within 2 ticks.
            FilthMaker.TryMakeFilth(new IntVec3(30, 0, 30), map, WN_DefOf.WN_ToadOilFilth);
            Fire(30, 30);
            GameHost.Tick(2);
            Assert.True(Hurt(enemy));
        }

        [Fact]
        public void J_WaterBullet_puts_out_the_fire_where_it_lands()
        {
            Game.NewGame();
            var fire = Fire(16, 16);
            Cast("WN_WaterBullet", new IntVec3(16, 0, 16));
            GameHost.Tick(20);
            Assert.True(fire.Destroyed);
        }

        [Fact]
        public void J_WaterShark_explodes_and_puts_out_the_fire_where_it_lands()
        {
            Game.NewGame();
            var fire = Fire(16, 16);
            var bed = Bed(17, 16);
            Cast("WN_WaterShark", new IntVec3(16, 0, 16));
            GameHost.Tick(20);
            Assert.True(fire.Destroyed);
            // 80 hit points on the bed next to the landing cell means the shark's blast deals 20.
            Assert.Equal(80, bed.HitPoints);
        }

        [Fact]
        public void J_SparkCustom_starts_a_small_fire_of_its_launchers_kind()
        {
            var map = Game.NewGame();
            var black = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, new IntVec3(20, 0, 20), map, 1f);
            // The spark is launched by the black fire from its own cell to a cell 3 east, with all
            // hit flags.
            var spark = (Projectile)GenSpawn.Spawn(WN_DefOf.WN_SparkCustom, black.Position, map);
            spark.Launch(black, new IntVec3(23, 0, 20), new IntVec3(23, 0, 20), ProjectileHitFlags.All);
            GameHost.Tick(12);
            var fire = new IntVec3(23, 0, 20).GetFirstThing<CustomFire>(map);
            // The fire it starts must have the launcher's own def, black fire, and size 0.1.
            Assert.Equal((WN_DefOf.WN_BlackFire, 0.1f), (fire.def, fire.fireSize));
        }

        [Fact]
        public void J_CustomFire_grows_every_150_ticks_up_to_its_cap_and_spreads()
        {
            var map = Game.NewGame();
            // A custom fire with no extension: black fire never spreads.
            var def = new ThingDef { defName = "PlainCustomFire", thingClass = typeof(CustomFire), graphicData = WN_DefOf.WN_BlackFire.graphicData };
            // The plain def is built in code and never added to DefDatabase, so it works only
            // where CustomFire takes the def given to it.
            var fire = CustomFire.GetCustomFire(def, new IntVec3(20, 0, 20), map, 0.1f);
            GameHost.Tick(150);
            // One growth step at tick 150 raises size from 0.1 to 0.1825, an increase of 0.0825.
            Assert.Equal(0.1825f, fire.fireSize, 3);
            // Setting 1.75 and waiting two more growth steps leaves the size unchanged, which
            // marks 1.75 as the cap; by then the fire has also spread.
            fire.fireSize = 1.75f;
            GameHost.Tick(300);
            Assert.Equal(1.75f, fire.fireSize);
            Assert.True(map.listerThings.ThingsOfDef(def).Count > 1);
        }

        [Fact]
        public void J_CustomFire_an_immune_fire_goes_out_on_a_pawn_that_died_burning()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // The pawn carries a vanilla fire and a black fire at once before it dies.
            pawn.TryAttachFire(0.5f);
            var black = CustomFire.TryAttachFire(pawn, WN_DefOf.WN_BlackFire, 0.5f);
            pawn.Kill(null);
            // 150 ticks after death the black fire must be gone.
            GameHost.Tick(150);
            Assert.True(black.Destroyed);
        }

        [Fact]
        public void J_ExplosiveTags_springs_on_strangers_nearby_not_on_its_own()
        {
            var map = Game.NewGame();
            var tags = Make<Building_ExplosiveTags>("WN_ExplosiveTags", new IntVec3(30, 0, 30));
            // The tags belong to the player, so colonist pawns near them must only be tracked and
            // not set them off.
            tags.SetFaction(Faction.OfPlayer);
            var colonist = Game.Spawn(new IntVec3(32, 0, 30));
            GameHost.Tick(1);
            // After one tick the colonist two cells away is in touchingPawns; once moved away it
            // must drop out of the list.
            Assert.Contains(colonist, tags.touchingPawns);
            colonist.Position = new IntVec3(40, 0, 40);
            // A stranger two cells north sets the tags off within 20 ticks, which destroys them
            // and hurts the stranger.
            var enemy = Enemy(30, 32);
            GameHost.Tick(20);
            Assert.DoesNotContain(colonist, tags.touchingPawns);
            Assert.True(tags.Destroyed && Hurt(enemy));
        }

        [Fact]
        public void J_FloorGraphic_a_scroll_lying_on_the_map_shows_its_floor_graphic()
        {
            var map = Game.NewGame();
            var scroll = (ThingWithFloorGraphic)ThingMaker.MakeThing(WN_DefOf.WN_NinjutsuScroll);
            // Before it is spawned the scroll reports the bad graphic.
            Assert.Same(BaseContent.BadGraphic, scroll.Graphic);
            GenSpawn.Spawn(scroll, new IntVec3(20, 0, 20), map);
            // Once spawned it shows the open scroll graphic, and the same instance is returned on
            // each call.
            Assert.Equal("Things/Item/ScrollOpen", scroll.Graphic.path);
            Assert.Same(scroll.Graphic, scroll.Graphic);
        }

        [Fact]
        public void J_CustomFlameDamage_custom_flame_blasts_start_fires_of_the_instigators_kind()
        {
            var map = Game.NewGame();
            var black = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, new IntVec3(20, 0, 20), map, 1f);
            Fire(31, 30);
            // A radius 1 explosion of the custom flame damage, with the black fire as instigator,
            // goes off next to a vanilla fire at (31, 30).
            GenExplosion.DoExplosion(new IntVec3(30, 0, 30), map, 1f, WN_DefOf.WN_FlameCustom, black);
            GameHost.Tick(1);
            var fires = map.listerThings.AllThings.OfType<CustomFire>().Where(f => f != black).ToList();
            // One tick later there must be four new custom fires apart from the instigator, each
            // between 0.2 and 0.6 in size.
            Assert.Equal(4, fires.Count);
            Assert.All(fires, f => Assert.InRange(f.fireSize, 0.2f, 0.6f));
        }

        [Fact]
        public void J_BurrowSnake_surfacing_crushes_and_stuns_what_is_next_to_the_caster()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist();
            var snake = Cast("WN_BurrowSnake");
            // The first cast must dig exactly one snake hole.
            Assert.Single(map.listerThings.ThingsOfDef(WN_DefOf.WN_HoleSnake));
            var enemy = Enemy(11, 11);
            var bed = Bed(9, 10);
            // Casting the same def again makes the snake surface, using the ability the first cast
            // learned.
            Game.Cast(pawn, snake.def);
            // The bed next to the caster falls to 70 (30 damage), the enemy is stunned for 240
            // ticks, the caster is spared and the hole is removed.
            Assert.Equal(70, bed.HitPoints);
            Assert.Equal(240, enemy.stances.stunner.StunTicksLeft);
            Assert.True(Hurt(enemy) && !Hurt(pawn));
            Assert.Empty(map.listerThings.ThingsOfDef(WN_DefOf.WN_HoleSnake));
        }
    }
}
