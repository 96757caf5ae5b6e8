/*
 * Reverse summon whose ability to learn is the snake sage mode. A failed learning attempt adds 0.9
 * severity of toxic buildup.
 */
using TaranMagicFramework;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_ReverseSummonSnake : Ability_ReverseSummonBase
    {
        public override AbilityDef AbilityToLearn => WN_DefOf.WN_SnakeSageMode;

        public override void OnLearnFail()
        {
            base.OnLearnFail();
            HealthUtility.AdjustSeverity(pawn, HediffDefOf.ToxicBuildup, 0.9f);
        }
    }
}
