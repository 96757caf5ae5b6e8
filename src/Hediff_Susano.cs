/*
 * Drawable health condition that serves as a shield. Adding it sets 180 shield points and tints
 * its drawn animation with the pawn's favourite colour. Break removes the hediff. The points are
 * saved but the tint is not, so the colour is applied again after loading.
 */
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
	public class Hediff_Susano : Hediff_Drawable
	{
        public float shieldPoints;

        public override void PostAdd(DamageInfo? dinfo)
        {
            base.PostAdd(dinfo);
            this.RecolorShield();
            this.shieldPoints = 180;
        }

		public void Break()
		{
			pawn.health.RemoveHediff(this);
		}

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref this.shieldPoints, "shieldPoints");
            if (Scribe.mode == Verse.LoadSaveMode.PostLoadInit)
            {
                this.RecolorShield();
            }
        }

        private void RecolorShield()
        {
            // Pawns without a favourite colour keep the animation's own colour.
            if (pawn.story.favoriteColor.HasValue)
            {
                this.TryGetComp<HediffComp_Drawable>().moteAnimation.instanceColor = pawn.story.favoriteColor.Value;
            }
        }
    }
}
