/*
 * Three permit workers that change what a royal aid resource drop delivers, each through a pair of
 * Harmony prefixes on the base worker's CallResourcesToCaravan and CallResources. Every prefix
 * runs for every drop-resources permit, checks the runtime type of the instance, and only for its
 * own subclass runs a replacement and returns false so the original method is skipped; other
 * instances fall through to the base code. The replacements make the items, deliver them into the
 * caller's caravan inventory or one drop pod at the chosen cell, post the usual message, mark the
 * permit used and charge favor unless the call is free.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace NarutoMod
{
    /// <summary>
    /// Delivers one entry picked at random from itemsToDrop, with that entry's def and count,
    /// instead of every listed item.
    /// </summary>
    public class RoyalTitlePermitWorker_DropResources_RandomItem : RoyalTitlePermitWorker_DropResources
    {
        /// <summary>
        /// Nested in its worker class but patching the base type, so it fires for all
        /// drop-resources workers and filters by type itself.
        /// </summary>
        [HarmonyPatch(typeof(RoyalTitlePermitWorker_DropResources), "CallResourcesToCaravan")]
        public static class RoyalTitlePermitWorker_DropResources_CallResourcesToCaravan_Patch
        {
            public static bool Prefix(RoyalTitlePermitWorker_DropResources __instance, Pawn caller, Faction faction,
                bool free)
            {
                // Exact type test; the leather and quality workers derive from the base, not from
                // this class, so they don't match here.
                if (__instance is RoyalTitlePermitWorker_DropResources_RandomItem)
                {
                    CallResourcesToCaravan(__instance, caller, faction, free);
                    return false;
                }

                return true;
            }

            private static void CallResourcesToCaravan(RoyalTitlePermitWorker_DropResources __instance, Pawn caller,
                Faction faction, bool free)
            {
                // Caravan path: the caller is expected to be in a caravan, and the item goes
                // straight into its inventory with no drop pod.
                var caravan = caller.GetCaravan();
                // Example: with entries A x10 and B x5, one call gives either 10 of A or 5 of B,
                // never both.
                ThingDefCountClass thingDefCountClass =
                    __instance.def.royalAid.itemsToDrop.RandomElement<ThingDefCountClass>();
                Thing thing = ThingMaker.MakeThing(thingDefCountClass.thingDef, null);
                thing.stackCount = thingDefCountClass.count;
                CaravanInventoryUtility.GiveThing(caravan, thing);
                Messages.Message("MessagePermitTransportDropCaravan".Translate(faction.Named("FACTION"),
                    caller.Named("PAWN")), caravan, MessageTypeDefOf.NeutralEvent);
                // Use is recorded before favor is taken; when free is set only the use is
                // recorded.
                caller.royalty.GetPermit(__instance.def, faction).Notify_Used();
                if (!free)
                {
                    caller.royalty.TryRemoveFavor(faction, __instance.def.royalAid.favorCost);
                }
            }
        }

        [HarmonyPatch(typeof(RoyalTitlePermitWorker_DropResources), "CallResources")]
        public static class RoyalTitlePermitWorker_DropResources_CallResources_Patch
        {
            /// <summary>
            /// Map path: the target cell comes from the original call, while caller, map, faction
            /// and the free flag are read from fields on the instance.
            /// </summary>
            public static bool Prefix(RoyalTitlePermitWorker_DropResources __instance, IntVec3 cell)
            {
                if (__instance is RoyalTitlePermitWorker_DropResources_RandomItem)
                {
                    CallResources(__instance, cell);
                    return false;
                }

                return true;
            }

            private static void CallResources(RoyalTitlePermitWorker_DropResources __instance, IntVec3 cell)
            {
                var list = new List<Thing>();
                ThingDefCountClass thingDefCountClass =
                    __instance.def.royalAid.itemsToDrop.RandomElement<ThingDefCountClass>();
                Thing thing = ThingMaker.MakeThing(thingDefCountClass.thingDef, null);
                thing.stackCount = thingDefCountClass.count;
                list.Add(thing);
                if (list.Any())
                {
                    // One pod at the target cell carries the item; its message points at that cell
                    // on the permit's map.
                    ActiveDropPodInfo dropPodInfo = new ActiveDropPodInfo();
                    dropPodInfo.innerContainer.TryAddRangeOrTransfer(list, true, false);
                    DropPodUtility.MakeDropPodAt(cell, __instance.map, dropPodInfo);
                    Messages.Message("MessagePermitTransportDrop".Translate(__instance.faction.Named("FACTION")),
                        new LookTargets(cell, __instance.map), MessageTypeDefOf.NeutralEvent);
                    __instance.caller.royalty.GetPermit(__instance.def, __instance.faction).Notify_Used();
                    if (!__instance.free)
                    {
                        __instance.caller.royalty.TryRemoveFavor(__instance.faction,
                            __instance.def.royalAid.favorCost);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the number of stacks and their counts from itemsToDrop but ignores the listed defs:
    /// each stack becomes a leather def picked at random from every loaded ThingDef flagged as
    /// leather.
    /// </summary>
    public class RoyalTitlePermitWorker_DropResources_RandomLeather : RoyalTitlePermitWorker_DropResources
    {
        [HarmonyPatch(typeof(RoyalTitlePermitWorker_DropResources), "CallResourcesToCaravan")]
        public static class RoyalTitlePermitWorker_DropResources_CallResourcesToCaravan_Patch
        {
            public static bool Prefix(RoyalTitlePermitWorker_DropResources __instance, Pawn caller, Faction faction,
                bool free)
            {
                if (__instance is RoyalTitlePermitWorker_DropResources_RandomLeather)
                {
                    CallResourcesToCaravan(__instance, caller, faction, free);
                    return false;
                }

                return true;
            }

            private static void CallResourcesToCaravan(RoyalTitlePermitWorker_DropResources __instance, Pawn caller,
                Faction faction, bool free)
            {
                var caravan = caller.GetCaravan();
                for (int i = 0; i < __instance.def.royalAid.itemsToDrop.Count; i++)
                {
                    // A fresh random pick is made per entry, so entries of 50 and 30 can give 50
                    // of one leather and 30 of another, or both of the same one.
                    Thing thing = ThingMaker.MakeThing(DefDatabase<ThingDef>.AllDefs.Where(x => x.IsLeather)
                        .RandomElement<ThingDef>());
                    // Only the def of the entry at this index is replaced; its count is kept.
                    thing.stackCount = __instance.def.royalAid.itemsToDrop[i].count;
                    CaravanInventoryUtility.GiveThing(caravan, thing);
                }

                Messages.Message("MessagePermitTransportDropCaravan".Translate(faction.Named("FACTION"),
                    caller.Named("PAWN")), caravan, MessageTypeDefOf.NeutralEvent);
                caller.royalty.GetPermit(__instance.def, faction).Notify_Used();
                if (!free)
                {
                    caller.royalty.TryRemoveFavor(faction, __instance.def.royalAid.favorCost);
                }
            }
        }

        [HarmonyPatch(typeof(RoyalTitlePermitWorker_DropResources), "CallResources")]
        public static class RoyalTitlePermitWorker_DropResources_CallResources_Patch
        {
            public static bool Prefix(RoyalTitlePermitWorker_DropResources __instance, IntVec3 cell)
            {
                if (__instance is RoyalTitlePermitWorker_DropResources_RandomLeather)
                {
                    CallResources(__instance, cell);
                    return false;
                }

                return true;
            }

            private static void CallResources(RoyalTitlePermitWorker_DropResources __instance, IntVec3 cell)
            {
                var list = new List<Thing>();
                for (int i = 0; i < __instance.def.royalAid.itemsToDrop.Count; i++)
                {
                    // Same per-entry random leather as the caravan path, but gathered into one
                    // list for a single drop pod.
                    Thing thing = ThingMaker.MakeThing(DefDatabase<ThingDef>.AllDefs.Where(x => x.IsLeather)
                        .RandomElement<ThingDef>());
                    thing.stackCount = __instance.def.royalAid.itemsToDrop[i].count;
                    list.Add(thing);
                }

                if (list.Any())
                {
                    ActiveDropPodInfo dropPodInfo = new ActiveDropPodInfo();
                    // All stacks share the one pod at the target cell.
                    dropPodInfo.innerContainer.TryAddRangeOrTransfer(list, true, false);
                    DropPodUtility.MakeDropPodAt(cell, __instance.map, dropPodInfo);
                    Messages.Message("MessagePermitTransportDrop".Translate(__instance.faction.Named("FACTION")),
                        new LookTargets(cell, __instance.map), MessageTypeDefOf.NeutralEvent);
                    __instance.caller.royalty.GetPermit(__instance.def, __instance.faction).Notify_Used();
                    if (!__instance.free)
                    {
                        __instance.caller.royalty.TryRemoveFavor(__instance.faction,
                            __instance.def.royalAid.favorCost);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Delivers every listed entry as its own def and count, made from that def's default stuff,
    /// with quality set to Good.
    /// </summary>
    public class RoyalTitlePermitWorker_DropResources_GoodQuality : RoyalTitlePermitWorker_DropResources
    {
        [HarmonyPatch(typeof(RoyalTitlePermitWorker_DropResources), "CallResourcesToCaravan")]
        public static class RoyalTitlePermitWorker_DropResources_CallResourcesToCaravan_Patch
        {
            public static bool Prefix(RoyalTitlePermitWorker_DropResources __instance, Pawn caller, Faction faction,
                bool free)
            {
                if (__instance is RoyalTitlePermitWorker_DropResources_GoodQuality)
                {
                    CallResourcesToCaravan(__instance, caller, faction, free);
                    return false;
                }

                return true;
            }

            private static void CallResourcesToCaravan(RoyalTitlePermitWorker_DropResources __instance, Pawn caller,
                Faction faction, bool free)
            {
                var caravan = caller.GetCaravan();
                for (int i = 0; i < __instance.def.royalAid.itemsToDrop.Count; i++)
                {
                    // DefaultStuffFor supplies a material for defs made from stuff, so those items
                    // don't need a stuff listed in the permit.
                    Thing thing = ThingMaker.MakeThing(__instance.def.royalAid.itemsToDrop[i].thingDef,
                        GenStuff.DefaultStuffFor(__instance.def.royalAid.itemsToDrop[i].thingDef));
                    thing.stackCount = __instance.def.royalAid.itemsToDrop[i].count;
                    // The result of TryGetComp is used without a check, so each listed def must
                    // carry a quality comp; Outsider is the art context for items from outside the
                    // colony.
                    thing.TryGetComp<CompQuality>().SetQuality(QualityCategory.Good, ArtGenerationContext.Outsider);
                    CaravanInventoryUtility.GiveThing(caravan, thing);
                }

                Messages.Message("MessagePermitTransportDropCaravan".Translate(faction.Named("FACTION"),
                    caller.Named("PAWN")), caravan, MessageTypeDefOf.NeutralEvent);
                caller.royalty.GetPermit(__instance.def, faction).Notify_Used();
                if (!free)
                {
                    caller.royalty.TryRemoveFavor(faction, __instance.def.royalAid.favorCost);
                }
            }
        }

        [HarmonyPatch(typeof(RoyalTitlePermitWorker_DropResources), "CallResources")]
        public static class RoyalTitlePermitWorker_DropResources_CallResources_Patch
        {
            public static bool Prefix(RoyalTitlePermitWorker_DropResources __instance, IntVec3 cell)
            {
                if (__instance is RoyalTitlePermitWorker_DropResources_GoodQuality)
                {
                    CallResources(__instance, cell);
                    return false;
                }

                return true;
            }

            private static void CallResources(RoyalTitlePermitWorker_DropResources __instance, IntVec3 cell)
            {
                var list = new List<Thing>();
                for (int i = 0; i < __instance.def.royalAid.itemsToDrop.Count; i++)
                {
                    Thing thing = ThingMaker.MakeThing(__instance.def.royalAid.itemsToDrop[i].thingDef,
                        GenStuff.DefaultStuffFor(__instance.def.royalAid.itemsToDrop[i].thingDef));
                    thing.stackCount = __instance.def.royalAid.itemsToDrop[i].count;
                    // Same Good-quality rule as the caravan path: every listed def must have a
                    // quality comp.
                    thing.TryGetComp<CompQuality>().SetQuality(QualityCategory.Good, ArtGenerationContext.Outsider);
                    list.Add(thing);
                }

                if (list.Any())
                {
                    ActiveDropPodInfo dropPodInfo = new ActiveDropPodInfo();
                    dropPodInfo.innerContainer.TryAddRangeOrTransfer(list, true, false);
                    DropPodUtility.MakeDropPodAt(cell, __instance.map, dropPodInfo);
                    Messages.Message("MessagePermitTransportDrop".Translate(__instance.faction.Named("FACTION")),
                        new LookTargets(cell, __instance.map), MessageTypeDefOf.NeutralEvent);
                    __instance.caller.royalty.GetPermit(__instance.def, __instance.faction).Notify_Used();
                    if (!__instance.free)
                    {
                        __instance.caller.royalty.TryRemoveFavor(__instance.faction,
                            __instance.def.royalAid.favorCost);
                    }
                }
            }
        }
    }
}
