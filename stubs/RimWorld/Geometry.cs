// Stand-in for the game's geometry and ranges (computed for real): not the real game.
using System;

namespace Verse
{
    public struct IntVec3 : IEquatable<IntVec3>
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static IntVec3 Invalid => new IntVec3(-1000, -1000, -1000);
        public static IntVec3 Zero => new IntVec3(0, 0, 0);
        public bool IsValid => y >= 0;
        public bool Equals(IntVec3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is IntVec3 v && Equals(v);
        public override int GetHashCode() => (x * 397) ^ (z * 7919) ^ y;
        public static bool operator ==(IntVec3 a, IntVec3 b) => a.Equals(b);
        public static bool operator !=(IntVec3 a, IntVec3 b) => !a.Equals(b);
        public static IntVec3 operator +(IntVec3 a, IntVec3 b) => new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static IntVec3 operator -(IntVec3 a, IntVec3 b) => new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public struct IntRange
    {
        public int min, max;
        public IntRange(int min, int max) { this.min = min; this.max = max; }
        public override string ToString() => min + "~" + max;
    }

    public struct FloatRange
    {
        public float min, max;
        public FloatRange(float min, float max) { this.min = min; this.max = max; }
        public override string ToString() => min.ToString(System.Globalization.CultureInfo.InvariantCulture) + "~" + max.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
