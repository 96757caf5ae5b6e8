/*
 * Exercises the mod's hediffs, thing comps, scroll and paper reading, eye-install recipes and the
 * chakra pill recipe. Each test drives the feature the way play does: adding hediffs, ingesting
 * recipe products, right-clicking things for float-menu options, running surgery workers and
 * advancing time with GameHost.Tick. Small static helpers look up defs by name, spawn things near
 * a colonist, collect float-menu choices and operate on a patient's first eye. Every test but the
 * ingredient one starts from Game.NewGame, which reseeds Rand to 42, so random rolls repeat from
 * run to run.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    public class HediffTests
    {
        static T Def<T>(string name) where T : Def => DefDatabase<T>.GetNamed(name);
        /// <summary>
        /// Places the thing at offset (3, 0, 2) from the pawn, so any job on it begins with a walk
        /// before its own ticks count.
        /// </summary>
        static Thing Put(string def, Pawn near) => GenSpawn.Spawn(Def<ThingDef>(def), near.Position + new IntVec3(3, 0, 2), near.Map);
        /// <summary>
        /// Returns the options the pawn would see when right-clicking at the thing's draw position.
        /// Tests use Assert.Single or index 0 on the result, so each checked thing must offer
        /// exactly one option, or none.
        /// </summary>
        static List<FloatMenuOption> RightClick(Thing thing, Pawn pawn) => FloatMenuMakerMap.ChoicesAtFor(thing.DrawPos, pawn);
        /// <summary>
        /// Picks the first part whose def is named Eye, so Has and Operate always agree on which
        /// eye is meant.
        /// </summary>
        static BodyPartRecord Eye(Pawn pawn) => pawn.RaceProps.body.AllParts.First(p => p.def.defName == "Eye");
        /// <summary>
        /// True only for a hediff of that def on that exact part; one on the other eye or on the
        /// whole body does not count.
        /// </summary>
        static bool Has(Pawn pawn, HediffDef def, BodyPartRecord part) => pawn.health.hediffSet.hediffs.Any(h => h.def == def && h.Part == part);
        /// <summary>
        /// Calls the recipe worker's ApplyOnPawn directly on the first eye, with the second
        /// colonist as surgeon and no ingredients or bill. This needs at least two colonists on the
        /// map, and it runs even when AvailableReport would refuse.
        /// </summary>
        static void Operate(string recipe, Pawn patient) =>
            Def<RecipeDef>(recipe).Worker.ApplyOnPawn(patient, Eye(patient), Game.Colonist(1), new List<Thing>(), null);

        static Pawn Toad(int melee = 0)
        {
            var toad = PawnGenerator.GeneratePawn(WN_DefOf.WN_Gamabunta, Faction.OfPlayer);
            toad.skills = new Pawn_SkillTracker(toad); // the tracker H-DynComps gives CompSkills pawns
            // The level set here is the input to the CompSkills check: a melee level of 3 reads
            // back as 15 once the toad is spawned.
            toad.skills.GetSkill(SkillDefOf.Melee).Level = melee;
            // The comp tests check their effects only after this spawn.
            GenSpawn.Spawn(toad, new IntVec3(30, 0, 30), Find.CurrentMap);
            return toad;
        }

        [Fact]
        public void J_BugAttackHediff_bites_6_cut_on_the_first_tick_and_every_120()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.health.AddHediff(WN_DefOf.WN_BugAttack);
            // Sums severity over every injury, so two 6-point bites read 12 whichever parts they
            // hit.
            float Cut() => pawn.health.hediffSet.hediffs.OfType<Hediff_Injury>().Sum(h => h.Severity);
            Rand.PushState(3); // parts hit apart, none lost
            // The first tick after adding the hediff already bites.
            GameHost.Tick(1);
            Assert.Equal(6f, Cut());
            // Ticks 2 to 120 bring no bite, and tick 121 brings the second, so bites come 120
            // ticks apart.
            GameHost.Tick(119);
            Assert.Equal(6f, Cut());
            GameHost.Tick(1);
            Rand.PopState();
            Assert.Equal(12f, Cut());
        }

        [Fact]
        public void J_ChakraPill_refills_to_max_a_dose_under_strain_brings_a_coma_and_a_worn_off_pill_refills_again()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // Makes the pill through the recipe with the second colonist as worker. Single asserts
            // that exactly one product comes out.
            Thing Pill() => GenRecipe.MakeRecipeProducts(Def<RecipeDef>("WN_MakeChakraPill"), Game.Colonist(1), new List<Thing>(), null, null).Single();
            var chakra = pawn.GetComp<CompAbilities>().abilityResources[WN_DefOf.WN_ChakraEnergy];
            // Starting below the maximum makes the refill visible.
            chakra.energy = 30f;
            Pill().Ingested(pawn, 0f);
            Assert.Equal(chakra.MaxEnergy, chakra.energy);
            pawn.health.AddHediff(WN_DefOf.WN_ChakraStrain);
            // The dose under strain does not put on the coma at once. The coma only shows after a
            // tick, set to last 300000 ticks.
            Pill().Ingested(pawn, 0f);
            Assert.Null(pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Coma));
            GameHost.Tick(1);
            Assert.Equal(300000, pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Coma).TryGetComp<HediffComp_Disappears>().ticksToDisappear);
            // The strained dose still leaves exactly one pill hediff.
            Assert.Single(pawn.health.hediffSet.hediffs, h => h.def.defName == "WN_ChakraPill");
            // After 60000 ticks the pill hediff has worn off.
            GameHost.Tick(60000);
            Assert.DoesNotContain(pawn.health.hediffSet.hediffs, h => h.def.defName == "WN_ChakraPill");
            // Draining again shows that a pill taken after the old one wore off refills to the
            // maximum.
            chakra.energy = 30f;
            Pill().Ingested(pawn, 0f);
            Assert.Equal(chakra.MaxEnergy, chakra.energy);
        }

        [Fact]
        public void J_SusanoShield_gives_180_points_in_the_favourite_colour_until_broken()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // The Susano's drawable must take this colour as its instance colour.
            pawn.story.favoriteColor = Color.red;
            // Game.Mangekyou adds the gene, learns and casts the Mangekyou and learns the Susano.
            // This cast is what switches the Susano on.
            Game.Cast(pawn, Game.Mangekyou(pawn, "WN_Susano").def);
            var susano = pawn.health.hediffSet.hediffs.OfType<Hediff_Susano>().Single();
            Assert.Equal(180f, susano.shieldPoints);
            Assert.Equal(Color.red, susano.TryGetComp<HediffComp_Drawable>().moteAnimation.instanceColor);
            susano.Break();
            Assert.DoesNotContain(susano, pawn.health.hediffSet.hediffs);
        }

        [Fact]
        public void J_CompHediff_gives_its_hediff_on_first_spawn_only()
        {
            Game.NewGame();
            var hediff = Def<HediffDef>("WN_SummonedBeast");
            Assert.True(Toad().health.hediffSet.HasHediff(hediff));
            // After the reload the toad is looked up again by its kind def instead of reusing the
            // earlier reference.
            GameHost.SaveAndLoad();
            var toad = Find.CurrentMap.listerThings.AllThings.OfType<Pawn>().Single(p => p.kindDef == WN_DefOf.WN_Gamabunta);
            // Single shows the comp did not give the hediff a second time when the loaded toad
            // spawned again.
            Assert.Single(toad.health.hediffSet.hediffs, h => h.def == hediff);
        }

        [Fact]
        public void J_CompSkills_sets_the_configured_levels()
        {
            Game.NewGame();
            Assert.Equal(15, Toad(melee: 3).skills.GetSkill(SkillDefOf.Melee).Level);
        }

        [Fact]
        public void J_CompDraftable_registers_the_spawned_pawn()
        {
            Game.NewGame();
            Assert.Contains(Toad(), CompDraftable.draftablePawns);
        }

        [Fact]
        public void J_AnimaScroll_read_option_is_disabled_below_the_psychic_sensitivity()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var option = Assert.Single(RightClick(Put("WN_AnimaSageModeScroll", pawn), pawn));
            // A null action marks the option as disabled. The label names the threshold of 2.
            Assert.Null(option.action);
            Assert.Equal("Cannot read: psychic sensitivity below 2", option.Label);
        }

        [Fact]
        public void J_MechScroll_offers_nothing_to_non_mechanitors_and_a_disabled_option_below_the_bandwidth()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var scroll = Put("WN_MechanitorSageModeScroll", pawn);
            // A pawn with no mechanitor tracker gets no option at all.
            Assert.Empty(RightClick(scroll, pawn));
            pawn.mechanitor = new Pawn_MechanitorTracker(pawn);
            // With a freshly made tracker the pawn gets one option. It is disabled because the
            // bandwidth is below 12.
            var option = Assert.Single(RightClick(scroll, pawn));
            Assert.Null(option.action);
            Assert.Equal("Cannot read: bandwidth below 12", option.Label);
        }

        [Fact]
        public void J_ReadScroll_walks_reads_300_ticks_and_unlocks_the_scrolls_research()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var research = Def<ResearchProjectDef>("WN_NinjutsuResearch");
            // The research cannot start before the scroll has been read.
            Assert.False(research.CanStartNow);
            Assert.Single(RightClick(Put("WN_NinjutsuScroll", pawn), pawn)).action();
            Assert.IsType<JobDriver_ReadScroll>(pawn.jobs.curDriver);
            // At 290 ticks the walk plus the 300-tick read is not yet complete. After 20 more
            // ticks it is.
            GameHost.Tick(290);
            Assert.False(research.CanStartNow);
            GameHost.Tick(20);
            Assert.Contains(WN_DefOf.WN_NinjutsuScroll, GameComponent_Naruto.Instance.readScrolls);
            Assert.True(research.CanStartNow);
            // Reading unlocks only this scroll's research, and the job ends afterwards.
            Assert.False(Def<ResearchProjectDef>("WN_GenjutsuResearch").CanStartNow);
            Assert.Null(pawn.CurJob);
        }

        [Fact]
        public void J_ReadScroll_a_scroll_being_read_is_reserved_for_its_reader()
        {
            Game.NewGame();
            var scroll = Put("WN_GenjutsuScroll", Game.Colonist(0));
            RightClick(scroll, Game.Colonist(0))[0].action();
            // The second colonist's attempt on the reserved scroll leaves it with no job, while
            // the first keeps reading.
            RightClick(scroll, Game.Colonist(1))[0].action();
            Assert.Null(Game.Colonist(1).CurJob);
            Assert.NotNull(Game.Colonist(0).CurJob);
        }

        [Fact]
        public void J_ReadChakraPaper_carries_the_paper_and_unlocks_one_nature_tree()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var ninjutsu = pawn.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Ninjutsu);
            // The Ninjutsu class is unlocked first, because the paper unlocks one nature tree
            // within it.
            ninjutsu.Unlocked = true;
            var paper = Put("WN_ChakraPaper", pawn);
            Assert.Single(RightClick(paper, pawn)).action();
            GameHost.Tick(10);
            // Ten ticks are enough for the pawn to pick the paper up and carry it.
            Assert.Same(paper, pawn.carryTracker.CarriedThing);
            GameHost.Tick(300);
            // Exactly one of the nature trees becomes unlocked, and the paper is used up.
            Assert.Single(WN_Utils.natureTrees, ninjutsu.TreeUnlocked);
            Assert.True(paper.Destroyed);
        }

        [Fact]
        public void J_InstallSharingan_is_refused_with_a_tomoe_and_only_restores_a_gene_carriers_eye()
        {
            Game.NewGame();
            var prisoner = Game.Spawn(new IntVec3(20, 0, 20), hostile: true);
            prisoner.health.AddHediff(WN_DefOf.WN_FalseSharingan, Eye(prisoner));
            // While a false Sharingan is already on the eye, the recipe refuses with this reason.
            Assert.Equal("Already has the Sharingan.", Def<RecipeDef>("WN_InstallFalseSharingan").Worker.AvailableReport(prisoner).Reason);
            prisoner.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            // Operate skips the availability check, so the surgery still runs. With the gene
            // present, it leaves the eye without the false Sharingan.
            Operate("WN_InstallFalseSharingan", prisoner);
            Assert.False(Has(prisoner, WN_DefOf.WN_FalseSharingan, Eye(prisoner)));
            // The surgery records exactly one DidSurgery tale. The prisoner's faction drops to -70
            // goodwill, and an InstalledProsthetic event is recorded last.
            Assert.Equal(new[] { TaleDefOf.DidSurgery }, Find.TaleManager.tales);
            Assert.Equal(-70, prisoner.Faction.GoodwillWith(Faction.OfPlayer));
            Assert.Equal(HistoryEventDefOf.InstalledProsthetic, Find.HistoryEventsManager.recorded.Last().def);
        }

        [Fact]
        public void J_InstallByakugan_installs_on_a_non_carrier_and_is_then_refused()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            // A pawn without the gene is accepted before the install, then refused once the
            // Byakugan is on its eye.
            Assert.True(Def<RecipeDef>("WN_InstallFalseByakugan").Worker.AvailableReport(pawn).Accepted);
            Operate("WN_InstallFalseByakugan", pawn);
            Assert.True(Has(pawn, WN_DefOf.WN_FalseByakugan, Eye(pawn)));
            Assert.Equal("Already has the Byakugan.", Def<RecipeDef>("WN_InstallFalseByakugan").Worker.AvailableReport(pawn).Reason);
        }

        [Fact]
        public void J_InstallEternal_needs_the_mangekyou_and_clears_that_eyes_blindness_with_a_letter()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var worker = Def<RecipeDef>("WN_InstallEternalMangekyou").Worker;
            // The recipe is not offered until the Mangekyou has been learned.
            Assert.False(worker.AvailableOnNow(pawn));
            Game.Learn(pawn, WN_DefOf.WN_Mangekyou);
            Assert.True(worker.AvailableOnNow(pawn));
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            // Blindness is put on the same eye that Operate targets, so the install can be seen
            // clearing it.
            pawn.health.AddHediff(WN_DefOf.WN_MangekyouBlindness, Eye(pawn));
            Operate("WN_InstallEternalMangekyou", pawn);
            Assert.True(Has(pawn, WN_DefOf.WN_EternalMangekyou, Eye(pawn)));
            Assert.False(Has(pawn, WN_DefOf.WN_MangekyouBlindness, Eye(pawn)));
            Assert.Equal("Eternal Mangekyou", Find.LetterStack.letters.Last().label.ToString());
        }

        [Fact]
        public void J_InstallTenseigan_needs_the_byakugan_gene_and_really_installs()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var worker = Def<RecipeDef>("WN_InstallTenseigan").Worker;
            // Without the Byakugan gene the recipe reports this reason. Adding the gene makes it
            // accepted.
            Assert.Equal("Requires the Byakugan gene.", worker.AvailableReport(pawn).Reason);
            pawn.genes.AddGene(WN_DefOf.WN_ByakuganGene, false);
            Assert.True(worker.AvailableReport(pawn).Accepted);
            Operate("WN_InstallTenseigan", pawn);
            Assert.True(Has(pawn, Def<HediffDef>("WN_Tenseigan"), Eye(pawn)));
        }

        [Fact]
        public void J_PillIngredients_values_food_by_nutrition_stuff_by_volume_else_one()
        {
            Game.Start();
            var recipe = Def<RecipeDef>("WN_MakeChakraPill");
            var getter = recipe.IngredientValueGetter;
            // Food is valued by nutrition, with 0.05 per berry. Silver is valued by volume at 0.1
            // per unit. Anything else, like the knife, counts as 1.
            Assert.Equal(0.05f, getter.ValuePerUnitOf(Def<ThingDef>("RawBerries")));
            Assert.Equal(0.1f, getter.ValuePerUnitOf(Def<ThingDef>("Silver")));
            Assert.Equal(1f, getter.ValuePerUnitOf(Def<ThingDef>("MeleeWeapon_Knife")));
            // Each ingredient's bill text follows from these values: berries are listed by
            // nutrition and silver by count. No extra description line is given.
            Assert.Equal("0.5x BillNutrition (berries)", getter.BillRequirementsDescription(recipe, recipe.ingredients[0]));
            Assert.Equal("5x silver", getter.BillRequirementsDescription(recipe, recipe.ingredients[1]));
            Assert.Null(getter.ExtraDescriptionLine(recipe));
        }
    }
}
