/*
 * Lightning-spear projectile drawn as a stretched animated sprite: on impact it stuns pawns, stuns
 * mechanoids longer with an even chance to kill them and doubles damage against them, and on
 * destroy it removes its overlay mote and ends the ability that fired it.
 */
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
	public class ChidoriSpear : Bullet_Animated
	{
		private Thing hitThingObj;
		public Mote_Animation overlay;

		/// <summary>
		/// hitThingObj is set in Impact before base.Impact, which reads DamageAmount, so the
		/// mechanoid doubling sees the current target.
		/// </summary>
		public override int DamageAmount
		{
			get
			{
				var dmg = base.DamageAmount;
                if (hitThingObj is Pawn pawn)
                {
                    if (pawn.RaceProps.IsMechanoid)
                    {
						dmg *= 2;
                    }
                }
				return dmg;
			}
		}

		public override void Impact(Thing hitThing, bool blockedByShield = false)
		{
			this.hitThingObj = hitThing;
			if (hitThing != null)
			{
                if (hitThing is Pawn pawn)
                {
                    if (pawn.RaceProps.IsMechanoid)
                    {
						// Mechanoids get a 480-tick stun and are killed outright half the time;
						// other pawns get 240 ticks.
						pawn.stances?.stunner.StunFor(480, launcher);
						if (Rand.Chance(0.5f))
						{
							if (!pawn.Dead)
							{
								pawn.Kill();
							}
						}
                    }
                    else
                    {
						pawn.stances?.stunner.StunFor(240, launcher);
					}
                }
			}
			base.Impact(hitThing, blockedByShield);
		}

		[TweakValue("0000", 0f, 20f)]
		public static float test = 1f;

		public override void Draw()
		{
			float arcHeight = this.ArcHeightFactor * GenMath.InverseParabola(this.DistanceCoveredFraction);
			// The plane's length is the flat distance from launch point to current position, so
			// the spear stretches as it flies; e.g. 6 cells out gives a 5 by 6 plane centred 3
			// cells from the origin.
			test = (origin.Yto0() - this.DrawPos.Yto0()).magnitude;
			Vector3 pos = Vector3.Lerp(origin, this.DrawPos, 0.5f);
			Vector3 drawLoc = pos + new Vector3(0f, 0f, 1f) * arcHeight;
			if (def.projectile.shadowSize > 0f)
			{
				DrawShadow(pos, arcHeight);
			}
			Comps_PostDraw();
			// curInd is clamped to the last frame so it can't index past the frame array.
			int frame = curInd <= Graphic_Animation.subGraphics.Length - 1 ? curInd : Graphic_Animation.subGraphics.Length - 1;
			Graphics.DrawMesh(MeshPool.GridPlane(new Vector2(5f, test)), drawLoc, ExactRotation, Graphic_Animation.subGraphics[frame].MatSingle, 0);
			// Frames advance only on ticks divisible by 5, and prevTick stops several Draw calls
			// in one tick from advancing it twice.
			if (prevTick != Find.TickManager.TicksGame && Find.TickManager.TicksGame % 5 == 0)
			{
				curInd++;
				if (curInd >= Graphic_Animation.subGraphics.Length)
                {
					curInd = 0;
                }
			}
			prevTick = Find.TickManager.TicksGame;
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
			base.Destroy(mode);
			overlay?.Destroy();
			// Ending the ability here ties its active span to the projectile's flight.
			ability?.End();
        }

        public override void ExposeData()
        {
            base.ExposeData();
			Scribe_References.Look(ref overlay, "overlay");
			Scribe_References.Look(ref ability, "ability");
        }
    }
}
