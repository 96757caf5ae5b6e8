/*
 * Makes a flee job whenever any other living, non-downed pawn within 50 cells has line of sight to
 * this pawn. Non-player pawns first try to flee to a map exit and leave the map on arrival.
 * Otherwise the pawn flees to a cell away from all the pawns found, and the nearest one is recorded
 * as the danger.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class JobGiver_Flee : ThinkNode_JobGiver
    {
        public override Job TryGiveJob(Pawn pawn)
        {
            // Sorted nearest first, so First() is always the closest pawn found.
            var killers =
                pawn.Map.mapPawns.AllPawnsSpawned.Where(x => x != pawn && !x.Dead && !x.Downed && x.Position.DistanceTo(pawn.Position) < 50 && GenSight.LineOfSight(x.Position, pawn.Position, pawn.Map)).OrderBy(x => x.Position.DistanceTo(pawn.Position)).ToList();
            IntVec3 fleeDestination;
            if (killers.Any())
            {
                if (pawn.Faction != Faction.OfPlayer && CellFinderLoose.GetFleeExitPosition(pawn, 10f, out fleeDestination))
                {
                    Job job = JobMaker.MakeJob(JobDefOf.Flee, fleeDestination, killers.First());
                    // Makes the pawn leave the map once it reaches the exit cell.
                    job.exitMapOnArrival = true;
                    return job;
                }
                return FleeJob(pawn, killers.First(), killers.Cast<Thing>().ToList());
            }

            return null;
        }

        public Job FleeJob(Pawn pawn, Thing danger, List<Thing> dangers)
        {
            Job result = null;
            IntVec3 fleeDest;
            // Keeps the target of a flee job already in progress, so the destination stays the
            // same across repeated think passes.
            if (pawn.CurJob != null && pawn.CurJob.def == JobDefOf.Flee)
            {
                fleeDest = pawn.CurJob.targetA.Cell;
            }
            else
            {
                fleeDest = CellFinderLoose.GetFleeDest(pawn, dangers);
            }
            if (fleeDest == pawn.Position)
            {
                // When no better cell is found, picks a random cell between radius 1 and 15 around
                // the pawn.
                fleeDest = GenRadial.RadialCellsAround(pawn.Position, 1f, 15f).RandomElement<IntVec3>();
            }
            // Gives null, meaning no job, if the destination is still the pawn's own cell.
            if (fleeDest != pawn.Position)
            {
                result = JobMaker.MakeJob(JobDefOf.Flee, fleeDest, danger);
            }
            return result;
        }
    }
}
