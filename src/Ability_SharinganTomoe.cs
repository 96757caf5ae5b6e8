/*
 * Sharingan tomoe stage, tied to the tomoe implant hediff. Reaching human-readable level 3 runs
 * the pawn's triggers if it has witnessed close ones die, and losing this ability also strips any
 * learned Mangekyou.
 */
using System.Collections.Generic;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_SharinganTomoe : Ability_SharinganBase
    {
        public override List<HediffDef> AllAssignedHediffs => new List<HediffDef> { WN_DefOf.WN_SharinganTomoe_Implant };
        public override HediffDef GetHediffToAssign => WN_DefOf.WN_SharinganTomoe_Implant;

        public override void ChangeLevel(int newLevel)
        {
            base.ChangeLevel(newLevel);
            if (LevelHumanReadable == 3)
            {
                var triggersData = pawn.GetTriggersData();
                if (triggersData.witnessedDeathOfCloseOnes)
                {
                    triggersData.DoTriggers(pawn);
                }
            }
        }
        public override void OnRemoved()
        {
            base.OnRemoved();
            // Removing tomoe removes the Mangekyou built on it; null means it was never learned.
            var ability = this.abilityClass.GetLearnedAbility(WN_DefOf.WN_Mangekyou);
            if (ability != null)
            {
                this.abilityClass.RemoveAbility(ability);
            }
        }
    }
}
