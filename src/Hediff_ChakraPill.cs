/*
 * Pill hediff. When added, it refills up to 100 chakra energy, capped at the maximum. If a repeat
 * dose arrives while chakra strain is present, a coma is flagged and added on the next tick.
 */
using RimWorld;
using UnityEngine;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Hediff_ChakraPill : HediffWithComps
    {
        public bool shouldAddComa;

        public override bool TryMergeWith(Hediff other)
        {
            // The strain check runs before the merge test, so the coma flag is set even when the
            // other hediff is not merged.
            if (pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraStrain) != null)
            {
                shouldAddComa = true;
            }
            // Only a hediff of the same def on the same part merges into this one.
            if (other == null || other.def != def || other.Part != base.Part)
            {
                return false;
            }
            return true;
        }

        public override void PostTick()
        {
            base.PostTick();
            if (shouldAddComa)
            {
                Hediff hediff = HediffMaker.MakeHediff(WN_DefOf.WN_Coma, pawn);
                // The coma lasts 300000 ticks. The coma def must carry a Disappears comp for this
                // line to work.
                hediff.TryGetComp<HediffComp_Disappears>().ticksToDisappear = 300000;
                pawn.health.AddHediff(hediff);
                shouldAddComa = false;
            }
        }

        public override void PostAdd(DamageInfo? dinfo)
        {
            base.PostAdd(dinfo);
            CompAbilities comp = pawn.GetComp<CompAbilities>();
            if (comp != null && comp.abilityResources.TryGetValue(WN_DefOf.WN_ChakraEnergy, out AbilityResource chakra))
            {
                // Example: energy 950 with a maximum of 1000 becomes 1000, not 1050.
                chakra.energy = Mathf.Min(chakra.MaxEnergy, chakra.energy + 100f);
            }
        }
    }
}
