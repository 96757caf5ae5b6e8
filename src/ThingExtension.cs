/*
 * Trade and dungeon settings of an item: the chance that a settlement or a caravan stocks it and
 * how many, and the chance and amount that it spawns as ancient dungeon loot.
 */
using Verse;

namespace NarutoMod
{
    public class ThingExtension : DefModExtension
    {
        public float settlementTradesChance;
        public IntRange settlementTradeAmount;
        public float caravanTradesChance;
        public IntRange caravanTradeAmount;
        public float ancientDungeonSpawnChance;
        public IntRange ancientDungeonSpawnAmount;
    }
}
