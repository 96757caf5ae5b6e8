/*
 * Exercises the mod's patches by starting a fresh game, building pawns with small helpers, calling
 * a vanilla entry point and asserting the patched result. Most setup helpers (Ninja,
 * LeftEyeSharingan, Blade, Anbu) reset the game themselves, so a test that calls one must not set
 * up state before it; Toad does not reset and needs a started game. The areas covered are summoned
 * animals acting like colonists, the invisibility ability, transparent and extra render layers,
 * melee and taijutsu level sync, ability gizmos, save compatibility, faction and pawn generation,
 * and trader arrivals. Tests that depend on chance fix Rand.Seed just before the random call.
 */
using System.Linq;
using System.Xml.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using Xunit;

namespace NarutoMod.Tests
{
    public class Patch2Tests
    {
        /// <summary>
        /// Tests use indices up to 1 here and 2 elsewhere, so the harness game must provide at
        /// least three colonists.
        /// </summary>
        static Pawn Col(int i = 0) => Game.Colonist(i);
        /// <summary>
        /// Generates a pawn of the named kind for the player and spawns it at (30,0,30); several
        /// expectations hold only once the pawn is spawned, so a test must not stop at generation.
        /// The default kind is the toad, and slug tests pass "WN_Katsuyu".
        /// </summary>
        static Pawn Toad(string kind = "WN_Gamabunta")
        {
            var pawn = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed(kind), Faction.OfPlayer);
            GenSpawn.Spawn(pawn, new IntVec3(30, 0, 30), Find.CurrentMap);
            return pawn;
        }
        /// <summary>
        /// Clears the selection and selects the pawn before handing the tab back, because the tab's
        /// IsVisible reads the current selection.
        /// </summary>
        static ITab Sel(ITab tab, Pawn pawn)
        {
            Find.Selector.ClearSelection();
            Find.Selector.Select(pawn);
            return tab;
        }
        // A wounded colonist and the options a right-click on it gives the pawn.
        static int Orders(Pawn pawn)
        {
            var patient = Col(1);
            patient.TakeDamage(new DamageInfo(DamageDefOf.Cut, 2f));
            // The cut of 2 gives the patient an injury, so a tend option can exist at all.
            return FloatMenuMakerMap.ChoicesAtFor(patient.DrawPos, pawn).Count(o => o.Label == "Tend " + patient.LabelShort);
        }
        // Colonist 0 turns invisible through the ability's gizmo (drafted, waiting); colonist 1 wears plain psychic invisibility.
        static Pawn Ninja()
        {
            Game.NewGame();
            var pawn = Col();
            Game.Cast(pawn, Game.Learn(pawn, WN_DefOf.WN_Invisibility).def);
            Col(1).health.AddHediff(DefDatabase<HediffDef>.GetNamed("PsychicInvisibility"));
            return pawn;
        }
        static Ability Invisibility(Pawn pawn) => pawn.GetAbility(WN_DefOf.WN_Invisibility);
        static PawnRenderer R(Pawn pawn) => pawn.Drawer.renderer;
        static Ability On(Pawn pawn, AbilityDef def) => Game.LearnAndCast(pawn, def);
        /// <summary>
        /// The false sharingan goes onto the first body part tagged "LeftEye", and no sharingan
        /// gene is added. Graphics are resolved again so the render data already reflects the
        /// hediff when a test reads it.
        /// </summary>
        static Pawn LeftEyeSharingan()
        {
            Game.NewGame();
            var pawn = Col();
            pawn.health.AddHediff(WN_DefOf.WN_FalseSharingan, pawn.RaceProps.body.AllParts.First(p => p.woundAnchorTag == "LeftEye"));
            R(pawn).graphics.ResolveAllGraphics();
            return pawn;
        }
        /// <summary>
        /// Gives the chakra trait, learns the blade ability without casting it, then equips the
        /// blade. The aiming tests check that aiming alone switches the ability on.
        /// </summary>
        static (Pawn, ThingWithComps) Blade()
        {
            Game.NewGame();
            var pawn = Col();
            pawn.story.traits.GainTrait(new Trait(WN_DefOf.WN_Chakra));
            Game.Learn(pawn, WN_DefOf.WN_ChakraBladeAbility);
            var blade = (ThingWithComps)ThingMaker.MakeThing(WN_DefOf.WN_MeleeWeapon_ChakraBlade);
            pawn.equipment.AddEquipment(blade);
            return (pawn, blade);
        }
        static AbilityClass Class(Pawn pawn, AbilityClassDef def) => pawn.GetComp<CompAbilities>().GetAbilityClass(def);
        static SkillRecord Melee(Pawn pawn) => pawn.skills.GetSkill(SkillDefOf.Melee);
        /// <summary>
        /// Builds a bare Faction that has only its def set and is never added to the faction
        /// manager.
        /// </summary>
        static Faction Of(FactionDef def) => new Faction { def = def };
        /// <summary>
        /// The seed is set after the reset and just before generation, so each seed yields a fixed
        /// age and fixed backstories. The pawn is generated but not spawned.
        /// </summary>
        static Pawn Anbu(int seed)
        {
            Game.NewGame();
            Rand.Seed = seed;
            return PawnGenerator.GeneratePawn(WN_DefOf.WN_Anbu, Of(WN_DefOf.WN_NarutoFaction));
        }

