// Stand-in for the game's map grids (things, terrain, roofs, fog, snow), weather, wind and temperature: not the real game.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public enum Traversability { Standable, PassThroughOnly, Impassable }

    public partial class ThingDef
    {
        public Traversability passability;
    }

    public partial class TerrainDef : BuildableDef
    {
        public bool extinguishesFire;
        public TerrainDef burnedDef;
        public Traversability passability;
    }

    public partial class RoofDef : Def
    {
        public bool isThickRoof;
    }

    public partial class Map
    {
        /// <summary>
        /// Each read makes a new ThingGrid that scans every thing on the map, unlike the game,
        /// which keeps one grid of per-cell lists.
        /// </summary>
        public ThingGrid thingGrid => new ThingGrid { map = this };
        public TerrainGrid terrainGrid = new TerrainGrid();
        public RoofGrid roofGrid = new RoofGrid();
        public FogGrid fogGrid = new FogGrid();
        public SnowGrid snowGrid = new SnowGrid();
        public WeatherManager weatherManager = new WeatherManager();
        public float heatPushed;
    }

    public partial class ThingGrid
    {
        public Map map;
        public List<Thing> ThingsListAt(IntVec3 c) => map.listerThings.AllThings.Where(t => t.Position == c).ToList();
    }

    public partial class TerrainGrid
    {
        private static TerrainDef soil;
        public Dictionary<IntVec3, TerrainDef> terrain = new Dictionary<IntVec3, TerrainDef>();
        public TerrainDef TerrainAt(IntVec3 c) => terrain.TryGetValue(c, out var t) ? t :
            DefDatabase<TerrainDef>.GetNamedSilentFail("Soil") ?? soil ?? (soil = new TerrainDef { defName = "Soil" });
    }

    public partial class RoofGrid
    {
        public Dictionary<IntVec3, RoofDef> roofs = new Dictionary<IntVec3, RoofDef>();
    }

    public partial class FogGrid
    {
        public HashSet<IntVec3> fogged = new HashSet<IntVec3>();
    }

    public partial class SnowGrid
    {
        public Dictionary<IntVec3, float> depth = new Dictionary<IntVec3, float>();
    }

    public partial class WeatherManager
    {
        public WeatherDef curWeather;
        public float RainRate => curWeather?.rainRate ?? 0f;
    }

    public partial class WeatherDef
    {
        public float rainRate;
    }

    public static partial class GenGrid
    {
        public static bool InBounds(this IntVec3 c, Map map) => c.x >= 0 && c.z >= 0 && c.x < map.Size.x && c.z < map.Size.z;
        public static bool InBounds(this Vector3 v, Map map) => v.x >= 0f && v.z >= 0f && v.x < map.Size.x && v.z < map.Size.z;
        public static bool Walkable(this IntVec3 c, Map map) => c.InBounds(map) && c.GetTerrain(map).passability != Traversability.Impassable &&
            !c.GetThingList(map).Any(t => t.def.passability == Traversability.Impassable);
    }

    public static partial class GridsUtility
    {
        public static List<Thing> GetThingList(this IntVec3 c, Map map) => map.thingGrid.ThingsListAt(c);
        public static TerrainDef GetTerrain(this IntVec3 c, Map map) => map.terrainGrid.TerrainAt(c);
        public static RoofDef GetRoof(this IntVec3 c, Map map) => map.roofGrid.roofs.TryGetValue(c, out var r) ? r : null;
        public static bool Roofed(this IntVec3 c, Map map) => c.GetRoof(map) != null;
        /// <summary>
        /// Takes the first Building in the cell, whatever it is, while the game counts only
        /// buildings whose def marks them as edifices.
        /// </summary>
        public static Building GetEdifice(this IntVec3 c, Map map) => c.GetThingList(map).OfType<Building>().FirstOrDefault();
        public static bool Fogged(this IntVec3 c, Map map) => map.fogGrid.fogged.Contains(c);
    }

    public static partial class SnowUtility
    {
        public static void AddSnowRadial(IntVec3 center, Map map, float radius, float depth)
        {
            foreach (var c in GenRadial.RadialCellsAround(center, radius, true))
            {
                if (!c.InBounds(map)) continue;
                map.snowGrid.depth.TryGetValue(c, out float d);
                map.snowGrid.depth[c] = System.Math.Max(0f, System.Math.Min(1f, d + depth));
            }
        }
    }

    public static partial class GenTemperature
    {
        /// <summary>
        /// Only adds the energy to a map-wide total and always returns true, while the game changes
        /// the temperature of the room at the cell.
        /// </summary>
        public static bool PushHeat(IntVec3 c, Map map, float energy)
        {
            map.heatPushed += energy;
            return true;
        }
    }
}

namespace Verse.Noise
{
    public abstract partial class ModuleBase { }
}

namespace RimWorld
{
    using Verse;

    public partial class Building_Door : Building { }

    public partial class CompWindSource : ThingComp
    {
        public float wind;
    }
}
