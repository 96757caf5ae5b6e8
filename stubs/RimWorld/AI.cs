// Stand-in for the game's pawn AI (jobs, toils, mental states, drafting, pathing, reach, lords): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using Verse.AI;
using Verse.AI.Group;

namespace Verse
{
    public partial class Pawn
    {
        private Pawn_JobTracker jobsInt;
        private Pawn_MindState mindStateInt;
        private Pawn_PathFollower patherInt;
        private Pawn_DraftController drafterInt;

        public Pawn_JobTracker jobs { get => jobsInt ??= new Pawn_JobTracker(this); set => jobsInt = value; }
        public Pawn_MindState mindState { get => mindStateInt ??= new Pawn_MindState(this); set => mindStateInt = value; }
        public Pawn_PathFollower pather { get => patherInt ??= new Pawn_PathFollower(this); set => patherInt = value; }
        public Pawn_DraftController drafter { get => drafterInt ??= IsColonist ? new Pawn_DraftController(this) : null; set => drafterInt = value; }

        public Job CurJob => jobs.curJob;
        public bool Drafted => drafter != null && drafter.Drafted;
        public MentalState MentalState => mindState.mentalStateHandler.CurState;
        public bool InMentalState => MentalState != null;
    }

    public partial class JobDef
    {
        public Type driverClass;
    }

    public partial class MentalStateDef
    {
        public Type stateClass = typeof(MentalState);
    }

    public partial struct LocalTargetInfo
    {
        private Thing thingInt;
        private IntVec3 cellInt;

        public LocalTargetInfo(Thing thing) { thingInt = thing; cellInt = IntVec3.Invalid; }
        public LocalTargetInfo(IntVec3 cell) { thingInt = null; cellInt = cell; }

        public static LocalTargetInfo Invalid => new LocalTargetInfo(IntVec3.Invalid);
        public Thing Thing => thingInt;
        public Pawn Pawn => thingInt as Pawn;
        public bool HasThing => thingInt != null;
        public IntVec3 Cell => thingInt?.Position ?? cellInt;
        public bool IsValid => thingInt != null || cellInt.IsValid;
        public static implicit operator LocalTargetInfo(Thing t) => new LocalTargetInfo(t);
        public static implicit operator LocalTargetInfo(IntVec3 c) => new LocalTargetInfo(c);
    }

    public partial class Map
    {
        private LordManager lordManagerInt;
        public LordManager lordManager => lordManagerInt ??= new LordManager();
    }
}

namespace Verse.AI
{
    public enum JobCondition { None, Ongoing, Succeeded, Incompletable, InterruptOptional, InterruptForced }
    public enum JobTag { NoTag, Misc, SatisfyingNeeds }
    public enum PathEndMode { None, OnCell, Touch, ClosestTouch, InteractionCell }
    public enum ToilCompleteMode { Undefined, Instant, PatherArrival, Delay, Never }

    public partial class Job
    {
        public JobDef def;
        public LocalTargetInfo targetA, targetB;
        public Verb verbToUse;
        public int maxNumMeleeAttacks = int.MaxValue;

        public JobDriver MakeDriver(Pawn driverPawn)
        {
            var driver = (JobDriver)Activator.CreateInstance(def.driverClass);
            driver.pawn = driverPawn;
            driver.job = this;
            return driver;
        }
    }

