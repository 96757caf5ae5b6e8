// Stand-in for the game's rendering API (graphics, materials, pawn drawing): not the real game. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial struct GraphicRequest
    {
        public string path;
        public Shader shader;
        public Vector2 drawSize;
        public Color color;
        public GraphicData graphicData;
    }

    public partial class Graphic
    {
        public GraphicData data;
        public string path;
        public virtual Material MatSingle => null;
        public virtual Material MatAt(Rot4 rot, Thing thing = null) => MatSingle;
        public virtual void Init(GraphicRequest req) { data = req.graphicData; path = req.path; }
        /// <summary>
        /// Draws nothing, unlike the game, which renders the graphic's mesh at the location.
        /// </summary>
        public virtual void Draw(Vector3 loc, Rot4 rot, Thing thing) { }
    }

    public partial class Graphic_Single : Graphic
    {
        public Material mat;
        public override Material MatSingle => mat;
        public override void Init(GraphicRequest req)
        {
            base.Init(req);
            mat = new Material(req.shader) { color = req.color };
        }
    }

    public partial class Graphic_Multi : Graphic
    {
        public Material[] mats = new Material[4];
        public override Material MatSingle => mats[2];
        public override Material MatAt(Rot4 rot, Thing thing = null) => mats[rot.AsInt];
        public override void Init(GraphicRequest req)
        {
            base.Init(req);
            for (int i = 0; i < 4; i++) mats[i] = new Material(req.shader) { color = req.color };
        }
    }

    public partial class Graphic_Collection : Graphic
    {
        public Graphic[] subGraphics;
        public override Material MatSingle => subGraphics[0].MatSingle;
        /// <summary>
        /// The game's collection loads one sub-graphic for each texture in the folder at the path;
        /// this stub makes a single sub-graphic from the path itself.
        /// </summary>
        public override void Init(GraphicRequest req)
        {
            base.Init(req);
            subGraphics = new[] { GraphicDatabase.Get(typeof(Graphic_Single), req.path, req.shader, req.drawSize, req.color, req.graphicData) };
        }
    }

    public partial class GraphicData
    {
        public string texPath;
        public Type graphicClass = typeof(Graphic_Single);
        public ShaderTypeDef shaderType;
        public Vector2 drawSize = Vector2.one;
        public Color color = Color.white;
        public Graphic GraphicColoredFor(Thing t) =>
            GraphicDatabase.Get(graphicClass, texPath, shaderType?.Shader ?? ShaderDatabase.Cutout, drawSize, color, this);
    }

    public static partial class GraphicDatabase
    {
        public static T Get<T>(string path, Shader shader, Vector2 drawSize, Color color) where T : Graphic =>
            (T)Get(typeof(T), path, shader, drawSize, color, null);

        /// <summary>
        /// Each call builds and initializes a new graphic, so equal requests give separate objects;
        /// the game caches graphics by request and hands back the same one.
        /// </summary>
        public static Graphic Get(Type graphicClass, string path, Shader shader, Vector2 drawSize, Color color, GraphicData data)
        {
            var graphic = (Graphic)Activator.CreateInstance(graphicClass);
            graphic.Init(new GraphicRequest { path = path, shader = shader, drawSize = drawSize, color = color, graphicData = data });
            return graphic;
        }
    }

    public static partial class GenCollection
    {
        public static int FirstIndexOf<T>(this IEnumerable<T> list, Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T item in list) { if (predicate(item)) return i; i++; }
            return -1;
        }
    }

    public enum AltitudeLayer { MoteOverhead, Skyfaller, MetaOverlays }

    public static partial class Altitudes
    {
        public static float AltitudeFor(this AltitudeLayer alt) => 5f + (int)alt * 0.5f;
    }

    public static partial class BaseContent
    {
        public static readonly Graphic BadGraphic = GraphicDatabase.Get<Graphic_Single>("BadGraphic", ShaderDatabase.Cutout, Vector2.one, Color.white);
    }

    public static partial class ShaderDatabase
    {
        public static readonly Shader Cutout = new Shader(), CutoutSkin = new Shader(), CutoutSkinOverlay = new Shader();
    }

    public partial class ShaderTypeDef
    {
        private Shader shaderInt;
        public Shader Shader => shaderInt ?? (shaderInt = new Shader());
    }

    public static partial class ContentFinder<T> where T : class
    {
        private static readonly Dictionary<string, T> loaded = new Dictionary<string, T>();

        /// <summary>
        /// Any path gives an object, made once per path and type and reused afterwards, and
        /// reportFailure is ignored; the game returns null for content it cannot find and can
        /// report the failure.
        /// </summary>
        public static T Get(string itemPath, bool reportFailure = true)
        {
            if (!loaded.TryGetValue(itemPath, out T item)) loaded[itemPath] = item = (T)Activator.CreateInstance(typeof(T));
            return item;
        }
    }

    public partial class ThingDef
    {
        public GraphicData graphicData;
    }

    public partial class Thing
    {
        public Graphic graphicInt;
        public virtual Graphic Graphic => graphicInt ?? (def.graphicData == null ? BaseContent.BadGraphic : graphicInt = def.graphicData.GraphicColoredFor(this));
        public virtual void Draw() => Graphic.Draw(DrawPos, Rotation, this);
    }

    public partial class Pawn
    {
        private Pawn_DrawTracker drawerInt;
        public Pawn_DrawTracker drawer { get => drawerInt ??= new Pawn_DrawTracker(this); set => drawerInt = value; }
        public Pawn_DrawTracker Drawer => drawer;
        public override void Draw() => Drawer.renderer.RenderPawnAt(DrawPos);
    }

    public partial class Pawn_DrawTracker
    {
        public Pawn pawn;
        public PawnRenderer renderer;
        public Pawn_DrawTracker(Pawn pawn) { this.pawn = pawn; renderer = new PawnRenderer(pawn); }
    }

    [Flags]
    public enum PawnRenderFlags { None = 0, Portrait = 1 }

    public static partial class PawnRenderFlagsExtension
    {
        public static bool FlagSet(this PawnRenderFlags flags, PawnRenderFlags flag) => (flags & flag) != 0;
    }

    public enum RotDrawMode { Fresh }

    public partial class GeneGraphicRecord
    {
        public Graphic graphic, rottingGraphic;
        public Gene sourceGene;
        public GeneGraphicRecord(Graphic graphic, Graphic rottingGraphic, Gene sourceGene)
        {
            this.graphic = graphic;
            this.rottingGraphic = rottingGraphic;
            this.sourceGene = sourceGene;
        }
    }

    public partial class GeneGraphicData
    {
        public string graphicPath;
        public (Graphic, Graphic) GetGraphics(Pawn pawn, Shader skinShader, Color rottingColor) =>
            (GraphicDatabase.Get<Graphic_Multi>(graphicPath, skinShader, Vector2.one, pawn.story?.SkinColor ?? Color.white),
             GraphicDatabase.Get<Graphic_Multi>(graphicPath, skinShader, Vector2.one, rottingColor));
    }

    public partial class GeneDef
    {
        public GeneGraphicData graphicData;
    }

    public partial class PawnGraphicSet
    {
        public static readonly Color RottingColorDefault = new Color(0.35f, 0.4f, 0.3f);
        public Pawn pawn;
        public Graphic nakedGraphic, headGraphic, hairGraphic, beardGraphic, faceTattooGraphic;
        public List<GeneGraphicRecord> geneGraphics = new List<GeneGraphicRecord>();

        public PawnGraphicSet(Pawn pawn) { this.pawn = pawn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResolveAllGraphics()
        {
            Color skin = pawn.story?.SkinColor ?? Color.white;
            Shader shader = ShaderUtility.GetSkinShader(pawn.story?.SkinColorOverriden ?? false);
            nakedGraphic = GraphicDatabase.Get<Graphic_Multi>("Body", shader, Vector2.one, skin);
            headGraphic = GraphicDatabase.Get<Graphic_Multi>("Head", shader, Vector2.one, skin);
            hairGraphic = GraphicDatabase.Get<Graphic_Multi>("Hair", ShaderDatabase.Cutout, Vector2.one, Color.white);
            beardGraphic = GraphicDatabase.Get<Graphic_Multi>("Beard", ShaderDatabase.Cutout, Vector2.one, Color.white);
            var tattoo = pawn.style?.FaceTattoo;
            faceTattooGraphic = tattoo?.texPath == null ? null : GraphicDatabase.Get<Graphic_Multi>(tattoo.texPath, ShaderDatabase.CutoutSkinOverlay, Vector2.one, skin, Color.white, null, pawn.story.headType?.graphicPath);
            ResolveApparelGraphics();
            ResolveGeneGraphics();
        }

        /// <summary>
        /// Always leaves an empty list, whereas the game builds records from the pawn's active
        /// genes that have graphics.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResolveGeneGraphics() => geneGraphics = new List<GeneGraphicRecord>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material HairMatAt(Rot4 facing, bool portrait = false, bool cached = false) => hairGraphic?.MatAt(facing);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material BeardMatAt(Rot4 facing, bool portrait = false, bool cached = false) => beardGraphic?.MatAt(facing);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material HeadMatAt(Rot4 facing, RotDrawMode bodyCondition = RotDrawMode.Fresh, bool stump = false, bool portrait = false, bool allowOverride = true) =>
            headGraphic?.MatAt(facing);
    }

    public partial class PawnRenderer
    {
        public Pawn pawn;
        public PawnGraphicSet graphics;
        public ExtraEyes eyes;

        public PawnRenderer(Pawn pawn)
        {
            this.pawn = pawn;
            graphics = new PawnGraphicSet(pawn);
            graphics.ResolveAllGraphics();
        }

        // The 1.4 drawing of a pawn on the map or in a portrait: body and apparel, head, eyes, hair, beard and face tattoo,
        // and the weapon while aiming or carried openly; then the 1.5 render tree. Nothing is drawn.
        public void RenderPawnAt(Vector3 drawLoc, PawnRenderFlags flags = PawnRenderFlags.None)
        {
            bool portrait = flags.FlagSet(PawnRenderFlags.Portrait);
            var facing = pawn.Rotation;
            OverrideMaterialIfNeeded(DrawPawnBody(drawLoc, facing, flags), pawn, portrait);
            OverrideMaterialIfNeeded(graphics.HeadMatAt(facing, portrait: portrait), pawn, portrait);
            DrawHeadHair(drawLoc, facing, flags);
            var eq = pawn.equipment?.Primary;
            if (!portrait && eq != null && (pawn.stances.curStance is Stance_Busy { neverAimWeapon: false } busy && busy.focusTarg.IsValid || CarryWeaponOpenly()))
            {
                DrawEquipmentAiming(eq, drawLoc, 0f);
                PawnRenderUtility.DrawEquipmentAiming(eq, drawLoc, 0f);
            }
            DrawRenderTree(new PawnDrawParms { pawn = pawn, Portrait = portrait });
        }

        // Gives back the body's material.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material DrawPawnBody(Vector3 rootLoc, Rot4 facing, PawnRenderFlags flags)
        {
            foreach (var record in graphics.apparelGraphics) record.graphic.MatAt(facing, pawn);
            return graphics.nakedGraphic.MatAt(facing, pawn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawHeadHair(Vector3 rootLoc, Rot4 headFacing, PawnRenderFlags flags)
        {
            bool portrait = flags.FlagSet(PawnRenderFlags.Portrait);
            eyes = new ExtraEyes { geneGraphics = graphics.geneGraphics };
            foreach (var record in graphics.geneGraphics) eyes.DrawExtraEyeGraphic(record.graphic, 1f, 0f, true, true);
            graphics.HairMatAt(headFacing, portrait);
            graphics.BeardMatAt(headFacing, portrait);
            graphics.faceTattooGraphic?.MatAt(headFacing, pawn);
        }

        /// <summary>
        /// Hands back the material unchanged in this stub; the game may swap it, for example for
        /// the damage flash or invisibility.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Material OverrideMaterialIfNeeded(Material original, Pawn pawn, bool portrait = false) => original;

        public partial class ExtraEyes
        {
            public List<GeneGraphicRecord> geneGraphics;
            public bool left, right;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DrawExtraEyeGraphic(Graphic graphic, float scale, float yOffset, bool drawLeft, bool drawRight)
            {
                left = drawLeft;
                right = drawRight;
            }
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class ShaderUtility
    {
        public static Shader GetSkinShader(bool skinColorOverriden) => skinColorOverriden ? ShaderDatabase.CutoutSkinOverlay : ShaderDatabase.CutoutSkin;
    }

    public partial class Pawn_StoryTracker
    {
        public Color? skinColorOverride;
        public bool SkinColorOverriden => skinColorOverride.HasValue;
        /// <summary>
        /// White unless an override is set, while the game derives a pawn's skin color from its
        /// genes or melanin.
        /// </summary>
        public Color SkinColor => skinColorOverride ?? Color.white;
    }
}
