/*
 * Points the ability at the first artificial building on the caster's map that is a turret or is
 * flagged by ShouldBreachBuilding, and that the ability's targeting parameters accept. At 12 its
 * priority is above the 9 of the other ability workers here.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class AIAbilityWorker_TargetWallsAndTurrets : AIAbilityWorker
    {
        public override bool CanActivate(Ability ability, out TargetData targetData)
        {
            if (base.CanActivate(ability, out targetData))
            {
                TargetingParameters targetingParameters = ability.TargetingParameters;
                if (targetingParameters != null)
                {
                    // The lister's list is copied before the loop. Candidates are tried in lister
                    // order, so the first accepted one wins, not the nearest.
                    foreach (Thing item in ability.pawn.Map.listerThings.ThingsInGroup(ThingRequestGroup.BuildingArtificial).ToList())
                    {
                        if ((item is Building_Turret) || item.ShouldBreachBuilding())
                        {
                            if (targetingParameters.CanTarget(item))
                            {
                                targetData = new TargetData(null, item);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public override float Priority(Ability ability)
        {
            return 12f;
        }
    }
}
