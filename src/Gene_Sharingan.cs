/*
 * The Sharingan gene. A mental break unlocks the clan class for its carrier and lets it learn the
 * Sharingan Tomoe ability there, and each later break raises the tomoe by one tier until the last.
 */
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Gene_Sharingan : Gene
    {
        public void TryLearnTomoe()
        {
            AbilityClass clan = pawn.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Clan);
            Ability tomoe = clan.GetLearnedAbility(WN_DefOf.WN_SharinganTomoe);
            if (tomoe == null)
            {
                clan.Unlocked = true;
                clan.LearnAbility(WN_DefOf.WN_SharinganTomoe);
            }
            else if (tomoe.level < tomoe.def.abilityTiers.Count - 1)
            {
                tomoe.ChangeLevel(tomoe.level + 1);
            }
        }
    }
}
