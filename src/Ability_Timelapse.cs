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
            var target = this.curTarget.Pawn;
            // At 3,600,000 ticks per year this is 100 years; it is assigned, not added, so an
            // older pawn also ends up at 100.
            target.ageTracker.AgeBiologicalTicks = 360000000L;
            // Undefined height and depth do not filter, so only the spine tag selects the part,
            // and the first match gets Frail.
            BodyPartRecord spine = target.health.hediffSet.GetNotMissingParts(BodyPartHeight.Undefined, BodyPartDepth.Undefined, BodyPartTagDefOf.Spine).FirstOrDefault();
            if (spine != null)
            {
                target.health.AddHediff(HediffMaker.MakeHediff(HediffDefOf.Frail, target, spine), spine);
            }
            BodyPartRecord torso = target.health.hediffSet.GetNotMissingParts().FirstOrDefault(x => x.def == BodyPartDefOf.Torso);
            if (torso != null)
            {
                target.health.AddHediff(HediffMaker.MakeHediff(HediffDefOf.BadBack, target, torso), torso);
            }
            // Every eye that is still present gets its own cataract, so a pawn with two eyes gets
            // two.
            foreach (var eyePart in target.health.hediffSet.GetNotMissingParts().Where(x => x.def == BodyPartDefOf.Eye))
            {
                target.health.AddHediff(HediffMaker.MakeHediff(HediffDefOf.Cataract, target, eyePart), eyePart);
            }
            foreach (var ear in target.health.hediffSet.GetNotMissingParts().Where(x => x.def == WN_DefOf.Ear))
            {
                target.health.AddHediff(HediffMaker.MakeHediff(WN_DefOf.HearingLoss, target, ear), ear);
            }
        }
    }
}
