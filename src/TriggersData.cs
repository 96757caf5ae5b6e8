/*
 * Holds saveable trigger state for a pawn and runs checks that unlock abilities.
 */
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class TriggersData : IExposable
    {
        public bool witnessedDeathOfCloseOnes = false;
        public void DoTriggers(Pawn pawn)
        {
            if(pawn.GetComp<CompAbilities>() != null)
            {
                // Mangekyou is learned only when the Sharingan Tomoe ability is at readable level
                // 3 and the pawn lacks the FalseSharingan hediff. The call repeats each time
                // DoTriggers runs while these conditions hold.
                if (pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_FalseSharingan) == null && TMagicUtils.GetAbility(pawn, WN_DefOf.WN_SharinganTomoe) is Ability sharingan && sharingan.LevelHumanReadable == 3)
                {
                    sharingan.abilityClass.LearnAbility(WN_DefOf.WN_Mangekyou);
                }
            }
        }

        public void ExposeData()
        {
            Scribe_Values.Look(ref this.witnessedDeathOfCloseOnes, "witnessedDeathOfCloseOnes");
        }
    }
}
