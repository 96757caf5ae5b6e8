// Stand-in for game base types and hooks that the framework replacement uses: not the real game.
using System.Collections.Generic;

namespace RimWorld
{
    public abstract partial class ITab { }
}

namespace Verse
{
    public partial class ThingComp
    {
        public virtual void Notify_Killed(Map prevMap, DamageInfo? dinfo = null) { }
    }

    public static partial class GenCollection
    {
        public static V TryGetValue<K, V>(this Dictionary<K, V> dict, K key, V fallback = default) => dict.TryGetValue(key, out var v) ? v : fallback;
    }
}
