/*
 * Job for reading a chakra paper. The pawn walks to the paper, picks it up, waits 300 ticks with a
 * progress bar, then asks the paper to try unlocking a tree for the pawn.
 */
using System.Collections.Generic;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class JobDriver_ReadChakraPaper : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed)
                {
                    // Reserves the paper for this job with a single claimant, so two pawns cannot
                    // read it at once.
                    return pawn.Reserve(job.targetA, job, 1, -1, null, true);
                }

                public override IEnumerable<Toil> MakeNewToils()
                {
                    yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
                    yield return Toils_Haul.StartCarryThing(TargetIndex.A);
                    yield return Toils_General.Wait(300).WithProgressBarToilDelay(TargetIndex.A);
                    // Casts the target to ChakraPaper, so this job only works on that thing class.
                    yield return Toils_General.Do(() => ((ChakraPaper)job.targetA.Thing).TryUnlockTree(pawn));
                }
    }
}
