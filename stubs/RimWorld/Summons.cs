// Stand-in for the game's mech control groups, lord duties, world targeting and camera jumps: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse.AI;
using Verse.AI.Group;

namespace Verse
{
    public partial class Map
    {
        private MapParent parentInt;
        public MapParent Parent => parentInt ??= new MapParent { map = this };
    }

    public partial class MapPawns
    {
        public List<Pawn> AllPawns => map.listerThings.AllThings.OfType<Pawn>().ToList();
        public bool AnyColonistSpawned => AllPawnsSpawned.Any(p => p.IsColonist);
        public List<Pawn> SpawnedPawnsInFaction(Faction faction) => AllPawnsSpawned.Where(p => p.Faction == faction).ToList();
    }

    public partial struct LocalTargetInfo
    {
        public bool ThingDestroyed => thingInt != null && thingInt.Destroyed;
    }

    public partial class Pawn
    {
        // A pawn that changes faction leaves its lord.
        public override void SetFaction(Faction newFaction, Pawn recruiter = null)
        {
            this.GetLord()?.ownedPawns.Remove(this);
            base.SetFaction(newFaction, recruiter);
        }
    }

    public static partial class GenAdj
    {
        public static IEnumerable<IntVec3> CellsAdjacent8WayAndInside(this Thing thing) => GenRadial.RadialCellsAround(thing.Position, 1.5f, true);
    }

    public static partial class Gen
    {
        public static IEnumerable<T> YieldSingle<T>(this T val) { yield return val; }
    }

    public partial class DamageWorker
    {
        public partial class DamageResult
        {
            public List<Hediff> hediffs = new List<Hediff>();
        }
    }

    public partial class HediffStage
    {
        public List<StatModifier> statOffsets;
    }

    public partial class HediffSet
    {
        /// <summary>
        /// This stub finds the brain by its def name, unlike the game, which looks for the part
        /// tagged as the consciousness source.
        /// </summary>
        public BodyPartRecord GetBrain() => GetNotMissingParts().FirstOrDefault(p => p.def.defName == "Brain");
    }

    public static partial class Find
    {
        public static WorldTargeter WorldTargeter => Current.Game.worldTargeter;
    }

    public partial class Game
    {
        public WorldTargeter worldTargeter = new WorldTargeter();
    }
}

namespace Verse.Sound
{
    public partial struct SoundInfo
    {
        public static implicit operator SoundInfo(Thing t) => InMap(t);
    }

    public static partial class SoundStarter
    {
        /// <summary>
        /// Both methods play nothing in this stub, unlike the game, which starts the sound.
        /// </summary>
        public static void PlayOneShot(this SoundDef soundDef, SoundInfo info) { }
        public static void PlayOneShotOnCamera(this SoundDef soundDef, Map onlyThisMap = null) { }
    }
}

namespace Verse.AI
{
    public partial class PawnDuty
    {
        public DutyDef def;
        public LocalTargetInfo focus = LocalTargetInfo.Invalid;
        public PawnDuty(DutyDef def) { this.def = def; }
        public PawnDuty(DutyDef def, LocalTargetInfo focus) : this(def) { this.focus = focus; }
    }

    public partial class Pawn_MindState
    {
        public PawnDuty duty;
    }
}

namespace Verse.AI.Group
{
    public abstract partial class LordToil
    {
        public virtual bool ForceHighStoryDanger => false;
        public virtual bool AllowSatisfyLongNeeds => true;
        public virtual void Notify_ReachedDutyLocation(Pawn pawn) { }
    }
}

namespace RimWorld
{
    using Verse;
    using Verse.AI.Group;

    public partial class HediffCompProperties_GetsPermanent : HediffCompProperties
    {
        public HediffCompProperties_GetsPermanent() { compClass = typeof(HediffComp_GetsPermanent); }
    }

