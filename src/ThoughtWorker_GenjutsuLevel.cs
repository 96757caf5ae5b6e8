/*
 * Turns the pawn's Genjutsu level into a mood thought. Stage 0 covers levels 6 to 14, and stage 1
 * covers level 15 and up.
 */
using TaranMagicFramework;
using Verse;
using RimWorld;

namespace NarutoMod
{
    public class ThoughtWorker_GenjutsuLevel : ThoughtWorker_Precept
    {
        public override ThoughtState ShouldHaveThought(Pawn p)
        {
            AbilityClass abilityClass = p.GetComp<CompAbilities>()?.GetAbilityClass(WN_DefOf.WN_Genjutsu);
            // A pawn without CompAbilities gets null here and counts as inactive, as do locked
            // classes and levels below 6.
            if (abilityClass == null || !abilityClass.Unlocked || abilityClass.level < 6) return ThoughtState.Inactive;
            if(abilityClass.level >= 15)
            {
                return ThoughtState.ActiveAtStage(1);
            }
            else
            {
                return ThoughtState.ActiveAtStage(0);
            }
        }
    }
}
