// Stand-in for the game's ideologies, roles and rituals (behaviour, lord job, outcome, bestowing): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Verse;
using Verse.AI.Group;

namespace RimWorld
{
    public partial class Ideo
    {
        public string memberName = "believer";
        public List<Precept> precepts = new List<Precept>();
        /// <summary>
        /// Adds an s to the member name; the game keeps a separate plural name.
        /// </summary>
        public string MemberNamePlural => memberName + "s";
        public List<Precept_Role> RolesListForReading => precepts.OfType<Precept_Role>().ToList();
        public void AddPrecept(Precept precept)
        {
            precept.ideo = this;
            precepts.Add(precept);
        }
    }

    public partial class PreceptDef
    {
        public Type preceptClass = typeof(Precept);
        public List<RoleRequirement> roleRequirements = new List<RoleRequirement>();
        public RitualPatternDef ritualPatternBase;
    }

    public static partial class PreceptMaker
    {
        public static Precept MakePrecept(PreceptDef def)
        {
            var precept = (Precept)Activator.CreateInstance(def.preceptClass);
            precept.def = def;
            if (precept is Precept_Ritual ritual) def.ritualPatternBase?.Fill(ritual);
            return precept;
        }
    }

    public partial class Precept
    {
        public PreceptDef def;
        public Ideo ideo;
        public virtual string Label => def.label;
        public TaggedString LabelCap => Label.CapitalizeFirst();
        public override string ToString() => Label;
    }

    public partial class Precept_Role
    {
        public Pawn chosenPawn;
        public Pawn ChosenPawnSingle() => chosenPawn;
        /// <summary>
        /// Ignores addThoughts, which the game uses to give role thoughts.
        /// </summary>
        public void Assign(Pawn p, bool addThoughts) => chosenPawn = p;
        public bool RequirementsMet(Pawn p) => def.roleRequirements.All(r => r.Met(p, this));
    }

    public partial class Precept_RoleSingle : Precept_Role { }

    // The ritual's repeat penalty lasts 20 days after it last ended.
    public partial class Precept_Ritual : Precept
    {
        public RitualBehaviorWorker behavior;
        public RitualOutcomeEffectWorker outcomeEffect;
        public int lastFinishedTick = -1;
        public bool RepeatPenaltyActive => lastFinishedTick >= 0 && Find.TickManager.TicksGame - lastFinishedTick < 1200000;
        public float RepeatQualityPenalty => RepeatPenaltyActive ? -0.2f : 0f;
    }

    public partial class RitualPatternDef : Def
    {
        public RitualBehaviorDef ritualBehavior;
        public RitualOutcomeEffectDef ritualOutcomeEffect;

        public void Fill(Precept_Ritual ritual)
        {
            ritual.behavior = (RitualBehaviorWorker)Activator.CreateInstance(ritualBehavior.workerClass, ritualBehavior);
            ritual.outcomeEffect = ritualOutcomeEffect.GetInstance();
        }
    }

    public partial class RitualObligation { }
    public partial class RitualStage { }

    public partial class RitualRoleAssignments
    {
        public Dictionary<string, List<Pawn>> assignedRoles = new Dictionary<string, List<Pawn>>();
        public List<Pawn> spectators = new List<Pawn>();
        public IEnumerable<Pawn> AssignedPawns(string roleId) => assignedRoles.TryGetValue(roleId, out var l) ? l : Enumerable.Empty<Pawn>();
        public List<Pawn> Participants => assignedRoles.Values.SelectMany(l => l).Concat(spectators).Distinct().ToList();
    }

    public partial class RitualBehaviorDef : Def
    {
        public Type workerClass = typeof(RitualBehaviorWorker);
        public IntRange durationTicks = new IntRange(2500, 2500);
        public List<RitualStage> stages = new List<RitualStage>();
        public string letterTitle, letterText;
    }

    public partial class RitualBehaviorWorker
    {
        public RitualBehaviorDef def;
        public RitualBehaviorWorker() { }
        public RitualBehaviorWorker(RitualBehaviorDef def) { this.def = def; }

