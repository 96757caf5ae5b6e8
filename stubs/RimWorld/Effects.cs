// Stand-in for the game's map effects (motes, flecks, fire, filth, sounds, explosions): not the real game. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.Sound;

namespace Verse
{
    public partial class Mote : Thing
    {
        public Vector3 exactPosition;
        public Vector3 exactScale = Vector3.one;
        public Color instanceColor = Color.white;
        public Thing attachedTo;
        public Vector3 attachOffset;

        public float Scale { get => exactScale.x; set => exactScale = new Vector3(value, 1f, value); }
        public override Vector3 DrawPos => exactPosition;

        public void Attach(Thing a) => Attach(a, Vector3.zero);
        public void Attach(Thing a, Vector3 offset)
        {
            attachedTo = a;
            attachOffset = offset;
        }

        public override void Tick()
        {
            // Motes never expire by age in this stub, unlike the game, where each lasts only for
            // its def's lifespan.
            if (attachedTo == null) return;
            if (attachedTo.Destroyed || !attachedTo.Spawned) Destroy();
            else exactPosition = attachedTo.DrawPos + attachOffset;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref exactPosition, "exactPosition");
            Scribe_Values.Look(ref exactScale, "exactScale");
            Scribe_References.Look(ref attachedTo, "attachedTo");
        }
    }

    public partial class FleckDef : Def { }

    public partial class FleckManager
    {
        public void CreateFleck(FleckCreationData fleckData) { }
    }

    public partial class Map
    {
        public FleckManager flecks = new FleckManager();
    }

    public static partial class FleckMaker
    {
        public static FleckCreationData GetDataStatic(Vector3 loc, Map map, FleckDef fleckDef, float scale = 1f) =>
            new FleckCreationData { def = fleckDef, spawnPosition = loc, scale = scale };
        public static void ThrowMicroSparks(Vector3 loc, Map map) { }
        public static void ThrowSmoke(Vector3 loc, Map map, float size) { }
        public static void ThrowTornadoDustPuff(Vector3 loc, Map map, float scale, Color color) { }
        /// <summary>
        /// Only map bounds are checked in this stub. The game also skips spots outside the camera
        /// view unless drawOffscreen is set.
        /// </summary>
        public static bool ShouldSpawnMotesAt(this Vector3 loc, Map map, bool drawOffscreen = true) => loc.InBounds(map);
    }

    public abstract partial class AttachableThing : Thing
    {
        public Thing parent;
        public virtual string InspectStringAddon => null;
        public override IntVec3 Position { get => parent != null && parent.Spawned ? parent.Position : base.Position; set => base.Position = value; }
        public virtual void AttachTo(Thing parent)
        {
            this.parent = parent;
            parent.TryGetComp<CompAttachBase>()?.AddAttachment(this);
        }
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref parent, "parent");
        }
    }

    public enum GasType : byte { RotStink, BlindSmoke, ToxGas }

    public static partial class GenExplosion
    {
        public static void DoExplosion(IntVec3 center, Map map, float radius, DamageDef damType, Thing instigator, int damAmount = -1, float armorPenetration = -1f,
            SoundDef explosionSound = null, ThingDef weapon = null, ThingDef projectile = null, Thing intendedTarget = null, ThingDef postExplosionSpawnThingDef = null,
            float postExplosionSpawnChance = 0f, int postExplosionSpawnThingCount = 1, GasType? postExplosionGasType = null, bool applyDamageToExplosionCellsNeighbors = false,
            ThingDef preExplosionSpawnThingDef = null, float preExplosionSpawnChance = 0f, int preExplosionSpawnThingCount = 1, float chanceToStartFire = 0f,
            bool damageFalloff = false, float? direction = null, List<Thing> ignoredThings = null, FloatRange? affectedAngle = null, bool doVisualEffects = true,
            float propagationSpeed = 1f, float excludeRadius = 0f, bool doSoundEffects = true, ThingDef postExplosionSpawnThingDefWater = null, float screenShakeFactor = 1f)
        {
            // Sounds, visual effects, screen shake, damage falloff, direction, pre-explosion
            // spawns, water spawns and neighbour-cell damage are ignored in this stub, though the
            // game uses them.
            var explosion = (Explosion)ThingMaker.MakeThing(ThingDefOf.Explosion);
            explosion.instigator = instigator;
            explosion.damType = damType;
            explosion.damAmount = damAmount < 0 ? damType.defaultDamage : damAmount;
            explosion.armorPenetration = armorPenetration;
            explosion.weapon = weapon;
            explosion.intendedTarget = intendedTarget;
            explosion.radius = radius;
            explosion.propagationSpeed = propagationSpeed;
            explosion.chanceToStartFire = chanceToStartFire;
            explosion.postExplosionSpawnThingDef = postExplosionSpawnThingDef;
            explosion.postExplosionSpawnChance = postExplosionSpawnChance;
            explosion.postExplosionGasType = postExplosionGasType;
            explosion.ignoredThings = ignoredThings;
            // A cone: the flat angle from the centre, measured like atan2(-dz, dx) in degrees, within the range.
            bool InAngle(IntVec3 c) => affectedAngle == null || c == center || InRange(affectedAngle.Value, (float)(Math.Atan2(-(c.z - center.z), c.x - center.x) * 180.0 / Math.PI));
            explosion.cellsToAffect = GenRadial.RadialCellsAround(center, radius, true)
                .Where(c => c.InBounds(map) && c.DistanceTo(center) >= excludeRadius && InAngle(c) && GenSight.LineOfSight(center, c, map)).ToList();
            GenSpawn.Spawn(explosion, center, map);
        }

        private static bool InRange(FloatRange range, float angle)
        {
            for (float a = angle - 720f; a <= angle + 720f; a += 360f)
                if (a >= range.min && a <= range.max) return true;
            return false;
        }
    }

    public static partial class AttachmentUtility
    {
        public static bool HasAttachment(this Thing t, ThingDef def) => t.TryGetComp<CompAttachBase>()?.HasAttachment(def) ?? false;
        public static Thing GetAttachment(this Thing t, ThingDef def) => t.TryGetComp<CompAttachBase>()?.GetAttachment(def);
    }
}

