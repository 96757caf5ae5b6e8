// Stand-in for the game's reading-related pieces (float menus on things, ordered jobs, reservations, carrying, goto/wait toils) and research availability: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class FloatMenuOption
    {
        public FloatMenuOption(string label, Action action)
        {
            Label = label;
            this.action = action;
        }
    }

    public partial class Thing
    {
        public virtual IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn) => Enumerable.Empty<FloatMenuOption>();
    }

    public partial class ThingWithComps
    {
        public override IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn) => comps.SelectMany(c => c.CompFloatMenuOptions(selPawn)).ToList();
    }

    public partial class ThingComp
    {
        public virtual IEnumerable<FloatMenuOption> CompFloatMenuOptions(Pawn selPawn) => Enumerable.Empty<FloatMenuOption>();
    }

    public partial class ThingDef
    {
        public bool hasInteractionCell;
    }

    public partial class ResearchProjectDef
    {
        /// <summary>
        /// Always true in this stub, whereas the game requires the prerequisites to be finished and
        /// the project itself not done yet.
        /// </summary>
        public bool CanStartNow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => true;
        }
    }

    // What a pawn holds in its hands: a picked-up thing leaves the map.
    public partial class Pawn_CarryTracker
    {
        public Pawn pawn;
        private Thing carried;
        public Thing CarriedThing => carried != null && !carried.Destroyed ? carried : null;
        public Pawn_CarryTracker(Pawn pawn) { this.pawn = pawn; }

        public bool TryStartCarry(Thing item)
        {
            if (CarriedThing != null) return false;
            if (item.Spawned) item.DeSpawn();
            carried = item;
            return true;
        }
    }

    public partial class Pawn
    {
        private Pawn_CarryTracker carryTrackerInt;
        public Pawn_CarryTracker carryTracker { get => carryTrackerInt ??= new Pawn_CarryTracker(this); set => carryTrackerInt = value; }
    }

    public partial class Map
    {
        private ReservationManager reservationManagerInt;
        public ReservationManager reservationManager => reservationManagerInt ??= new ReservationManager();
    }
}

namespace Verse.AI
{
    public partial class ReservationLayerDef : Def { }

    // A reservation holds while its claimant is still doing the job it was made for.
    public partial class ReservationManager
    {
        public List<(Pawn claimant, LocalTargetInfo target, Job job)> reservations = new List<(Pawn, LocalTargetInfo, Job)>();

        public bool CanReserve(Pawn claimant, LocalTargetInfo target, int maxPawns = 1) =>
            reservations.Count(r => r.claimant != claimant && r.claimant.CurJob == r.job && r.target.Thing == target.Thing && r.target.Cell == target.Cell) < maxPawns;

        public bool Reserve(Pawn claimant, Job job, LocalTargetInfo target, int maxPawns = 1)
        {
            if (!CanReserve(claimant, target, maxPawns)) return false;
            reservations.Add((claimant, target, job));
            return true;
        }
    }

    public static partial class ReservationUtility
    {
        public static bool Reserve(this Pawn p, LocalTargetInfo target, Job job, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool errorOnFailed = true) =>
            p.Map.reservationManager.Reserve(p, job, target, maxPawns);
    }

    public partial class Pawn_JobTracker
    {
        /// <summary>
        /// The tag and requestQueueing are ignored, so the job always starts at once by forced
        /// interruption; the game can queue an ordered job instead and marks it as forced by the
        /// player.
        /// </summary>
        public bool TryTakeOrderedJob(Job job, JobTag? tag = JobTag.Misc, bool requestQueueing = false)
        {
            StartJob(job, JobCondition.InterruptForced);
            return curJob == job;
        }
    }

    public abstract partial class JobDriver
    {
        public LocalTargetInfo TargetA => job.targetA;
    }

    public static partial class Toils_Goto
    {
        public static Toil GotoThing(TargetIndex ind, PathEndMode peMode)
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = () => toil.actor.pather.StartPath(toil.actor.CurJob.GetTarget(ind), peMode);
            toil.defaultCompleteMode = ToilCompleteMode.PatherArrival;
            return toil;
        }
    }

    public static partial class Toils_Haul
    {
        public static Toil StartCarryThing(TargetIndex haulableInd, bool putRemainderInQueue = false, bool subtractNumTakenFromJobCount = false, bool failIfStackCountLessThanJobCount = false, bool reserve = true)
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = () => toil.actor.carryTracker.TryStartCarry(toil.actor.CurJob.GetTarget(haulableInd).Thing);
            return toil;
        }
    }

    public static partial class Toils_General
    {
        /// <summary>
        /// The face argument is ignored and the pawn only stops; the game's wait toil keeps the
        /// actor turned toward that target.
        /// </summary>
        public static Toil Wait(int ticks, TargetIndex face = TargetIndex.None)
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = () => toil.actor.pather.StopDead();
            toil.defaultCompleteMode = ToilCompleteMode.Delay;
            toil.defaultDuration = ticks;
            return toil;
        }

        public static Toil Do(Action action)
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = action;
            return toil;
        }
    }

    public static partial class ToilEffects
    {
        /// <summary>
        /// Returns the toil unchanged, so no progress bar is shown; the game attaches a progress
        /// bar effect to the toil.
        /// </summary>
        public static Toil WithProgressBarToilDelay(this Toil toil, TargetIndex ind, bool interpolateBetweenActorAndTarget = false, float offsetZ = -0.5f) => toil;
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class FloatMenuMakerMap
    {
        // The pawn's orders (work a drafted pawn may do, or the undrafted orders), then the options of every thing on the clicked cell.
        public static List<FloatMenuOption> ChoicesAtFor(Vector3 clickPos, Pawn pawn, bool suppressAutoTakeableGoto = false)
        {
            var opts = new List<FloatMenuOption>();
            if (pawn.Drafted) AddJobGiverWorkOrders(clickPos, pawn, opts, true);
            else AddUndraftedOrders(clickPos, pawn, opts);
            foreach (var thing in clickPos.ToIntVec3().GetThingList(pawn.Map).ToList()) opts.AddRange(thing.GetFloatMenuOptions(pawn));
            return opts;
        }
    }

    public static partial class StatDefOf
    {
        public static StatDef PsychicSensitivity, MechBandwidth;
    }

    public partial class Pawn_MechanitorTracker
    {
        public int TotalBandwidth => Mathf.RoundToInt(pawn.GetStatValue(StatDefOf.MechBandwidth));
    }
}
