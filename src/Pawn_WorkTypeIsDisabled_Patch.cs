/*
 * Draftable summoned animals report Doctor work as disabled, so they get no medical tasks, except
 * pawns whose race uses the WN_Slug think tree.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace NarutoMod
{
    [HarmonyPatch(typeof(Pawn), "WorkTypeIsDisabled")]
    public static class Pawn_WorkTypeIsDisabled_Patch
    {
        public static void Postfix(WorkTypeDef w, Pawn __instance, ref bool __result)
        {
            if (w == WorkTypeDefOf.Doctor && __instance.IsDraftableControllableAnimal() && __instance.def.race.thinkTreeMain != WN_DefOf.WN_Slug)
            {
                __result = true;
            }
        }
    }
}
