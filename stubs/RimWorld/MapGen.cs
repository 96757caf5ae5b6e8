// Stand-in for the game's map generation (gen steps, BaseGen settlements, site parts) and pawn groups: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using RimWorld.BaseGen;
using RimWorld.Planet;

namespace Verse
{
    public partial class GenStepDef : Def
    {
        public GenStep genStep;
        public float order;
    }

    public abstract partial class GenStep
    {
        public abstract void Generate(Map map, GenStepParams parms);
    }

    public partial struct GenStepParams
    {
        public SitePart sitePart;
    }

    public partial class MapGeneratorDef : Def
    {
        public List<GenStepDef> genSteps = new List<GenStepDef>();
    }

    public partial class PawnKindDef
    {
        public float combatPower = 100f;
    }

    public partial class Map
    {
        public Faction parentFaction;
        public Faction ParentFaction => parentFaction;
    }

    public static partial class MapGenerator
    {
        private static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public static List<IntVec3> rootsToUnfog = new List<IntVec3>();

        public static bool TryGetVar<T>(string name, out T var)
        {
            bool found = data.TryGetValue(name, out var v);
            var = found ? (T)v : default;
            return found;
        }

        public static void SetVar<T>(string name, T var) => data[name] = var;

        // The host's map generation: a new map owned by the faction, then the def's gen steps in order.
        public static Map GenerateMap(IntVec3 mapSize, Faction parentFaction, MapGeneratorDef mapGenerator, SitePart sitePart = null)
        {
            data.Clear();
            rootsToUnfog.Clear();
            BaseGen.globalSettings = new GlobalSettings();
            var map = GameHost.NewMap(mapSize.x);
            map.parentFaction = parentFaction;
            map.IsPlayerHome = parentFaction != null && parentFaction.IsPlayer;
            // Only the def's gen steps run, on an empty map; the game also seeds the random
            // generator for each step.
            foreach (var step in mapGenerator.genSteps.OrderBy(s => s.order)) step.genStep.Generate(map, new GenStepParams { sitePart = sitePart });
            return map;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public partial class SitePartParams
    {
        public float threatPoints, lootMarketValue;
        public int randomValue;
    }

    public partial class SitePart
    {
        public SitePartParams parms = new SitePartParams();
        public int expectedEnemyCount = -1;
    }

    public static partial class OutpostSitePartUtility
    {
        public static int GetPawnGroupMakerSeed(SitePartParams parms) => parms.randomValue;
    }

    public partial class FactionManager
    {
        /// <summary>
        /// All three flags are ignored, so any hostile faction can be picked; the game uses them to
        /// filter out hidden, defeated and non-humanlike factions.
        /// </summary>
        public Faction RandomEnemyFaction(bool allowHidden = false, bool allowDefeated = false, bool allowNonHumanlike = true) =>
            allFactions.Where(f => f.HostileTo(OfPlayer)).RandomElement();
    }

    public abstract partial class GenStep_Outpost : GenStep
    {
        public bool settlementDontGeneratePawns, attackWhenPlayerBecameEnemy, allowGeneratingThronerooms = true, generateLoot = true, allowGeneratingFarms = true, unfogged;
        public PawnGroupKindDef pawnGroupKindDef;
        public FloatRange defaultPawnGroupPointsRange = new FloatRange(400f, 1000f);
        public int requiredWorshippedTerminalRooms;

        // A 12x12 camp around the rect to defend, kept inside the map.
        public CellRect GetOutpostRect(CellRect rectToDefend, List<CellRect> usedRects, Map map)
        {
            int x = Math.Max(0, Math.Min(map.Size.x - 12, (rectToDefend.minX + rectToDefend.maxX) / 2 - 6));
            int z = Math.Max(0, Math.Min(map.Size.z - 12, (rectToDefend.minZ + rectToDefend.maxZ) / 2 - 6));
            return new CellRect(x, z, 12, 12);
        }
    }

    public partial class GenStep_Settlement
    {
        // A 5x5 pad beside the rect's east edge.
        public static void GenerateLandingPadNearby(CellRect rect, Map map, Faction faction, out CellRect usedRect) => usedRect = new CellRect(rect.maxX + 2, rect.minZ, 5, 5);
    }

    public partial class FactionDef
    {
        public List<PawnGroupMaker> pawnGroupMakers;
    }

    public partial class PawnGroupKindDef : Def { }

    public partial class PawnGenOption
    {
        public PawnKindDef kind;
        public float selectionWeight = 1f;
    }

    public partial class PawnGroupMakerParms
    {
        public PawnGroupKindDef groupKind;
        public Faction faction;
        public float points;
        public int? seed;
    }

    // A group buys pawns from its options by weight until the points no longer buy the cheapest.
    public partial class PawnGroupMaker
    {
        public PawnGroupKindDef kindDef;
        public float commonality = 100f;
        public List<PawnGenOption> options = new List<PawnGenOption>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool CanGenerateFrom(PawnGroupMakerParms parms) => options.Any(o => o.kind.combatPower <= parms.points);

        public IEnumerable<Pawn> GeneratePawns(PawnGroupMakerParms parms)
        {
            float points = parms.points;
            var pawns = new List<Pawn>();
            // parms.seed is unused in this stub; the game seeds its picks with it, so the same
            // seed gives the same group.
            while (options.Where(o => o.kind.combatPower <= points).TryRandomElementByWeight(o => o.selectionWeight, out var option))
            {
                pawns.Add(PawnGenerator.GeneratePawn(option.kind, parms.faction));
                points -= option.kind.combatPower;
            }
            return pawns;
        }
    }

    public static partial class PawnGroupMakerUtility
    {
        public static IEnumerable<Pawn> GeneratePawns(PawnGroupMakerParms parms, bool warnOnZeroResults = true) =>
            TryGetRandomPawnGroupMaker(parms, out var maker) ? maker.GeneratePawns(parms) : Enumerable.Empty<Pawn>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryGetRandomPawnGroupMaker(PawnGroupMakerParms parms, out PawnGroupMaker pawnGroupMaker)
        {
            pawnGroupMaker = null;
            return parms.faction.def.pawnGroupMakers != null && parms.faction.def.pawnGroupMakers
                .Where(gm => gm.kindDef == parms.groupKind && gm.CanGenerateFrom(parms)).TryRandomElementByWeight(gm => gm.commonality, out pawnGroupMaker);
        }
    }
}

namespace RimWorld.BaseGen
{
    using Verse;

