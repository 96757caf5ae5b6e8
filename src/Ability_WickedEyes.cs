/*
 * Ability that, for every pawn hostile to the caster within the tier's effect radius of the target
 * cell, stops all jobs and tries to start a panic-flee mental state.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
	public class Ability_WickedEyes : Ability_Mangekyou_Base
	{
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);

            foreach (var target in GenRadial.RadialDistinctThingsAround(this.curTarget.Cell, this.pawn.Map, this.AbilityTier.effectRadius, true).OfType<Pawn>().Where(x => x.HostileTo(this.pawn)).ToList())
            {
                // Jobs are cleared first; if mindState or its handler is null, the pawn only loses
                // its jobs.
                target.jobs.StopAll(false, true);
                target.mindState?.mentalStateHandler?.TryStartMentalState(MentalStateDefOf.PanicFlee, null, false, false, null, false, false, false);
            }
        }
    }
}