    public partial class HediffComp_GetsPermanent : HediffComp
    {
        public bool isPermanent;
        public bool IsPermanent { get => isPermanent; set => isPermanent = value; }
        public override void CompExposeData() => Scribe_Values.Look(ref isPermanent, "isPermanent");
    }

    public static partial class HediffDefOf
    {
        public static HediffDef ToxicBuildup;
    }

    [DefOf]
    public static partial class PawnKindDefOf
    {
        public static PawnKindDef Thrumbo, Megaspider, Spelopede;
    }

    public partial class AssignedMech
    {
        public Pawn pawn;
        public AssignedMech(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class MechanitorControlGroup
    {
        public List<AssignedMech> AssignedMechs = new List<AssignedMech>();
    }

    public partial class Pawn_MechanitorTracker
    {
        public List<MechanitorControlGroup> controlGroups = new List<MechanitorControlGroup> { new MechanitorControlGroup() };
    }

    public partial class Need
    {
        public float CurLevelPercentage { get => CurLevel; set => CurLevel = value; }
    }

    public partial class Need_MechEnergy : Need { public Need_MechEnergy(Pawn pawn) : base(pawn) { } }

    public partial class LordJob_AssistColony : LordJob
    {
        public IntVec3 fallbackLocation;
        public LordJob_AssistColony(Faction faction, IntVec3 fallbackLocation) { this.fallbackLocation = fallbackLocation; }
        /// <summary>
        /// This stub gives an empty graph with no toils and ignores the faction argument, unlike
        /// the game, whose job builds toils for the pawns.
        /// </summary>
        public override StateGraph CreateGraph() => new StateGraph();
    }

    public static partial class CameraJumper
    {
        public enum MovementMode { Pan, Cut }
        /// <summary>
        /// The camera does not move in this stub, unlike the game, which jumps it to the target.
        /// </summary>
        public static void TryJump(GlobalTargetInfo target, MovementMode mode = MovementMode.Pan) { }
        /// <summary>
        /// This stub gives the target back as it is, unlike the game, which turns a thing on a map
        /// into the world object holding that map.
        /// </summary>
        public static GlobalTargetInfo GetWorldTarget(GlobalTargetInfo target) => target;
    }
}

namespace RimWorld.Planet
{
    using Verse;

    public partial class MapParent : WorldObject
    {
        public Map map;
        public bool HasMap => map != null;
        public Map Map => map;
    }

    public partial struct GlobalTargetInfo
    {
        private Thing thingInt;
        private WorldObject worldObjectInt;
        public GlobalTargetInfo(Thing thing) { thingInt = thing; worldObjectInt = null; }
        public GlobalTargetInfo(WorldObject worldObject) { thingInt = null; worldObjectInt = worldObject; }
        public bool HasWorldObject => worldObjectInt != null;
        public WorldObject WorldObject => worldObjectInt;
        public static implicit operator GlobalTargetInfo(Thing t) => new GlobalTargetInfo(t);
    }

    // Holds one world targeting at a time; Pick stands for the player's click on a world tile.
    public partial class WorldTargeter
    {
        public Func<GlobalTargetInfo, bool> action, canSelectTarget;

        public void BeginTargeting(Func<GlobalTargetInfo, bool> action, bool canTargetTiles, Texture2D mouseAttachment = null, bool closeWorldTabWhenFinished = false, Action onUpdate = null, Func<GlobalTargetInfo, string> extraLabelGetter = null, Func<GlobalTargetInfo, bool> canSelectTarget = null)
        {
            this.action = action;
            this.canSelectTarget = canSelectTarget;
        }

        public bool Pick(GlobalTargetInfo target)
        {
            if (action == null || canSelectTarget?.Invoke(target) == false || !action(target)) return false;
            action = null;
            return true;
        }
    }

    public static partial class CaravanUtility
    {
        public static bool IsCaravanMember(this Pawn pawn) => pawn.GetCaravan() != null;
    }
}
