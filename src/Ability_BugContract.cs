/*
 * Binds a chosen insect to the caster. On start, it links the two through WN_Utils.LinkTarget with
 * the caster and target hediff defs, then tames and trains the insect. On end, it removes the
 * target hediff. The ability counts as active only while the stored insect is alive and still
 * carries a link hediff whose caster is this pawn, and that flag decides which gizmo is shown. The
 * insect reference is saved so the binding survives loading.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod;

public class Ability_BugContract : Ability
{
    /// <summary>
    /// Set in Start and kept after End; Active reads the link hediff through it.
    /// </summary>
    private Pawn summonedAnimal;

    public override bool IsInstantAction => false;

    public override bool Active
    {
        get
        {
            // The destroyed, null and dead checks run first so the hediff lookup never touches a
            // missing pawn. A link hediff cast by another pawn yields false.
            if (!summonedAnimal.DestroyedOrNull() && !summonedAnimal.Dead && summonedAnimal.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target) is Hediff_LinkTarget hediff_LinkTarget)
            {
                return hediff_LinkTarget.caster == pawn;
            }

            return false;
        }
    }

    /// <summary>
    /// Only insects other than the caster that carry neither the link target hediff nor the
    /// summoned hediff qualify, so a bound or summoned insect can't be taken again.
    /// </summary>
    public override TargetingParameters TargetingParameters => new TargetingParameters
    {
        canTargetPawns = true,
        validator = (TargetInfo x) => pawn != x.Thing && x.Thing is Pawn anotherPawn && anotherPawn.RaceProps.Insect && anotherPawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target) == null && anotherPawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Summoned) == null
    };

    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        summonedAnimal = curTarget.Pawn;
        WN_Utils.LinkTarget(pawn, summonedAnimal, WN_DefOf.WN_ChakraEnhanced_Caster, WN_DefOf.WN_ChakraEnhanced_Target);
        WN_Utils.TameAndTrain(pawn, summonedAnimal);
    }

    public override void End()
    {
        base.End();
        // Only the target-side hediff is removed. Once it is gone, Active turns false even though
        // summonedAnimal is still set.
        if (summonedAnimal?.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target) is { } hediff_LinkTarget)
        {
            summonedAnimal.health.RemoveHediff(hediff_LinkTarget);
        }
    }

    public override IEnumerable<Gizmo> GetGizmos()
    {
        // While linked, only the toggle gizmo is offered; yield break keeps the activate command
        // from also appearing.
        if (Active)
        {
            yield return GetToggleAbilityGizmo();
            yield break;
        }

        yield return GetCommandActivateAbility();
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_References.Look(ref summonedAnimal, "summonedAnimal");
    }
}