    public static partial class JobMaker
    {
        public static Job MakeJob(JobDef def) => new Job { def = def, targetA = LocalTargetInfo.Invalid, targetB = LocalTargetInfo.Invalid };
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA) => new Job { def = def, targetA = targetA, targetB = LocalTargetInfo.Invalid };
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) => new Job { def = def, targetA = targetA, targetB = targetB };
    }

    public partial class Toil
    {
        public Pawn actor;
        public Action initAction, tickAction;
        public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
        public int defaultDuration;
    }

    public static partial class ToilMaker
    {
        public static Toil MakeToil(string debugName = null) => new Toil();
    }

    // Runs its toils one by one: a toil starts with initAction, ticks tickAction, and ends by its complete mode.
    public abstract partial class JobDriver
    {
        public Pawn pawn;
        public Job job;
        public List<Toil> toils = new List<Toil>();
        public int curToilIndex = -1;
        public int ticksLeftThisToil;
        public bool ended;

        public Toil CurToil => curToilIndex >= 0 && curToilIndex < toils.Count ? toils[curToilIndex] : null;

        public abstract IEnumerable<Toil> MakeNewToils();
        public virtual bool TryMakePreToilReservations(bool errorOnFailed) => true;

        public void SetupToils()
        {
            toils = MakeNewToils().ToList();
            foreach (var toil in toils) toil.actor = pawn;
        }

        public void ReadyForNextToil()
        {
            if (ended) return;
            if (++curToilIndex >= toils.Count)
            {
                EndJobWith(JobCondition.Succeeded);
                return;
            }
            var toil = CurToil;
            ticksLeftThisToil = toil.defaultDuration;
            toil.initAction?.Invoke();
            if (!ended && CurToil == toil && toil.defaultCompleteMode == ToilCompleteMode.Instant) ReadyForNextToil();
        }

        public void DriverTick()
        {
            var toil = CurToil;
            if (ended || toil == null) return;
            toil.tickAction?.Invoke();
            if (ended || CurToil != toil) return;
            if (toil.defaultCompleteMode == ToilCompleteMode.Delay && --ticksLeftThisToil <= 0 ||
                toil.defaultCompleteMode == ToilCompleteMode.PatherArrival && !pawn.pather.Moving) ReadyForNextToil();
        }

        public void EndJobWith(JobCondition condition)
        {
            if (!ended && pawn.jobs.curDriver == this) pawn.jobs.EndCurrentJob(condition);
        }
    }

    public partial class JobDriver_Wait : JobDriver
    {
        public override IEnumerable<Toil> MakeNewToils()
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = () =>
            {
                pawn.pather.StopDead();
                CheckForAutoAttack();
            };
            toil.tickAction = CheckForAutoAttack;
            toil.defaultCompleteMode = ToilCompleteMode.Never;
            yield return toil;
        }

        // A drafted or hostile waiting pawn hits the first adjacent hostile pawn it can reach.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckForAutoAttack()
        {
            if (!pawn.Spawned || pawn.Downed || pawn.stances.FullBodyBusy || pawn.Faction == null) return;
            // Only adjacent pawns are struck in melee here, whereas the game's check also starts
            // ranged attacks on targets within weapon range.
            var target = pawn.Map.listerThings.AllThings.OfType<Pawn>().FirstOrDefault(p => p != pawn && !p.Dead && !p.Downed && pawn.Faction.HostileTo(p.Faction) &&
                ReachabilityImmediate.CanReachImmediate(pawn.Position, p, pawn.Map, PathEndMode.Touch, pawn));
            if (target != null) pawn.meleeVerbs.TryMeleeAttack(target);
        }
    }

    public partial class JobDriver_Goto : JobDriver
    {
        public override IEnumerable<Toil> MakeNewToils()
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = () => pawn.pather.StartPath(job.targetA, PathEndMode.OnCell);
            toil.defaultCompleteMode = ToilCompleteMode.PatherArrival;
            yield return toil;
        }
    }

    // Closes in on targetA and swings whenever the pawn is free, up to job.maxNumMeleeAttacks swings.
    public partial class JobDriver_AttackMelee : JobDriver
    {
        public int numMeleeAttacksMade;

        public override IEnumerable<Toil> MakeNewToils()
        {
            var toil = ToilMaker.MakeToil();
            toil.tickAction = () =>
            {
                var target = job.targetA.Thing;
                if (target == null || !target.Spawned || target is Pawn p && (p.Dead || p.Downed))
                {
                    EndJobWith(JobCondition.Succeeded);
                    return;
                }
                if (!ReachabilityImmediate.CanReachImmediate(pawn.Position, target, pawn.Map, PathEndMode.Touch, pawn))
                {
                    if (!pawn.pather.Moving) pawn.pather.StartPath(target, PathEndMode.Touch);
                    return;
                }
                if (pawn.meleeVerbs.TryMeleeAttack(target, job.verbToUse) && ++numMeleeAttacksMade >= job.maxNumMeleeAttacks) EndJobWith(JobCondition.Succeeded);
            };
            toil.defaultCompleteMode = ToilCompleteMode.Never;
            yield return toil;
        }
    }

    public partial class Pawn_JobTracker
    {
        public Pawn pawn;
        public Job curJob;
        public JobDriver curDriver;

        public Pawn_JobTracker(Pawn newPawn) { pawn = newPawn; }

        /// <summary>
        /// Only newJob and lastJobEndCondition are used here, whereas the game also honours
        /// resumeCurJobAfterwards by queueing the interrupted job and applies the other arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartJob(Job newJob, JobCondition lastJobEndCondition = JobCondition.None, ThinkNode jobGiver = null, bool resumeCurJobAfterwards = false,
            bool cancelBusyStances = true, ThinkTreeDef thinkTree = null, JobTag? tag = null)
        {
            if (curJob != null) EndCurrentJob(lastJobEndCondition == JobCondition.None ? JobCondition.InterruptForced : lastJobEndCondition);
            if (newJob == null) return;
            curJob = newJob;
            curDriver = newJob.MakeDriver(pawn);
            if (!curDriver.TryMakePreToilReservations(true))
            {
                EndCurrentJob(JobCondition.Incompletable);
                return;
            }
            curDriver.SetupToils();
            curDriver.ReadyForNextToil();
        }

        /// <summary>
        /// startNewJob and canReturnToPool are ignored, so the pawn is left with no job at all,
        /// unlike the game, which then finds and starts a new job from the pawn's think tree when
        /// startNewJob is true.
        /// </summary>
        public void EndCurrentJob(JobCondition condition, bool startNewJob = true, bool canReturnToPool = true)
        {
            if (curDriver != null) curDriver.ended = true;
            curJob = null;
            curDriver = null;
            pawn.pather.StopDead();
        }

        public void StopAll(bool ifLayingKeepLaying = false, bool canReturnToPool = true) => EndCurrentJob(JobCondition.InterruptForced, false);

        public void JobTrackerTick()
        {
            if (!pawn.stances.stunner.Stunned) curDriver?.DriverTick();
        }
    }

    // Moves one cell a tick straight toward the destination until the end mode is met (no obstacles).
    public partial class Pawn_PathFollower
    {
        public Pawn pawn;
        public LocalTargetInfo destination;
        public PathEndMode peMode;
        private bool moving;

        public Pawn_PathFollower(Pawn newPawn) { pawn = newPawn; }

        public bool Moving => moving;

        public void StartPath(LocalTargetInfo dest, PathEndMode peMode)
        {
            destination = dest;
            this.peMode = peMode;
            moving = true;
        }

        public void StopDead() => moving = false;

        /// <summary>
        /// The pawn advances one cell every tick whatever its move speed, unlike the game, where
        /// each cell costs a number of ticks set by speed and terrain.
        /// </summary>
        public void PatherTick()
        {
            if (!moving || pawn.stances.FullBodyBusy) return;
            if (!destination.IsValid || ReachabilityImmediate.CanReachImmediate(pawn.Position, destination, pawn.Map, peMode, pawn))
            {
                moving = false;
                return;
            }
            IntVec3 c = destination.Cell, p = pawn.Position;
            pawn.Position = new IntVec3(p.x + Math.Sign(c.x - p.x), p.y, p.z + Math.Sign(c.z - p.z));
        }
    }

    public static partial class ReachabilityImmediate
    {
        /// <summary>
        /// Every end mode other than OnCell counts the target cell and its eight neighbours,
        /// ignoring the thing's size, its interaction cell and walls at corners, all of which the
        /// game checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanReachImmediate(IntVec3 start, LocalTargetInfo target, Map map, PathEndMode peMode, Pawn pawn)
        {
            if (!target.IsValid || target.HasThing && target.Thing.Map != map) return false;
            IntVec3 c = target.Cell;
            int dx = Math.Abs(start.x - c.x), dz = Math.Abs(start.z - c.z);
            return peMode == PathEndMode.OnCell ? dx == 0 && dz == 0 : dx <= 1 && dz <= 1;
        }
    }

    public static partial class AttackTargetFinder
    {
        /// <summary>
        /// No line of sight is traced here, unlike the game, so walls between seer and target never
        /// block sight in this stub.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanSee(Thing seer, Thing target, Func<IntVec3, bool> validator = null) =>
            seer.Spawned && target.Spawned && seer.Map == target.Map && !(target is Pawn p && p.IsInvisible()) && (validator == null || validator(target.Position));
    }

    public abstract partial class ThinkNode { }

    public partial class MentalState
    {
        public Pawn pawn;
        public MentalStateDef def;
        public int age;
        public int forceRecoverAfterTicks = -1;

        public virtual void MentalStateTick()
        {
            if (++age >= forceRecoverAfterTicks && forceRecoverAfterTicks >= 0) RecoverFromState();
        }

        public void RecoverFromState()
        {
            if (pawn.mindState.mentalStateHandler.CurState == this) pawn.mindState.mentalStateHandler.CurState = null;
        }
    }

    public partial class MentalStateHandler
    {
        public Pawn pawn;
        public MentalState CurState;

        public MentalStateHandler(Pawn pawn) { this.pawn = pawn; }

        public bool InMentalState => CurState != null;

        // A dead or downed pawn, or one already in this state, does not start it; another state is replaced.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryStartMentalState(MentalStateDef stateDef, string reason = null, bool forceWake = false, bool causedByMood = false, Pawn otherPawn = null,
            bool transitionSilently = false, bool causedByDamage = false, bool causedByPsycast = false)
        {
            if (pawn.Dead || pawn.Downed || CurState?.def == stateDef) return false;
            var state = (MentalState)Activator.CreateInstance(stateDef.stateClass);
            state.pawn = pawn;
            state.def = stateDef;
            CurState = state;
            return true;
        }

        public void MentalStateHandlerTick() => CurState?.MentalStateTick();
    }

    public partial class Pawn_MindState
    {
        public Pawn pawn;
        public MentalStateHandler mentalStateHandler;

        public Pawn_MindState(Pawn pawn)
        {
            this.pawn = pawn;
            mentalStateHandler = new MentalStateHandler(pawn);
        }

        public void MindStateTick() => mentalStateHandler.MentalStateHandlerTick();
    }
}

