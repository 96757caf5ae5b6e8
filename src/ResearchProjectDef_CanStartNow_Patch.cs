/*
 * A research project that a scroll unlocks cannot be started until that scroll has been read
 * (WN_Utils.IsDisabled).
 */
using HarmonyLib;
using Verse;

namespace NarutoMod
{
    [HarmonyPatch(typeof(ResearchProjectDef), nameof(ResearchProjectDef.CanStartNow), MethodType.Getter)]
    public static class ResearchProjectDef_CanStartNow_Patch
    {
        public static void Postfix(ResearchProjectDef __instance, ref bool __result)
        {
            if (__result && __instance.IsDisabled())
            {
                __result = false;
            }
        }
    }
}
