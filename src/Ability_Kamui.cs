/*
 * Kamui abilities share a base that places a psycast area fleck at both the caster and the target
 * cell on start. The teleport variant then moves the caster to the target cell. The target variant
 * deals a huge cut to one random present body part of the target pawn.
 */
using RimWorld;
using RimWorld.Utility;
using System.Linq;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;
using static RimWorld.FleckCreationData;

namespace NarutoMod
{
	public abstract class Ability_Kamui : Ability_Mangekyou_Base
	{
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            FleckMaker.Static(this.pawn.Position, this.pawn.Map, FleckDefOf.PsycastAreaEffect, 1.5f);
            FleckMaker.Static(this.curTarget.Cell, this.pawn.Map, FleckDefOf.PsycastAreaEffect, 1.5f);
        }
    }

    public class Ability_KamuiTeleportation : Ability_Kamui
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            // The position is assigned directly rather than through movement, so Notify_Teleported
            // follows to tell the pawn it has moved.
            pawn.Position = this.curTarget.Cell;
            pawn.Notify_Teleported(false, true);
        }
    }

	public class Ability_KamuiTarget : Ability_Kamui
	{
		public override void Start(bool consumeEnergy = true)
		{
			base.Start(consumeEnergy);
			// Only parts covering at least 1% of the body are candidates; if none is left, nothing
			// happens.
			if (curTarget.Pawn.health.hediffSet.GetNotMissingParts().Where(x => x.coverageAbs >= 0.01f).TryRandomElement(out var part))
			{
				// 999999 damage with armor penetration 1; propagation is switched off so the harm
				// stays on the chosen part.
				DamageInfo damageInfo = new DamageInfo(DamageDefOf.Cut, 999999, 1, -1, null, part);
				damageInfo.SetAllowDamagePropagation(false);
				this.curTarget.Pawn.TakeDamage(damageInfo);
			}
		}
	}
}
