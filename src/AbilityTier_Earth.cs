/*
 * Cuts a power's energy cost by 20% while its user stands within 10 cells of any filth or slag,
 * such as rubble; a 50 cost becomes 40. Pawns that aren't spawned pay full cost.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class AbilityTier_Earth : AbilityTierDef
    {
        public override float EnergyCostFor(Pawn pawn, AbilityResourceDef abilityResourceDef, bool doMasteryCheck = true)
        {
            var energyCost = base.EnergyCostFor(pawn, abilityResourceDef, doMasteryCheck);
            if (pawn.Spawned)
            {
                var thing = pawn.Position.RadialDistinctThingsAround(pawn.Map, 10f, true).Where(x => ThingListGroupHelper.Includes(ThingRequestGroup.FilthSlag, x.def)).FirstOrDefault();
                if (thing != null)
                {
                    energyCost *= 0.8f;
                }
            }
            return energyCost;
        }
    }
}
