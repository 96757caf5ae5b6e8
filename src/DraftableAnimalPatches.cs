/*
 * Harmony patches that let player-owned summoned animals be drafted like colonists and keep shadow
 * clones from shedding gear. IsDraftableControllableAnimal is the shared test: the gizmo patch
 * uses it to add a draft toggle, and other patches use it to hide the gear tab, block teaching and
 * drop undrafted orders.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.AI.Group;
using Verse.Sound;

namespace NarutoMod
{
    // Verse.Pawn
    [HarmonyLib.HarmonyPatch(typeof(Pawn), "GetGizmos")]
    public static class Pawn_GetGizmos_Patch
    {
        public static bool IsDraftableControllableAnimal(this Pawn pawn)
        {
            // The Faction null check matters because OfPlayerSilentFail can be null, and a
            // factionless pawn would otherwise match it.
            return pawn.Faction != null && pawn.Faction == Faction.OfPlayerSilentFail && pawn.MentalState == null && CompDraftable.draftablePawns.Contains(pawn);
        }
        /// <summary>
        /// Passes every original gizmo through and appends a draft toggle only if none was found,
        /// so a pawn the game already drafts is not given a second one.
        /// </summary>
        public static IEnumerable<Gizmo> Postfix(IEnumerable<Gizmo> __result, Pawn __instance)
        {
            bool hasDraftToggle = false;
            foreach (var gizmo in __result)
            {
                // A draft toggle is recognized by its translated description, the same text the
                // added toggle uses.
                if (gizmo is Command_Toggle toggle && toggle.defaultDesc == "CommandToggleDraftDesc".Translate())
                {
                    hasDraftToggle = true;
                }
                yield return gizmo;
            }
            if (!hasDraftToggle && __instance.IsDraftableControllableAnimal())
            {
                yield return new Command_Toggle
                {
                    toggleAction = delegate ()
                    {
                        // Flipping Drafted goes through the pawn's drafter, so the pawn must have
                        // one. The label is fixed when the gizmo is built and refreshes on the
                        // next GetGizmos call.
                        __instance.drafter.Drafted = !__instance.drafter.Drafted;
                    },
                    isActive = new Func<bool>(() => __instance.drafter.Drafted),
                    defaultLabel = (!__instance.drafter.Drafted ? "CommandDraftLabel" : "CommandUndraftLabel").Translate(),
                    hotKey = KeyBindingDefOf.Command_ColonistDraft,
                    defaultDesc = "CommandToggleDraftDesc".Translate(),
                    icon = ContentFinder<Texture2D>.Get("ui/commands/Draft"),
                    turnOnSound = SoundDefOf.DraftOn,
                    groupKey = 81729172,
                    turnOffSound = SoundDefOf.DraftOff
                };
            }
            yield break;
        }
    }

    // RimWorld.ITab_Pawn_Gear
    [HarmonyLib.HarmonyPatch(typeof(ITab_Pawn_Gear), "IsVisible", MethodType.Getter)]
    public static class ITab_Pawn_Gear_IsVisible_Patch
    {
        public static void Postfix(ITab_Pawn_Gear __instance, ref bool __result)
        {
            var pawn = __instance.SelPawnForGear;
            if (pawn != null && pawn.IsDraftableControllableAnimal())
            {
                __result = false;
            }
        }
    }

    // RimWorld.ITab_Pawn_Character
    [HarmonyLib.HarmonyPatch(typeof(ITab_Pawn_Character), "IsVisible", MethodType.Getter)]
    public static class ITab_Pawn_Character_IsVisible_Patch
    {
        public static void Postfix(ITab_Pawn_Character __instance, ref bool __result)
        {
            var pawn = __instance.PawnToShowInfoAbout;
            // Any pawn with a CompSkills comp loses the character tab, whatever its faction.
            var comp = pawn?.GetComp<CompSkills>();
            if (comp != null)
            {
                __result = false;
            }
        }
    }

    // Verse.Pawn_EquipmentTracker
    [HarmonyLib.HarmonyPatch(typeof(Pawn_EquipmentTracker), "DropAllEquipment")]
    public static class Pawn_EquipmentTracker_DropAllEquipment
    {
        public static bool Prefix(Pawn_EquipmentTracker __instance)
        {
            if (__instance.pawn.IsShadowClone())
            {
                // Returning false skips the original method, so a shadow clone keeps its
                // equipment.
                return false;
            }
            return true;
        }
    }

    // SchoolUtility
    [HarmonyLib.HarmonyPatch(typeof(SchoolUtility), "CanTeachNow")]
    public static class SchoolUtility_CanTeachNow_Patch
    {
        public static bool Prefix(Pawn teacher)
        {
            // Skipping the original makes CanTeachNow report false for draftable animals.
            if (teacher.IsDraftableControllableAnimal())
            {
                return false;
            }
            return true;
        }
    }

    // RimWorld.FloatMenuMakerMap
    [HarmonyLib.HarmonyPatch(typeof(FloatMenuMakerMap), "AddUndraftedOrders")]
    public static class FloatMenuMakerMap_AddUndraftedOrders_Patch
    {
        public static bool Prefix(Pawn pawn)
        {
            if (pawn.IsDraftableControllableAnimal())
            {
                // Draftable animals get no undrafted right-click orders; drafted orders are
                // untouched.
                return false;
            }
            return true;
        }
    }

    // Verse.Pawn
    [HarmonyLib.HarmonyPatch(typeof(Pawn), "DropAndForbidEverything")]
    public static class Pawn_DropAndForbidEverything_Patch
    {
        public static bool Prefix(Pawn __instance)
        {
            if (__instance.IsShadowClone())
            {
                // Like the equipment patch, clones keep everything instead of dropping and
                // forbidding it.
                return false;
            }
            return true;
        }
    }
}
