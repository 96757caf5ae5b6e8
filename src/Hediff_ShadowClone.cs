/*
 * Health condition that binds a shadow clone pawn to its Ability_ShadowClone and removes the clone
 * at the first sign of harm. Any damage calls DestroyClone at once; going down or dying makes
 * ShouldRemove true, and the removal then reaches DestroyClone through PostRemoved.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Hediff_ShadowClone : HediffAbility
    {
        public override void Notify_PawnPostApplyDamage(DamageInfo dinfo, float totalDamageDealt)
        {
            base.Notify_PawnPostApplyDamage(dinfo, totalDamageDealt);
            DestroyClone();
        }

        public override bool ShouldRemove => base.ShouldRemove || pawn.Downed || pawn.Dead;

        /// <summary>
        /// Can be reached both from damage and from removal; the DestroyedOrNull check stops the
        /// animation and Destroy from running twice, and removing a pawn that is already gone from
        /// the list changes nothing.
        /// </summary>
        public void DestroyClone()
        {
            if (!pawn.DestroyedOrNull())
            {
                WN_Utils.SpawnAnimation(pawn, WN_DefOf.WN_DesummoningOverlay, false);
                pawn.Destroy();
            }
            if (this.ability is Ability_ShadowClone shadowCloneAbility)
            {
                shadowCloneAbility.shadowClones.Remove(pawn);
            }
        }

        public override void PostRemoved()
        {
            base.PostRemoved();
            DestroyClone();
        }
    }
}