        public virtual string CanStartRitualNow(TargetInfo target, Precept_Ritual ritual, Pawn selectedPawn = null, Dictionary<string, Pawn> forcedForRole = null) => null;

        public virtual LordJob CreateLordJob(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments) =>
            new LordJob_Ritual(target, ritual, obligation, def.stages, assignments, organizer);

        public virtual void PostExecute(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments) { }

        // The begin-ritual dialog's start: the lord job gathers every participant.
        public virtual void TryExecuteOn(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments, bool playerForced = false) =>
            LordMaker.MakeNewLord(Faction.OfPlayer, CreateLordJob(target, organizer, ritual, obligation, assignments), target.Map, assignments.Participants);
    }

    // Runs for its duration counting each pawn's presence; an organizer who goes down or leaves ends it early with the progress made.
    public partial class LordJob_Ritual : LordJob
    {
        public Precept_Ritual ritual;
        public TargetInfo selectedTarget;
        public RitualObligation obligation;
        public List<RitualStage> stages;
        public RitualRoleAssignments assignments;
        public Pawn organizer;
        public RitualOutcomeEffectWorker outcomeEffect;
        public bool repeatPenalty;
        public int durationTicks = 2500, ticksPassed;
        public Dictionary<Pawn, int> totalPresence = new Dictionary<Pawn, int>();

        public Precept_Ritual Ritual => ritual;
        public Pawn Organizer => organizer;

        public LordJob_Ritual(TargetInfo selectedTarget, Precept_Ritual ritual, RitualObligation obligation, List<RitualStage> stages, RitualRoleAssignments assignments, Pawn organizer = null)
        {
            this.selectedTarget = selectedTarget;
            this.ritual = ritual;
            this.obligation = obligation;
            this.stages = stages;
            this.assignments = assignments;
            this.organizer = organizer;
            outcomeEffect = ritual?.outcomeEffect;
            repeatPenalty = ritual != null && ritual.RepeatPenaltyActive;
            if (ritual != null) durationTicks = ritual.behavior.def.durationTicks.RandomInRange;
        }

        public override StateGraph CreateGraph()
        {
            var graph = new StateGraph();
            graph.AddToil(new LordToil_Ritual());
            return graph;
        }

        public void RitualTick()
        {
            if (organizer != null && (organizer.Downed || !organizer.Spawned))
            {
                ApplyOutcome((float)ticksPassed / durationTicks);
                return;
            }
            ticksPassed++;
            foreach (var p in lord.ownedPawns) totalPresence[p] = (totalPresence.TryGetValue(p, out int n) ? n : 0) + 1;
            if (ticksPassed >= durationTicks) ApplyOutcome(1f);
        }

        public void ApplyOutcome(float progress)
        {
            lord.Map.lordManager.lords.Remove(lord);
            outcomeEffect?.Apply(progress, totalPresence, this);
            ritual?.behavior.PostExecute(selectedTarget, organizer, ritual, obligation, assignments);
            if (ritual != null) ritual.lastFinishedTick = Find.TickManager.TicksGame;
        }
    }

    public partial class LordToil_Ritual : LordToil
    {
        public override void LordToilTick() => ((LordJob_Ritual)lord.curJob).RitualTick();
    }

    public partial class LordJob_Joinable_Speech : LordJob_Ritual
    {
        public LordJob_Joinable_Speech(TargetInfo spot, Pawn organizer, Precept_Ritual ritual, List<RitualStage> stages, RitualRoleAssignments assignments, bool titleSpeech)
            : base(spot, ritual, null, stages, assignments, organizer) { }
    }

