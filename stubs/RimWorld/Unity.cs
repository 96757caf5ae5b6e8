// Stand-in for the Unity engine types the mod touches: not the real engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        /// <summary>
        /// Unity writes each component with a fixed number of decimals and ", " between them, while
        /// this stub writes full invariant digits with a bare comma; Vector3 below does the same.
        /// </summary>
        public override string ToString() => "(" + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
    }

    public partial struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public override string ToString() => "(" + string.Join(",", new[] { x, y, z }.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))) + ")";
    }

    public partial struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        /// <summary>
        /// Unity writes a colour as RGBA(...) with three decimals, while this stub writes (r,g,b,a)
        /// with full digits.
        /// </summary>
        public override string ToString() => "(" + string.Join(",", new[] { r, g, b, a }.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))) + ")";
    }

    public partial struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public partial class Object { }

    public partial class Texture : Object { }

    public partial class Texture2D : Texture { }

    public partial class Material : Object { }

    public static partial class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    }
}
