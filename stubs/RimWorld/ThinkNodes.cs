// Stand-in for the game's think nodes and job givers, fleeing, tending, beds and postures: not the real game.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse.AI;

namespace Verse
{
    public partial class ThinkTreeDef
    {
        public ThinkNode thinkRoot;
    }

    public partial class MentalStateDef
    {
        public bool isAggro;
    }

    public partial class Pawn
    {
        public bool InAggroMentalState => MentalState?.def.isAggro == true;
    }

    public partial class MapPawns
    {
        public List<Pawn> SpawnedPawnsWithAnyHediff => AllPawnsSpawned.Where(p => p.health.hediffSet.hediffs.Count > 0).ToList();
    }
}

namespace Verse.AI
{
    public partial class DutyDef
    {
        public ThinkNode thinkNode;
    }

    public partial struct JobIssueParams { }

    public partial struct ThinkResult
    {
        public Job Job;
        public ThinkNode SourceNode;
        public ThinkResult(Job job, ThinkNode sourceNode) { Job = job; SourceNode = sourceNode; }
        public static ThinkResult NoJob => new ThinkResult(null, null);
        public bool IsValid => Job != null;
    }

    // A node gives the first job that its sub-nodes give, in order.
    public abstract partial class ThinkNode
    {
        public List<ThinkNode> subNodes = new List<ThinkNode>();

