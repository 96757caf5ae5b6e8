/*
 * Ability that has charge only while the caster carries the Eternal Mangekyou hediff, on top of
 * the base charge rule.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_Reflect : Ability_Mangekyou_Base
    {
        public override bool HasCharge => pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_EternalMangekyou) is not null && base.HasCharge;
    }
}