        [Fact]
        public void H_AnimalDraftGizmo_a_player_toad_gets_a_draft_toggle_that_drafts_it()
        {
            Game.NewGame();
            var toad = Toad();
            // Expects exactly one toggle among the toad's gizmos; invoking it drafts the toad, and
            // a drafted pawn is expected to start the combat wait job.
            toad.GetGizmos().OfType<Command_Toggle>().Single().ProcessInput(null);
            Assert.True(toad.Drafted);
            Assert.Equal(JobDefOf.Wait_Combat, toad.CurJob.def);
        }

        [Fact]
        public void H_AnimalIsColonist_a_player_toad_is_player_controlled()
        {
            Game.NewGame();
            Assert.True(Toad().IsColonistPlayerControlled);
        }

        [Fact]
        public void H_DynComps_a_spawned_toad_gets_drafter_gear_skills_and_story()
        {
            Game.NewGame();
            var toad = Toad();
            Assert.NotNull(toad.drafter);
            Assert.NotNull(toad.equipment);
            Assert.NotNull(toad.story);
            // Expects a spawned toad to have melee level 15.
            Assert.Equal(15, Melee(toad).Level);
        }

        [Fact]
        public void H_AnimalNoGearTab_hides_the_gear_tab_of_a_toad_with_gear()
        {
            Game.NewGame();
            Assert.False(Sel(new ITab_Pawn_Gear(), Toad()).IsVisible);
        }

        [Fact]
        public void H_NoCharTab_hides_the_character_tab_of_a_pawn_with_skills_comp()
        {
            Game.NewGame();
            Assert.False(Sel(new ITab_Pawn_Character(), Toad()).IsVisible);
        }

        [Fact]
        public void H_AnimalNoTeach_a_toad_cannot_teach()
        {
            Game.NewGame();
            // The colonist check shows that teaching itself works here, so the false result for
            // the toad comes from the patch.
            Assert.True(SchoolUtility.CanTeachNow(Col()));
            Assert.False(SchoolUtility.CanTeachNow(Toad()));
        }

        [Fact]
        public void H_AnimalNoUndraftedOrders_an_undrafted_slug_gets_no_work_orders()
        {
            Game.NewGame();
            var slug = Toad("WN_Katsuyu");
            // Undrafted, the slug is offered no tend order; drafting it brings the single order
            // back.
            Assert.Equal(0, Orders(slug));
            slug.drafter.Drafted = true;
            Assert.Equal(1, Orders(slug));
        }

        [Fact]
        public void H_AnimalNoDoctor_a_drafted_toad_cannot_tend_but_a_slug_can()
        {
            Game.NewGame();
            var toad = Toad();
            toad.drafter.Drafted = true;
            // Even drafted, the toad gets no tend order, while the slug keeps the Doctor work type
            // enabled.
            Assert.Equal(0, Orders(toad));
            Assert.False(Toad("WN_Katsuyu").WorkTypeIsDisabled(WorkTypeDefOf.Doctor));
        }

