using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    /// <summary>
    /// Drives a target berserk at once, after the base illusion runs; its current jobs are stopped
    /// first, and if the berserk state starts, it ends by itself after 2500 ticks.
    /// </summary>
    public class Ability_Berserk : Ability_Genjutsu
    {
        public override void DoAction(Pawn target)
        {
            base.DoAction(target);
            target.jobs.StopAll();
            if (target.mindState.mentalStateHandler.TryStartMentalState(MentalStateDefOf.Berserk))
            {
                target.mindState.mentalStateHandler.CurState.forceRecoverAfterTicks = GenDate.TicksPerHour;
            }
        }
    }
}
