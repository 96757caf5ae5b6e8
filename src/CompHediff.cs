/*
 * Comp that adds its configured hediff to its pawn on first spawn. The respawningAfterLoad check
 * stops a reload from adding the hediff again.
 */
using Verse;

namespace NarutoMod
{
    public class CompProperties_Hediff : CompProperties
    {
        public HediffDef hediff;

        public CompProperties_Hediff()
        {
            this.compClass = typeof(CompHediff);
        }
    }

    public class CompHediff : ThingComp
    {
        public new CompProperties_Hediff Props => props as CompProperties_Hediff;
        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            if (!respawningAfterLoad)
            {
                (this.parent as Pawn).health.AddHediff(Props.hediff);
            }
        }
    }
}