        [Fact]
        public void H_InvisNoPsych_the_ability_user_is_not_psychologically_invisible()
        {
            var ninja = Ninja();
            // The vanilla-invisible colonist counts as psychologically invisible and the ability
            // user does not.
            Assert.True(InvisibilityUtility.IsPsychologicallyInvisible(Col(1)));
            Assert.False(InvisibilityUtility.IsPsychologicallyInvisible(ninja));
        }

        [Fact]
        public void H_InvisIsInvisible_the_ability_user_is_not_invisible_to_the_game()
        {
            var ninja = Ninja();
            Assert.True(Col(1).IsInvisible());
            Assert.False(ninja.IsInvisible());
            // The ability user still carries a hediff, so the false IsInvisible is not just the
            // result of an empty hediff list.
            Assert.NotEmpty(ninja.health.hediffSet.hediffs);
        }

        [Fact]
        public void H_InvisCanSee_enemies_cannot_see_the_ability_user()
        {
            var ninja = Ninja();
            var enemy = Game.Spawn(new IntVec3(20, 0, 20), true);
            // While the ability runs the enemy cannot see the pawn; ending it through End()
            // restores sight.
            Assert.False(AttackTargetFinder.CanSee(enemy, ninja));
            Invisibility(ninja).End();
            Assert.True(AttackTargetFinder.CanSee(enemy, ninja));
        }

        [Fact]
        public void H_InvisReach_an_adjacent_enemy_cannot_reach_the_ability_user()
        {
            var ninja = Ninja();
            var enemy = Game.Spawn(new IntVec3(11, 0, 10), true);
            // The colonist with vanilla psychic invisibility stays reachable from the same cell,
            // so only the ability blocks reach.
            Assert.False(ReachabilityImmediate.CanReachImmediate(enemy.Position, ninja, enemy.Map, PathEndMode.Touch, enemy));
            Assert.True(ReachabilityImmediate.CanReachImmediate(enemy.Position, Col(1), enemy.Map, PathEndMode.Touch, enemy));
        }

        [Fact]
        public void H_InvisNoAutoAttack_a_waiting_invisible_pawn_leaves_an_adjacent_enemy_alone()
        {
            var ninja = Ninja();
            var enemy = Game.Spawn(new IntVec3(11, 0, 10), true);
            // Over 200 ticks the waiting invisible pawn leaves the enemy uninjured. After End()
            // the next 200 ticks leave the enemy with hediffs, which shows the attack was held
            // back before.
            GameHost.Tick(200);
            Assert.Empty(enemy.health.hediffSet.hediffs);
            Invisibility(ninja).End();
            GameHost.Tick(200);
            Assert.NotEmpty(enemy.health.hediffSet.hediffs);
        }

        [Fact]
        public void H_InvisBreak_moving_keeps_invisibility_and_attacking_ends_it()
        {
            var ninja = Ninja();
            // Starting a Goto job leaves the ability active; starting a melee attack on colonist 2
            // switches it off.
            ninja.jobs.StartJob(JobMaker.MakeJob(JobDefOf.Goto, new IntVec3(5, 0, 5)));
            Assert.True(Invisibility(ninja).Active);
            ninja.jobs.StartJob(JobMaker.MakeJob(JobDefOf.AttackMelee, Col(2)));
            Assert.False(Invisibility(ninja).Active);
        }

        [Fact]
        public void H_TransparentBody_the_body_is_half_transparent_outside_portraits()
        {
            var r = R(Ninja());
            // Outside portraits the body material has alpha 0.5; with the Portrait flag it stays
            // at 1.
            Assert.Equal(0.5f, r.DrawPawnBody(default, Rot4.South, PawnRenderFlags.None).color.a);
            Assert.Equal(1f, r.DrawPawnBody(default, Rot4.South, PawnRenderFlags.Portrait).color.a);
        }

        [Fact]
        public void H_TransparentHair_the_hair_is_half_transparent_outside_portraits()
        {
            var g = R(Ninja()).graphics;
            // The second argument asks for the portrait material, which keeps full alpha.
            Assert.Equal(0.5f, g.HairMatAt(Rot4.South).color.a);
            Assert.Equal(1f, g.HairMatAt(Rot4.South, true).color.a);
        }

        [Fact]
        public void H_TransparentBeard_the_beard_is_half_transparent_outside_portraits()
        {
            var g = R(Ninja()).graphics;
            Assert.Equal(0.5f, g.BeardMatAt(Rot4.South).color.a);
            Assert.Equal(1f, g.BeardMatAt(Rot4.South, true).color.a);
        }

