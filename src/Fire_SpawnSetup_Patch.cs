/*
 * When a fire spawns on a cell holding toad oil filth, a radius-1 flame explosion goes off there,
 * with the filth as its instigator.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace NarutoMod
{
    // RimWorld.Fire
    [HarmonyPatch(typeof(Fire), "SpawnSetup")]
    public static class Fire_SpawnSetup_Patch
    {
        public static void Postfix(Fire __instance)
        {
            var filth = __instance.Position.GetFirstThing(__instance.Map, WN_DefOf.WN_ToadOilFilth);
            if (filth != null)
            {
                GenExplosion.DoExplosion(__instance.Position, __instance.Map, 1, DamageDefOf.Flame, filth);
            }
        }
    }
}