        /// <summary>
        /// The game leaves this method abstract and puts the first-valid loop in its priority node;
        /// here every node that does not override it runs its sub-nodes this way.
        /// </summary>
        public virtual ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            foreach (var node in subNodes)
            {
                var result = node.TryIssueJobPackage(pawn, jobParams);
                if (result.IsValid) return result;
            }
            return ThinkResult.NoJob;
        }
    }

    public abstract partial class ThinkNode_JobGiver : ThinkNode
    {
        public abstract Job TryGiveJob(Pawn pawn);

        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams)
        {
            var job = TryGiveJob(pawn);
            return job == null ? ThinkResult.NoJob : new ThinkResult(job, this);
        }
    }

    public abstract partial class ThinkNode_Conditional : ThinkNode
    {
        public abstract bool Satisfied(Pawn pawn);
        /// <summary>
        /// The game's conditional node also has an invert flag; here the result of Satisfied is
        /// always taken as it is.
        /// </summary>
        public override ThinkResult TryIssueJobPackage(Pawn pawn, JobIssueParams jobParams) => Satisfied(pawn) ? base.TryIssueJobPackage(pawn, jobParams) : ThinkResult.NoJob;
    }

    public partial class ThinkNode_ConditionalMentalState : ThinkNode_Conditional
    {
        public MentalStateDef state;
        public override bool Satisfied(Pawn pawn) => pawn.MentalState?.def == state;
    }

    public partial class Job
    {
        public bool exitMapOnArrival;
    }

    public enum PawnPosture { Standing, LayingOnGroundFaceUp, LayingInBed }

    public partial class Pawn_JobTracker
    {
        public PawnPosture posture;
    }

    public static partial class ReservationUtility
    {
        /// <summary>
        /// stackCount and layer are dropped here; the game passes them on to the reservation
        /// manager.
        /// </summary>
        public static bool CanReserve(this Pawn p, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool ignoreOtherReservations = false) =>
            ignoreOtherReservations || p.Map.reservationManager.CanReserve(p, target, maxPawns);
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class JobDefOf
    {
        public static JobDef AttackStatic, Flee, TendPatient;
    }

    public static partial class HediffDefOf
    {
        public static HediffDef Scaria;
    }

    // Gets the enemy target, then attacks in melee, shoots from where it stands when it can hit, or goes to a shooting position.
    public abstract partial class JobGiver_AIFightEnemy : ThinkNode_JobGiver
    {
        public abstract Thing FindAttackTarget(Pawn pawn);
        public abstract bool TryFindShootingPosition(Pawn pawn, out IntVec3 dest, Verb verbToUse = null);
        public virtual bool ExtraTargetValidator(Pawn pawn, Thing target) => true;
        public virtual IntVec3 GetFlagPosition(Pawn pawn) => IntVec3.Invalid;
        public virtual float GetFlagRadius(Pawn pawn) => 999999f;

        /// <summary>
        /// Flag position, flag radius and ExtraTargetValidator are never consulted here, though the
        /// game's job giver applies them, so overriding them has no effect in this stub.
        /// </summary>
        public override Job TryGiveJob(Pawn pawn)
        {
            var target = pawn.mindState.enemyTarget = FindAttackTarget(pawn);
            if (target == null) return null;
            var verb = pawn.TryGetAttackVerb(target, !pawn.IsColonist);
            if (verb.verbProps.IsMeleeAttack) return JobMaker.MakeJob(JobDefOf.AttackMelee, target);
            if (target.Position.DistanceTo(pawn.Position) <= verb.verbProps.range && GenSight.LineOfSight(pawn.Position, target.Position, pawn.Map)) return JobMaker.MakeJob(JobDefOf.AttackStatic, target);
            return TryFindShootingPosition(pawn, out var dest) ? JobMaker.MakeJob(JobDefOf.Goto, dest) : null;
        }
    }

    public static partial class CellFinderLoose
    {
        // The nearest standable map-edge cell.
        public static bool GetFleeExitPosition(Pawn pawn, float maxDistance, out IntVec3 position)
        {
            var map = pawn.Map;
            position = map.AllCells.Where(c => (c.x == 0 || c.z == 0 || c.x == map.Size.x - 1 || c.z == map.Size.z - 1) && c.Walkable(map))
                .OrderBy(c => c.DistanceTo(pawn.Position)).DefaultIfEmpty(IntVec3.Invalid).First();
            return position.IsValid;
        }

        // The standable cell within distance that lies farthest from the nearest threat; the pawn's own cell if none is farther.
        public static IntVec3 GetFleeDest(Pawn pawn, List<Thing> threats, float distance = 23f)
        {
            var map = pawn.Map;
            float Safety(IntVec3 c) => threats.Min(t => t.Position.DistanceTo(c));
            var best = GenRadial.RadialCellsAround(pawn.Position, distance, false).Where(c => c.Walkable(map) && !c.GetThingList(map).Any(t => t is Pawn))
                .OrderByDescending(Safety).DefaultIfEmpty(pawn.Position).First();
            return Safety(best) > Safety(pawn.Position) ? best : pawn.Position;
        }
    }

    public static partial class HealthAIUtility
    {
        // A living pawn of the colony, or held by it, with an injury.
        public static bool ShouldBeTendedNowByPlayer(Pawn pawn) => !pawn.Dead && (pawn.Faction == Faction.OfPlayer || pawn.guest?.HostFaction == Faction.OfPlayer) &&
            pawn.health.hediffSet.hediffs.Any(h => h is Hediff_Injury);
    }

    public static partial class ForbidUtility
    {
        // Pawns are never forbidden, and the stand-in forbids no item.
        public static bool IsForbidden(this Thing t, Pawn pawn) => false;
    }

    public partial class Building_Bed : Building { }

    public static partial class RestUtility
    {
        public static Building_Bed CurrentBed(this Pawn p) =>
            p.Spawned && p.GetPosture() != PawnPosture.Standing ? p.Position.GetThingList(p.Map).OfType<Building_Bed>().FirstOrDefault() : null;

        public static bool InBed(this Pawn p) => p.CurrentBed() != null;
    }

    public static partial class PawnUtility
    {
        // Downed and dead pawns lie; others hold the posture their job set.
        public static PawnPosture GetPosture(this Pawn p) => p.Dead || p.Downed ? PawnPosture.LayingOnGroundFaceUp : p.jobs.posture;
    }
}
