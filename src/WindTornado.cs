/*
 * Implements a whirlwind that stays where it spawned and plays an animation through the IAnimated
 * members. It also keeps a sound sustainer running and sets a wind source, both scaled by a fade
 * factor. Every 15 ticks it pulls pawns in its radius onto its own cell, gives them a hediff and
 * records them in affectedPawns. The hediff is removed when they are beyond the radius or when the
 * whirlwind is destroyed. Its life runs from a 120-tick fade-in, through an optional
 * ticksLeftToDisappear countdown, into a 120-tick fade-out that ends in Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace NarutoMod
{
    [StaticConstructorOnStartup]
    public class WindTornado : ThingWithComps, IAnimated
    {
        /// <summary>
        /// Animation frame state for the IAnimated interface. It is saved in ExposeData so the
        /// animation resumes where it was after a load.
        /// </summary>
        public int curInd;
        protected int curLoopInd;
        protected int prevTick;
        public float angle;
        private Vector3 exactScale;
        public Vector2? sizeOverride;
        public float Angle => angle;
        public int CurInd
        {
            get
            {
                return this.curInd;
            }
            set
            {
                this.curInd = value;
            }
        }

        public int CurLoopInd
        {
            get
            {
                return this.curLoopInd;
            }
            set
            {
                this.curLoopInd = value;
            }
        }

        public int PrevTick
        {
            get
            {
                return this.prevTick;
            }
            set
            {
                this.prevTick = value;
            }
        }

        public Vector3 ExactScale
        {
            get
            {
                return this.exactScale;
            }
            set
            {
                this.exactScale = value;
            }
        }

        public Vector2? SizeOverride => this.sizeOverride;
        /// <summary>
        /// The thing's def doubles as its AnimationDef, which provides the graphicData used for
        /// drawing.
        /// </summary>
        public AnimationDef AnimationDef => def as AnimationDef;

        /// <summary>
        /// Advances the loop counter by one per call.
        /// </summary>
        public void OnCycle_Completion()
        {
            this.CurLoopInd++;
        }


		private Graphic graphicInt;
        public Graphic DefaultGraphic
        {
            get
            {
                // The graphic is built once and cached. A missing graphicData returns BadGraphic
                // uncached, so later calls check again.
                if (this.graphicInt == null)
                {
                    if (this.AnimationDef.graphicData == null)
                    {
                        return BaseContent.BadGraphic;
                    }
                    this.graphicInt = this.AnimationDef.graphicData.GraphicColoredFor(this);
                }
                return this.graphicInt;
            }
        }
        public override Graphic Graphic => this.DefaultGraphic;
        public Graphic_Animation Graphic_Animation => this.Graphic as Graphic_Animation;
        private Vector2 realPosition;
        private float direction;
        private int spawnTick;
        /// <summary>
        /// A value of -1 means no fade-out is in progress. Setting it to 120 starts the fade, and
        /// reaching 0 destroys the whirlwind.
        /// </summary>
        private int leftFadeOutTicks = -1;
        /// <summary>
        /// The countdown runs only while the value is positive, so -1 or 0 means the whirlwind
        /// never expires on its own.
        /// </summary>
        public int ticksLeftToDisappear = -1;
        public float radius;
        public HediffDef hediff;
        /// <summary>
        /// Pawns that were given the hediff, kept so it can be stripped later.
        /// </summary>
        private HashSet<Pawn> affectedPawns = new HashSet<Pawn>();

        /// <summary>
        /// Combines a fade-in from 0 to 1 over the first 120 ticks with a fade-out from 1 to 0 over
        /// the last 120 ticks, and takes the smaller of the two. For example, 60 ticks after
        /// spawning with 30 fade ticks left gives min(0.5, 0.25) = 0.25.
        /// </summary>
        private float FadeInOutFactor
        {
            get
            {
                float fadeIn = Mathf.Clamp01((Find.TickManager.TicksGame - this.spawnTick) / 120f);
                float fadeOut = ((this.leftFadeOutTicks >= 0) ? Mathf.Min(this.leftFadeOutTicks / 120f, 1f) : 1f);
                return Mathf.Min(fadeIn, fadeOut);
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref this.realPosition, "realPosition");
            Scribe_Values.Look(ref this.direction, "direction", 0f);
            Scribe_Values.Look(ref this.spawnTick, "spawnTick", 0);
            Scribe_Values.Look(ref this.leftFadeOutTicks, "leftFadeOutTicks", 0);
            Scribe_Values.Look(ref this.ticksLeftToDisappear, "ticksLeftToDisappear", 0);
            Scribe_Values.Look(ref this.radius, "radius", 0);
            Scribe_Defs.Look(ref this.hediff, "hediff");
            Scribe_Values.Look<int>(ref this.curInd, "curInd");
            Scribe_Values.Look<float>(ref this.angle, "angle");
            Scribe_Values.Look<int>(ref this.curLoopInd, "curLoopInd");
            Scribe_Values.Look(ref this.sizeOverride, "sizeOverride");
            Scribe_Values.Look(ref this.prevTick, "prevTick");
            Scribe_Values.Look(ref this.exactScale, "exactScale");
            // Pawns are saved as references, so they resolve to the loaded pawns.
            Scribe_Collections.Look(ref this.affectedPawns, "affectedPawns", LookMode.Reference);
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Only a fresh spawn sets the position, direction and spawn tick. A reload keeps the
            // saved values, so the fade-in does not restart.
            if (!respawningAfterLoad)
            {
                Vector3 v = base.Position.ToVector3Shifted();
                this.realPosition = new Vector2(v.x, v.z);
                this.direction = Rand.Range(0f, 360f);
                this.spawnTick = Find.TickManager.TicksGame;
                this.leftFadeOutTicks = -1;
            }
            // The sustainer is not saved, so it is recreated on every spawn, including after a
            // load.
            CreateSustainer();
        }

        public override void Tick()
        {
            if (!Spawned)
            {
                return;
            }
            // The sustainer can still be null because CreateSustainer defers creation until long
            // events finish, or the sound could not start. In that case creation is requested
            // again and this tick plays no sound.
            if (sustainer == null)
            {
                Log.Error("Tornado sustainer is null.");
                CreateSustainer();
            }
            sustainer?.Maintain();
            UpdateSustainerVolume();
            // The wind source blows at 5 at full strength and scales down with the fade, for
            // example 2.5 at half fade.
            GetComp<CompWindSource>().wind = 5f * FadeInOutFactor;
            // While fading out, the whirlwind neither pulls pawns nor throws dust. It only counts
            // down to its destruction.
            if (this.leftFadeOutTicks > 0)
            {
                this.leftFadeOutTicks--;
                if (this.leftFadeOutTicks == 0)
                {
                    this.Destroy();
                    return;
                }
            }
            else
            {
                // Position is derived from realPosition every tick. If that cell falls outside the
                // map, the fade-out starts instead.
                IntVec3 cell = new Vector3(this.realPosition.x, 0f, this.realPosition.y).ToIntVec3();
                if (cell.InBounds(base.Map))
                {
                    base.Position = cell;
                    // Pawns are pulled every 15 ticks. The interval is hashed by thing id, so
                    // separate whirlwinds act on different ticks.
                    if (this.IsHashIntervalTick(15))
                    {
                        this.DamageCloseThings();
                    }
                    if (this.ticksLeftToDisappear > 0)
                    {
                        this.ticksLeftToDisappear--;
                        if (this.ticksLeftToDisappear == 0)
                        {
                            // When the lifetime ends, the 120-tick fade-out begins and the player
                            // is told the tornado dissipated.
                            this.leftFadeOutTicks = 120;
                            Messages.Message("MessageTornadoDissipated".Translate(), new TargetInfo(base.Position, base.Map), MessageTypeDefOf.PositiveEvent, true);
                        }
                    }
                    // Dust is thrown only every fourth tick. Other ticks end here.
                    if (!this.IsHashIntervalTick(4))
                    {
                        return;
                    }
                    if (!this.CellImmuneToDamage(base.Position))
                    {
                        // Each puff gets a random grey shade between 0.6 and 1 and lands within
                        // 1.5 cells of the centre.
                        float shade = Rand.Range(0.6f, 1f);
                        FleckMaker.ThrowTornadoDustPuff(new Vector3(this.realPosition.x, 0f, this.realPosition.y)
                        {
                            y = AltitudeLayer.MoteOverhead.AltitudeFor()
                        } + Vector3Utility.RandomHorizontalOffset(1.5f), base.Map, Rand.Range(1.5f, 3f), new Color(shade, shade, shade));
                        return;
                    }
                }
                else
                {
                    this.leftFadeOutTicks = 120;
                    Messages.Message("MessageTornadoLeftMap".Translate(), new TargetInfo(base.Position, base.Map), MessageTypeDefOf.PositiveEvent, true);
                }
            }
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // Every pawn ever affected has its hediff removed before the thing itself is
            // destroyed.
            foreach (Pawn pawn in affectedPawns)
            {
                RemoveHediff(pawn);
            }
            base.Destroy(mode);
        }
        private void RemoveHediff(Pawn pawn)
        {
            Hediff firstHediffOfDef;
            // Only the first instance of the hediff is removed.
            if ((firstHediffOfDef = pawn.health.hediffSet.GetFirstHediffOfDef(hediff)) != null)
            {
                pawn.health.RemoveHediff(firstHediffOfDef);
            }
        }

        private void DamageCloseThings()
        {
            // The radial pattern covers every cell within radius of Position, centre included.
            int cellCount = GenRadial.NumCellsInRadius(this.radius);
            for (int i = 0; i < cellCount; i++)
            {
                IntVec3 cell = base.Position + GenRadial.RadialPattern[i];
                if (cell.InBounds(base.Map) && !this.CellImmuneToDamage(cell))
                {
                    // The list is copied because moving a pawn changes the cell's thing list while
                    // it is being read.
                    foreach (Pawn pawn in (cell.GetThingList(Map).OfType<Pawn>()).ToList())
                    {
                        // Each pawn is moved onto the whirlwind's cell and given the hediff again
                        // on every pass it is inside. The HashSet keeps it listed only once.
                        pawn.Position = Position;
                        pawn.health.AddHediff(hediff);
                        affectedPawns.Add(pawn);
                    }
                }
            }
            // Freshly pulled pawns are on the centre cell, so this removes the hediff only from
            // earlier pawns now farther away. For example, with radius 3 a pawn at distance 4
            // loses it. Such pawns stay in the set, so Destroy tries again later.
            foreach (Pawn pawn in affectedPawns)
            {
                if (pawn.Position.DistanceTo(Position) > radius) RemoveHediff(pawn);
            }
        }

        public override void Draw()
        {
            // The animation graphic is pointed at this whirlwind before drawing, so it reads this
            // object's frame state.
            this.Graphic_Animation.animated = this;
            // The whirlwind is drawn at its exact realPosition at skyfaller altitude, so it sits
            // above most things.
            this.Graphic.Draw(new Vector3(this.realPosition.x, AltitudeLayer.Skyfaller.AltitudeFor(), this.realPosition.y), base.Rotation, this);
        }

        private void UpdateSustainerVolume()
        {
            if (this.sustainer != null) this.sustainer.info.volumeFactor = FadeInOutFactor;
        }

        private void CreateSustainer()
        {
			// Creation waits until running long events finish, such as loading, so the sustainer
			// can be null for some ticks after spawning.
			LongEventHandler.ExecuteWhenFinished(delegate
			{
				this.sustainer = SoundDefOf.Tornado.TrySpawnSustainer(SoundInfo.InMap(this, MaintenanceType.PerTick));
				UpdateSustainerVolume();
			});
        }

        /// <summary>
        /// A cell is immune under a thick roof, when it is out of line of sight from the whirlwind,
        /// or when it holds natural rock or an unowned wall.
        /// </summary>
        private bool CellImmuneToDamage(IntVec3 c)
        {
            if (c.Roofed(base.Map) && c.GetRoof(base.Map).isThickRoof)
            {
                return true;
            }
            if (!GenSight.LineOfSight(c, base.Position, base.Map))
            {
                return true;
            }
            Building edifice = c.GetEdifice(this.Map);
            return edifice != null && edifice.def.category == ThingCategory.Building && (edifice.def.building.isNaturalRock || (edifice.def == ThingDefOf.Wall && edifice.Faction == null));
        }

        private static Verse.Noise.ModuleBase directionNoise;
        private Sustainer sustainer;
    }
}