        [Fact]
        public void H_TransparentHead_the_head_is_half_transparent_outside_portraits()
        {
            var g = R(Ninja()).graphics;
            Assert.Equal(0.5f, g.HeadMatAt(Rot4.South).color.a);
            Assert.Equal(1f, g.HeadMatAt(Rot4.South, portrait: true).color.a);
        }

        [Fact]
        public void H_TransparentOverride_the_override_is_the_transparent_original()
        {
            var ninja = Ninja();
            var mat = new Material(ShaderDatabase.Cutout);
            // Assert.Same holds only if GetTransparentMat gives back the same instance each time
            // for the same input material. With the trailing true argument the original material
            // is returned unchanged.
            Assert.Same(mat.GetTransparentMat(), R(ninja).OverrideMaterialIfNeeded(mat, ninja));
            Assert.Same(mat, R(ninja).OverrideMaterialIfNeeded(mat, ninja, true));
        }

        [Fact]
        public void H_Transparent15_body_head_and_hair_requests_are_half_transparent()
        {
            var ninja = Ninja();
            // Draw fills the renderer's drawRequests. Exactly three of them (body, head and hair
            // by the test's name) have alpha 0.5, and a portrait render rebuilds the list with
            // every alpha at 1.
            ninja.Draw();
            Assert.Equal(3, R(ninja).drawRequests.Count(q => q.material.color.a == 0.5f));
            R(ninja).RenderPawnAt(default, PawnRenderFlags.Portrait);
            Assert.All(R(ninja).drawRequests, q => Assert.Equal(1f, q.material.color.a));
        }

        [Fact]
        public void H_EyeGraphics_an_implant_without_the_gene_adds_the_gene_eyes()
        {
            var pawn = LeftEyeSharingan();
            // The pawn has no sharingan gene, yet exactly one gene graphic appears, and its source
            // gene def is WN_Sharingan.
            Assert.Same(WN_DefOf.WN_Sharingan, Assert.Single(R(pawn).graphics.geneGraphics).sourceGene.def);
        }

        [Fact]
        public void H_EyeSides_only_the_implanted_eye_is_drawn()
        {
            var r = R(LeftEyeSharingan());
            // Drawing the head sets the eye flags, and only the left eye, which carries the
            // implant, is marked.
            r.DrawHeadHair(default, Rot4.South, PawnRenderFlags.None);
            Assert.True(r.eyes.left);
            Assert.False(r.eyes.right);
        }

        [Fact]
        public void H_SageTattoo14_a_sage_tattoo_takes_the_favourite_colour()
        {
            Game.NewGame();
            var pawn = Col();
            pawn.story.favoriteColor = Color.red;
            pawn.style.FaceTattoo = WN_DefOf.WN_FrogSageModeTattoo;
            // Notify_StyleItemChanged makes the graphics rebuild, so the tattoo graphic picks up
            // the new colour: red with alpha 0.8.
            pawn.style.Notify_StyleItemChanged();
            Assert.Equal(new Color(1f, 0f, 0f, 0.8f), R(pawn).graphics.faceTattooGraphic.MatSingle.color);
        }

        [Fact]
        public void H_SageTattoo15_the_tattoo_node_takes_the_favourite_colour()
        {
            Game.NewGame();
            var pawn = Col();
            pawn.story.favoriteColor = Color.blue;
            pawn.style.FaceTattoo = WN_DefOf.WN_SnakeSageModeTattoo;
            pawn.Draw();
            // The check assumes the tattoo node is the last draw request; it expects the favourite
            // blue with alpha 0.8.
            Assert.Equal(new Color(0f, 0f, 1f, 0.8f), R(pawn).drawRequests.Last().material.color);
        }

        [Fact]
        public void H_TenseiganApparel_the_active_mode_adds_a_body_type_layer()
        {
            Game.NewGame();
            var pawn = Col();
            On(pawn, WN_DefOf.WN_TenseiganChakraMode);
            // Graphics are resolved again after the mode starts so the extra layer is present.
            R(pawn).graphics.ResolveAllGraphics();
            // Assert.Single also requires that the colonist wears no other apparel. The layer
            // borrows the parka def, and its path ends in the pawn's body type name.
            var layer = Assert.Single(R(pawn).graphics.apparelGraphics);
            Assert.EndsWith("TenseiganMode_" + pawn.story.bodyType.defName, layer.graphic.path);
            Assert.Same(ThingDefOf.Apparel_Parka, layer.sourceApparel.def);
        }

