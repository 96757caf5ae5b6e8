/*
 * Base for non-toggle Mangekyou abilities. It halves the energy cost while the pawn has the
 * eternal Mangekyou hediff, and hides gizmos unless the learned Mangekyou ability is active.
 * Activation checks go to a shared Sharingan helper.
 */
using System;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_Mangekyou_Base : Ability
    {
        public override float EnergyCost
        {
            get
            {
                // Example: a base cost of 30 becomes 15 with the eternal hediff.
                var result = base.EnergyCost;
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
                if (base.ShouldShowGizmos)
                {
                    // If Mangekyou was never learned, the null-conditional yields null, which is
                    // not equal to true, so the gizmos stay hidden.
                    return this.abilityClass.GetLearnedAbility(WN_DefOf.WN_Mangekyou)?.Active == true;
                }
                return false;
            }
        }

        public override Func<string> CanBeActivatedValidator()
        {
            return () =>
            {
                // Returns an empty string when the helper passes and the helper's reason text
                // otherwise.
                return WN_Utils.SharinganAbilityCanActivate(this.pawn, out var failReason) ? "" : failReason;
            };
        }
    }
}
