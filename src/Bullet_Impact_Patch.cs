/*
 * When a pawn's bullet hits a thing, the pawn's active abilities and hediffs add their ranged
 * on-hit effects to it.
 */
using HarmonyLib;
using Verse;

namespace NarutoMod
{
    // Verse.Bullet
    [HarmonyPatch(typeof(Bullet), "Impact")]
    public static class Bullet_Impact_Patch
    {
        public static void Postfix(Bullet __instance, Thing hitThing)
        {
            if (__instance.launcher is Pawn caster && !hitThing.DestroyedOrNull())
            {
                WN_Utils.TryGiveAdditionalDamages(caster, hitThing, true, null);
            }
        }
    }
}
