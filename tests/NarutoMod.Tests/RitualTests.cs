/*
 * Exercises the mod's rituals, bestowing ceremony, quest parts, royal permits, bandit camp
 * generation and large raid group maker inside a simulated game, asserting on XP points, memories,
 * letters, favor and spawned things. Every fact resets the shared game with Game.NewGame, directly
 * or through a helper, before touching colonists. Helpers such as StartInstruction, Leaf and
 * Bestow do not start a game themselves, so they must run after it. Time is advanced with
 * GameHost.Tick, and most assertions read state only after those ticks have let a ritual, ceremony
 * or drop pod finish.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using RimWorld.Planet;
using RimWorld.QuestGen;
using TaranMagicFramework;
using Verse;
using Verse.AI.Group;
using Xunit;

namespace NarutoMod.Tests
{
    /// <summary>
    /// Each fact depends on the global game state that the fact itself sets up, so a fact cannot
    /// rely on what an earlier one left behind.
    /// </summary>
    public class RitualTests
    {
        // A colony ideo with the teacher role held by colonist 0 and the instruction ritual; the ritual starts with colonist 1 watching.
        static LordJob_Ritual StartInstruction(string kind, bool assignRole = true)
        {
            var ideo = new Ideo();
            // Def names are built from kind: "Ninjutsu" looks up WN_IdeoRole_NinjutsuTeacher and
            // WN_NinjutsuInstruction.
            var role = (Precept_Role)PreceptMaker.MakePrecept(DefDatabase<PreceptDef>.GetNamed("WN_IdeoRole_" + kind + "Teacher"));
            var ritual = (Precept_Ritual)PreceptMaker.MakePrecept(DefDatabase<PreceptDef>.GetNamed("WN_" + kind + "Instruction"));
            ideo.AddPrecept(role);
            ideo.AddPrecept(ritual);
            var teacher = Game.Colonist(0);
            var target = new TargetInfo(teacher.Position, teacher.Map);
            // The ritual must refuse to start while the role is empty and accept once it is held,
            // so this assert has to come before Assign.
            Assert.Equal("CantStartRitualRoleNotAssigned", ritual.behavior.CanStartRitualNow(target, ritual));
            role.Assign(teacher, false);
            Assert.Null(ritual.behavior.CanStartRitualNow(target, ritual));
            var roles = new RitualRoleAssignments();
            // The role key here is WN_NinjutsuTeacher for "Ninjutsu", which is not the precept def
            // name WN_IdeoRole_NinjutsuTeacher.
            roles.assignedRoles["WN_" + kind + "Teacher"] = new List<Pawn> { teacher };
            roles.spectators.Add(Game.Colonist(1));
            ritual.behavior.TryExecuteOn(target, teacher, ritual, null, roles);
            // The ritual's job is reached through the lord the teacher joined when the ritual was
            // executed.
            return (LordJob_Ritual)teacher.GetLord().curJob;
        }

        static void Instruction(string kind)
        {
            Game.NewGame();
            var job = StartInstruction(kind);
            // The instruction ritual is expected to run as a speech job, with the role holder as
            // organizer.
            Assert.IsType<LordJob_Joinable_Speech>(job);
            Assert.Same(Game.Colonist(0), job.Organizer);
            // 2500 ticks is enough for a full run; Outcome's 1250-tick case is reported as
            // interrupted at 50%.
            GameHost.Tick(2500);
            // Exactly one positive event letter must exist, and its label uses the lower-cased
            // kind, such as "genjutsu instruction finished".
            var letter = Find.LetterStack.letters.Single(l => l.def == LetterDefOf.PositiveEvent);
            Assert.Equal(kind.ToLower() + " instruction finished", letter.label);
            // StartsWith lets the letter carry further text after this sentence.
            Assert.StartsWith(Game.Colonist(0).LabelShort + " taught " + kind.ToLower() + " to the believers at the " + kind.ToLower() + " instruction.", letter.text);
        }

        [Fact] public void J_GenjutsuRitual_runs_as_a_speech_by_the_teacher_and_sends_a_letter() => Instruction("Genjutsu");

        [Fact] public void J_NinjutsuRitual_runs_as_a_speech_by_the_teacher_and_sends_a_letter() => Instruction("Ninjutsu");

        /// <summary>
        /// Reads the pawn's ability class for one def from its CompAbilities.
        /// </summary>
        static AbilityClass Class(Pawn p, AbilityClassDef def) => p.GetComp<CompAbilities>().GetAbilityClass(def);

        // Colonist 2 attends from 30 cells away; colonist 1 has the class unlocked.
        static LordJob_Ritual Outcome(string kind, AbilityClassDef def, int ticks)
        {
            Game.NewGame();
            // The class is unlocked before the ritual starts, so colonist 1, the spectator, is the
            // listener that can gain XP.
            Class(Game.Colonist(1), def).Unlocked = true;
            var job = StartInstruction(kind);
            // Colonist 2 is placed far from the ritual spot and joined to the lord directly
            // instead of through the role assignments.
            Game.Colonist(2).Position = new IntVec3(45, 0, 40);
            job.lord.AddPawn(Game.Colonist(2));
            GameHost.Tick(ticks);
            return job;
        }

        /// <summary>
        /// The outcome letter is the only letter that is not a positive event, so it is told apart
        /// from the "finished" letter.
        /// </summary>
        static Letter OutcomeLetter() => Find.LetterStack.letters.Single(l => l.def != LetterDefOf.PositiveEvent);

        [Fact]
        public void J_GenjutsuOutcome_near_attendees_get_the_memory_and_unlocked_genjutsu_gains_xp()
        {
            Outcome("Genjutsu", WN_DefOf.WN_Genjutsu, 2500);
            var listener = Game.Colonist(1);
            // A full genjutsu run gives the unlocked listener 1000 XP.
            Assert.Equal(1000f, Class(listener, WN_DefOf.WN_Genjutsu).xpPoints);
            var memory = listener.needs.mood.thoughts.memories.Memories.Single();
            Assert.Equal("WN_InstructionUnforgettable", memory.def.defName);
            Assert.Same(Game.Colonist(0), memory.otherPawn);
            // Neither the teacher nor the distant colonist 2 may receive a memory; only the near
            // listener does.
            Assert.Empty(Game.Colonist(0).needs.mood.thoughts.memories.Memories);
            Assert.Empty(Game.Colonist(2).needs.mood.thoughts.memories.Memories);
            Assert.Equal(LetterDefOf.RitualOutcomePositive, OutcomeLetter().def);
        }

        [Fact]
        public void J_NinjutsuOutcome_an_interrupted_ritual_gives_less_xp_and_says_so()
        {
            // The ritual is stopped halfway: 1250 of its 2500 ticks.
            var job = Outcome("Ninjutsu", WN_DefOf.WN_Ninjutsu, 1250);
            var listener = Game.Colonist(1);
            // Removing the organizer from the map ends the ritual early; one more tick lets the
            // outcome be applied.
            job.Organizer.DeSpawn();
            GameHost.Tick(1);
            // The interrupted run yields 375 XP against 1000 for a full run, and the outcome
            // letter is negative.
            Assert.Equal(375f, Class(listener, WN_DefOf.WN_Ninjutsu).xpPoints);
            Assert.Equal(LetterDefOf.RitualOutcomeNegative, OutcomeLetter().def);
            Assert.Contains("interrupted at 50%", OutcomeLetter().text);
        }

        [Fact]
        public void J_NinjutsuOutcome_a_locked_attendee_who_gains_the_chakra_trait_has_ninjutsu_unlocked()
        {
            Outcome("Ninjutsu", WN_DefOf.WN_Ninjutsu, 2500);
            // Colonists 0 and 2 are the attendees with ninjutsu still locked; at least one must
            // gain WN_Chakra, and each who did must have ninjutsu unlocked.
            var gained = new[] { Game.Colonist(0), Game.Colonist(2) }.Where(p => p.story.traits.HasTrait(WN_DefOf.WN_Chakra)).ToList();
            Assert.NotEmpty(gained);
            Assert.All(gained, p => Assert.True(Class(p, WN_DefOf.WN_Ninjutsu).Unlocked));
        }

        [Fact]
        public void Ritual_repeated_within_20_days_gives_xp_times_one_plus_the_penalty()
        {
            var job = Outcome("Ninjutsu", WN_DefOf.WN_Ninjutsu, 2500);
            // A second run on the same target, organizer and assignments as the first.
            job.Ritual.behavior.TryExecuteOn(job.selectedTarget, job.Organizer, job.Ritual, null, job.assignments);
            GameHost.Tick(2500);
            // The repeat adds 800 rather than 1000, i.e. 0.8 of a first run, giving 1800 in total.
            Assert.Equal(1000f + 800f, Class(Game.Colonist(1), WN_DefOf.WN_Ninjutsu).xpPoints);
        }

        static Faction Leaf()
        {
            // The faction is added to the faction manager so that lookups of favor and titles can
            // find it.
            var leaf = new Faction { def = WN_DefOf.WN_NarutoFaction, loadID = 5, Name = "Leaf" };
            Find.FactionManager.Add(leaf);
            return leaf;
        }

        // Bestower, target (colonist 0, 15 favor) and a witness (colonist 1) go through a full ceremony.
        static Pawn Bestow(Faction faction)
        {
            // The bestower is spawned at (20, 0, 20) with one silver thing in its inventory.
            var bestower = Game.Spawn(new IntVec3(20, 0, 20));
            bestower.SetFaction(faction);
            bestower.inventory.innerContainer.TryAdd(ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("Silver")));
            // Colonist 0 enters the ceremony with 15 favor.
            Game.Colonist(0).royalty.GainFavor(faction, 15);
            var roles = new RitualRoleAssignments();
            roles.spectators.AddRange(new[] { bestower, Game.Colonist(0), Game.Colonist(1) });
            // All three pawns are listed as spectators, and the same assignments give the lord its
            // participants.
            LordMaker.MakeNewLord(faction, new LordJob_BestowingCeremony(bestower, Game.Colonist(0), roles), bestower.Map, roles.Participants);
            // 2500 ticks let the ceremony run to its end before the caller asserts.
            GameHost.Tick(2500);
            return bestower;
        }

        [Fact]
        public void J_NarutoBestowing_gives_the_title_from_favor_then_honor_gifts_memories_and_letters()
        {
            var map = Game.NewGame();
            var leaf = Leaf();
            var bestower = Bestow(leaf);
            var target = Game.Colonist(0);
            // The target ends with WN_AdvancedGenin, and favor is 15 - 6 - 8 + 5 = 6.
            Assert.Equal(WN_DefOf.WN_AdvancedGenin, target.royalty.GetCurrentTitle(leaf));
            Assert.Equal(15 - 6 - 8 + 5, target.royalty.GetFavor(leaf));
            // The silver leaves the bestower's inventory and lies on the map within 3 cells of it.
            Assert.Empty(bestower.inventory.innerContainer);
            Assert.Contains(map.listerThings.AllThings, t => t.def.defName == "Silver" && t.Position.InHorDistOf(bestower.Position, 3f));
            // The witness gets exactly one memory, BestowingCeremonyFine, while the target gets
            // none.
            Assert.Equal("BestowingCeremonyFine", Game.Colonist(1).needs.mood.thoughts.memories.Memories.Single().def.defName);
            Assert.Empty(target.needs.mood.thoughts.memories.Memories);
            // A bestowing by the Leaf faction produces two letters.
            Assert.Equal(2, Find.LetterStack.letters.Count);
        }

        [Fact]
        public void Bestowing_by_another_faction_is_the_games_own()
        {
            Game.NewGame();
            var pirates = Find.FactionManager.FirstFactionOfDef(DefDatabase<FactionDef>.GetNamed("Pirate"));
            // Pirates borrow the Naruto faction's title tags so the ceremony can award the same
            // title; the tags are set back to null right after.
            pirates.def.royalTitleTags = WN_DefOf.WN_NarutoFaction.royalTitleTags;
            Bestow(pirates);
            pirates.def.royalTitleTags = null;
            // The title is the same, but favor ends at 1 and no letters are sent, unlike the Leaf
            // case with favor 6 and two letters.
            Assert.Equal(WN_DefOf.WN_AdvancedGenin, Game.Colonist(0).royalty.GetCurrentTitle(pirates));
            Assert.Equal(1, Game.Colonist(0).royalty.GetFavor(pirates));
            Assert.Empty(Find.LetterStack.letters);
        }

        [Fact]
        public void J_NinjutsuRoleReq_needs_unlocked_ninjutsu()
        {
            Game.NewGame();
            var role = (Precept_Role)PreceptMaker.MakePrecept(WN_DefOf.WN_IdeoRole_NinjutsuTeacher);
            // The teacher role's requirement fails until the pawn has ninjutsu unlocked.
            Assert.False(role.RequirementsMet(Game.Colonist()));
            Class(Game.Colonist(), WN_DefOf.WN_Ninjutsu).Unlocked = true;
            Assert.True(role.RequirementsMet(Game.Colonist()));
            // The role def has exactly one requirement, labelled "Must unlock ninjutsu".
            Assert.Equal("Must unlock ninjutsu", role.def.roleRequirements.Single().GetLabel(role).ToString());
        }

        [Fact]
        public void J_DeathAcidifierQuestNode_adds_the_part_that_gives_acidifiers_on_its_signal()
        {
            Game.NewGame();
            var script = DefDatabase<QuestScriptDef>.GetNamed("WN_ActivateDeathAcidifiers");
            // Without a "pawns" variable in the slate, the script generates a quest with no parts.
            Assert.Empty(QuestGen.Generate(script, new Slate()).PartsListForReading);
            var slate = new Slate();
            var pawns = new List<Pawn> { Game.Colonist(0), Game.Colonist(1) };
            slate.Set("pawns", pawns);
            var quest = QuestGen.Generate(script, slate);
            var part = (QuestPart_ActivateDeathAcidifiers)quest.PartsListForReading.Single();
            // The part listens on a signal named after the quest id, e.g.
            // "Quest7.ActivateAcidifiers" for quest 7.
            Assert.Equal("Quest" + quest.id + ".ActivateAcidifiers", part.inSignal);
            Assert.Equal(pawns, part.pawns);
            Find.SignalManager.SendSignal(new Signal(part.inSignal));
            // Only the pawns named in the slate get the death acidifier; colonist 2 does not.
            Assert.All(pawns, p => Assert.True(p.health.hediffSet.HasHediff(HediffDefOf.DeathAcidifier)));
            Assert.False(Game.Colonist(2).health.hediffSet.HasHediff(HediffDefOf.DeathAcidifier));
        }

        [Fact]
        public void J_IncidentRepeat_queues_forced_incidents_one_interval_apart_from_the_signal()
        {
            var map = Game.NewGame();
            // Advancing to tick 1000 makes the fire ticks show the offset from the signal's tick.
            GameHost.Tick(1000);
            var quest = new Quest();
            Find.QuestManager.Add(quest);
            var pirate = DefDatabase<FactionDef>.GetNamed("Pirate");
            quest.AddPart(new QuestPart_SpawnIncidentRepeated { inSignal = "go", repeatCount = 3, intervalTicks = 60000, map = map, factionDef = pirate, incidentDef = DefDatabase<IncidentDef>.GetNamed("RaidEnemy") });
            // An unrelated signal must leave the incident queue empty.
            Find.SignalManager.SendSignal(new Signal("other"));
            var queued = Find.Storyteller.incidentQueue.queuedIncidents;
            Assert.Empty(queued);
            Find.SignalManager.SendSignal(new Signal("go"));
            // With interval 60000 from tick 1000, the three incidents fire at 61000, 121000 and
            // 181000.
            Assert.Equal(new[] { 61000, 121000, 181000 }, queued.Select(q => q.fireTick));
            var parms = queued[0].parms;
            // The first queued incident is forced, targets the map, uses the pirate faction and
            // has 335 points.
            Assert.True(parms.forced && parms.target == map && parms.faction.def == pirate && parms.points == 335f);
        }

        [Fact]
        public void J_LentColonistXP_returning_colonists_gain_the_quests_xp_in_unlocked_classes()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist(1);
            var comp = pawn.GetComp<CompAbilities>();
            comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu).Unlocked = true;
            // Despawning the colonist lets the lend part return it to the map on the unlend
            // signal.
            pawn.DeSpawn();
            var quest = new Quest();
            Find.QuestManager.Add(quest);
            // The quest offers 300 ninjutsu XP and 200 genjutsu XP to lent colonists.
            quest.AddPart(new QuestPart_GiveExperiences { xpNinjutsu = 300f, xpGenjutsu = 200f });
            quest.AddPart(new QuestPart_LendColonistsToFaction { inSignalUnlend = "back", lentColonists = { pawn }, returnMap = map });
            Find.SignalManager.SendSignal(new Signal("back"));
            // After "back" the colonist is on the map again with 300 ninjutsu XP; genjutsu stays
            // at 0 because that class is locked.
            Assert.True(pawn.Spawned);
            Assert.Equal(300f, comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu).xpPoints);
            Assert.Equal(0f, comp.GetAbilityClass(WN_DefOf.WN_Genjutsu).xpPoints);
        }

        // A colonist holding the permit with 10 favor; a permit on cooldown costs its favor.
        static (Pawn, Faction) Permit(string permit, bool onCooldown = true)
        {
            Game.NewGame();
            var leaf = Leaf();
            var pawn = Game.Colonist();
            var def = DefDatabase<RoyalTitlePermitDef>.GetNamed(permit);
            pawn.royalty.GainFavor(leaf, 10);
            pawn.royalty.AddPermit(def, leaf);
            // Using the permit once puts it on cooldown, so the next use costs favor. Favor starts
            // at 10: off cooldown it stays 10; on cooldown it drops to 8, or to 6 for the
            // good-quality permit.
            if (onCooldown) pawn.royalty.GetPermit(def, leaf).Notify_Used();
            return (pawn, leaf);
        }

        static List<Thing> InCaravan(Pawn pawn)
        {
            // A one-pawn caravan exposes exactly one gizmo, the permit command, which delivers
            // into the caravan's inventory.
            var caravan = CaravanMaker.MakeCaravan(new[] { pawn }, pawn.Faction, 0, true);
            ((Command_Action)caravan.GetGizmos().Single()).ProcessInput(null);
            Assert.Contains("MessagePermitTransportDropCaravan", Messages.sent.Last().text);
            // Every inventory item of the caravan is returned, so the checks see exactly what the
            // permit delivered.
            return CaravanInventoryUtility.AllInventoryItems(caravan);
        }

        static List<Thing> OnMap(Pawn pawn)
        {
            var cell = new IntVec3(30, 0, 30);
            ((Command_Action)pawn.royalty.GetGizmos().Single()).ProcessInput(null);
            Assert.True(Find.Targeter.Pick(cell));
            // The only thing on the chosen cell must be the drop pod; its contents are captured
            // before the pod opens.
            var pod = (ActiveDropPod)cell.GetThingList(pawn.Map).Single();
            var items = pod.Contents.innerContainer.ToList();
            GameHost.Tick(1);
            // One tick later the pod is gone and every item stands within 3 cells of the chosen
            // cell.
            Assert.True(pod.Destroyed && items.All(t => t.Spawned && t.Position.InHorDistOf(cell, 3f)));
            return items;
        }

        /// <summary>
        /// Exactly one stack is delivered: either 100 silver or 50 steel.
        /// </summary>
        static void IsOneEntry(List<Thing> items) => Assert.Contains((Assert.Single(items).def.defName, items[0].stackCount), new[] { ("Silver", 100), ("Steel", 50) });

        [Fact]
        public void J_PermitItem_Caravan_one_random_entry_into_the_caravan_for_favor()
        {
            var (pawn, leaf) = Permit("WN_DropRandomItem");
            IsOneEntry(InCaravan(pawn));
            Assert.Equal(8, pawn.royalty.GetFavor(leaf));
        }

        [Fact]
        public void J_PermitItem_Map_one_random_entry_in_a_drop_pod()
        {
            var (pawn, leaf) = Permit("WN_DropRandomItem");
            IsOneEntry(OnMap(pawn));
            Assert.Equal(8, pawn.royalty.GetFavor(leaf));
            Assert.True(pawn.royalty.GetPermit(DefDatabase<RoyalTitlePermitDef>.GetNamed("WN_DropRandomItem"), leaf).OnCooldown);
        }

        /// <summary>
        /// Two leather stacks are delivered, of 50 and then 30, in that order.
        /// </summary>
        static void IsLeather(List<Thing> items) => Assert.True(items.Select(t => t.stackCount).SequenceEqual(new[] { 50, 30 }) && items.All(t => t.def.IsLeather));

        [Fact]
        public void J_PermitLeather_Caravan_each_count_as_random_leather()
        {
            var (pawn, leaf) = Permit("WN_DropRandomLeather", false);
            IsLeather(InCaravan(pawn));
            Assert.Equal(10, pawn.royalty.GetFavor(leaf));
        }

        [Fact]
        public void J_PermitLeather_Map_each_count_as_random_leather_in_a_drop_pod()
        {
            var (pawn, leaf) = Permit("WN_DropRandomLeather");
            IsLeather(OnMap(pawn));
            Assert.Equal(8, pawn.royalty.GetFavor(leaf));
        }

        /// <summary>
        /// Two steel knives are delivered, both at Good quality.
        /// </summary>
        static void IsGood(List<Thing> items) => Assert.True(items.Count == 2 && items.All(t => t.def.defName == "MeleeWeapon_Knife" && t.Stuff.defName == "Steel" && t.TryGetComp<CompQuality>().Quality == QualityCategory.Good));

        [Fact]
        public void J_PermitGood_Caravan_every_entry_of_default_stuff_at_good_quality()
        {
            var (pawn, leaf) = Permit("WN_DropGoodQuality");
            IsGood(InCaravan(pawn));
            Assert.Equal(6, pawn.royalty.GetFavor(leaf));
        }

        [Fact]
        public void J_PermitGood_Map_every_entry_of_default_stuff_at_good_quality_in_a_drop_pod()
        {
            var (pawn, leaf) = Permit("WN_DropGoodQuality", false);
            IsGood(OnMap(pawn));
            Assert.Equal(10, pawn.royalty.GetFavor(leaf));
        }

        [Fact]
        public void J_BanditCampGen_builds_an_enemy_camp_with_one_or_two_scrolls_of_a_kind()
        {
            Game.NewGame();
            // The site part asks for 3 enemies with 300 threat points.
            var site = new SitePart { expectedEnemyCount = 3 };
            site.parms.threatPoints = 300f;
            var camp = new MapGeneratorDef { genSteps = { DefDatabase<GenStepDef>.GetNamed("WN_BanditCamp") } };
            // Without a site part the camp takes its points from the default range.
            Assert.Contains(MapGenerator.GenerateMap(new IntVec3(40, 1, 40), null, camp).listerThings.AllThings, t => t is Pawn);
            // The second map is generated with the site part, so its enemy count governs the camp.
            var map = MapGenerator.GenerateMap(new IntVec3(40, 1, 40), null, camp, site);
            // The generator records exactly one used rect, the camp's area.
            Assert.True(MapGenerator.TryGetVar("UsedRects", out List<CellRect> used));
            var rect = Assert.Single(used);
            var pirates = Find.FactionManager.FirstFactionOfDef(DefDatabase<FactionDef>.GetNamed("Pirate"));
            var things = map.listerThings.AllThings;
            // Exactly 3 pirate pawns stand inside the camp rect, and every wall belongs to the
            // pirates.
            Assert.Equal(3, things.OfType<Pawn>().Count(p => p.Faction == pirates && rect.Contains(p.Position)));
            Assert.All(things.Where(t => t.def.defName == "Wall"), t => Assert.Equal(pirates, t.Faction));
            var scrolls = things.Where(t => t.def == WN_DefOf.WN_GenjutsuScroll || t.def == WN_DefOf.WN_NinjutsuScroll).ToList();
            Assert.InRange(scrolls.Count, 1, 2);
            // One or two scrolls exist, all of the same def, each inside the rect, under a roof
            // and alone on its cell.
            Assert.True(scrolls.All(s => s.def == scrolls[0].def && rect.Contains(s.Position) && s.Position.Roofed(map) && s.Position.GetThingList(map).Count == 1));
        }

        [Fact]
        public void J_LargeRaidGroup_cannot_generate_at_750_points_or_fewer()
        {
            Game.NewGame();
            var maker = WN_DefOf.WN_NarutoFaction.pawnGroupMakers.OfType<PawnGroupMaker_LargeRaid>().Single();
            var parms = new PawnGroupMakerParms { groupKind = maker.kindDef, points = 750f };
            // At 750 points the large raid maker refuses, while a plain maker with the same
            // options accepts, so the refusal comes from the point threshold alone.
            Assert.False(maker.CanGenerateFrom(parms));
            Assert.True(new PawnGroupMaker { options = maker.options }.CanGenerateFrom(parms));
            parms.points = 751f;
            // At 751 points the large raid maker accepts.
            Assert.True(maker.CanGenerateFrom(parms));
        }
    }
}
