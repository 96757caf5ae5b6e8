/*
 * Hides gear controls for shadow clones only while an item row is drawn in the gear tab. A prefix
 * and postfix pair raises a static flag around DrawThingRow, and the CanControl getter patch
 * returns false while that flag is up and the shown pawn is a clone.
 */
using System;
using HarmonyLib;
using RimWorld;
using Verse;

namespace NarutoMod
{
    [HarmonyLib.HarmonyPatch(typeof(ITab_Pawn_Gear), "DrawThingRow")]
    public static class ITab_Pawn_Gear_Patch
    {
        public static bool drawingThingRow;
        public static void Prefix()
        {
            drawingThingRow = true;
        }

        public static void Postfix()
        {
            drawingThingRow = false;
        }
    }

    // RimWorld.ITab_Pawn_Gear
    [HarmonyLib.HarmonyPatch(typeof(ITab_Pawn_Gear), "CanControl", MethodType.Getter)]
    public static class ITab_Pawn_Gear_CanControl
    {
        public delegate Pawn SelPawnForGearGetter(ITab_Pawn_Gear __instance);
        /// <summary>
        /// Bound once by reflection to the tab's SelPawnForGear getter, so the postfix can call it
        /// directly.
        /// </summary>
        public static readonly SelPawnForGearGetter selPawnForGear = (SelPawnForGearGetter)Delegate.CreateDelegate(typeof(SelPawnForGearGetter), HarmonyLib.AccessTools.Method(typeof(ITab_Pawn_Gear), "get_SelPawnForGear", null, null));
        public static void Postfix(ITab_Pawn_Gear __instance, ref bool __result)
        {
            if (ITab_Pawn_Gear_Patch.drawingThingRow && selPawnForGear(__instance).IsShadowClone())
            {
                __result = false;
            }
        }
    }
}
