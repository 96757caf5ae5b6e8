/*
 * Quest part holding the ability experience that lent colonists earn: the lend-colonists patch
 * gives xpNinjutsu and xpGenjutsu to each returning colonist when the loan completes.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class QuestPart_GiveExperiences : QuestPart
    {
        public float xpNinjutsu;

        public float xpGenjutsu;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref xpNinjutsu, "xpNinjutsu");
            Scribe_Values.Look(ref xpGenjutsu, "xpGenjutsu");
        }
    }
}
