/*
 * Lets a power tier change the user's eye efficiency by a set amount each time the power starts,
 * and lists that change as a percentage in the tier's tooltip after the usual lines. A zero offset
 * does nothing and adds no line.
 */
using TaranMagicFramework;
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class AbilityTier_Mangekyou : AbilityTierDef
    {
        public float eyeEfficiencyOffset = 0f;

        public override void Start(Ability ability)
        {
            base.Start(ability);
            if (eyeEfficiencyOffset != 0)
            {
                Ability_Mangekyou.OffsetEyeEfficiency(ability.pawn, eyeEfficiencyOffset);
            }
        }

        protected override IEnumerable<string> GetTierData(Pawn pawn, AbilityClassDef abilityClassDef, Ability ability, AbilityDef def, bool includeDescription, bool showSkillPoints)
        {
            foreach (var line in base.GetTierData(pawn, abilityClassDef, ability, def, includeDescription, showSkillPoints))
            {
                yield return line;
            }
            if (eyeEfficiencyOffset != 0)
            {
                yield return "WN.EyeEfficiencyOffsetOnCast".Translate(eyeEfficiencyOffset.ToStringPercent());
            }
        }
    }
}
