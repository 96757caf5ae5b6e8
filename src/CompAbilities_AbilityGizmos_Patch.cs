/*
 * Hides ability buttons that the pawn's UI settings have switched off. When the minimize setting
 * is on, it also lets this mod's ability buttons shrink.
 */
using System.Collections.Generic;
using HarmonyLib;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    [HarmonyPatch(typeof(CompAbilities), nameof(CompAbilities.AbilityGizmos))]
    public static class CompAbilities_AbilityGizmos_Patch
    {
        /// <summary>
        /// Returns a filtered sequence that replaces the original. Non-ability gizmos and abilities
        /// with no stored state pass through; only an ability whose stored state is false is
        /// dropped.
        /// </summary>
        public static IEnumerable<Gizmo> Postfix(IEnumerable<Gizmo> __result,
            CompAbilities __instance)
        {
            UISettings settings = Pawn_ExposeData_Patch.GetUISettingsData(__instance.Pawn);
            foreach (Gizmo gizmo in __result)
            {
                CommandAbility abilityGizmo = gizmo as CommandAbility;
                if (abilityGizmo == null ||
                    !settings.abilityStates.TryGetValue(abilityGizmo.Ability.def, out var state) ||
                    state)
                {
                    yield return gizmo;
                }
            }
        }
    }

    [HarmonyPatch(typeof(CompAbilities))]
    [HarmonyPatch(nameof(CompAbilities.GizmoPostProcess))]
    public static class CompAbilities_GizmoPostProcess_Patch
    {
        public static void Postfix(Gizmo gizmo, CompAbilities __instance)
        {
            if (NarutoModSettings.minimizeGizmos && gizmo is Command command)
            {
                // Only abilities whose mod group is WN_NarutoMod are made shrinkable; other
                // commands are left as they were.
                if (command is CommandAbility abilityGizmo && abilityGizmo.Ability.def.abilityModGroup == WN_DefOf.WN_NarutoMod)
                {
                    command.shrinkable = true;
                }
            }
        }
    }
}