    // The bestowing ceremony has no ideo ritual: its outcome comes from the BestowingCeremony outcome def.
    public partial class LordJob_BestowingCeremony : LordJob_Ritual
    {
        public Pawn bestower, target;
        public LordJob_BestowingCeremony(Pawn bestower, Pawn target, RitualRoleAssignments assignments) : base(target, null, null, null, assignments, bestower)
        {
            this.bestower = bestower;
            this.target = target;
            outcomeEffect = DefDatabase<RitualOutcomeEffectDef>.GetNamed("BestowingCeremony").GetInstance();
        }
    }

    public partial class OutcomeChance
    {
        public string label;
        public ThoughtDef memory;
        public int positivityIndex;
        public bool Positive => positivityIndex >= 0;
    }

    public partial class RitualOutcomeEffectDef : Def
    {
        public Type workerClass = typeof(RitualOutcomeEffectWorker_FromQuality);
        public float startingQuality;
        public List<OutcomeChance> outcomeChances = new List<OutcomeChance>();
        public SimpleCurve honorFromQuality;
        public RitualOutcomeEffectWorker GetInstance() => (RitualOutcomeEffectWorker)Activator.CreateInstance(workerClass, this);
    }

    public abstract partial class RitualOutcomeEffectWorker
    {
        public RitualOutcomeEffectDef def;
        public RitualOutcomeEffectWorker() { }
        public RitualOutcomeEffectWorker(RitualOutcomeEffectDef def) { this.def = def; }
        public virtual bool SupportsAttachableOutcomeEffect => true;
        public abstract void Apply(float progress, Dictionary<Pawn, int> totalPresence, LordJob_Ritual jobRitual);
        public virtual string ExtraAlertParagraph(Precept_Ritual ritual) => null;
    }

    // Quality is the def's starting quality scaled by progress; it picks among the outcomes ordered worst to best.
    public partial class RitualOutcomeEffectWorker_FromQuality : RitualOutcomeEffectWorker
    {
        public RitualOutcomeEffectWorker_FromQuality() { }
        public RitualOutcomeEffectWorker_FromQuality(RitualOutcomeEffectDef def) : base(def) { }

        /// <summary>
        /// Does nothing here; the game's version gives memories to participants and sends the
        /// outcome letter.
        /// </summary>
        public override void Apply(float progress, Dictionary<Pawn, int> totalPresence, LordJob_Ritual jobRitual) { }

        /// <summary>
        /// Only the def's starting quality, clamped to 0..1, times progress; the game also adds its
        /// quality factors. For example, starting quality 0.8 at progress 0.5 gives 0.4.
        /// </summary>
        public float GetQuality(LordJob_Ritual jobRitual, float progress) => Mathf.Clamp01(def.startingQuality) * progress;

        public OutcomeChance GetOutcome(float quality, LordJob_Ritual ritual)
        {
            var ordered = def.outcomeChances.OrderBy(o => o.positivityIndex).ToList();
            // Picks by quality with no random roll, unlike the game's weighted chance. With four
            // outcomes and quality 0.6, (int)(0.6 * 4) is 2, the third worst; quality 1 gives 4,
            // held to the last index 3.
            return ordered[Math.Min(ordered.Count - 1, (int)(quality * ordered.Count))];
        }

        /// <summary>
        /// Applies no attached outcome and gives no extra text, unlike the game.
        /// </summary>
        public void ApplyAttachableOutcome(Dictionary<Pawn, int> totalPresence, LordJob_Ritual jobRitual, OutcomeChance outcome, out string extraLetterText, ref LookTargets letterLookTargets) => extraLetterText = null;

        /// <summary>
        /// The memory carries only overrideDef, so its def is null when none is given; no pawn or
        /// precept is set.
        /// </summary>
        public Thought_Memory MakeMemory(Pawn p, LordJob_Ritual ritual, ThoughtDef overrideDef = null) => new Thought_Memory { def = overrideDef };

        public string OutcomeQualityBreakdownDesc(float quality, float progress, LordJob_Ritual jobRitual) => "Quality: " + quality.ToStringPercent();

        /// <summary>
        /// Gives no development points, which the game can grant to the ritual's ideo.
        /// </summary>
        public void ApplyDevelopmentPoints(Precept_Ritual ritual, OutcomeChance outcome, out string extraOutcomeDesc) => extraOutcomeDesc = null;
    }

