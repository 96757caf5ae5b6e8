/*
 * Ability that ages the target pawn. Its biological age is set outright, and conditions of old age
 * are added to each part that is still present: frailty on the spine, a bad back on the torso,
 * cataracts on every eye and hearing loss on every ear.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
	public class Ability_Timelapse : Ability_Mangekyou_Base
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var pawn = this.curTarget.Pawn;
            // At 3,600,000 ticks per year this is 100 years; it is assigned, not added, so an
            // older pawn also ends up at 100.
            pawn.ageTracker.AgeBiologicalTicks = 360000000L;
            // Undefined height and depth do not filter, so only the spine tag selects the part,
            // and the first match gets Frail.
            BodyPartRecord part = pawn.health.hediffSet.GetNotMissingParts(BodyPartHeight.Undefined, BodyPartDepth.Undefined, BodyPartTagDefOf.Spine).FirstOrDefault();
            if (part != null)
            {
                pawn.health.AddHediff(HediffMaker.MakeHediff(HediffDefOf.Frail, pawn, part), part);
            }
            BodyPartRecord body = pawn.health.hediffSet.GetNotMissingParts().FirstOrDefault(x => x.def == BodyPartDefOf.Torso);
            if (body != null)
            {
                pawn.health.AddHediff(HediffMaker.MakeHediff(HediffDefOf.BadBack, pawn, body), body);
            }
            // Every eye that is still present gets its own cataract, so a pawn with two eyes gets
            // two.
            foreach (var eyePart in pawn.health.hediffSet.GetNotMissingParts().Where(x => x.def == BodyPartDefOf.Eye))
            {
                pawn.health.AddHediff(HediffMaker.MakeHediff(HediffDefOf.Cataract, pawn, eyePart), eyePart);
            }
            foreach (var ear in pawn.health.hediffSet.GetNotMissingParts().Where(x => x.def == WN_DefOf.Ear))
            {
                pawn.health.AddHediff(HediffMaker.MakeHediff(WN_DefOf.HearingLoss, pawn, ear), ear);
            }
        }
    }
}
