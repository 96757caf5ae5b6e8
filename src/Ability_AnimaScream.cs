/*
 * Scream that plays a sound and hits every hostile pawn on the map by psychic sensitivity tier:
 * below 1 nothing, from 1 a 480-tick stun, from 1.4 a 600-tick stun plus a 600-tick pain hediff,
 * from 1.8 and 2 the same plus 4 or 9 cut damage to the brain.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using Verse.Sound;

namespace NarutoMod
{
	public class Ability_AnimaScream : TaranMagicFramework.Ability
	{
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
			WN_DefOf.AnimaTreeScream.PlayOneShotOnCamera(pawn.Map);
			var pawns = pawn.Map.mapPawns.AllPawns.Where(x => x.HostileTo(pawn)).ToList();
			foreach (var hostile in pawns)
            {
				float psychicSensitivity = hostile.GetStatValue(StatDefOf.PsychicSensitivity);
				// Thresholds are tested from the highest down so each pawn lands in exactly one
				// tier; sensitivity 1.9 fails 2 and gets the 4-damage tier.
				if (psychicSensitivity >= 2)
				{
					DoAnimaScreamEffect(hostile, 600, 600, 9);
				}
				else if (psychicSensitivity >= 1.8f)
				{
					DoAnimaScreamEffect(hostile, 600, 600, 4);
				}
				else if (psychicSensitivity >= 1.4f)
				{
					DoAnimaScreamEffect(hostile, 600, 600);
				}
				else if (psychicSensitivity >= 1)
				{
					DoAnimaScreamEffect(hostile, 480);
				}
			}
        }

		private void DoAnimaScreamEffect(Pawn hostile, int stunDuration, int painDuration = 0, int damageAmount = 0)
        {
			hostile.stances?.stunner.StunFor(stunDuration, pawn);
			var brain = hostile.health.hediffSet.GetBrain();
			if (damageAmount > 0)
			{
				var dinfo = new DamageInfo(DamageDefOf.Cut, damageAmount, 1, -1, pawn, brain);
				// With propagation off the cut stays on the brain; every resulting hediff that can
				// become permanent is made permanent at once.
				dinfo.SetAllowDamagePropagation(false);
				var result = hostile.TakeDamage(dinfo);
				foreach (var hediff in result.hediffs)
				{
					var comp = hediff.TryGetComp<HediffComp_GetsPermanent>();
					if (comp != null)
					{
						comp.IsPermanent = true;
					}
				}
			}

			if (painDuration > 0)
			{
				var hediff = hostile.health.AddHediff(WN_DefOf.WN_AnimaScream, brain);
				// The pain hediff's own lifetime is replaced by painDuration.
				hediff.TryGetComp<HediffComp_Disappears>().ticksToDisappear = painDuration;
			}
        }
    }
}
