/*
 * Filters shadow clones out of the pawns offered when forming a caravan, so a clone can never be
 * sent off in one.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace NarutoMod
{
    // RimWorld.Planet.CaravanFormingUtility
    [HarmonyPatch(typeof(CaravanFormingUtility), "AllSendablePawns")]
    public static class CaravanFormingUtility_AllSendablePawns_Patch
    {
        public static void Postfix(ref List<Pawn> __result)
        {
            __result = __result.Where(x => !x.IsShadowClone()).ToList();
        }
    }
}
