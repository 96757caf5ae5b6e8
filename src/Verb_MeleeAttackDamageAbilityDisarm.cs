/*
 * Melee ability verb that, before dealing its normal damage, makes a non-mechanoid pawn target
 * drop its primary weapon on its own cell, marked forbidden.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Verb_MeleeAttackDamageAbilityDisarm : Verb_MeleeAttackDamageAbility
    {
        public override DamageWorker.DamageResult ApplyMeleeDamageToTarget(LocalTargetInfo target)
        {
            // Pawns whose RaceProps is null are skipped too, because null compared with false is
            // not equal.
            if (target.Thing is Pawn pawn && pawn.RaceProps?.IsMechanoid == false)
            {
                if (pawn.equipment?.Primary is not null)
                {
                    pawn.equipment.TryDropEquipment(pawn.equipment.Primary, out _, pawn.Position, forbid: true);
                }
            }
            return base.ApplyMeleeDamageToTarget(target);
        }
    }
}
