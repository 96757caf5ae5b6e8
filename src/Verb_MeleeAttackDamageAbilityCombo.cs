/*
 * Shows an impact animation on every melee hit before the normal damage. Its tier follows how many
 * melee attacks the current attack job has already made.
 */
using System.Collections.Generic;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Verb_MeleeAttackDamageAbilityCombo : Verb_MeleeAttackDamageAbility
    {
        public static List<AnimationDef> animationsOnHit = new List<AnimationDef>
        {
            WN_DefOf.WN_ImpactAnimation_TierI,
            WN_DefOf.WN_ImpactAnimation_TierII,
            WN_DefOf.WN_ImpactAnimation_TierIII,
            WN_DefOf.WN_ImpactAnimation_TierIV
        };
        public override DamageWorker.DamageResult ApplyMeleeDamageToTarget(LocalTargetInfo target)
        {
            int tier = (ability.pawn.jobs.curDriver as JobDriver_AttackMelee).numMeleeAttacksMade;
            Mote_Animation animation = ability.MakeAnimation(Verb_MeleeAttackDamageAbilityCombo.animationsOnHit[tier]);
            // The animation is attached to the target and spawned at the target's cell on the
            // target's map.
            animation.Attach(target.Thing);
            GenSpawn.Spawn(animation, target.Thing.Position, target.Thing.Map);
            return base.ApplyMeleeDamageToTarget(target);
        }
    }
}
