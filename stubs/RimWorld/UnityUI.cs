// Stand-in for Unity's immediate-mode GUI types: not the real engine.
namespace UnityEngine
{
    public partial struct Rect
    {
        public float xMax => x + width;
    }

    public static partial class GUI
    {
        public static void DrawTexture(Rect position, Texture image) => Verse.Widgets.Record("Texture", position, null, image);
    }

    public partial class Event { }
}
