/*
 * AI rule for Kai: usable only while the caster is in a mental state, always targets itself, and
 * uses priority 1000.
 */
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class AIAbilityWorker_Kai : AIAbilityWorker
    {
        public override bool CanActivate(Ability ability, out TargetData targetData)
        {
            targetData = new TargetData(null, ability.pawn);
            return ability.pawn.InMentalState;
        }
        public override float Priority(Ability ability)
        {
            return 1000f;
        }
    }
}
