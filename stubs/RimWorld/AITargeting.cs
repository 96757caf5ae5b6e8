// Stand-in for the game's AI target searches (cones and lines of cells, breach targets, attack targets, guns, cast positions): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace UnityEngine
{
    public partial struct Vector3
    {
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        // The angle from one vector to the other in degrees, negative when turning clockwise about the axis.
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            float cx = from.y * to.z - from.z * to.y, cy = from.z * to.x - from.x * to.z, cz = from.x * to.y - from.y * to.x;
            float dot = from.x * to.x + from.y * to.y + from.z * to.z, cross = (float)Math.Sqrt(cx * cx + cy * cy + cz * cz);
            float angle = (float)(Math.Atan2(cross, dot) * 180.0 / Math.PI);
            return cx * axis.x + cy * axis.y + cz * axis.z < 0f ? -angle : angle;
        }
    }

    public static partial class Mathf
    {
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Asin(float f) => (float)Math.Asin(f);
        public static float Abs(float f) => Math.Abs(f);

        public static float DeltaAngle(float current, float target)
        {
            float d = ((target - current) % 360f + 360f) % 360f;
            return d > 180f ? d - 360f : d;
        }
    }
}

namespace Verse
{
    public static partial class Vector3Utility
    {
        public static Vector3 Yto0(this Vector3 v) => new Vector3(v.x, 0f, v.z);
    }

    public static partial class GenGrid
    {
        public static IntVec3 ClampInsideMap(this IntVec3 c, Map map) =>
            new IntVec3(Math.Max(0, Math.Min(c.x, map.Size.x - 1)), c.y, Math.Max(0, Math.Min(c.z, map.Size.z - 1)));
    }

    public static partial class GridsUtility
    {
        public static bool Filled(this IntVec3 c, Map map) => c.GetEdifice(map)?.def.passability == Traversability.Impassable;
    }

    public static partial class GenRadial
    {
        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float minRadius, float maxRadius) =>
            RadialCellsAround(center, maxRadius, true).Where(c => (c - center).LengthHorizontal >= minRadius);
    }

    public static partial class GenSight
    {
        // The start cell is never checked here, so skipFirstCell changes nothing.
        public static bool LineOfSight(IntVec3 start, IntVec3 end, Map map, bool skipFirstCell = false, Func<IntVec3, bool> validator = null, int halfXOffset = 0, int halfZOffset = 0) =>
            LineOfSight(start, end, map, CellRect.SingleCell(start), CellRect.SingleCell(end), validator);

        public static List<IntVec3> BresenhamCellsBetween(IntVec3 a, IntVec3 b)
        {
            var cells = new List<IntVec3> { a };
            int dx = Math.Abs(b.x - a.x), dz = Math.Abs(b.z - a.z), sx = b.x > a.x ? 1 : -1, sz = b.z > a.z ? 1 : -1, err = dx - dz;
            var c = a;
            while (c.x != b.x || c.z != b.z)
            {
                int e2 = 2 * err;
                if (e2 > -dz) { err -= dz; c.x += sx; }
                if (e2 < dx) { err += dx; c.z += sz; }
                cells.Add(c);
            }
            return cells;
        }
    }

    public static partial class GenAdjFast
    {
        public static List<IntVec3> AdjacentCells8Way(IntVec3 root)
        {
            var cells = new List<IntVec3>();
            for (int x = -1; x <= 1; x++)
                for (int z = -1; z <= 1; z++)
                    if (x != 0 || z != 0) cells.Add(new IntVec3(root.x + x, root.y, root.z + z));
            return cells;
        }
    }

    public enum ThingRequestGroup { Undefined, BuildingArtificial, FilthSlag }

    public partial class ListerThings
    {
        /// <summary>
        /// Every group but BuildingArtificial gives an empty list in this stub, whereas the game
        /// lists the things that belong to the group asked for.
        /// </summary>
        public List<Thing> ThingsInGroup(ThingRequestGroup group) =>
            group == ThingRequestGroup.BuildingArtificial ? AllThings.Where(t => t is Building && t.def.building?.isNaturalRock != true).ToList() : new List<Thing>();
    }

    public partial class VerbProperties
    {
        public float range;
        public bool isPrimary = true;
    }

    public partial class ProjectileProperties
    {
        public bool ai_IsIncendiary;
    }

    public abstract partial class Verb
    {
        public bool IsIncendiary_Ranged() => verbProps.defaultProjectile?.projectile?.ai_IsIncendiary == true;
    }

    // Fires the projectile at once at the target, then the shooter cools down.
    public partial class Verb_Shoot : Verb
    {
        /// <summary>
        /// No hit chance is rolled in this stub: the projectile always flies to the target's own
        /// cell, unlike the game, where a shot can miss and land elsewhere.
        /// </summary>
        public override bool TryCastShot()
        {
            if (!caster.Spawned || !currentTarget.IsValid) return false;
            var projectile = (Projectile)GenSpawn.Spawn(verbProps.defaultProjectile, caster.Position, caster.Map);
            projectile.Launch(caster, currentTarget, currentTarget, ProjectileHitFlags.IntendedTarget);
            CasterPawn?.stances.SetStance(new Stance_Cooldown((int)(verbProps.defaultCooldownTime * 60f), currentTarget, this));
            return true;
        }
    }

    // The weapon's verbs, made from its def, cast by the pawn that holds it.
    public partial class CompEquippable : ThingComp
    {
        private List<Verb> verbs;

        public List<Verb> AllVerbs => verbs ??= parent.def.verbs.Select(p =>
        {
            var v = (Verb)Activator.CreateInstance(p.verbClass);
            v.verbProps = p;
            return v;
        }).ToList();

        public Verb PrimaryVerb => AllVerbs.FirstOrDefault(v => v.verbProps.isPrimary);
    }

    public partial class Pawn
    {
        // The primary weapon's verb, else the melee verb.
        public Verb TryGetAttackVerb(Thing target, bool allowManualCastWeapons = false, bool allowTurrets = false)
        {
            var verb = equipment?.Primary?.GetComp<CompEquippable>()?.PrimaryVerb ?? meleeVerbs.TryGetMeleeVerb(target);
            verb.caster = this;
            return verb;
        }
    }
}