        [Fact]
        public void H_Tenseigan15_the_active_mode_adds_a_body_draw_request()
        {
            Game.NewGame();
            var pawn = Col();
            On(pawn, WN_DefOf.WN_TenseiganChakraMode);
            pawn.Draw();
            // The active mode adds a second body node request next to the normal body.
            Assert.Equal(2, R(pawn).drawRequests.Count(q => q.node is PawnRenderNode_Body));
        }

        [Fact]
        public void H_DrawAiming_aiming_the_chakra_blade_starts_its_ability()
        {
            var (pawn, blade) = Blade();
            R(pawn).DrawEquipmentAiming(blade, default, 0f);
            Assert.True(pawn.GetAbility(WN_DefOf.WN_ChakraBladeAbility).Active);
        }

        [Fact]
        public void H_DrawAiming15_aiming_the_chakra_blade_starts_its_ability()
        {
            var (pawn, blade) = Blade();
            // The static helper takes no renderer and finds the owner through the blade, but it is
            // expected to start the ability just the same.
            PawnRenderUtility.DrawEquipmentAiming(blade, default, 0f);
            Assert.True(pawn.GetAbility(WN_DefOf.WN_ChakraBladeAbility).Active);
        }

        [Fact]
        public void H_MeleeToTaijutsu_a_melee_level_set_is_the_taijutsu_level()
        {
            Game.NewGame();
            // Setting the melee level is expected to show up directly as the taijutsu class level.
            Melee(Col()).Level = 7;
            Assert.Equal(7, Class(Col(), WN_DefOf.WN_Taijutsu).level);
        }

        [Fact]
        public void H_SkillLearn_a_specialist_learns_double_and_taijutsu_follows()
        {
            Game.NewGame();
            var pawn = Col();
            pawn.story.traits.GainTrait(new Trait(WN_DefOf.WN_TaijutsuSpecialist));
            // With the specialist trait, 500 XP is expected to bring melee to level 1, and
            // taijutsu follows to 1.
            Melee(pawn).Learn(500f);
            Assert.Equal(1, Melee(pawn).Level);
            Assert.Equal(1, Class(pawn, WN_DefOf.WN_Taijutsu).level);
        }

