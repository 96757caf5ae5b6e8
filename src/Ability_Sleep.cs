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
        public void MakeSleep(Pawn target)
        {
            // Pawns without a rest need are left untouched.
            if (target?.needs?.rest == null)
            {
                return;
            }
            target.needs.rest.CurLevel = 0f;
            LocalTargetInfo sleepTarget;
            if (RestUtility.CurrentBed(target) is Building_Bed bed)
            {
                sleepTarget = bed;
            }
            else
            {
                // Sleeps in the current bed if there is one. Otherwise it sleeps on the thing
                // holding the pawn when that is not the pawn itself, and failing that on its own
                // cell.
                sleepTarget = target.SpawnedParentOrMe != null && target.SpawnedParentOrMe != target ? (LocalTargetInfo)target.SpawnedParentOrMe : (LocalTargetInfo)target.Position;
            }
            Job job = JobMaker.MakeJob(JobDefOf.LayDown, sleepTarget);
            job.startInvoluntarySleep = true;
            target.jobs.StartJob(job, JobCondition.InterruptForced, null, false, true, null, JobTag.SatisfyingNeeds);
            // Mental states flagged recoverFromCollapsingExhausted end at once.
            if (target.InMentalState && target.MentalStateDef.recoverFromCollapsingExhausted)
            {
                target.mindState.mentalStateHandler.CurState.RecoverFromState();
            }
            // A null life stage counts as a negative event, so the message and the Exhausted tale
            // are still recorded.
            if (target.ageTracker.CurLifeStage?.involuntarySleepIsNegativeEvent ?? true)
            {
                if (PawnUtility.ShouldSendNotificationAbout(target))
                {
                    Messages.Message("MessageInvoluntarySleep".Translate(target.LabelShort, target), target, MessageTypeDefOf.NegativeEvent);
                }
                TaleRecorder.RecordTale(TaleDefOf.Exhausted, new object[]
                {
                    target
                });
            }
        }
    }
}
