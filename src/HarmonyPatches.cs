/*
 * Harmony patches adjust the game's own results for pawn rendering and invisibility checks. Body
 * and head materials, including those of any node below them in the render tree, are swapped for a
 * see-through version when the pawn has a transparent body. Portraits are left alone. The other
 * patches clear psychological invisibility for some pawns, start the blade ability while the blade
 * is drawn, recolour four sage-mode tattoos, and queue an extra body overlay while a mode runs
 * without animations.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.BaseGen;
using System.Collections.Generic;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Noise;
using Verse.Sound;

namespace NarutoMod;

#region Rendering

[HarmonyPatch(typeof(PawnRenderNodeWorker), nameof(PawnRenderNodeWorker.GetMaterial))]
public static class PawnRenderNodeWorker_GetMaterial_Patch
{
    public static void Postfix(ref Material __result, PawnRenderNodeWorker __instance, PawnRenderNode node, PawnDrawParms parms)
    {
        if (__result != null)
        {
            if (NodeIsBodyOrHasParentBody(node) || NodeIsHeadOrHasParentHead(node))
            {
                // Portraits keep the normal material, so only drawing on the map turns
                // see-through.
                if (!parms.Portrait && WN_Utils.HasTransparentBody(parms.pawn))
                {
                    __result = WN_Utils.GetTransparentMat(__result);
                }
            }
        }
    }

    /// <summary>
    /// Walks up the parent chain until a body node or the root is reached, so every node under the
    /// body counts as well.
    /// </summary>
    private static bool NodeIsBodyOrHasParentBody(PawnRenderNode node)
    {
        if (node is PawnRenderNode_Body)
        {
            return true;
        }
        return node.parent != null && NodeIsBodyOrHasParentBody(node.parent);
    }

    private static bool NodeIsHeadOrHasParentHead(PawnRenderNode node)
    {
        if (node is PawnRenderNode_Head)
        {
            return true;
        }
        return node.parent != null && NodeIsHeadOrHasParentHead(node.parent);
    }
}

[HarmonyPatch(typeof(InvisibilityUtility))]
[HarmonyPatch(nameof(InvisibilityUtility.IsPsychologicallyInvisible))]
public static class InvisibilityUtility_IsPsychologicallyInvisible_Patch
{
    public static void Postfix(ref bool __result, Pawn pawn)
    {
        // This only turns a true result to false, so pawns that were already visible are never
        // changed.
        if (__result && WN_Utils.HasInvisibility(pawn))
        {
            __result = false;
        }
    }
}

[HarmonyPatch(typeof(PawnRenderUtility), "DrawEquipmentAiming")]
public static class PawnRenderUtility_DrawEquipmentAiming_Patch
{
    private static void Postfix(Thing eq)
    {
        Pawn pawnOwner = (eq.ParentHolder as Pawn_EquipmentTracker)?.pawn;
        // Runs on every aiming draw, so the Active check below keeps Start from firing again once
        // the ability is running.
        if (pawnOwner != null && eq.def == WN_DefOf.WN_MeleeWeapon_ChakraBlade && pawnOwner.story.traits.HasTrait(WN_DefOf.WN_Chakra))
        {
            var ability = pawnOwner.GetAbility(WN_DefOf.WN_ChakraBladeAbility);
            // The property pattern also skips a null ability.
            if (ability is { Active: false })
            {
                ability.Start(true);
            }
        }
    }
}

[HarmonyPatch(typeof(TattooDef), nameof(TattooDef.GraphicFor))]
public static class TattooDef_GraphicFor_Patch
{
    public static void Postfix(TattooDef __instance, Pawn pawn, ref Graphic __result)
    {
        if (pawn.style is not null && pawn.story.favoriteColor.HasValue)
        {
            if (__instance == WN_DefOf.WN_FrogSageModeTattoo || __instance == WN_DefOf.WN_SnakeSageModeTattoo || __instance == WN_DefOf.WN_MechanitorSageModeTattoo || __instance == WN_DefOf.WN_AnimaSageModeTattoo)
            {
                var color = pawn.story.favoriteColor.Value;
                // Example: a colour with alpha 1.0 ends up at 0.8, so the marks draw at 80%
                // opacity.
                color.a *= 0.8f;
                var headPath = pawn.story.headType.graphicPath;
                // The head type's graphic path is passed as the mask path. The tattoo's own shader
                // is used when it is set, otherwise the cutout skin overlay.
                __result = GraphicDatabase.Get<Graphic_Multi>(__instance.texPath, __instance.overrideShaderTypeDef?.Shader ?? ShaderDatabase.CutoutSkinOverlay, Vector2.one, color, Color.white, null, headPath);
            }
        }
    }
}

[HarmonyPatch(typeof(PawnRenderNodeWorker), nameof(PawnRenderNodeWorker.AppendDrawRequests))]
public static class PawnRenderNodeWorker_AppendDrawRequests_Patch
{
    public static void Prefix(PawnRenderNode node, PawnDrawParms parms, List<PawnGraphicDrawRequest> requests)
    {
        if (node is PawnRenderNode_Body)
        {
            // Being a prefix, this adds the overlay request before the original adds the body's
            // own requests to the list.
            var tenseiganMode = parms.pawn.GetAbility(WN_DefOf.WN_TenseiganChakraMode);
            if (tenseiganMode != null && tenseiganMode.Active && !tenseiganMode.animations.Any())
            {
                // Each body type needs its own texture: a body type with defName "Thin" loads
                // "TenseiganMode_Thin".
                var path = "Things/Humanlike/Apparel/TenseiganMode/TenseiganMode_" + parms.pawn.story.bodyType.defName;
                var shader = ShaderDatabase.Cutout;
                var graphic = GraphicDatabase.Get<Graphic_Multi>(path, shader, new Vector2(1f, 1f), Color.white);
                Mesh mesh = node.GetMesh(parms);
                // With no mesh, nothing is queued and the body draws without the overlay.
                if (mesh != null)
                {
                    requests.Add(new PawnGraphicDrawRequest(node, mesh, graphic.MatAt(parms.pawn.Rotation)));
                }
            }
        }
    }
}
#endregion