namespace Verse.AI
{
    [Flags]
    public enum TargetScanFlags
    {
        None = 0, NeedLOSToPawns = 1, NeedLOSToNonPawns = 2, NeedReachableIfCantHitFromMyPos = 4, NeedNonBurning = 8, NeedThreat = 16, NeedAutoTargetable = 32
    }

    public partial class Pawn_MindState
    {
        public Thing enemyTarget;
    }

    public static partial class AttackTargetFinder
    {
        // The nearest hostile within the distances (and the locus radius) that the flags and validator allow.
        // Threats are standing pawns and turrets; paths are free here, so every target is reachable.
        public static Thing BestAttackTarget(Pawn searcher, TargetScanFlags flags, Predicate<Thing> validator = null, float minDist = 0f, float maxDist = 9999f,
            IntVec3 locus = default, float maxTravelRadiusFromLocus = float.MaxValue)
        {
            // The NeedReachableIfCantHitFromMyPos and NeedAutoTargetable flags are never checked
            // here, though the game filters targets by them.
            bool Has(TargetScanFlags f) => (flags & f) != 0;
            return searcher.Map.listerThings.AllThings.Where(t =>
            {
                if (!t.Spawned || !t.HostileTo(searcher)) return false;
                if (t is Pawn p ? p.Dead || p.Downed : Has(TargetScanFlags.NeedThreat) && !(t is Building_Turret)) return false;
                float dist = t.Position.DistanceTo(searcher.Position);
                if (dist < minDist || dist > maxDist) return false;
                if (locus.IsValid && maxTravelRadiusFromLocus < 9999f && t.Position.DistanceTo(locus) > maxTravelRadiusFromLocus) return false;
                if (Has(t is Pawn ? TargetScanFlags.NeedLOSToPawns : TargetScanFlags.NeedLOSToNonPawns) && !GenSight.LineOfSight(searcher.Position, t.Position, t.Map)) return false;
                if (Has(TargetScanFlags.NeedNonBurning) && t.TryGetComp<CompAttachBase>()?.HasAttachment(ThingDefOf.Fire) == true) return false;
                return validator == null || validator(t);
            }).OrderBy(t => t.Position.DistanceTo(searcher.Position)).FirstOrDefault();
        }
    }

    public partial struct CastPositionRequest
    {
        public Pawn caster;
        public Thing target;
        public Verb verb;
        public float maxRangeFromTarget;
        public bool wantCoverFromTarget;
    }

    public static partial class CastPositionFinder
    {
        // The free standable cell nearest the caster within range of the target and in its line of sight;
        // when cover is wanted, cells with a filled neighbour on the target's side come first.
        public static bool TryFindCastPosition(CastPositionRequest newReq, out IntVec3 dest)
        {
            var req = newReq;
            var map = req.caster.Map;
            var t = req.target.Position;
            bool Cover(IntVec3 c) => GenAdjFast.AdjacentCells8Way(c).Any(a => a.InBounds(map) && a.Filled(map) && a.DistanceTo(t) < c.DistanceTo(t));
            dest = GenRadial.RadialCellsAround(t, Math.Min(req.maxRangeFromTarget, 50f), true)
                .Where(c => c.Walkable(map) && !c.GetThingList(map).Any(x => x is Pawn && x != req.caster) && GenSight.LineOfSight(c, t, map))
                .OrderBy(c => req.wantCoverFromTarget && Cover(c) ? 0 : 1).ThenBy(c => c.DistanceTo(req.caster.Position)).DefaultIfEmpty(IntVec3.Invalid).First();
            return dest.IsValid;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class BreachingUtility
    {
        // Walls and other movement-blocking buildings, and doors, stand in the way of an assault.
        public static bool ShouldBreachBuilding(this Thing thing) => thing is Building && (thing.def.passability == Traversability.Impassable || thing is Building_Door);
    }
}
