/*
 * Ability that raises hypothermia severity by 0.99 on every pawn hostile to the caster within the
 * tier's effect radius of the target cell, adding the condition where it is absent.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
	public class Ability_WickedAmaterasu : Ability_Mangekyou_Base
	{
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);

            foreach (var target in GenRadial.RadialDistinctThingsAround(this.curTarget.Cell, this.pawn.Map, this.AbilityTier.effectRadius, true).OfType<Pawn>().Where(x => x.HostileTo(this.pawn)).ToList())
            {
                HealthUtility.AdjustSeverity(target, HediffDefOf.Hypothermia, 0.99f);
            }
        }
    }
}
