/*
 * Puts out every fire within the tier's AOE radius, except fires of the WN_BlackFire def. Each
 * fire destroyed gives 10 energy, capped at the maximum, so 95 of 100 energy with two fires ends
 * at 100.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    public class Ability_FireAbsorption : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            foreach (Fire fire in (GenRadial.RadialDistinctThingsAround(pawn.Position, pawn.Map, AbilityTier.AOERadius, true).OfType<Fire>()).Where((Fire x) => x.def != WN_DefOf.WN_BlackFire).ToList())
            {
                fire.Destroy();
                abilityResource.energy = Mathf.Min(abilityResource.MaxEnergy, abilityResource.energy + 10);
            }
        }
    }
}