namespace Verse.AI.Group
{
    public partial class Lord : ILoadReferenceable
    {
        public int loadID;
        public Faction faction;
        public Map Map;
        public LordJob curJob;
        public LordToil curLordToil;
        public StateGraph graph;
        public List<Pawn> ownedPawns = new List<Pawn>();
        public int ticksInToil;

        public void AddPawn(Pawn p)
        {
            if (ownedPawns.Contains(p)) return;
            p.GetLord()?.ownedPawns.Remove(p);
            ownedPawns.Add(p);
            curLordToil?.UpdateAllDuties();
        }

        public void GotoToil(LordToil newToil)
        {
            newToil.lord = this;
            curLordToil = newToil;
            ticksInToil = 0;
            newToil.UpdateAllDuties();
        }

        /// <summary>
        /// The game also tests the graph's transitions each tick to move between toils; here a lord
        /// stays in the toil it entered first.
        /// </summary>
        public void LordTick()
        {
            curLordToil?.LordToilTick();
            ticksInToil++;
        }

        public string GetUniqueLoadID() => "Lord_" + loadID;
    }

    public abstract partial class LordJob
    {
        public Lord lord;
        public abstract StateGraph CreateGraph();
    }

    public abstract partial class LordToil
    {
        public Lord lord;
        public virtual void UpdateAllDuties() { }
        public virtual void LordToilTick() { }
    }

