using RimWorld;
using Verse;

namespace NarutoMod;

public class Ability_Fear : Ability_Genjutsu
{
    public override void DoAction(Pawn target)
    {
        base.DoAction(target);
        var mentalStateDef = LevelHumanReadable == 1 ? WN_DefOf.WN_Flee : MentalStateDefOf.PanicFlee;
        target.jobs.StopAll();
        target.mindState.mentalStateHandler.TryStartMentalState(mentalStateDef);
    }
}
