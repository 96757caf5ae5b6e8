/*
 * Genjutsu that adds the disturbed marker and then raises the target's malnutrition severity.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_Hunger : Ability_Genjutsu
    {
        public override void DoAction(Pawn target)
        {
            base.DoAction(target);
            // Level 1 adds 0.2 severity and any other level adds 0.4.
            var levelAmount = LevelHumanReadable == 1 ? 0.2f : 0.4f;
            target.AdjustSeverity(HediffDefOf.Malnutrition, levelAmount);
        }
    }
}
