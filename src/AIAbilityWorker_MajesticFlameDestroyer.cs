/*
 * Lets the AI fire a cone-shaped attack only when some hostile within the ability's effect radius
 * can be hit without the cone touching a pawn that has a faction and is not hostile to the caster.
 * CanActivate walks the hostile targets in random order and asks AffectedCells for each one's
 * cone. AffectedCells fills the shared tmpCells buffer, so each result must be used before the
 * next call. Priority is fixed at 9.
 */
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class AIAbilityWorker_MajesticFlameDestroyer : AIAbilityWorker
    {
        /// <summary>
        /// Scratch buffer that every AffectedCells call clears and refills; the early return in
        /// AffectedCells hands back this list itself.
        /// </summary>
        private List<IntVec3> tmpCells = new List<IntVec3>();

        public override float Priority(Ability ability)
        {
            return 9f;
        }

        public override bool CanActivate(Ability ability, out TargetData targetData)
        {
            if (base.CanActivate(ability, out targetData))
            {
                foreach (Thing item in ability.GetHostileTargets().InRandomOrder())
                {
                    // The first in-range target whose cone has no caster-friendly pawn wins. Pawns
                    // with no faction and the caster itself never block.
                    if (item.Position.DistanceTo(ability.pawn.Position) <= ability.AbilityTier.effectRadius && !AffectedCells(ability, item).Any((IntVec3 cell) => cell.GetThingList(ability.pawn.Map).OfType<Pawn>().Where((Pawn x) => x != ability.pawn && x.Faction != null && !GenHostility.HostileTo(ability.pawn, x)).Any()))
                    {
                        targetData = new TargetData(null, item);
                        return true;
                    }
                }
            }
            return false;
        }

        private List<IntVec3> AffectedCells(Ability ability, LocalTargetInfo target)
        {
            tmpCells.Clear();
            UnityEngine.Vector3 origin = ability.pawn.Position.ToVector3Shifted().Yto0();
            IntVec3 cell = target.Cell.ClampInsideMap(ability.pawn.Map);
            // A target on the caster's own cell gives no direction, so the list is empty and the
            // ally check passes.
            if (ability.pawn.Position == cell)
            {
                return tmpCells;
            }
            // The direction is normalised and the end point pushed out to the full effect radius.
            // Example: caster (10,10), target (13,14), length 5, direction (0.6, 0.8); with radius
            // 10 the end point becomes (16,18).
            float length = (cell - ability.pawn.Position).LengthHorizontal;
            float dirX = (cell.x - ability.pawn.Position.x) / length;
            float dirZ = (cell.z - ability.pawn.Position.z) / length;
            cell.x = UnityEngine.Mathf.RoundToInt(ability.pawn.Position.x + dirX * ability.AbilityTier.effectRadius);
            cell.z = UnityEngine.Mathf.RoundToInt(ability.pawn.Position.z + dirZ * ability.AbilityTier.effectRadius);
            float axisAngle = UnityEngine.Vector3.SignedAngle(cell.ToVector3Shifted().Yto0() - origin, UnityEngine.Vector3.right, UnityEngine.Vector3.up);
            float halfWidth = 1.5f;
            // Half-angle of the cone, in degrees, chosen so the cone is 1.5 cells wide on each
            // side at the end point. Example: length 10 gives sideLength of about 10.11 and a half-angle
            // of about 8.5 degrees.
            float sideLength = UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Pow((cell - ability.pawn.Position).LengthHorizontal, 2f) + UnityEngine.Mathf.Pow(halfWidth, 2f));
            float halfAngle = 57.29578f * UnityEngine.Mathf.Asin(halfWidth / sideLength);
            // Drops cells that are off the map, the caster's own cell, filled, beyond the radius,
            // or out of the caster's line of sight.
            bool CanUseCell(IntVec3 candidate)
            {
                if (!candidate.InBounds(ability.pawn.Map))
                {
                    return false;
                }
                if (candidate == ability.pawn.Position)
                {
                    return false;
                }
                if (candidate.Filled(ability.pawn.Map))
                {
                    return false;
                }
                if (!candidate.InHorDistOf(ability.pawn.Position, ability.AbilityTier.effectRadius))
                {
                    return false;
                }
                return GenSight.LineOfSight(ability.pawn.Position, candidate, ability.pawn.Map, skipFirstCell: true);
            }
            // Scans every cell in the radius and keeps those whose bearing is within the
            // half-angle of the axis. DeltaAngle wraps, so bearings on either side of ±180 still
            // compare correctly.
            int radialCellCount = GenRadial.NumCellsInRadius(ability.AbilityTier.effectRadius);
            for (int i = 0; i < radialCellCount; i++)
            {
                IntVec3 radialCell = ability.pawn.Position + GenRadial.RadialPattern[i];
                if (CanUseCell(radialCell) && UnityEngine.Mathf.Abs(UnityEngine.Mathf.DeltaAngle(UnityEngine.Vector3.SignedAngle(radialCell.ToVector3Shifted().Yto0() - origin, UnityEngine.Vector3.right, UnityEngine.Vector3.up), axisAngle)) <= halfAngle)
                {
                    tmpCells.Add(radialCell);
                }
            }
            // The straight line to the end point adds axis cells that the narrow angle test can
            // miss near the caster.
            List<IntVec3> lineCells = GenSight.BresenhamCellsBetween(ability.pawn.Position, cell);
            for (int j = 0; j < lineCells.Count; j++)
            {
                IntVec3 lineCell = lineCells[j];
                if (!tmpCells.Contains(lineCell) && CanUseCell(lineCell))
                {
                    tmpCells.Add(lineCell);
                }
            }
            // Loops over a copy because tmpCells grows inside the loop. The eight neighbours skip
            // CanUseCell, which widens the area by one cell on every side.
            foreach (IntVec3 coneCell in tmpCells.ToList())
            {
                foreach (IntVec3 neighbour in GenAdjFast.AdjacentCells8Way(coneCell))
                {
                    tmpCells.Add(neighbour);
                }
            }
            // Overlapping neighbourhoods add the same cell many times, so duplicates are removed
            // here.
            return tmpCells.Distinct().ToList();
        }
    }
}
