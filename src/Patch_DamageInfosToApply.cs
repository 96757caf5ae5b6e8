/*
 * The damage infos of melee hits, so a hit can be told apart as melee.
 */
using System.Collections.Generic;
using Verse;

namespace NarutoMod
{
    public static class Patch_DamageInfosToApply
    {
        public static HashSet<DamageInfo> meleeDamages = new HashSet<DamageInfo>();
    }
}
