/*
 * Quest part that gives each of its pawns a death acidifier when its signal arrives, so their gear
 * dissolves if they die.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class QuestPart_ActivateDeathAcidifiers : QuestPart
    {
        public string inSignal;

        public List<Pawn> pawns = new List<Pawn>();

        public override void Notify_QuestSignalReceived(Signal signal)
        {
            base.Notify_QuestSignalReceived(signal);
            if (signal.tag == inSignal)
            {
                foreach (Pawn pawn in pawns)
                {
                    if (!pawn.health.hediffSet.HasHediff(HediffDefOf.DeathAcidifier))
                    {
                        pawn.health.AddHediff(HediffDefOf.DeathAcidifier);
                    }
                }
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref inSignal, "inSignal");
            Scribe_Collections.Look(ref pawns, "pawns", LookMode.Reference);
        }
    }
}
