/*
 * A scroll a pawn can read. The props name the key of the refusal text, whether the reader carries
 * the scroll while reading, and the research project the scroll unlocks. Right-clicking the scroll
 * offers the read option, which starts the WN_ReadScroll job; when the reading ends, DoEffect
 * records the scroll's def as read, which unlocks its research project (WN_Utils.IsDisabled).
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class CompProperties_Scroll : CompProperties
    {
        public string cannotReadKey;
        public bool carryItem;
        public ResearchProjectDef unlocksResearchProject;

        public CompProperties_Scroll()
        {
            compClass = typeof(CompScroll);
        }
    }

    public class CompScroll : ThingComp
    {
        public CompProperties_Scroll Props => (CompProperties_Scroll)props;

        public override IEnumerable<FloatMenuOption> CompFloatMenuOptions(Pawn selPawn)
        {
            var option = ReadOption(selPawn);
            if (option != null)
            {
                yield return option;
            }
        }

        public virtual FloatMenuOption ReadOption(Pawn selPawn)
        {
            return new FloatMenuOption("WN.ReadScroll".Translate(parent.LabelShort), delegate
            {
                selPawn.jobs.TryTakeOrderedJob(JobMaker.MakeJob(WN_DefOf.WN_ReadScroll, parent));
            });
        }

        public virtual void DoEffect(Pawn pawn)
        {
            GameComponent_Naruto.Instance.readScrolls.Add(parent.def);
        }
    }
}
