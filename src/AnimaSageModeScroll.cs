/*
 * Scroll whose read option becomes a disabled entry when the reader's psychic sensitivity is below
 * the configured requirement. Otherwise it uses CompScroll's own option.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class CompProperties_AnimaSageModeScroll : CompProperties_Scroll
    {
        public int psychicSensitivityRequirement;

        public CompProperties_AnimaSageModeScroll()
        {
            this.compClass = typeof(AnimaSageModeScroll);
        }
    }

    public class AnimaSageModeScroll : CompScroll
    {
        public new CompProperties_AnimaSageModeScroll Props => props as CompProperties_AnimaSageModeScroll;
        public override FloatMenuOption ReadOption(Pawn selPawn)
        {
            // A float stat is compared with the int requirement, so a requirement of 2 rejects a
            // sensitivity of 1.5.
            if (selPawn.GetStatValue(StatDefOf.PsychicSensitivity) < Props.psychicSensitivityRequirement)
            {
                // The option has no action, so it only shows the reason in the menu.
                return new FloatMenuOption(Props.cannotReadKey.Translate("WN.LowPsychicSensitivity".Translate(Props.psychicSensitivityRequirement)), null);
            }
            return base.ReadOption(selPawn);
        }
    }
}
