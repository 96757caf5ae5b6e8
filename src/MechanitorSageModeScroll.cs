/*
 * Scroll that only mechanitors can read. Other pawns get no menu option at all. Mechanitors below
 * the bandwidth requirement get a disabled entry that states the requirement.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class CompProperties_MechanitorSageModeScroll : CompProperties_Scroll
    {
        public int bandwidthRequirement;

        public CompProperties_MechanitorSageModeScroll()
        {
            this.compClass = typeof(MechanitorSageModeScroll);
        }
    }

    public class MechanitorSageModeScroll : CompScroll
    {
        public new CompProperties_MechanitorSageModeScroll Props => props as CompProperties_MechanitorSageModeScroll;
        public override FloatMenuOption ReadOption(Pawn selPawn)
        {
            if (MechanitorUtility.IsMechanitor(selPawn))
            {
                // TotalBandwidth must reach the requirement: a requirement of 12 rejects 11 and
                // accepts 12.
                if (selPawn.mechanitor.TotalBandwidth < Props.bandwidthRequirement)
                {
                    return new FloatMenuOption(Props.cannotReadKey.Translate("WN.LowBandwidth".Translate(Props.bandwidthRequirement)), null);
                }
                return base.ReadOption(selPawn);
            }
            // Null offers no option, where the low-bandwidth case shows a disabled one.
            return null;
        }
    }
}
