/*
 * Swaps in floor artwork for objects that sit directly on a map. When the thing's def carries a
 * FloorGraphicExtension, the Graphic getter returns a graphic built from that extension. Otherwise
 * it falls back to the base graphic.
 */
using HarmonyLib;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    public class ThingWithFloorGraphic : ThingWithComps
    {
        public Graphic graphicIntOverride;
        public Graphic FloorGraphic(FloorGraphicExtension floorGraphicExtension)
        {
            // The graphic is built once and cached. When graphicData is missing, BadGraphic is
            // returned without being cached, so every later call checks again.
            if (graphicIntOverride == null)
            {
                if (floorGraphicExtension.graphicData == null)
                {
                    return BaseContent.BadGraphic;
                }
				graphicIntOverride = floorGraphicExtension.graphicData.GraphicColoredFor(this);
            }
            return graphicIntOverride;
        }
        public override Graphic Graphic
        {
            get
            {
                // A ParentHolder of Map means the thing lies directly on the map. Carried or
                // stored copies keep their normal graphic.
                if (this.ParentHolder is Map)
                {
					FloorGraphicExtension floorGraphicExtension = def.GetModExtension<FloorGraphicExtension>();
                    if (floorGraphicExtension != null)
                    {
                        return FloorGraphic(floorGraphicExtension);
                    }
                }
                return base.Graphic;
            }
        }
    }
}
