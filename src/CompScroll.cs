/*
 * A scroll a pawn can read. The props name the key of the refusal text, whether the reader carries
 * the scroll while reading, and the research project the scroll unlocks.
 */
using RimWorld;
using Verse;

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
    }
}
