// Stand-in for the game's map pawns, teleports, facing, paths, tweening, goodwill, guests, aging and hediff kinds: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class MapPawns
    {
        public Map map;
        public MapPawns(Map map) { this.map = map; }
        public List<Pawn> AllPawnsSpawned => map.listerThings.AllThings.OfType<Pawn>().Where(p => p.Spawned).ToList();
    }

    // The shortest route here is straight; its last node is the walkable cell touching the target nearest to the start
    // (free of pawns first). A target with no walkable cell around it has no path: NotFound, with no nodes.
    public partial class PawnPath
    {
        public static readonly PawnPath NotFound = new PawnPath();
        public List<IntVec3> nodes = new List<IntVec3>();
        public bool Found => nodes.Count > 0;
        public IntVec3 LastNode => nodes[0];
        public void ReleaseToPool() { if (this != NotFound) nodes.Clear(); }
    }

    public partial class PathFinder
    {
        public Map map;
        public PathFinder(Map map) { this.map = map; }

        public PawnPath FindPath(IntVec3 start, LocalTargetInfo dest, Pawn pawn, PathEndMode peMode = PathEndMode.OnCell)
        {
            if (peMode == PathEndMode.OnCell || ReachabilityImmediate.CanReachImmediate(start, dest, map, peMode, pawn)) return new PawnPath { nodes = { peMode == PathEndMode.OnCell ? dest.Cell : start } };
            var ends = GenRadial.RadialCellsAround(dest.Cell, 1.5f, false).Where(c => c.Walkable(map)).OrderBy(c => c.GetThingList(map).Any(t => t is Pawn)).ThenBy(c => c.DistanceTo(start)).ToList();
            return ends.Count > 0 ? new PawnPath { nodes = { ends[0] } } : PawnPath.NotFound;
        }
    }

    public partial class Map
    {
        private MapPawns mapPawnsInt;
        private PathFinder pathFinderInt;
        public MapPawns mapPawns => mapPawnsInt ??= new MapPawns(this);
        public PathFinder pathFinder => pathFinderInt ??= new PathFinder(this);
    }

    public partial class FogGrid
    {
        public void Unfog(IntVec3 c) => fogged.Remove(c);
    }

    public partial class Pawn
    {
        private Pawn_RotationTracker rotationTrackerInt;
        public Pawn_RotationTracker rotationTracker { get => rotationTrackerInt ??= new Pawn_RotationTracker(this); set => rotationTrackerInt = value; }

        /// <summary>
        /// resetTweenedPos is ignored here because this stub's tweener always reports the pawn's
        /// own cell; in the game that flag resets the tweened draw position to the pawn's cell.
        /// </summary>
        public void Notify_Teleported(bool endCurrentJob = true, bool resetTweenedPos = true)
        {
            if (endCurrentJob) jobs.EndCurrentJob(JobCondition.InterruptForced);
            pather.StopDead();
        }
    }

    public partial class Pawn_RotationTracker
    {
        public Pawn pawn;
        public Pawn_RotationTracker(Pawn pawn) { this.pawn = pawn; }

        public void FaceTarget(LocalTargetInfo target)
        {
            var d = target.Cell - pawn.Position;
            if (d.x != 0 || d.z != 0) pawn.Rotation = RotFromAngleBiased((float)(Math.Atan2(d.x, d.z) * 180.0 / Math.PI));
        }
    }

    // No frames are drawn here, so a pawn's tween has always settled on its cell.
    public partial class PawnTweener
    {
        public Pawn pawn;
        public PawnTweener(Pawn pawn) { this.pawn = pawn; }
        public Vector3 tweenedPos => TweenedPosRoot();
        public Vector3 TweenedPosRoot() => pawn.Position.ToVector3Shifted();
    }

    public partial class Pawn_DrawTracker
    {
        private PawnTweener tweenerInt;
        public PawnTweener tweener => tweenerInt ??= new PawnTweener(pawn);
    }

    public partial class Mote
    {
        public float rotationRate;
    }

    public partial class Thing
    {
        public static bool allowDestroyNonDestroyable;
    }

    public partial class BodyPartRecord
    {
        public float coverageAbs = 1f;
    }

    public partial class HediffDef
    {
        public bool tendable, makesSickThought;
        public bool HasComp(Type compClass) => comps != null && comps.Any(c => c.compClass == compClass);
    }

    public partial class HediffComp_Immunizable : HediffComp { }

    public static partial class HealthUtility
    {
        public static void AdjustSeverity(Pawn pawn, HediffDef hdDef, float sevOffset)
        {
            if (sevOffset == 0f) return;
            var hediff = pawn.health.hediffSet.GetFirstHediffOfDef(hdDef);
            if (hediff != null) hediff.Severity += sevOffset;
            else if (sevOffset > 0f)
            {
                hediff = HediffMaker.MakeHediff(hdDef, pawn);
                hediff.Severity = sevOffset;
                pawn.health.AddHediff(hediff);
            }
        }
    }

    public static partial class FleckMaker
    {
        /// <summary>
        /// Both fleck makers do nothing in this stub, while the game's versions create a fleck on
        /// the map.
        /// </summary>
        public static void Static(IntVec3 cell, Map map, FleckDef fleckDef, float scale = 1f) { }
        public static void ThrowDustPuffThick(Vector3 loc, Map map, float scale, Color color) { }
    }

    public static partial class Rand
    {
        public static bool MTBEventOccurs(float mtb, float mtbUnit, float checkDuration) => Value < 1f - Math.Exp(-checkDuration / (mtb * mtbUnit));
    }

    public static partial class GenTicks
    {
        public const int TicksPerRealSecond = 60;
        public static float TicksToSeconds(this int numTicks) => numTicks / 60f;
    }
}

