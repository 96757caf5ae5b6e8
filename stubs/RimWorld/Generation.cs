// Stand-in for the game's pawn, faction, site and trader generation, trader arrivals, back-compatibility and history events: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public enum Gender { None, Male, Female }

    [Flags]
    public enum DevelopmentalStage { None = 0, Newborn = 1, Baby = 2, Child = 4, Adult = 8 }

    public partial class Pawn
    {
        public Gender gender;
        public void Notify_DisabledWorkTypesChanged() { }

        // The comps set up first, then the trackers the pawn now needs.
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            PawnComponentsUtility.AddAndRemoveDynamicComponents(this);
        }
    }

    public partial struct PawnGenerationRequest
    {
        public PawnKindDef KindDef;
        public Faction Faction;
        public bool ForceGenerateNewPawn;
        public DevelopmentalStage AllowedDevelopmentalStages;
        public Gender? FixedGender;
        public float? FixedBiologicalAge, FixedChronologicalAge;
        public FloatRange? BiologicalAgeRange, ExcludeBiologicalAgeRange;

        public PawnGenerationRequest(PawnKindDef kind, Faction faction = null, bool forceGenerateNewPawn = false, Gender? fixedGender = null, DevelopmentalStage developmentalStages = DevelopmentalStage.Adult)
        {
            this = default;
            KindDef = kind;
            Faction = faction;
            ForceGenerateNewPawn = forceGenerateNewPawn;
            FixedGender = fixedGender;
            AllowedDevelopmentalStages = developmentalStages;
        }
    }

    public static partial class PawnGenerator
    {
        // A pawn of the kind's race, named, of the faction, at the fixed age if any; humanlikes get a body, a head and backstories.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pawn GeneratePawn(PawnGenerationRequest request)
        {
            var pawn = (Pawn)ThingMaker.MakeThing(request.KindDef.race);
            pawn.kindDef = request.KindDef;
            pawn.gender = request.FixedGender ?? (pawn.RaceProps.Humanlike ? (Rand.Value < 0.5f ? Gender.Male : Gender.Female) : Gender.None);
            // Names come from the kind's label and a counter here, not from the game's name
            // makers.
            pawn.Name = new NameTriple("Pawn", request.KindDef.label + " " + nextName++, "Test");
            // FixedBiologicalAge is the only age field read here; the other ranges and
            // chronological age are not rolled as the game does.
            if (request.FixedBiologicalAge is float age) pawn.ageTracker.ageBiologicalTicksInt = (long)(age * 3600000f);
            pawn.SetFaction(request.Faction);
            if (pawn.RaceProps.Humanlike)
            {
                pawn.story.bodyType = DefDatabase<BodyTypeDef>.GetNamed(pawn.gender == Gender.Female ? "Female" : "Male");
                pawn.story.headType = DefDatabase<HeadTypeDef>.AllDefs.First();
                PawnBioAndNameGenerator.GiveShuffledBioTo(pawn, request.Faction?.def, null);
            }
            PawnComponentsUtility.AddAndRemoveDynamicComponents(pawn);
            return pawn;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class PawnComponentsUtility
    {
        // Humanlikes carry gear; the draft controller comes with being a colonist.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddAndRemoveDynamicComponents(Pawn pawn, bool actAsIfSpawned = false)
        {
            // Only the equipment tracker is added here; the game adds and removes many more
            // trackers by race and faction.
            if (pawn.RaceProps.Humanlike) pawn.equipment ??= new Pawn_EquipmentTracker(pawn);
        }
    }

    public partial class BackstoryDef : Def
    {
        public BackstorySlot slot;
        public bool shuffleable = true;
    }

    public enum BackstorySlot { Childhood, Adulthood }

    public partial class Pawn_StoryTracker
    {
        public BackstoryDef childhood, adulthood;
        public BackstoryDef Childhood { get => childhood; set => childhood = value; }
        public BackstoryDef Adulthood { get => adulthood; set => adulthood = value; }
    }

    public static partial class PawnBioAndNameGenerator
    {
        // A random shuffleable backstory of each slot; adulthood only for adults.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GiveShuffledBioTo(Pawn pawn, FactionDef factionType, string requiredLastName)
        {
            // The faction and required last name are ignored here; the game picks backstories by
            // the faction's categories.
            pawn.story.Childhood = DefDatabase<BackstoryDef>.AllDefs.Where(b => b.shuffleable && b.slot == BackstorySlot.Childhood).RandomElement();
            pawn.story.Adulthood = pawn.ageTracker.AgeBiologicalYearsFloat >= 20f ? DefDatabase<BackstoryDef>.AllDefs.Where(b => b.shuffleable && b.slot == BackstorySlot.Adulthood).RandomElement() : null;
        }
    }

    public partial class Pawn_GuestTracker
    {
        public bool Recruitable = true;
    }

    public enum TechLevel { Undefined, Animal, Neolithic, Medieval, Industrial, Spacer, Ultra, Archotech }

    public partial class FactionDef
    {
        public TechLevel techLevel;
        public bool permanentEnemy;
        public List<TraderKindDef> baseTraderKinds = new List<TraderKindDef>();
        public FloatRange allowedArrivalTemperatureRange = new FloatRange(-1000f, 1000f);
    }

    public partial class Faction
    {
        public Color? color;
        public bool defeated;
        public static Faction OfPlayerSilentFail => Current.Game?.factionManager.OfPlayer;
    }

    public partial class FactionGeneratorParms
    {
        public FactionDef factionDef;
    }

    public static partial class FactionGenerator
    {
        /// <summary>
        /// Makes only the faction object, named by its def's label; the game also rolls a name,
        /// relations and a leader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Faction NewGeneratedFaction(FactionGeneratorParms parms) =>
            new Faction { def = parms.factionDef, loadID = Find.FactionManager.allFactions.Count, Name = parms.factionDef.label, hostileToPlayer = !parms.factionDef.isPlayer };
    }

    public partial class SitePartWorker
    {
        public virtual bool FactionCanOwn(Faction faction) => true;
    }

    public partial class SitePartDef : Def
    {
        public bool requiresFaction;
        public TechLevel minFactionTechLevel;
        public Type workerClass = typeof(SitePartWorker);
        private SitePartWorker workerInt;
        public SitePartWorker Worker => workerInt ??= (SitePartWorker)Activator.CreateInstance(workerClass);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FactionCanOwn(Faction faction) => (!requiresFaction || faction != null) && (faction == null || !faction.IsPlayer && !faction.defeated) && Worker.FactionCanOwn(faction);
    }

    [DefOf]
    public static partial class PawnGroupKindDefOf
    {
        public static PawnGroupKindDef Trader;
    }

    public partial class TraderKindDef : Def { }

    // The trader kind's own stock is not stood in for: the list starts empty.
    public partial class ThingSetMaker_TraderStock : ThingSetMaker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Generate(ThingSetMakerParams parms, List<Thing> outThings) { }
    }

    public partial class MapTemperature
    {
        /// <summary>
        /// Fixed values here; the game works them out from the biome, season and weather.
        /// </summary>
        public float OutdoorTemp = 21f, SeasonalTemp = 21f;
    }

    public static partial class NeutralGroupIncidentUtility
    {
        public static bool AnyBlockingHostileLord(Map map, Faction forFaction) =>
            map.lordManager.lords.Any(l => l.faction != null && l.faction.HostileTo(forFaction) && l.ownedPawns.Any(p => p.Spawned && !p.Downed));
    }

    public partial class IncidentWorker_TraderCaravanArrival
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FactionCanBeGroupSource(Faction f, Map map, bool desperate = false) => !f.IsPlayer && !f.defeated && !f.HostileTo(Faction.OfPlayer);
    }

    public static partial class BackCompatibility
    {
        /// <summary>
        /// Hands back every name unchanged; the game maps renamed defs to their new names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BackCompatibleDefName(Type defType, string defName, bool forDefInjections = false) => defName;
    }

    public static partial class ModsConfig
    {
        /// <summary>
        /// Always true here; the game sets it by whether the expansion is active.
        /// </summary>
        public static bool IdeologyActive = true;
    }

    public static partial class HistoryEventArgsNames
    {
        public const string Doer = "DOER";
    }

    public partial struct HistoryEvent
    {
        public HistoryEventDef def;
        public NamedArgument doer;
        public HistoryEvent(HistoryEventDef def, NamedArgument arg1) { this.def = def; doer = arg1; }
    }

    public partial class HistoryEventsManager
    {
        public List<HistoryEvent> recorded = new List<HistoryEvent>();
        /// <summary>
        /// Only stored here; the game also passes the event on to ideoligions and their precepts.
        /// </summary>
        public void RecordEvent(HistoryEvent historyEvent, bool canApplySelfTookThoughts = true) => recorded.Add(historyEvent);
    }

    public partial class Precept_Role
    {
        public bool IsAssigned(Pawn p) => chosenPawn == p;
    }
}

namespace Verse
{
    using RimWorld;

    public partial class Game
    {
        public HistoryEventsManager historyEventsManager = new HistoryEventsManager();
    }

    public static partial class Find
    {
        public static HistoryEventsManager HistoryEventsManager => Current.Game.historyEventsManager;
    }

    public partial class Map
    {
        public MapTemperature mapTemperature = new MapTemperature();
    }

    public partial struct FloatRange
    {
        public bool Includes(float val) => val >= min && val <= max;
    }

    public static partial class Rand
    {
        private static readonly Stack<System.Random> stateStack = new Stack<System.Random>();

        public static void PushState(int replacementSeed)
        {
            stateStack.Push(random);
            random = new System.Random(replacementSeed);
        }

        public static void PopState() => random = stateStack.Pop();
    }
}
