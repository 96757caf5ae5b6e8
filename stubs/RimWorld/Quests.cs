// Stand-in for the game's quests, quest generation, signals, incidents and the storyteller's queue: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using RimWorld.QuestGen;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class NoTranslateAttribute : Attribute { }

    public partial class Game
    {
        public QuestManager questManager = new QuestManager();
        public SignalManager signalManager = new SignalManager();
        public Storyteller storyteller = new Storyteller();
    }

    public static partial class Find
    {
        public static QuestManager QuestManager => Current.Game.questManager;
        public static SignalManager SignalManager => Current.Game.signalManager;
        public static Storyteller Storyteller => Current.Game.storyteller;
    }

    public partial struct Signal
    {
        public string tag;
        public Signal(string tag) { this.tag = tag; }
    }

    // Every quest's parts hear every signal.
    public partial class SignalManager
    {
        public void SendSignal(Signal signal)
        {
            foreach (var quest in Find.QuestManager.quests.ToList())
                foreach (var part in quest.PartsListForReading.ToList()) part.Notify_QuestSignalReceived(signal);
        }
    }

    public partial class Map : IIncidentTarget
    {
        public IntVec3 Center => new IntVec3(Size.x / 2, 0, Size.z / 2);
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Quest
    {
        public int id;
        private readonly List<QuestPart> parts = new List<QuestPart>();
        public List<QuestPart> PartsListForReading => parts;
        public void AddPart(QuestPart part)
        {
            part.quest = this;
            parts.Add(part);
        }
    }

    public partial class QuestManager
    {
        public List<Quest> quests = new List<Quest>();
        public void Add(Quest quest)
        {
            quest.id = quests.Count + 1;
            quests.Add(quest);
        }
    }

    public abstract partial class QuestPart : IExposable
    {
        public Quest quest;
        public virtual void Notify_QuestSignalReceived(Signal signal) { }
        public virtual void ExposeData() { }
    }

    // Lent colonists come back to the map on the unlend signal.
    public partial class QuestPart_LendColonistsToFaction : QuestPart
    {
        public string inSignalUnlend;
        public List<Thing> lentColonists = new List<Thing>();
        public Map returnMap;

        public override void Notify_QuestSignalReceived(Signal signal)
        {
            if (signal.tag == inSignalUnlend) Complete();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Complete()
        {
            foreach (var t in lentColonists.Where(t => !t.Spawned)) GenSpawn.Spawn(t, returnMap.Center, returnMap);
            lentColonists.Clear();
        }
    }

    public partial class FactionManager
    {
        public Faction FirstFactionOfDef(FactionDef facDef) => allFactions.FirstOrDefault(f => f.def == facDef);
    }

    public static partial class HediffDefOf
    {
        public static HediffDef DeathAcidifier;
    }

    public interface IIncidentTarget { }

    public partial class IncidentDef : Def { }

    public partial class IncidentParms
    {
        public IIncidentTarget target;
        public bool forced;
        public Faction faction;
        public float points = -1f;
    }

    public partial class QueuedIncident
    {
        public IncidentDef def;
        public int fireTick;
        public IncidentParms parms;
    }

    public partial class IncidentQueue
    {
        public List<QueuedIncident> queuedIncidents = new List<QueuedIncident>();
        public bool Add(IncidentDef def, int fireTick, IncidentParms parms = null, int retryDurationTicks = 0)
        {
            queuedIncidents.Add(new QueuedIncident { def = def, fireTick = fireTick, parms = parms });
            return true;
        }
    }

    public partial class Storyteller
    {
        public IncidentQueue incidentQueue = new IncidentQueue();
    }

    // Threat points grow with the map's colonists.
    public static partial class StorytellerUtility
    {
        /// <summary>
        /// The game weighs colony wealth, pawns and difficulty; here points are 35 plus 100 for
        /// each living colonist on the map, so two colonists give 35 + 200 = 235.
        /// </summary>
        public static float DefaultThreatPointsNow(IIncidentTarget target) =>
            35f + 100f * ((Map)target).listerThings.AllThings.OfType<Pawn>().Count(p => p.IsColonist && !p.Dead);
    }
}

namespace RimWorld.QuestGen
{
    using Verse;

    public partial class QuestScriptDef : Def
    {
        public QuestNode root;
    }

    public partial class Slate
    {
        private readonly Dictionary<string, object> vars = new Dictionary<string, object>();
        public T Get<T>(string name, T defaultValue = default, bool isAbsoluteName = false) => vars.TryGetValue(name, out var v) ? (T)v : defaultValue;
        public void Set<T>(string name, T var, bool isAbsoluteName = false) => vars[name] = var;
    }

    public interface ISlateRef { }

    // "$name" reads the slate; other text is the value itself.
    public partial struct SlateRef<T> : ISlateRef
    {
        public string slateRef;
        public SlateRef(string slateRef) { this.slateRef = slateRef; }
        public T GetValue(Slate slate) => slateRef == null ? default : slateRef.StartsWith("$") ? slate.Get<T>(slateRef.Substring(1)) : (T)ParseHelper.FromString(slateRef, typeof(T));
    }

    public abstract partial class QuestNode
    {
        public abstract bool TestRunInt(Slate slate);
        public abstract void RunInt();
    }

    public static partial class QuestGen
    {
        public static Slate slate;
        public static Quest quest;

        // Runs the script's root node on the slate and makes the quest available.
        public static Quest Generate(QuestScriptDef root, Slate vars)
        {
            slate = vars;
            quest = new Quest();
            Find.QuestManager.Add(quest);
            if (root.root.TestRunInt(slate)) root.root.RunInt();
            return quest;
        }
    }

    public static partial class QuestGenUtility
    {
        public static string HardcodedSignalWithQuestID(string signal) => signal == null ? null : "Quest" + QuestGen.quest.id + "." + signal;
    }
}
