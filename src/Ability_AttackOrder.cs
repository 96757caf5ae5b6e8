using RimWorld;
using Verse;
using TaranMagicFramework;

namespace NarutoMod
{
    /// <summary>
    /// Gives the target the bug-attack condition for as many ticks as the tier's condition lasts,
    /// once the base start has run.
    /// </summary>
    public class Ability_AttackOrder : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            AddHediff(new HediffProps 
            { 
                hediff = WN_DefOf.WN_BugAttack, 
                durationTicks = AbilityTier.hediffProps.durationTicks, 
                onTarget = true
            });
        }
    }
}
