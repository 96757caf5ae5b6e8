/*
 * Cuts a power's energy cost by 20% while the user has the sand gourd power active, so 50 becomes
 * 40.
 */
using TaranMagicFramework;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class AbilityTier_Sand : AbilityTierDef
    {
        public override float EnergyCostFor(Pawn pawn, AbilityResourceDef abilityResourceDef, bool doMasteryCheck = true)
        {
            var energyCost = base.EnergyCostFor(pawn, abilityResourceDef, doMasteryCheck);
            if (pawn.HasActiveAbility(WN_DefOf.WN_SandGourd))
            {
                energyCost *= 0.8f;
            }
            return energyCost;
        }
    }

}