        [Fact]
        public void H_TaijutsuInit_a_new_taijutsu_class_takes_the_melee_level()
        {
            Game.NewGame();
            var pawn = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed("Colonist"), Faction.OfPlayer);
            // levelInt is written before the pawn is spawned, so no level-change hook runs. The
            // taijutsu class, created when the pawn spawns, must copy 6 from the skill.
            Melee(pawn).levelInt = 6;
            GenSpawn.Spawn(pawn, new IntVec3(5, 0, 5), Find.CurrentMap);
            Assert.Equal(6, Class(pawn, WN_DefOf.WN_Taijutsu).level);
        }

        [Fact]
        public void H_TaijutsuToMelee_a_taijutsu_level_is_the_melee_level()
        {
            Game.NewGame();
            // This is the reverse direction: SetLevel on the class sets the melee skill.
            Class(Col(), WN_DefOf.WN_Taijutsu).SetLevel(9);
            Assert.Equal(9, Melee(Col()).Level);
        }

        [Fact]
        public void H_TeacherXP_the_ninjutsu_teacher_gains_double_ninjutsu_xp_only()
        {
            Game.NewGame();
            var pawn = Col();
            var ideo = new Ideo();
            var role = (Precept_Role)PreceptMaker.MakePrecept(WN_DefOf.WN_IdeoRole_NinjutsuTeacher);
            ideo.AddPrecept(role);
            // The role is assigned inside the new ideo, and then the pawn's ideo tracker is
            // replaced so that the pawn belongs to that ideo.
            role.Assign(pawn, false);
            pawn.ideo = new Pawn_IdeoTracker { ideo = ideo };
            foreach (var def in new[] { WN_DefOf.WN_Ninjutsu, WN_DefOf.WN_Genjutsu })
            {
                Class(pawn, def).Unlocked = true;
                // Each class is unlocked before gaining XP. Both get 40; ninjutsu is expected to
                // hold 80 and genjutsu 40.
                Class(pawn, def).GainXP(40f);
            }
            Assert.Equal(80f, Class(pawn, WN_DefOf.WN_Ninjutsu).xpPoints);
            Assert.Equal(40f, Class(pawn, WN_DefOf.WN_Genjutsu).xpPoints);
        }

        [Fact]
        public void H_AbilityHistory_casting_a_ninjutsu_records_the_event()
        {
            Ninja();
            // Assert.Single means a new game records no events of its own, and casting the
            // invisibility records exactly one WN_UsedNinjutsu event.
            var e = Assert.Single(Find.HistoryEventsManager.recorded);
            Assert.Same(WN_DefOf.WN_UsedNinjutsu, e.def);
        }

        [Fact]
        public void H_GizmoFilter_only_the_switched_off_ability_is_hidden()
        {
            Game.NewGame();
            var pawn = Col();
            Game.Learn(pawn, WN_DefOf.WN_Byakugan);
            var tenseigan = Game.Learn(pawn, WN_DefOf.WN_TenseiganChakraMode);
            // Switching off the Byakugan state leaves the Tenseigan as the only ability command.
            pawn.GetUISettingsData().abilityStates[WN_DefOf.WN_Byakugan] = false;
            Assert.Same(tenseigan, pawn.GetGizmos().OfType<CommandAbility>().Single().Ability);
        }

        [Fact]
        public void H_GizmoShrink_minimized_gizmos_make_ability_commands_shrinkable()
        {
            Game.NewGame();
            Game.Learn(Col(), WN_DefOf.WN_Byakugan);
            // The setting is read when the gizmos are built, so the command made while it is on
            // stays shrinkable. The static setting is reset before the asserts run, so a failed
            // assert cannot leave it on for other tests.
            NarutoModSettings.minimizeGizmos = true;
            var command = Col().GetGizmos().OfType<CommandAbility>().Single();
            NarutoModSettings.minimizeGizmos = false;
            Assert.True(command.shrinkable);
            Assert.False(Col().GetGizmos().OfType<CommandAbility>().Single().shrinkable);
        }

        [Fact]
        public void H_BackCompat_old_tomoe_tier_names_load_as_the_tomoe_ability()
        {
            // Game.Start is enough here, since only defs are needed to load a def reference.
            Game.Start();
            AbilityDef def = null;
            // The old tier name in the XML is expected to resolve to the current tomoe def.
            Scribe.LoadFromElement(XElement.Parse("<s><def>WN_SharinganTomoe_TierII</def></s>"), () => Scribe_Defs.Look(ref def, "def"));
            Assert.Same(WN_DefOf.WN_SharinganTomoe, def);
        }

        [Fact]
        public void H_TraderStock_a_naruto_settlement_trader_stocks_headbands()
        {
            Game.NewGame();
            var naruto = Of(WN_DefOf.WN_NarutoFaction);
            // The seed fixes the stock roll; the headband stack must be between 1 and 3. A player
            // faction with no trader def yields empty stock.
            Rand.Seed = 1;
            var stock = new ThingSetMaker_TraderStock().Generate(new ThingSetMakerParams { makingFaction = naruto, traderDef = naruto.def.baseTraderKinds[0] });
            Assert.InRange(stock.Single(t => t.def == WN_DefOf.WN_Headband).stackCount, 1, 3);
            Assert.Empty(new ThingSetMaker_TraderStock().Generate(new ThingSetMakerParams { makingFaction = Find.FactionManager.OfPlayer }));
        }

        [Fact]
        public void H_FactionColor_a_new_naruto_faction_gets_one_of_four_colours()
        {
            Game.NewGame();
            var faction = FactionGenerator.NewGeneratedFaction(new FactionGeneratorParms { factionDef = WN_DefOf.WN_NarutoFaction });
            // The generated faction colour must be one of the four listed.
            Assert.Contains(faction.color.Value, new[] { Color.red, Color.blue, Color.green, Color.black });
        }

        [Fact]
        public void H_PawnGen_an_anbu_has_a_fixed_age_stays_loyal_and_has_chakra()
        {
            var anbu = Anbu(1);
            // Seed 1 gives a biological age of 19.48, checked to two decimals. The pawn is not
            // recruitable and has the chakra trait, and the ninjutsu, genjutsu and taijutsu
            // classes are unlocked while the clan class is not.
            Assert.Equal(19.48f, anbu.ageTracker.AgeBiologicalYearsFloat, 2);
            Assert.False(anbu.guest.Recruitable);
            Assert.True(anbu.story.traits.HasTrait(WN_DefOf.WN_Chakra));
            Assert.Equal(new[] { true, true, true, false }, new[] { WN_DefOf.WN_Ninjutsu, WN_DefOf.WN_Genjutsu, WN_DefOf.WN_Taijutsu, WN_DefOf.WN_Clan }.Select(d => Class(anbu, d).Unlocked));
        }

        [Fact]
        public void H_Backstories_an_anbu_gets_the_kinds_backstories_and_adulthood_from_20()
        {
            var young = Anbu(1);
            // Seed 1 gives age 19.48 (as in the previous test), which is under 20, so there is no
            // adulthood. Seed 2 is expected to reach the adulthood backstory.
            Assert.Equal("WN_AcademyStudent", young.story.Childhood.defName);
            Assert.Null(young.story.Adulthood);
            Assert.Equal("WN_AnbuOperative", Anbu(2).story.Adulthood.defName);
        }

        [Fact]
        public void H_SiteOwner_a_rogue_faction_needs_the_tech_level()
        {
            Game.Start();
            // The rogue faction cannot own an Industrial site but can own a Medieval one, so its
            // tech level is at least Medieval and below Industrial.
            Assert.False(new SitePartDef { minFactionTechLevel = TechLevel.Industrial }.FactionCanOwn(Of(WN_DefOf.WN_RogueNinja)));
            Assert.True(new SitePartDef { minFactionTechLevel = TechLevel.Medieval }.FactionCanOwn(Of(WN_DefOf.WN_RogueNinja)));
        }

        [Fact]
        public void H_GroupRetry_a_small_naruto_raid_retries_with_more_points()
        {
            Game.NewGame();
            var parms = new PawnGroupMakerParms { groupKind = WN_DefOf.WN_NarutoFaction.pawnGroupMakers[0].kindDef, faction = Of(WN_DefOf.WN_NarutoFaction), points = 500f };
            // The retry writes to the parms it was given: 500 points come back as 8 pawns, with
            // parms.points raised to 800.
            Assert.Equal(8, PawnGroupMakerUtility.GeneratePawns(parms).Count());
            Assert.Equal(800f, parms.points);
        }

        [Fact]
        public void H_GroupRetry_rogue_ninja_raids_and_settlements_find_their_groups()
        {
            Game.NewGame();
            // At 300 points both the Combat and the Settlement kinds must produce pawns for the
            // rogue faction.
            foreach (var kind in new[] { "Combat", "Settlement" })
                Assert.NotEmpty(PawnGroupMakerUtility.GeneratePawns(new PawnGroupMakerParms { groupKind = DefDatabase<PawnGroupKindDef>.GetNamed(kind), faction = Of(WN_DefOf.WN_RogueNinja), points = 300f }));
        }

        [Fact]
        public void H_NinjaTraderArrival_refused_in_the_heat_or_by_blocking_hostile_lords()
        {
            var map = Game.NewGame();
            var worker = new IncidentWorker_TraderCaravanArrival();
            var traders = Of(WN_DefOf.WN_NinjaTraders);
            Assert.True(worker.FactionCanBeGroupSource(traders, map));
            // At 60 degrees the traders are refused. The temperature is set back to 21 so that
            // only the hostile lord decides the last check.
            map.mapTemperature.OutdoorTemp = 60f;
            Assert.False(worker.FactionCanBeGroupSource(traders, map));
            map.mapTemperature.OutdoorTemp = 21f;
            var raider = Game.Spawn(new IntVec3(40, 0, 40), true);
            // A hostile pawn with an AssistColony lord on the map is enough to refuse the traders
            // again.
            LordMaker.MakeNewLord(raider.Faction, new LordJob_AssistColony(null, IntVec3.Invalid), map, new[] { raider });
            Assert.False(worker.FactionCanBeGroupSource(traders, map));
        }
    }
}
