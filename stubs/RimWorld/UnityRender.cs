// Stand-in for the Unity engine's drawing types (shaders, materials, colour math): not the real engine.
namespace UnityEngine
{
    public partial class Shader : Object { }

    public partial class Material
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// This stub copies only the shader and colour, while Unity's copy constructor copies all
        /// of the source material's properties.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; }
    }

    public partial struct Color
    {
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
    }

    public partial struct Vector3
    {
        public static Vector3 operator *(float f, Vector3 a) => a * f;
    }

    public partial struct Vector2
    {
        public static Vector2 one => new Vector2(1, 1);
    }

    public static partial class Mathf
    {
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    }
}