    public partial class StateGraph
    {
        public List<LordToil> lordToils = new List<LordToil>();
        public LordToil StartingToil => lordToils.FirstOrDefault();
        public void AddToil(LordToil toil) => lordToils.Add(toil);
    }

    public partial class LordManager
    {
        public List<Lord> lords = new List<Lord>();
        public Lord LordOf(Pawn p) => lords.FirstOrDefault(l => l.ownedPawns.Contains(p));
        public void LordManagerTick()
        {
            foreach (var lord in lords.ToList()) lord.LordTick();
        }
    }

    public static partial class LordMaker
    {
        /// <summary>
        /// A static counter that restarts at 1 in each process and is never saved, unlike the game,
        /// which draws lord ids from the unique id manager stored with the save.
        /// </summary>
        private static int nextID = 1;

        public static Lord MakeNewLord(Faction faction, LordJob lordJob, Map map, IEnumerable<Pawn> startingPawns = null)
        {
            var lord = new Lord { loadID = nextID++, faction = faction, Map = map, curJob = lordJob };
            lordJob.lord = lord;
            map.lordManager.lords.Add(lord);
            lord.graph = lordJob.CreateGraph();
            foreach (var p in startingPawns ?? Enumerable.Empty<Pawn>()) lord.AddPawn(p);
            if (lord.graph?.StartingToil != null) lord.GotoToil(lord.graph.StartingToil);
            return lord;
        }
    }

    public static partial class LordUtility
    {
        public static Lord GetLord(this Pawn p) => p.MapHeld?.lordManager.LordOf(p);
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static partial class JobDefOf
    {
        public static JobDef Wait_Combat, Goto, Wait_MaintainPosture, AttackMelee;
    }

    public partial class Pawn_DraftController
    {
        public Pawn pawn;
        private bool draftedInt;

        public Pawn_DraftController(Pawn pawn) { this.pawn = pawn; }

        // Drafting ends the current job and starts Wait_Combat; undrafting ends it.
        public bool Drafted
        {
            get => draftedInt;
            set
            {
                if (value == draftedInt) return;
                draftedInt = value;
                pawn.jobs.StopAll();
                if (value) pawn.jobs.StartJob(JobMaker.MakeJob(JobDefOf.Wait_Combat));
            }
        }
    }

    public partial class HediffComp_Invisibility : HediffComp { }

    public static partial class PawnUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInvisible(this Pawn pawn) => pawn.health.hediffSet.hediffs.Any(h => h.TryGetComp<HediffComp_Invisibility>() != null);
    }
}
