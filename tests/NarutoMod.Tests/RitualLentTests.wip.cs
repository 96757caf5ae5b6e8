using RimWorld;
using TaranMagicFramework;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    // Needs Harmony_Patch.cs in the build (issue 9): rename to RitualLentTests.cs when it is in.
    public class RitualLentTests
    {
        [Fact]
        public void J_LentColonistXP_returning_colonists_gain_the_quests_xp_in_unlocked_classes()
        {
            var map = Game.NewGame();
            var pawn = Game.Colonist(1);
            var comp = pawn.GetComp<CompAbilities>();
            comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu).Unlocked = true;
            pawn.DeSpawn();
            var quest = new Quest();
            Find.QuestManager.Add(quest);
            quest.AddPart(new QuestPart_GiveExperiences { xpNinjutsu = 300f, xpGenjutsu = 200f });
            quest.AddPart(new QuestPart_LendColonistsToFaction { inSignalUnlend = "back", lentColonists = { pawn }, returnMap = map });
            Find.SignalManager.SendSignal(new Signal("back"));
            Assert.True(pawn.Spawned);
            Assert.Equal(300f, comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu).xpPoints);
            Assert.Equal(0f, comp.GetAbilityClass(WN_DefOf.WN_Genjutsu).xpPoints);
        }
    }
}
