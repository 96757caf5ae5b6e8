/*
 * A hediff that deals 28 crush damage with no armor penetration and no instigator to its pawn the
 * moment it is added.
 */
using UnityEngine;
using Verse;
using RimWorld;
using TaranMagicFramework;

namespace NarutoMod
{
    public class SandCoffin : Hediff_Drawable
    {
        public override void PostAdd(DamageInfo? dinfo)
        {
            base.PostAdd(dinfo);
            this.pawn.TakeDamage(new DamageInfo(DamageDefOf.Crush, 28f, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
        }
    }
}
