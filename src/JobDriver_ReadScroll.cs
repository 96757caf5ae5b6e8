/*
 * Job for reading anything that carries CompScroll. The pawn goes to the thing's interaction cell
 * if its def has one, otherwise to the closest touching cell. If the scroll's properties ask for
 * it, the pawn picks the thing up. After a 300-tick wait facing the target with a progress bar,
 * the scroll's effect is applied to the pawn.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class JobDriver_ReadScroll : JobDriver
    {
        /// <summary>
        /// Looked up again on every access rather than cached.
        /// </summary>
        public CompScroll CompScroll => TargetA.Thing.TryGetComp<CompScroll>();

        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            // Only one pawn may hold the reservation on the scroll.
            return pawn.Reserve(job.targetA, job, 1, -1, null, true);
        }

        public override IEnumerable<Toil> MakeNewToils()
        {
            if (TargetA.Thing.def.hasInteractionCell)
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell);
            }
            else
            {
                yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
            }
            // Whether the scroll is carried comes from its comp properties, not from the job.
            if (this.CompScroll.Props.carryItem)
            {
                yield return Toils_Haul.StartCarryThing(TargetIndex.A, false, false, false, true);
            }
            yield return Toils_General.Wait(300, TargetIndex.A).WithProgressBarToilDelay(TargetIndex.A);
            yield return Toils_General.Do(delegate
            {
                this.CompScroll.DoEffect(this.pawn);
            });
            yield break;
        }
    }
}
