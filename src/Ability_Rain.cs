/*
 * Switches the caster's map weather to rain through a normal weather transition.
 */
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_Rain : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            pawn.Map.weatherManager.TransitionTo(WN_DefOf.Rain);
        }
    }
}
