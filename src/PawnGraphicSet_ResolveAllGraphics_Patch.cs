/*
 * Postfix to pawn graphics resolution that redraws the face tattoo for pawns wearing one of the
 * four sage-mode tattoos, tinting it with the pawn's favorite color. Other tattoos, and pawns
 * without a style or a favorite color, keep the graphic the game resolved.
 */
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    [HarmonyPatch(typeof(PawnGraphicSet), "ResolveAllGraphics")]
    public static class PawnGraphicSet_ResolveAllGraphics_Patch
    {
        public static void Postfix(PawnGraphicSet __instance)
        {
            if (__instance.pawn.style != null && __instance.pawn.story.favoriteColor != null)
            {
                if (WN_DefOf.WN_FrogSageModeTattoo == __instance.pawn.style.FaceTattoo ||
                    WN_DefOf.WN_SnakeSageModeTattoo == __instance.pawn.style.FaceTattoo ||
                    WN_DefOf.WN_MechanitorSageModeTattoo == __instance.pawn.style.FaceTattoo ||
                    WN_DefOf.WN_AnimaSageModeTattoo == __instance.pawn.style.FaceTattoo)
                {
                    var color = __instance.pawn.story.SkinColor;
                    color.a *= 0.8f;
                    var favoriteColor = __instance.pawn.story.favoriteColor.Value;
                    favoriteColor.a *= 0.8f;
                    // Both color slots get the favorite color at 80% alpha, and the head type's
                    // graphic path is passed as the mask path so the tattoo follows the head
                    // shape.
                    __instance.faceTattooGraphic = GraphicDatabase.Get<Graphic_Multi>
                        (__instance.pawn.style.FaceTattoo.texPath, ShaderDatabase.CutoutSkinOverlay, Vector2.one, favoriteColor, favoriteColor, null, __instance.pawn.story.headType.graphicPath);
                }
            }
        }
    }
}
