/*
 * Temporarily takes over a hostile pawn. Start links the caster to the target with a temporary
 * target hediff that lasts 5000 ticks, and stores the target in mech. The ability counts as active
 * only while mech still carries that hediff and the hediff names this pawn as its caster. Expiry
 * or removal elsewhere therefore ends it with no extra bookkeeping. End removes the hediff, and
 * the gizmo switches between activate and toggle according to Active.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_MechTakeover : Ability
    {
        public Pawn mech;
        public override bool CanHitTarget(LocalTargetInfo target)
        {
            // Only hostile pawns that don't already carry a temporary link hediff are valid, so no
            // pawn can be taken over twice at once.
            if (target.Thing is not Pawn targetPawn)
            {
                return false;
            }
            if (targetPawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target_Temporary) is Hediff_LinkTarget)
            {
                return false;
            }
            if (!GenHostility.HostileTo(targetPawn, this.pawn))
            {
                return false;
            }
            return base.CanHitTarget(target);
        }

        public override bool IsInstantAction => false;
        public override bool Active => !mech.DestroyedOrNull() && mech.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target_Temporary) is Hediff_LinkTarget target && target.caster == this.pawn;
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            WN_Utils.LinkTarget(pawn, curTarget.Pawn, WN_DefOf.WN_ChakraEnhanced_Caster, WN_DefOf.WN_ChakraEnhanced_Target_Temporary, duration: 5000);
            // mech is assigned after the link is made, and Active reads it, so the ability reports
            // inactive until this line runs.
            mech = curTarget.Pawn;
        }

        public override void End()
        {
            base.End();
            if (mech != null)
            {
                var hediff = mech.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target_Temporary);
                if (hediff != null)
                {
                    mech.health.RemoveHediff(hediff);
                }
            }
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            if (!Active)
            {
                yield return GetCommandActivateAbility();
            }
            else
            {
                yield return GetToggleAbilityGizmo();
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // mech is saved as a reference, so Active can still find the linked pawn after a load.
            Scribe_References.Look(ref mech, nameof(mech));
        }
    }
}