    public partial struct ResolveParams
    {
        public CellRect rect;
        public Faction faction;
        public SitePart sitePart;
        public PawnGroupKindDef pawnGroupKindDef;
        public int? edgeDefenseWidth, edgeDefenseTurretsCount, edgeDefenseMortarsCount, bedCount, settlementPawnGroupSeed;
        public bool? settlementDontGeneratePawns, attackWhenPlayerBecameEnemy, allowGeneratingThronerooms;
        public float? settlementPawnGroupPoints, lootMarketValue;
    }

    public partial class GlobalSettings
    {
        public Map map;
        public int minBuildings, minBarracks, requiredWorshippedTerminalRooms, maxFarms = -1, minThroneRooms, minLandingPads, landingPadsGenerated;
    }

    public partial class SymbolStack
    {
        public Stack<KeyValuePair<string, ResolveParams>> stack = new Stack<KeyValuePair<string, ResolveParams>>();
        public void Push(string symbol, ResolveParams resolveParams, string customNameForPath = null) => stack.Push(new KeyValuePair<string, ResolveParams>(symbol, resolveParams));
    }

    // Resolves the pushed symbols: a settlement is walled on its edge and roofed inside, with its faction's pawns inside unless told not to.
    public static partial class BaseGen
    {
        public static GlobalSettings globalSettings = new GlobalSettings();
        public static SymbolStack symbolStack = new SymbolStack();

        public static void Generate()
        {
            var map = globalSettings.map;
            while (symbolStack.stack.Count > 0)
            {
                // Symbol names are ignored: every entry becomes a walled, roofed settlement, where
                // the game hands each symbol to its own resolvers.
                var rp = symbolStack.stack.Pop().Value;
                var inside = new CellRect(rp.rect.minX + 1, rp.rect.minZ + 1, rp.rect.maxX - rp.rect.minX - 1, rp.rect.maxZ - rp.rect.minZ - 1);
                foreach (var c in rp.rect.Cells)
                {
                    if (!inside.Contains(c)) GenSpawn.Spawn(ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("Wall")), c, map).SetFaction(rp.faction);
                    else map.roofGrid.roofs[c] = DefDatabase<RoofDef>.GetNamed("RoofConstructed");
                }
                if (rp.settlementDontGeneratePawns == true) continue;
                var parms = new PawnGroupMakerParms { groupKind = rp.pawnGroupKindDef ?? DefDatabase<PawnGroupKindDef>.GetNamed("Settlement"), faction = rp.faction, points = rp.settlementPawnGroupPoints ?? 250f, seed = rp.settlementPawnGroupSeed };
                foreach (var pawn in PawnGroupMakerUtility.GeneratePawns(parms)) GenSpawn.Spawn(pawn, inside.Cells.RandomElement(), map);
            }
        }
    }
}

namespace Verse
{
    public static partial class GenCollection
    {
        public static IEnumerable<T> InRandomOrder<T>(this IEnumerable<T> source, IList<T> workingList = null) => source.OrderBy(_ => Rand.Value).ToList();

        public static bool TryRandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weightSelector, out T result)
        {
            var list = source.Where(e => weightSelector(e) > 0f).ToList();
            result = list.Count > 0 ? list.RandomElementByWeight(weightSelector) : default;
            return list.Count > 0;
        }
    }
}

namespace Verse
{
    using System.Collections;

    public partial struct CellRect : IEnumerable<IntVec3>
    {
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial struct FloatRange
    {
        public float RandomInRange => Rand.Range(min, max);
    }

    public static partial class Rand
    {
        public static bool Bool => Value < 0.5f;
    }
}