namespace UnityEngine
{
    public partial struct Vector3
    {
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Hediff_Addiction : HediffWithComps { }

    public partial class Faction
    {
        public Dictionary<Faction, int> goodwill = new Dictionary<Faction, int>();

        public int GoodwillWith(Faction other) => goodwill.TryGetValue(other, out var g) ? g : 0;

        // Goodwill runs both ways; hostility here stays as the factions were made.
        public bool TryAffectGoodwillWith(Faction other, int goodwillChange, bool canSendMessage = true, bool canSendHostilityLetter = true)
        {
            if (other == null || other == this || goodwillChange == 0) return false;
            goodwill[other] = other.goodwill[this] = Math.Max(-100, Math.Min(100, GoodwillWith(other) + goodwillChange));
            if (canSendMessage) Messages.Message(Name + ": " + goodwillChange.ToString("+#;-#"), MessageTypeDefOf.CautionInput);
            return true;
        }
    }

    public partial class Pawn_GuestTracker
    {
        public Faction hostFactionInt;
        public Faction HostFaction => hostFactionInt;

        public void SetGuestStatus(Faction newHost, GuestStatus guestStatus = GuestStatus.Guest)
        {
            hostFactionInt = newHost;
            guestStatusInt = guestStatus;
            pawn.needs?.AddOrRemoveNeedsAsAppropriate();
        }
    }

    public partial class Pawn_ApparelTracker
    {
        public List<Apparel> lockedApparel = new List<Apparel>();
        public void UnlockAll() => lockedApparel.Clear();
    }

    public partial class Pawn_AgeTracker
    {
        public long AgeBiologicalTicks { get => ageBiologicalTicksInt; set => ageBiologicalTicksInt = value; }
    }

    public static partial class HediffDefOf
    {
        public static HediffDef Frail, BadBack, Cataract, Hypothermia;
    }

    public static partial class BodyPartTagDefOf
    {
        public static BodyPartTagDef Spine;
    }

    public static partial class FleckDefOf
    {
        public static FleckDef PsycastAreaEffect;
    }

    [DefOf]
    public static partial class MentalStateDefOf
    {
        public static MentalStateDef PanicFlee;
    }
}
