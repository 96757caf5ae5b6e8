/*
 * Queues a batch of forced incidents when a quest signal arrives. On the matching signal it builds
 * one set of incident parameters for the stored map. These use the first faction of the given def
 * and the threat points at that moment. It then queues repeatCount copies spaced intervalTicks
 * apart. All fields are saved and loaded, so a pending part survives a reload.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class QuestPart_SpawnIncidentRepeated : QuestPart
    {
        public string inSignal;

        public int repeatCount;

        public Map map;

        public FactionDef factionDef;

        public IncidentDef incidentDef;

        public int intervalTicks;

        public override void Notify_QuestSignalReceived(Signal signal)
        {
            base.Notify_QuestSignalReceived(signal);
            if (signal.tag != inSignal)
            {
                return;
            }
            // Threat points are computed once, at signal time, and the same parms object is passed
            // for every queued entry.
            IncidentParms parms = new IncidentParms
            {
                target = map,
                forced = true,
                faction = Find.FactionManager.FirstFactionOfDef(factionDef),
                points = StorytellerUtility.DefaultThreatPointsNow(map)
            };
            // The first incident is due one interval after the signal, not at once. Example:
            // signal at tick 1000 with intervalTicks 60000 and repeatCount 3 queues ticks 61000,
            // 121000 and 181000. A repeatCount of zero or less queues nothing.
            int ticks = Find.TickManager.TicksGame + intervalTicks;
            for (int i = 0; i < repeatCount; i++)
            {
                Find.Storyteller.incidentQueue.Add(incidentDef, ticks, parms);
                ticks += intervalTicks;
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref map, "map");
            Scribe_Values.Look(ref repeatCount, "repeatCount", 0);
            Scribe_Values.Look(ref intervalTicks, "intervalTicks", 0);
            Scribe_Values.Look(ref inSignal, "inSignal");
            Scribe_Defs.Look(ref incidentDef, "incidentDef");
            Scribe_Defs.Look(ref factionDef, "factionDef");
        }
    }
}
