// Stand-in for the game's things, comps and spawning: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public enum DestroyMode { Vanish, WillReplace, KillFinalize, KillFinalizeLeavingsOnly, Deconstruct, FailConstruction, Cancel, Refund, QuestLogic }

    public partial class Thing : ILoadReferenceable, IExposable
    {
        public ThingDef def;
        public int thingIDNumber = -1;
        public int stackCount = 1;
        public int HitPoints = 100;
        private Map mapIndexOrState;
        private IntVec3 positionInt = IntVec3.Invalid;
        private Rot4 rotationInt;
        private Faction factionInt;
        private bool destroyed;

        public Map Map => mapIndexOrState;
        public Map MapHeld => Map;
        public bool Spawned => mapIndexOrState != null;
        public bool Destroyed => destroyed;
        public virtual IntVec3 Position { get => positionInt; set => positionInt = value; }
        public IntVec3 PositionHeld => Position;
        public Rot4 Rotation { get => rotationInt; set => rotationInt = value; }
        public Faction Faction => factionInt;
        public virtual string Label => def?.label;
        public virtual string LabelShort => Label;
        public string LabelCap => Label.CapitalizeFirst();
        public virtual Vector3 DrawPos => Position.ToVector3Shifted();

        public virtual void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            mapIndexOrState = map;
            map.listerThings.Add(this);
        }

        public virtual void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            Map.listerThings.Remove(this);
            mapIndexOrState = null;
        }

        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // A second call returns silently here; the game logs an error when a destroyed thing
            // is destroyed again.
            if (destroyed) return;
            if (Spawned) DeSpawn(mode);
            destroyed = true;
        }

        public virtual void SetFaction(Faction newFaction, Pawn recruiter = null) => factionInt = newFaction;

        public virtual void Tick() { }

        public virtual void PostMake() { }

        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref thingIDNumber, "id");
            Scribe_Values.Look(ref stackCount, "stackCount", 1);
            Scribe_Values.Look(ref HitPoints, "health", 100);
            Scribe_Values.Look(ref positionInt, "pos", IntVec3.Invalid);
            Scribe_References.Look(ref factionInt, "faction");
        }

        public string ThingID => def.defName + thingIDNumber;
        public virtual string GetUniqueLoadID() => "Thing_" + ThingID;
        public override string ToString() => ThingID;
    }

    public partial class ThingWithComps : Thing
    {
        public List<ThingComp> comps = new List<ThingComp>();
        public List<ThingComp> AllComps => comps;

        public T GetComp<T>() where T : ThingComp => comps.OfType<T>().FirstOrDefault();

        public virtual void InitializeComps()
        {
            comps = new List<ThingComp>();
            foreach (var props in def.comps)
            {
                // A comp whose creation or Initialize throws stops the whole loop here, while the
                // game catches the error, logs it and leaves that comp out.
                var comp = (ThingComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comps.Add(comp);
                comp.Initialize(props);
            }
        }

        public override void PostMake()
        {
            base.PostMake();
            InitializeComps();
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            foreach (var comp in comps.ToList()) comp.PostSpawnSetup(respawningAfterLoad);
        }

        public override void Tick()
        {
            foreach (var comp in comps.ToList()) comp.CompTick();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            if (Scribe.mode == LoadSaveMode.LoadingVars) InitializeComps();
            foreach (var comp in comps) comp.PostExposeData();
        }
    }

    public partial class CompProperties
    {
        public Type compClass = typeof(ThingComp);
    }

    public partial class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;

        public virtual void Initialize(CompProperties props) => this.props = props;
        public virtual void PostSpawnSetup(bool respawningAfterLoad) { }
        public virtual void CompTick() { }
        public virtual void PostExposeData() { }
    }

    public partial class Building : ThingWithComps { }

    public partial struct TargetInfo
    {
        public Thing thingInt;
        public IntVec3 cellInt;
        public Map mapInt;
        public TargetInfo(Thing thing) { thingInt = thing; cellInt = IntVec3.Invalid; mapInt = null; }
        public TargetInfo(IntVec3 cell, Map map, bool allowNullMap = false) { thingInt = null; cellInt = cell; mapInt = map; }
        public static implicit operator TargetInfo(Thing t) => new TargetInfo(t);
    }

    public static partial class Gen
    {
        /// <summary>
        /// The offset for each thing is its ID times 1103 here; the game derives it from a hash of
        /// the ID, so the ticks on which a thing fires differ from the game's.
        /// </summary>
        public static bool IsHashIntervalTick(this Thing t, int interval) => (Find.TickManager.TicksGame + t.thingIDNumber * 1103) % interval == 0;
    }

    public static partial class LongEventHandler
    {
        /// <summary>
        /// Runs the action at once; the game queues it until the current long event has finished.
        /// </summary>
        public static void ExecuteWhenFinished(Action action) => action();
    }

    public static partial class ThingUtility
    {
        public static bool DestroyedOrNull(this Thing t) => t == null || t.Destroyed;
    }

    public static partial class ThingCompUtility
    {
        public static T TryGetComp<T>(this Thing thing) where T : ThingComp => (thing as ThingWithComps)?.GetComp<T>();
    }

    public partial struct Rot4
    {
        public byte rotInt;
        public Rot4(int rot) { rotInt = (byte)rot; }
        public static Rot4 North => new Rot4(0);
        public static Rot4 East => new Rot4(1);
        public static Rot4 South => new Rot4(2);
        public static Rot4 West => new Rot4(3);
        public int AsInt => rotInt;
        public IntVec3 FacingCell => rotInt == 0 ? new IntVec3(0, 0, 1) : rotInt == 1 ? new IntVec3(1, 0, 0) : rotInt == 2 ? new IntVec3(0, 0, -1) : new IntVec3(-1, 0, 0);
        public static bool operator ==(Rot4 a, Rot4 b) => a.rotInt == b.rotInt;
        public static bool operator !=(Rot4 a, Rot4 b) => a.rotInt != b.rotInt;
        public override bool Equals(object o) => o is Rot4 r && r == this;
        public override int GetHashCode() => rotInt;
    }

    public static partial class ThingMaker
    {
        private static int nextID = 1;

        public static Thing MakeThing(ThingDef def, ThingDef stuff = null)
        {
            var thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            thing.stuffInt = stuff;
            thing.thingIDNumber = nextID++;
            thing.PostMake();
            thing.HitPoints = thing.MaxHitPoints;
            return thing;
        }
    }

    public static partial class GenSpawn
    {
        public static Thing Spawn(ThingDef def, IntVec3 loc, Map map, WipeMode wipeMode = WipeMode.Vanish) => Spawn(ThingMaker.MakeThing(def), loc, map, wipeMode);

        public static Thing Spawn(Thing newThing, IntVec3 loc, Map map, WipeMode wipeMode = WipeMode.Vanish) =>
            Spawn(newThing, loc, map, newThing.Rotation, wipeMode);

        /// <summary>
        /// wipeMode is ignored, so anything already on the cell stays; the game wipes such things
        /// or moves them aside, as the mode says.
        /// </summary>
        public static Thing Spawn(Thing newThing, IntVec3 loc, Map map, Rot4 rot, WipeMode wipeMode = WipeMode.Vanish, bool respawningAfterLoad = false)
        {
            newThing.Position = loc;
            newThing.Rotation = rot;
            newThing.SpawnSetup(map, respawningAfterLoad);
            return newThing;
        }
    }

    public enum WipeMode { Vanish, FullRefund, VanishOrMoveAside }
}
