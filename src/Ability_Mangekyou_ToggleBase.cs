/*
 * Toggle counterpart of the Mangekyou base. It uses the same halved cost under the eternal hediff
 * and the same Sharingan activation check, and shows gizmos only while Mangekyou is active.
 */
using System;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_Mangekyou_ToggleBase : Ability_Toggleable
    {
        public override float EnergyCost
        {
            get
            {
                var result = base.EnergyCost;
                // Halving is applied on every read of the cost, e.g. 20 becomes 10.
                if (this.pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_EternalMangekyou) != null)
                {
                    result *= 0.5f;
                }
                return result;
            }
        }

        public override bool ShouldShowGizmos
        {
            get
            {
                // A pawn without a learned Mangekyou gets no gizmos.
                return base.ShouldShowGizmos && this.abilityClass.GetLearnedAbility(WN_DefOf.WN_Mangekyou)?.Active == true;
            }
        }

        public override Func<string> CanBeActivatedValidator()
        {
            return () =>
            {
                return WN_Utils.SharinganAbilityCanActivate(this.pawn, out var failReason) ? "" : failReason;
            };
        }
    }
}
