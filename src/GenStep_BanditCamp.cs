/*
 * Builds an enemy camp the way the outpost step does, then hides technique scrolls inside it.
 * Settlement parameters come from the site part when there is one, BaseGen builds the camp, and
 * its rect joins the map generator's shared UsedRects list so later steps avoid it.
 */
using RimWorld;
using RimWorld.BaseGen;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class GenStep_BanditCamp : GenStep_Outpost
    {
        public override void Generate(Map map, GenStepParams parms)
        {
            if (!MapGenerator.TryGetVar("RectOfInterest", out CellRect rectOfInterest))
            {
                rectOfInterest = CellRect.SingleCell(map.Center);
            }
            if (!MapGenerator.TryGetVar("UsedRects", out List<CellRect> usedRects))
            {
                // The list is registered in MapGenerator so this step and later steps share one
                // instance.
                usedRects = new List<CellRect>();
                MapGenerator.SetVar("UsedRects", usedRects);
            }
            // Player-owned or unowned maps get a random enemy faction instead.
            Faction faction = ((map.ParentFaction == null || map.ParentFaction == Faction.OfPlayer) ? Find.FactionManager.RandomEnemyFaction() : map.ParentFaction);
            ResolveParams resolveParams = default(ResolveParams);
            resolveParams.rect = GetOutpostRect(rectOfInterest, usedRects, map);
            resolveParams.faction = faction;
            resolveParams.edgeDefenseWidth = 2;
            resolveParams.edgeDefenseTurretsCount = Rand.RangeInclusive(0, 1);
            resolveParams.edgeDefenseMortarsCount = 0;
            resolveParams.settlementDontGeneratePawns = settlementDontGeneratePawns;
            // No site part, or an expected enemy count of -1, leaves bedCount null instead of a
            // fixed number.
            resolveParams.bedCount = ((parms.sitePart != null && parms.sitePart.expectedEnemyCount != -1) ? new int?(parms.sitePart.expectedEnemyCount) : null);
            resolveParams.sitePart = parms.sitePart;
            resolveParams.attackWhenPlayerBecameEnemy = attackWhenPlayerBecameEnemy;
            resolveParams.pawnGroupKindDef = pawnGroupKindDef;
            if (parms.sitePart != null)
            {
                resolveParams.settlementPawnGroupPoints = parms.sitePart.parms.threatPoints;
                resolveParams.settlementPawnGroupSeed = OutpostSitePartUtility.GetPawnGroupMakerSeed(parms.sitePart.parms);
            }
            else
            {
                // Without a site part, points come from the default range and no group seed is
                // set.
                resolveParams.settlementPawnGroupPoints = defaultPawnGroupPointsRange.RandomInRange;
            }
            resolveParams.allowGeneratingThronerooms = allowGeneratingThronerooms;
            if (generateLoot)
            {
                if (parms.sitePart != null)
                {
                    resolveParams.lootMarketValue = parms.sitePart.parms.lootMarketValue;
                }
                else
                {
                    resolveParams.lootMarketValue = null;
                }
            }
            else
            {
                // With loot disabled the value is forced to 0; with loot enabled but no site part
                // it stays null.
                resolveParams.lootMarketValue = 0f;
            }
            BaseGen.globalSettings.map = map;
            // One building per worshipped terminal room plus one; for example, 2 rooms require 3
            // buildings.
            BaseGen.globalSettings.minBuildings = requiredWorshippedTerminalRooms + 1;
            BaseGen.globalSettings.minBarracks = 1;
            BaseGen.globalSettings.requiredWorshippedTerminalRooms = requiredWorshippedTerminalRooms;
            // 0 forbids farms when farm generation is off.
            BaseGen.globalSettings.maxFarms = (allowGeneratingFarms ? (-1) : 0);
            BaseGen.symbolStack.Push("settlement", resolveParams);
            if (faction != null && faction == Faction.OfEmpire)
            {
                // Empire settings are written after the push but before Generate, which is when
                // BaseGen reads them.
                BaseGen.globalSettings.minThroneRooms = (allowGeneratingThronerooms ? 1 : 0);
                BaseGen.globalSettings.minLandingPads = 1;
            }
            BaseGen.Generate();
            CellRect rect;
            // If BaseGen placed no landing pad for the Empire, one is built beside the camp and
            // its rect is reserved too.
            if (faction != null && faction == Faction.OfEmpire && BaseGen.globalSettings.landingPadsGenerated == 0)
            {
                GenStep_Settlement.GenerateLandingPadNearby(resolveParams.rect, map, faction, out rect);
                usedRects.Add(rect);
            }
            if (unfogged)
            {
                foreach (IntVec3 cell in resolveParams.rect)
                {
                    MapGenerator.rootsToUnfog.Add(cell);
                }
            }
            usedRects.Add(resolveParams.rect);
            // One or two scrolls, all of one kind picked by a coin flip.
            var amount = new IntRange(1, 2).RandomInRange;
            var scrollDef = Rand.Bool ? WN_DefOf.WN_GenjutsuScroll : WN_DefOf.WN_NinjutsuScroll;
            // Candidates are listed before anything spawns, so the new scrolls cannot change the
            // filter. Fewer free roofed cells than the amount yields fewer scrolls, and none
            // yields no scrolls.
            foreach (var pos in resolveParams.rect.Where(x => x.Roofed(map) && !map.thingGrid.ThingsListAt(x).Any()).ToList().InRandomOrder().Take(amount).ToList())
            {
                GenSpawn.Spawn(scrollDef, pos, map);
            }
        }
    }
}
