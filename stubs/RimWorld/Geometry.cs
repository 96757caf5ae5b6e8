// Stand-in for the game's geometry, ranges and random numbers (computed for real): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public partial struct IntVec3 : IEquatable<IntVec3>
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static IntVec3 Invalid => new IntVec3(-1000, -1000, -1000);
        public static IntVec3 Zero => new IntVec3(0, 0, 0);
        public bool IsValid => y >= 0;
        public int LengthHorizontalSquared => x * x + z * z;
        public float LengthHorizontal => (float)Math.Sqrt(LengthHorizontalSquared);
        public float DistanceTo(IntVec3 o) => (this - o).LengthHorizontal;
        public bool Equals(IntVec3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is IntVec3 v && Equals(v);
        public override int GetHashCode() => (x * 397) ^ (z * 7919) ^ y;
        public static bool operator ==(IntVec3 a, IntVec3 b) => a.Equals(b);
        public static bool operator !=(IntVec3 a, IntVec3 b) => !a.Equals(b);
        public static IntVec3 operator +(IntVec3 a, IntVec3 b) => new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static IntVec3 operator -(IntVec3 a, IntVec3 b) => new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
        public Vector3 ToVector3Shifted() => new Vector3(x + 0.5f, y, z + 0.5f);
    }

    public partial struct IntVec2
    {
        public int x, z;
        public IntVec2(int x, int z) { this.x = x; this.z = z; }
    }

    public partial struct CellRect
    {
        public int minX, minZ, maxX, maxZ;
        public CellRect(int minX, int minZ, int width, int height)
        {
            this.minX = minX;
            this.minZ = minZ;
            maxX = minX + width - 1;
            maxZ = minZ + height - 1;
        }
        public static CellRect SingleCell(IntVec3 c) => new CellRect(c.x, c.z, 1, 1);
        public static CellRect CenteredOn(IntVec3 center, int width, int height) => new CellRect(center.x - width / 2, center.z - height / 2, width, height);
        public bool Contains(IntVec3 c) => c.x >= minX && c.x <= maxX && c.z >= minZ && c.z <= maxZ;
        public IEnumerable<IntVec3> Cells
        {
            get
            {
                for (int z = minZ; z <= maxZ; z++)
                    for (int x = minX; x <= maxX; x++)
                        yield return new IntVec3(x, 0, z);
            }
        }
        public IEnumerator<IntVec3> GetEnumerator() => Cells.GetEnumerator();
        public IEnumerable<IntVec3> GetEdgeCells(Rot4 dir)
        {
            var r = this;
            int d = dir.AsInt;
            return Cells.Where(c => d == 0 ? c.z == r.maxZ : d == 1 ? c.x == r.maxX : d == 2 ? c.z == r.minZ : c.x == r.minX);
        }
    }

    public partial struct IntRange
    {
        public int min, max;
        public IntRange(int min, int max) { this.min = min; this.max = max; }
        public int RandomInRange => Rand.RangeInclusive(min, max);
        public int Lerped(float t) => min + (int)Math.Round((max - min) * t);
        public override string ToString() => min + "~" + max;
    }

    public partial struct FloatRange
    {
        public float min, max;
        public FloatRange(float min, float max) { this.min = min; this.max = max; }
        public override string ToString() => min.ToString(System.Globalization.CultureInfo.InvariantCulture) + "~" + max.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static partial class Vector3Utility
    {
        public static float AngleFlat(this Vector3 v)
        {
            if (v.x == 0f && v.z == 0f) return 0f;
            float a = (float)(Math.Atan2(v.x, v.z) * 180.0 / Math.PI);
            return a < 0f ? a + 360f : a;
        }
        public static Vector3 RandomHorizontalOffset(float maxDist)
        {
            double a = Rand.Range(0f, 360f) * Math.PI / 180.0, d = Rand.Range(0f, maxDist);
            return new Vector3((float)(Math.Sin(a) * d), 0f, (float)(Math.Cos(a) * d));
        }
    }

    public static partial class IntVec3Utility
    {
        public static IntVec3 ToIntVec3(this Vector3 v) => new IntVec3((int)Math.Floor(v.x), 0, (int)Math.Floor(v.z));
    }

    public static partial class GenAdj
    {
        public static CellRect OccupiedRect(IntVec3 center, Rot4 rot, IntVec2 size)
        {
            // North puts the odd extra cell of an even size on +x and +z; other facings turn that corner with them.
            int r = rot.AsInt;
            int w = r % 2 == 0 ? size.x : size.z, h = r % 2 == 0 ? size.z : size.x;
            bool lowX = r == 2 || r == 3, lowZ = r == 1 || r == 2;
            int minX = center.x - (lowX ? w / 2 : (w - 1) / 2), minZ = center.z - (lowZ ? h / 2 : (h - 1) / 2);
            return new CellRect(minX, minZ, w, h);
        }
    }

    public static partial class GenRadial
    {
        private const int MaxRadius = 50;
        public static readonly IntVec3[] RadialPattern = MakePattern();
        public static readonly IntVec3[] ManualRadialPattern = RadialPattern;

        private static IntVec3[] MakePattern()
        {
            var cells = new List<IntVec3>();
            for (int x = -MaxRadius; x <= MaxRadius; x++)
                for (int z = -MaxRadius; z <= MaxRadius; z++)
                    if (x * x + z * z <= MaxRadius * MaxRadius) cells.Add(new IntVec3(x, 0, z));
            return cells.OrderBy(c => c.LengthHorizontalSquared).ThenBy(c => Math.Atan2(c.x, c.z)).ToArray();
        }

        public static int NumCellsInRadius(float radius)
        {
            // Radii over 50 throw in this stub; the game's pattern reaches a little further and
            // logs an error instead of throwing.
            if (radius > MaxRadius) throw new ArgumentOutOfRangeException(nameof(radius));
            float r2 = radius * radius;
            int n = 0;
            while (n < RadialPattern.Length && RadialPattern[n].LengthHorizontalSquared <= r2) n++;
            return n;
        }

        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float radius, bool useCenter)
        {
            int n = NumCellsInRadius(radius);
            for (int i = useCenter ? 0 : 1; i < n; i++) yield return center + RadialPattern[i];
        }

        public static IEnumerable<Thing> RadialDistinctThingsAround(this IntVec3 center, Map map, float radius, bool useCenter = true)
        {
            var seen = new HashSet<Thing>();
            foreach (var c in RadialCellsAround(center, radius, useCenter))
            {
                if (!c.InBounds(map)) continue;
                foreach (var t in c.GetThingList(map))
                    if (seen.Add(t)) yield return t;
            }
        }
    }

    public static partial class GenSight
    {
        public static bool LineOfSight(IntVec3 start, IntVec3 end, Map map) =>
            LineOfSight(start, end, map, CellRect.SingleCell(start), CellRect.SingleCell(end), null);

        public static bool LineOfSight(IntVec3 start, IntVec3 end, Map map, CellRect startRect, CellRect endRect, Func<IntVec3, bool> validator = null)
        {
            int dx = Math.Abs(end.x - start.x), dz = Math.Abs(end.z - start.z), sx = end.x > start.x ? 1 : -1, sz = end.z > start.z ? 1 : -1, err = dx - dz;
            var c = new IntVec3(start.x, 0, start.z);
            while (c.x != end.x || c.z != end.z)
            {
                int e2 = 2 * err;
                if (e2 > -dz) { err -= dz; c.x += sx; }
                if (e2 < dx) { err += dx; c.z += sz; }
                if ((c.x == end.x && c.z == end.z) || startRect.Contains(c) || endRect.Contains(c)) continue;
                // Only impassable things block sight in this stub; the game asks whether each cell
                // can be seen over, which depends on how full its building is.
                if (!c.InBounds(map) || c.GetThingList(map).Any(t => t.def.passability == Traversability.Impassable)) return false;
                if (validator != null && !validator(c)) return false;
            }
            return true;
        }
    }

    public static partial class Rand
    {
        /// <summary>
        /// Numbers come from System.Random seeded with 0, so a given seed yields other sequences
        /// than the game's own generator.
        /// </summary>
        private static System.Random random = new System.Random(0);
        public static int Seed { set => random = new System.Random(value); }
        public static float Value => (float)random.NextDouble();
        public static bool Chance(float chance) => chance >= 1f || (chance > 0f && Value < chance);
        public static float Range(float min, float max) => max <= min ? min : min + (max - min) * Value;
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static int RangeInclusive(int min, int max) => Range(min, max + 1);
    }

    public static partial class GenCollection
    {
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T> ?? source.ToList();
            return list.Count == 0 ? default : list[Rand.Range(0, list.Count)];
        }
        public static bool TryRandomElement<T>(this IEnumerable<T> source, out T result)
        {
            var list = source as IList<T> ?? source.ToList();
            result = list.Count == 0 ? default : list[Rand.Range(0, list.Count)];
            return list.Count > 0;
        }
        public static T RandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weightSelector)
        {
            var list = source.ToList();
            float roll = Rand.Value * list.Sum(weightSelector);
            foreach (var e in list)
            {
                roll -= weightSelector(e);
                if (roll < 0f) return e;
            }
            return list.LastOrDefault();
        }
    }

    public static partial class GenMath
    {
        public static int RoundRandom(this float f) => (int)Math.Floor(f) + (Rand.Value < f - Math.Floor(f) ? 1 : 0);
    }
}
