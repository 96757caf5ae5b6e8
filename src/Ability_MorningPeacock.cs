/*
 * Toggle ability whose buttons show only when the base would show them and the learned Eight Inner
 * Gates ability is active at human-readable level 6.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_MorningPeacock : Ability_Toggleable
    {
        public override bool ShouldShowGizmos
        {
            get
            {
                if (base.ShouldShowGizmos)

                {
                    Ability ability = this.abilityClass.GetLearnedAbility(WN_DefOf.WN_EightInnerGates);

                    if (ability != null && ability.Active)
                    {
                        // Only exactly level 6 passes, so a higher level hides the buttons as
                        // well.
                        return ability.LevelHumanReadable == 6;
                    }
                }
                return false;
            }
        }
    }
}