    // The game's own bestowing: the target takes the title its favor buys.
    public partial class RitualOutcomeEffectWorker_Bestowing : RitualOutcomeEffectWorker_FromQuality
    {
        public RitualOutcomeEffectWorker_Bestowing() { }
        public RitualOutcomeEffectWorker_Bestowing(RitualOutcomeEffectDef def) : base(def) { }

        /// <summary>
        /// Only updates the title; the game's bestowing also grants a psylink level and sends a
        /// letter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Apply(float progress, Dictionary<Pawn, int> totalPresence, LordJob_Ritual jobRitual)
        {
            var job = (LordJob_BestowingCeremony)jobRitual;
            var faction = job.bestower.Faction;
            job.target.royalty.TryUpdateTitle(faction, true, job.target.royalty.GetTitleAwardedWhenUpdating(faction, job.target.royalty.GetFavor(faction)));
        }

        public string OutcomeDesc(OutcomeChance outcome, float quality, float progress, LordJob_Ritual jobRitual, int honor, int totalPresence) =>
            outcome.label + ": " + quality.ToStringPercent() + ", +" + honor + " honor, " + totalPresence + " present";
    }

    public partial class LetterDef : Def { }

    [DefOf]
    public static partial class LetterDefOf
    {
        public static LetterDef PositiveEvent, RitualOutcomePositive, RitualOutcomeNegative;
    }

    public partial class Letter
    {
        public string label, text;
        public LetterDef def;
        public LookTargets lookTargets;
        public Faction relatedFaction;
    }

    public partial class LetterStack
    {
        public readonly List<Letter> letters = new List<Letter>();
        /// <summary>
        /// Only stores the letter; quest, hyperlinks and debugInfo are dropped and nothing is
        /// shown.
        /// </summary>
        public void ReceiveLetter(TaggedString label, TaggedString text, LetterDef textLetterDef, LookTargets lookTargets, Faction relatedFaction = null, Quest quest = null, List<ThingDef> hyperlinkThingDefs = null, string debugInfo = null) =>
            letters.Add(new Letter { label = label, text = text, def = textLetterDef, lookTargets = lookTargets, relatedFaction = relatedFaction });
    }
}

namespace Verse
{
    using RimWorld;

    public static partial class Find
    {
        public static LetterStack LetterStack => Current.Game.letterStack;
    }

    public partial class Game
    {
        public LetterStack letterStack = new LetterStack();
    }

    public partial struct TargetInfo
    {
        public Map Map => thingInt != null ? thingInt.Map : mapInt;
    }

    public partial struct CurvePoint
    {
        public float x, y;
        public CurvePoint(float x, float y) { this.x = x; this.y = y; }
    }

    public partial class SimpleCurve
    {
        public List<CurvePoint> points = new List<CurvePoint>();
        public int PointsCount => points.Count;
        public CurvePoint this[int i] => points[i];
    }

    public static partial class GenTranslate
    {
        /// <summary>
        /// Calls Translate on the string, while the game's Formatted fills the arguments into the
        /// string without translating it.
        /// </summary>
        public static TaggedString Formatted(this string str, params NamedArgument[] args) => str.Translate(args);
    }
}

namespace Verse
{
    using RimWorld;

    public partial struct IntVec3
    {
        public bool InHorDistOf(IntVec3 other, float maxDist) => (this - other).LengthHorizontalSquared <= maxDist * maxDist;
    }

    public static partial class GenText
    {
        public static string ToStringPercent(this float f) => Math.Round(f * 100f) + "%";
    }
}

namespace RimWorld
{
    public partial class Trait
    {
        public int degree;
        public bool forced;
        public Trait(TraitDef def, int degree = 0, bool forced = false) { this.def = def; this.degree = degree; this.forced = forced; }
        public int Degree => degree;
        public bool ScenForced => forced;
    }
}
