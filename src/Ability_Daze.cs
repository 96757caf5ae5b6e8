/*
 * A genjutsu that stops the target's jobs and starts psychotic wandering.
 */
using RimWorld;
using Verse;

namespace NarutoMod;

public class Ability_Daze : Ability_Genjutsu
{
    public override void DoAction(Pawn target)
    {
        base.DoAction(target);
        target.jobs.StopAll();
        if (target.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Wander_Psychotic))
        {
            // Set only if the state started: recovery is forced after 180 ticks at level 1 and 300
            // ticks above.
            target.mindState.mentalStateHandler.CurState.forceRecoverAfterTicks = LevelHumanReadable == 1 ? 180 : 300;
        }
    }
}