namespace Verse.Sound
{
    public partial interface ISizeReporter { }

    public enum MaintenanceType { None, PerTick, PerFrame }

    public partial struct SoundInfo
    {
        public float volumeFactor;
        public static SoundInfo InMap(TargetInfo maker, MaintenanceType maint = MaintenanceType.None) => new SoundInfo { volumeFactor = 1f };
    }

    public partial class Sustainer
    {
        public SoundDef def;
        public SoundInfo info;
        public void Maintain() { }
    }

    public static partial class SoundStarter
    {
        public static Sustainer TrySpawnSustainer(this SoundDef soundDef, SoundInfo info) => new Sustainer { def = soundDef, info = info };
    }

    public static partial class SustainerAggregatorUtility
    {
        public static Sustainer AggregateOrSpawnSustainerFor(ISizeReporter reporter, SoundDef def, SoundInfo info) => def.TrySpawnSustainer(info);
    }
}

namespace RimWorld
{
    using Verse;

    public partial struct FleckCreationData
    {
        public FleckDef def;
        public Vector3 spawnPosition;
        public float scale, rotationRate, velocityAngle, velocitySpeed;
    }

    [DefOf]
    public static partial class SoundDefOf
    {
        public static SoundDef FireBurning, Tornado;
    }

    [DefOf]
    public static partial class FleckDefOf
    {
        public static FleckDef FireGlow;
    }

    public partial class Fire : AttachableThing, ISizeReporter
    {
        public static int fireCount, lastFireCountUpdateTick = -1;
        public static readonly IntRange SmokeIntervalRange = new IntRange(120, 200);
        public float fireSize = 0.1f, flammabilityMax;
        public int ticksSinceSpawn, ticksSinceSpread, ticksUntilSmoke;
        public Sustainer sustainer;
        public List<Thing> flammableList = new List<Thing>();

        public float SpreadInterval => Math.Max(60f, 150f / Math.Max(fireSize, 0.1f));
        public bool VulnerableToRain() => !Position.Roofed(Map);

        public void TryBurnFloor()
        {
            var terrain = Position.GetTerrain(Map);
            if (terrain.burnedDef != null) Map.terrainGrid.terrain[Position] = terrain.burnedDef;
        }

        /// <summary>
        /// Fire in this stub only counts ticks; it never grows, spreads, deals damage or burns out
        /// as it does in the game.
        /// </summary>
        public override void Tick() => ticksSinceSpawn++;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref fireSize, "fireSize");
        }
    }

    [DefOf]
    public static partial class ThingDefOf
    {
        public static ThingDef Fire, Filth_MachineBits, Wall, Explosion;
    }

    public partial class Filth : Thing { }

    public static partial class FireUtility
    {
        /// <summary>
        /// Only living, spawned pawns can catch fire in this stub; the game also lets other
        /// flammable things with hit points catch fire.
        /// </summary>
        public static bool CanEverAttachFire(this Thing t) =>
            t is Pawn p && !p.Dead && t.Spawned && t.GetStatValue(StatDefOf.Flammability) > 0f;

        public static float ChanceToAttachFireCumulative(this Thing t, float freqInTicks) =>
            t.CanEverAttachFire() ? 1f - (float)Math.Pow(1f - 0.001f * Math.Min(1f, t.GetStatValue(StatDefOf.Flammability)), freqInTicks) : 0f;

        public static bool TerrainFlammableNow(this IntVec3 c, Map map) =>
            !c.GetTerrain(map).extinguishesFire && c.GetTerrain(map).GetStatValueAbstract(StatDefOf.Flammability) > 0.01f;

        public static float ChanceToStartFireIn(IntVec3 c, Map map)
        {
            if (!c.InBounds(map)) return 0f;
            var things = c.GetThingList(map);
            if (things.Any(t => t is Fire)) return 0f;
            float f = c.TerrainFlammableNow(map) ? c.GetTerrain(map).GetStatValueAbstract(StatDefOf.Flammability) : 0f;
            foreach (var t in things) f = Math.Max(f, t.GetStatValue(StatDefOf.Flammability));
            return Math.Min(f, 1f);
        }

        public static void TryAttachFire(this Thing t, float fireSize)
        {
            if (!t.CanEverAttachFire() || t.HasAttachment(ThingDefOf.Fire)) return;
            var fire = (Fire)ThingMaker.MakeThing(ThingDefOf.Fire);
            fire.fireSize = fireSize;
            fire.AttachTo(t);
            GenSpawn.Spawn(fire, t.Position, t.Map);
        }
    }
}
