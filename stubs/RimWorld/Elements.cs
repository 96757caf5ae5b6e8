// Stand-in for the game's traps, turrets, explosive projectiles, explosions, gas, filth, roofs, flood fill and tweak values: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace UnityEngine
{
    public partial struct Quaternion
    {
        /// <summary>
        /// In Unity, eulerAngles is a property that converts to and from the quaternion's
        /// components; here it is only a stored field.
        /// </summary>
        public Vector3 eulerAngles;
    }

    public partial struct Vector3
    {
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    public static partial class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }

    public static partial class Graphics
    {
        /// <summary>
        /// Draws nothing here, unlike Unity's Graphics.DrawMesh.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }
}

namespace Verse
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class TweakValue : Attribute
    {
        /// <summary>
        /// The arguments are dropped here; the game's attribute keeps the category and range for
        /// its tweak menu.
        /// </summary>
        public TweakValue(string category, float min = 0f, float max = 100f) { }
    }

    public partial class DefModExtension
    {
        public virtual IEnumerable<string> ConfigErrors() => Enumerable.Empty<string>();
    }

    public partial class GraphicData
    {
        public void ResolveReferencesSpecial() { }
    }

    public static partial class MeshPool
    {
        /// <summary>
        /// The size is ignored and a new empty mesh is made on each call, unlike the game, which
        /// gives a shared plane mesh of that size.
        /// </summary>
        public static Mesh GridPlane(Vector2 size) => new Mesh();
    }

    public partial class ProjectileProperties
    {
        public float explosionRadius, shadowSize;
    }

    public abstract partial class Projectile
    {
        public Quaternion ExactRotation => new Quaternion { eulerAngles = new Vector3(0f, (destination - origin).AngleFlat(), 0f) };
    }

    public partial class ThingWithComps
    {
        /// <summary>
        /// Does nothing here; the game calls PostDraw on each comp.
        /// </summary>
        public void Comps_PostDraw() { }
    }

    public partial class ThingDef
    {
        public bool rotatable = true;
    }

    public partial struct Rot4
    {
        public static Rot4 Random => new Rot4(Rand.Range(0, 4));
    }

    public partial struct CellRect
    {
        public Vector3 RandomVector3 => new Vector3(Rand.Range(minX, maxX + 1f), 0f, Rand.Range(minZ, maxZ + 1f));
    }

    public partial struct LocalTargetInfo
    {
        public Vector3 CenterVector3 => HasThing ? Thing.DrawPos : Cell.ToVector3Shifted();
    }

    public static partial class Vector3Utility
    {
        public static Vector3 RotatedBy(this Vector3 v, float angle)
        {
            double a = angle * Math.PI / 180.0, cos = Math.Cos(a), sin = Math.Sin(a);
            return new Vector3((float)(cos * v.x + sin * v.z), v.y, (float)(-sin * v.x + cos * v.z));
        }
    }

    public static partial class GenMath
    {
        public static float InverseParabola(float x) => 4f * x * (1f - x);
    }

    public static partial class Gen
    {
        public static Vector3 RandomHorizontalVector(float max) => new Vector3(Rand.Range(-max, max), 0f, Rand.Range(-max, max));
    }

    public static partial class FleckMaker
    {
        public static void ThrowDustPuff(Vector3 loc, Map map, float scale) { }
    }

    public static partial class GridsUtility
    {
        public static T GetFirstThing<T>(this IntVec3 c, Map map) where T : Thing => c.GetThingList(map).OfType<T>().FirstOrDefault();
        public static Thing GetFirstThing(this IntVec3 c, Map map, ThingDef def) => c.GetThingList(map).FirstOrDefault(t => t.def == def);
        public static bool AnyGas(this IntVec3 c, Map map, GasType gasType) => map.gasGrid.DensityAt(CellIndicesUtility.CellToIndex(c, map.Size.x), gasType) > 0;
    }

    public static partial class CellIndicesUtility
    {
        public static int CellToIndex(IntVec3 c, int mapSizeX) => c.z * mapSizeX + c.x;
    }

    public partial class RoofGrid
    {
        public void SetRoof(IntVec3 c, RoofDef def)
        {
            if (def == null) roofs.Remove(c);
            else roofs[c] = def;
        }
    }

    public partial class WeatherManager
    {
        /// <summary>
        /// Switches at once here; the game blends from the current weather over a transition.
        /// </summary>
        public void TransitionTo(WeatherDef newWeather) => curWeather = newWeather;
    }

    // Gas densities per cell index: rot stink, blind smoke, toxic gas.
    public partial class GasGrid
    {
        public Dictionary<int, byte[]> density = new Dictionary<int, byte[]>();
        public byte DensityAt(int index, GasType gasType) => density.TryGetValue(index, out var d) ? d[(int)gasType] : (byte)0;
        public void SetDirect(int index, byte smoke, byte toxic, byte rotStink) => density[index] = new[] { rotStink, smoke, toxic };
        /// <summary>
        /// Density is capped at 255 and nothing spills into neighbouring cells, unlike the game's
        /// grid when a cell overflows.
        /// </summary>
        public void AddGas(IntVec3 c, Map map, GasType gasType, int amount)
        {
            int index = CellIndicesUtility.CellToIndex(c, map.Size.x);
            var d = density.TryGetValue(index, out var old) ? old : new byte[3];
            d[(int)gasType] = (byte)Math.Min(255, d[(int)gasType] + amount);
            density[index] = d;
        }
    }

    public enum MapMeshFlag { Gas }

    public partial class MapDrawer
    {
        public void MapMeshDirty(IntVec3 loc, MapMeshFlag dirtyFlags) { }
    }

    // Visits the connected cells (by the four sides) that pass the check, starting at root.
    public partial class FloodFiller
    {
        public Map map;
        public void FloodFill(IntVec3 root, Predicate<IntVec3> passCheck, Action<IntVec3> processor)
        {
            var seen = new HashSet<IntVec3> { root };
            var open = new Queue<IntVec3>();
            open.Enqueue(root);
            while (open.Count > 0)
            {
                var c = open.Dequeue();
                if (!c.InBounds(map) || !passCheck(c)) continue;
                processor(c);
                foreach (var d in new[] { new IntVec3(1, 0, 0), new IntVec3(-1, 0, 0), new IntVec3(0, 0, 1), new IntVec3(0, 0, -1) })
                {
                    if (seen.Add(c + d)) open.Enqueue(c + d);
                }
            }
        }
    }

    public partial class Map : IThingHolder
    {
        public GasGrid gasGrid = new GasGrid();
        public MapDrawer mapDrawer = new MapDrawer();
        private FloodFiller floodFillerInt;
        public FloodFiller floodFiller => floodFillerInt ??= new FloodFiller { map = this };
    }

    public partial class DamageDef
    {
        public int defaultDamage = 10;
    }

    public static partial class ThingListGroupHelper
    {
        /// <summary>
        /// Every group but FilthSlag gives false here, unlike the game, which sorts defs into all
        /// of its groups.
        /// </summary>
        public static bool Includes(this ThingRequestGroup group, ThingDef def) =>
            group == ThingRequestGroup.FilthSlag && (typeof(Filth).IsAssignableFrom(def.thingClass) || def.defName.StartsWith("ChunkSlag"));
    }

    public partial class Effecter
    {
        public EffecterDef def;
        public int ticksLeft;
    }

    public partial class EffecterDef
    {
        /// <summary>
        /// Both targets and the map are ignored; the effecter gets only its def, unlike the game's.
        /// </summary>
        public Effecter Spawn(IntVec3 target, IntVec3 target2, Map map) => new Effecter { def = this };
    }

    public partial class BattleLogEntry_RangedImpact : LogEntry_DamageResult
    {
        /// <summary>
        /// Keeps none of its arguments here, unlike the game's log entry.
        /// </summary>
        public BattleLogEntry_RangedImpact(Thing initiator, Thing recipient, Thing originalTarget, ThingDef weaponDef, ThingDef projectileDef, ThingDef coverDef) { }
    }

    // A bullet hit slows the pawn for a while.
    public partial class StaggerHandler
    {
        public int staggeredUntilTick = -1;
        public bool Staggered => Find.TickManager.TicksGame < staggeredUntilTick;
        public void Notify_BulletImpact(Projectile bullet) => staggeredUntilTick = Find.TickManager.TicksGame + 95;
    }

    // Spawned by DoExplosion; from its first tick it reaches outward, propagationSpeed cells a tick.
    public partial class Explosion
    {
        public float radius, propagationSpeed = 1f, chanceToStartFire, postExplosionSpawnChance;
        public ThingDef postExplosionSpawnThingDef;
        public GasType? postExplosionGasType;
        public List<IntVec3> cellsToAffect = new List<IntVec3>();
        public List<Thing> damagedThings = new List<Thing>(), ignoredThings;
        public int age;

        public override void Tick()
        {
            age++;
            foreach (var c in cellsToAffect.Where(c => c.DistanceTo(Position) <= age * propagationSpeed).ToList())
            {
                cellsToAffect.Remove(c);
                damType.Worker.ExplosionAffectCell(this, c, damagedThings, ignoredThings, true);
                if (postExplosionSpawnThingDef != null && Rand.Chance(postExplosionSpawnChance)) GenSpawn.Spawn(postExplosionSpawnThingDef, c, Map);
                if (postExplosionGasType is GasType gas) Map.gasGrid.AddGas(c, Map, gas, 255);
                if (Rand.Chance(chanceToStartFire)) FireUtility.TryStartFireIn(c, Map, Rand.Range(0.2f, 0.6f));
            }
            if (cellsToAffect.Count == 0) Destroy();
        }
    }

    public partial class Pawn_StanceTracker
    {
        public StaggerHandler stagger = new StaggerHandler();
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Fire
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SpawnSetup(Map map, bool respawningAfterLoad) => base.SpawnSetup(map, respawningAfterLoad);
    }

    public static partial class FireUtility
    {
        public static bool TryStartFireIn(IntVec3 c, Map map, float fireSize)
        {
            if (ChanceToStartFireIn(c, map) <= 0f) return false;
            var fire = (Fire)ThingMaker.MakeThing(ThingDefOf.Fire);
            fire.fireSize = fireSize;
            GenSpawn.Spawn(fire, c, map);
            return true;
        }
    }

    // Filth of a kind lies once per cell; more of it makes the existing one thicker.
    public static partial class FilthMaker
    {
        public static bool TryMakeFilth(IntVec3 c, Map map, ThingDef filthDef, int count = 1)
        {
            if (!c.Walkable(map)) return false;
            // Thickness grows without limit here, while the game caps filth thickness.
            if (c.GetFirstThing(map, filthDef) is Filth filth) filth.thickness += count;
            else ((Filth)GenSpawn.Spawn(filthDef, c, map)).thickness = count;
            return true;
        }
    }

    public partial class Filth
    {
        public int thickness = 1;
    }

    public partial class Building_Turret : Building { }

    public partial class Building_TurretGun : Building_Turret { }

    // Springs on a pawn that steps onto its cell and doesn't know of it (not of the trap's faction).
    public partial class Building_Trap : Building
    {
        public List<Pawn> touchingPawns = new List<Pawn>();

        public override void Tick()
        {
            base.Tick();
            if (!Spawned) return;
            foreach (var p in Position.GetThingList(Map).OfType<Pawn>().ToList())
            {
                if (touchingPawns.Contains(p)) continue;
                touchingPawns.Add(p);
                CheckSpring(p);
            }
            touchingPawns.RemoveAll(p => !p.Spawned || p.Position != Position);
        }

        public bool KnowsOfTrap(Pawn p) => p.Faction != null && p.Faction == Faction;

        /// <summary>
        /// Only 0 or 1 here; the game's chance also depends on the trap's stats and on the pawn.
        /// </summary>
        public float SpringChance(Pawn p) => KnowsOfTrap(p) ? 0f : 1f;

        public void CheckSpring(Pawn p)
        {
            if (Spawned && Rand.Chance(SpringChance(p))) Spring(p);
        }

        public virtual void Spring(Pawn p) { }
    }

    public partial class Building_TrapExplosive : Building_Trap
    {
        public override void Spring(Pawn p) => GetComp<CompExplosive>()?.StartWick();
    }

    public partial class CompProperties_Explosive : CompProperties
    {
        public float explosiveRadius = 1.9f;
        public DamageDef explosiveDamageType;
        public int wickTicks = 15;
        public CompProperties_Explosive() { compClass = typeof(CompExplosive); }
    }

    // Burns its wick, then blows its parent up.
    public partial class CompExplosive : ThingComp
    {
        public int wickTicksLeft = -1;
        public CompProperties_Explosive Props => (CompProperties_Explosive)props;

        public void StartWick()
        {
            if (wickTicksLeft < 0) wickTicksLeft = Props.wickTicks;
        }

        public override void CompTick()
        {
            if (wickTicksLeft < 0 || --wickTicksLeft > 0) return;
            var map = parent.Map;
            parent.Destroy(DestroyMode.KillFinalize);
            GenExplosion.DoExplosion(parent.Position, map, Props.explosiveRadius, Props.explosiveDamageType, parent);
        }
    }

    // Explodes where it lands, with its projectile's radius, damage and amount.
    public partial class Projectile_Explosive : Projectile
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            var map = Map;
            base.Impact(hitThing, blockedByShield);
            // Explodes at once here; the game first counts down when the projectile def sets an
            // explosion delay.
            GenExplosion.DoExplosion(Position, map, def.projectile.explosionRadius, def.projectile.damageDef, launcher, DamageAmount, ArmorPenetration, null, equipmentDef, def, intendedTarget.Thing);
        }
    }

    public static partial class DamageDefOf
    {
        public static DamageDef Smoke, Flame, Crush;
    }

    public static partial class ThingDefOf
    {
        public static ThingDef Filth_Dirt, Filth_RubbleRock, CollapsedRocks;
    }
}
