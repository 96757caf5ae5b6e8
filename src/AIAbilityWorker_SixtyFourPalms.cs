/*
 * Has the AI use a self-centred area attack, with the caster as target, only when at least two
 * hostile targets stand within the ability's AOE radius. Priority is fixed at 9.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class AIAbilityWorker_SixtyFourPalms : AIAbilityWorker
    {
        public override bool CanActivate(Ability ability, out TargetData targetData)
        {
            if (base.CanActivate(ability, out targetData) && ability.GetHostileTargets().Count((Thing x) => x.Position.DistanceTo(ability.pawn.Position) <= ability.AbilityTier.AOERadius) >= 2)
            {
                targetData = new TargetData(null, ability.pawn);
                return true;
            }
            return false;
        }

        public override float Priority(Ability ability)
        {
            return 9f;
        }
    }
}
