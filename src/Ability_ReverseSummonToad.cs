/*
 * Reverse summon whose ability to learn is the frog sage mode. It has no failure penalty.
 */
using TaranMagicFramework;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_ReverseSummonToad : Ability_ReverseSummonBase
    {
        public override AbilityDef AbilityToLearn => WN_DefOf.WN_FrogSageMode;
    }
}
