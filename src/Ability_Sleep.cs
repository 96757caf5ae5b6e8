/*
 * Sleep genjutsu: after the base genjutsu effect, it empties the target's rest need and forces it
 * to lie down at once.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_Sleep : Ability_Genjutsu
    {
        public override void DoAction(Pawn target)
        {
            base.DoAction(target);
            MakeSleep(target);
        }
        public void MakeSleep(Pawn pawn)
        {
            // Pawns without a rest need are left untouched.
            if (pawn?.needs?.rest == null)
            {
                return;
            }
            pawn.needs.rest.CurLevel = 0f;
            LocalTargetInfo sleepTarget;
            if (RestUtility.CurrentBed(pawn) is Building_Bed bed)
            {
                sleepTarget = bed;
            }
            else
            {
                // Sleeps in the current bed if there is one. Otherwise it sleeps on the thing
                // holding the pawn when that is not the pawn itself, and failing that on its own
                // cell.
                sleepTarget = pawn.SpawnedParentOrMe != null && pawn.SpawnedParentOrMe != pawn ? (LocalTargetInfo)pawn.SpawnedParentOrMe : (LocalTargetInfo)pawn.Position;
            }
            Job job = JobMaker.MakeJob(JobDefOf.LayDown, sleepTarget);
            job.startInvoluntarySleep = true;
            pawn.jobs.StartJob(job, JobCondition.InterruptForced, null, false, true, null, JobTag.SatisfyingNeeds);
            // Mental states flagged recoverFromCollapsingExhausted end at once.
            if (pawn.InMentalState && pawn.MentalStateDef.recoverFromCollapsingExhausted)
            {
                pawn.mindState.mentalStateHandler.CurState.RecoverFromState();
            }
            // A null life stage counts as a negative event, so the message and the Exhausted tale
            // are still recorded.
            if (pawn.ageTracker.CurLifeStage?.involuntarySleepIsNegativeEvent ?? true)
            {
                if (PawnUtility.ShouldSendNotificationAbout(pawn))
                {
                    Messages.Message("MessageInvoluntarySleep".Translate(pawn.LabelShort, pawn), pawn, MessageTypeDefOf.NegativeEvent);
                }
                TaleRecorder.RecordTale(TaleDefOf.Exhausted, new object[]
                {
                    pawn
                });
            }
        }
    }
}
