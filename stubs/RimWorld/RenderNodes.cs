// Stand-in for the game's render tree (1.5), equipment aiming, tattoo and apparel graphics, and looks data: not the real game. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace UnityEngine
{
    public partial class Mesh : Object { }
}

namespace Verse
{
    public partial interface IThingHolder { }

    public static partial class GenCollection
    {
        public static bool Any<T>(this List<T> list) => list.Count > 0;
    }

    public partial class Thing
    {
        public IThingHolder holdingOwner;
        public IThingHolder ParentHolder => holdingOwner ?? (Spawned ? Map : null);
    }

    public partial class Pawn_EquipmentTracker : IThingHolder { }

    public partial class PawnRenderNode
    {
        public PawnRenderNode parent;
        public Graphic graphic;
        /// <summary>
        /// A new empty mesh each call; the game gives a sized mesh from its pool.
        /// </summary>
        public Mesh GetMesh(PawnDrawParms parms) => new Mesh();
    }

    public partial class PawnRenderNode_Body : PawnRenderNode { }
    public partial class PawnRenderNode_Head : PawnRenderNode { }

    public partial struct PawnDrawParms
    {
        public Pawn pawn;
        public bool Portrait;
    }

    public partial struct PawnGraphicDrawRequest
    {
        public PawnRenderNode node;
        public Mesh mesh;
        public Material material;
        public PawnGraphicDrawRequest(PawnRenderNode node, Mesh mesh = null, Material material = null)
        {
            this.node = node;
            this.mesh = mesh;
            this.material = material;
        }
    }

    public partial class PawnRenderNodeWorker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Material GetMaterial(PawnRenderNode node, PawnDrawParms parms) => node.graphic?.MatAt(parms.pawn.Rotation, parms.pawn);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void AppendDrawRequests(PawnRenderNode node, PawnDrawParms parms, List<PawnGraphicDrawRequest> requests) =>
            requests.Add(new PawnGraphicDrawRequest(node, node.GetMesh(parms), GetMaterial(node, parms)));
    }

    public partial class PawnRenderer
    {
        private static readonly PawnRenderNodeWorker worker = new PawnRenderNodeWorker();
        public List<PawnGraphicDrawRequest> drawRequests = new List<PawnGraphicDrawRequest>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawEquipmentAiming(Thing eq, Vector3 drawLoc, float aimAngle) { }

        // The render tree made from the resolved graphics: the body, the head under it, the hair and face tattoo under
        // the head. Each node's worker adds its draw requests, which are kept.
        public void DrawRenderTree(PawnDrawParms parms)
        {
            var body = new PawnRenderNode_Body { graphic = graphics.nakedGraphic };
            var head = new PawnRenderNode_Head { parent = body, graphic = graphics.headGraphic };
            var tattoo = pawn.style?.FaceTattoo?.GraphicFor(pawn, pawn.story.SkinColor);
            drawRequests = new List<PawnGraphicDrawRequest>();
            foreach (var node in new[] { body, head, new PawnRenderNode { parent = head, graphic = graphics.hairGraphic }, new PawnRenderNode { parent = head, graphic = tattoo } })
            {
                if (node.graphic != null) worker.AppendDrawRequests(node, parms, drawRequests);
            }
        }
    }

    public partial class ApparelGraphicRecord
    {
        public Graphic graphic;
        public Apparel sourceApparel;
        public ApparelGraphicRecord(Graphic graphic, Apparel sourceApparel)
        {
            this.graphic = graphic;
            this.sourceApparel = sourceApparel;
        }
    }

    public partial class PawnGraphicSet
    {
        public List<ApparelGraphicRecord> apparelGraphics = new List<ApparelGraphicRecord>();

        /// <summary>
        /// Records every worn apparel with its own Graphic; the game instead builds each worn
        /// graphic for the body type and skips apparel that has none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResolveApparelGraphics() =>
            apparelGraphics = pawn.apparel?.WornApparel.Select(a => new ApparelGraphicRecord(a.Graphic, a)).ToList() ?? new List<ApparelGraphicRecord>();
    }

    public static partial class GraphicDatabase
    {
        /// <summary>
        /// Drops colorTwo and maskPath, which the game uses for the graphic's second color and
        /// mask.
        /// </summary>
        public static T Get<T>(string path, Shader shader, Vector2 drawSize, Color color, Color colorTwo, GraphicData data, string maskPath) where T : Graphic =>
            (T)Get(typeof(T), path, shader, drawSize, color, data);
    }
}

namespace RimWorld
{
    using Verse;

    public partial class BodyTypeDef : Def { }

    public partial class HeadTypeDef : Def
    {
        public string graphicPath;
    }

    public partial class Pawn_StoryTracker
    {
        public Color? favoriteColor;
        public BodyTypeDef bodyType;
        public HeadTypeDef headType;
    }

    public partial class TattooDef
    {
        public string texPath;
        public ShaderTypeDef overrideShaderTypeDef;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Graphic GraphicFor(Pawn pawn, Color color) =>
            GraphicDatabase.Get<Graphic_Multi>(texPath, overrideShaderTypeDef?.Shader ?? ShaderDatabase.CutoutSkinOverlay, Vector2.one, color);
    }

    public static partial class PawnRenderUtility
    {
        /// <summary>
        /// Empty here; the game draws the equipment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawEquipmentAiming(Thing eq, Vector3 drawLoc, float aimAngle) { }
    }

    public static partial class InvisibilityUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPsychologicallyInvisible(Pawn pawn) => pawn.IsInvisible();
    }
}
