// Stand-in for the game's royalty (titles, favor, permits), caravans, inventories, drop pods, stuff and quality: not the real game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using RimWorld.Planet;

namespace Verse
{
    public partial class Pawn
    {
        private Pawn_RoyaltyTracker royaltyInt;
        private Pawn_InventoryTracker inventoryInt;
        public Pawn_RoyaltyTracker royalty { get => royaltyInt ??= RaceProps.Humanlike ? new Pawn_RoyaltyTracker(this) : null; set => royaltyInt = value; }
        public Pawn_InventoryTracker inventory { get => inventoryInt ??= new Pawn_InventoryTracker(this); set => inventoryInt = value; }
    }

    public partial class Thing
    {
        public ThingDef stuffInt;
        public ThingDef Stuff => stuffInt;
    }

    public partial class ThingDef
    {
        public List<StuffCategoryDef> stuffCategories;
        public StuffProperties stuffProps;
        public bool isLeather;
        public bool MadeFromStuff => stuffCategories != null && stuffCategories.Count > 0;
        public bool IsLeather => isLeather;
    }

    public enum ThingPlaceMode { Direct, Near }

    // Places a thing on the cell, or for Near on the closest cell within 3 that holds no item.
    public static partial class GenPlace
    {
        public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode)
        {
            // Never merges with stacks already there, unlike the game.
            var cell = mode == ThingPlaceMode.Direct ? center : GenRadial.RadialCellsAround(center, 3f, true)
                .FirstOrDefault(c => c.InBounds(map) && c.Walkable(map) && !c.GetThingList(map).Any(t => t.def.category == ThingCategory.Item));
            if (!cell.InBounds(map)) return false;
            GenSpawn.Spawn(thing, cell, map);
            return true;
        }
    }

    public partial class ThingOwner : IEnumerable<Thing>
    {
        public List<Thing> innerList = new List<Thing>();
        public int Count => innerList.Count;
        public IEnumerator<Thing> GetEnumerator() => innerList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Always appends and returns true, with no stack merging, capacity check or change of the
        /// thing's owner, unlike the game.
        /// </summary>
        public bool TryAdd(Thing item, bool canMergeWithExistingStacks = true)
        {
            innerList.Add(item);
            return true;
        }

        /// <summary>
        /// Returns the count added, which is every thing given; destroyLeftover is unused.
        /// </summary>
        public int TryAddRangeOrTransfer(IEnumerable<Thing> things, bool canMergeWithExistingStacks = true, bool destroyLeftover = false) =>
            things.ToList().Count(t => TryAdd(t, canMergeWithExistingStacks));

        public bool TryDropAll(IntVec3 dropLoc, Map map, ThingPlaceMode mode, Action<Thing, int> placeAction = null, Predicate<IntVec3> nearPlaceValidator = null, bool canMergeWithExistingStacks = true)
        {
            bool all = true;
            foreach (var t in innerList.ToList())
            {
                innerList.Remove(t);
                all &= GenPlace.TryPlaceThing(t, dropLoc, map, mode);
            }
            return all;
        }
    }

    public partial class LookTargets
    {
        public WorldObject worldObject;
        public LookTargets() { }
        public LookTargets(IntVec3 c, Map map) { target = new TargetInfo(c, map); }
        public static implicit operator LookTargets(WorldObject o) => new LookTargets { worldObject = o };
    }
}

namespace RimWorld
{
    using Verse;

    public partial class StuffCategoryDef : Def { }

    public static partial class MessageTypeDefOf
    {
        public static MessageTypeDef NeutralEvent;
    }

    public partial class TargetingParameters
    {
        public static TargetingParameters ForDropPodsDestination() => new TargetingParameters { canTargetLocations = true, canTargetPawns = false, canTargetBuildings = false };
    }

    public partial class StuffProperties
    {
        public List<StuffCategoryDef> categories;
    }

    public static partial class GenStuff
    {
        public static ThingDef DefaultStuffFor(BuildableDef bd) => bd is ThingDef td && td.MadeFromStuff
            ? DefDatabase<ThingDef>.AllDefs.FirstOrDefault(s => s.stuffProps?.categories != null && s.stuffProps.categories.Intersect(td.stuffCategories).Any()) : null;
    }

    public enum QualityCategory { Awful, Poor, Normal, Good, Excellent, Masterwork, Legendary }
    public enum ArtGenerationContext { Outsider, Colony }

    public partial class CompQuality : ThingComp
    {
        public QualityCategory qualityInt = QualityCategory.Normal;
        public QualityCategory Quality => qualityInt;
        /// <summary>
        /// Ignores source, which the game uses to set up art on the thing.
        /// </summary>
        public void SetQuality(QualityCategory q, ArtGenerationContext? source) => qualityInt = q;
    }

    public partial class Pawn_InventoryTracker
    {
        public Pawn pawn;
        public ThingOwner innerContainer = new ThingOwner();
        public Pawn_InventoryTracker(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Clears the list without destroying the things, unlike the game.
        /// </summary>
        public void DestroyAll() => innerContainer.innerList.Clear();
    }

    public partial class Faction
    {
        public static Faction OfEmpire => Find.FactionManager.AllFactions.FirstOrDefault(f => f.def.defName == "Empire");
    }

    public partial class FactionDef
    {
        public List<string> royalTitleTags;
    }

    public partial class RoyalTitleDef
    {
        public List<string> tags;
        public int seniority, favorCost;
        /// <summary>
        /// Ignores the pawn, where the game gives the female label for female pawns when one is
        /// set.
        /// </summary>
        public TaggedString GetLabelCapFor(Pawn p) => LabelCap;
    }

    // Titles rank by seniority; a title costs the favor of every title from the held one up to it.
    public partial class Pawn_RoyaltyTracker
    {
        public Pawn pawn;
        public Dictionary<Faction, int> favor = new Dictionary<Faction, int>();
        public Dictionary<Faction, RoyalTitleDef> titles = new Dictionary<Faction, RoyalTitleDef>();
        public List<FactionPermit> factionPermits = new List<FactionPermit>();

        public Pawn_RoyaltyTracker(Pawn pawn) { this.pawn = pawn; }

        public static List<RoyalTitleDef> TitlesOf(Faction faction) => DefDatabase<RoyalTitleDef>.AllDefs
            .Where(t => t.tags != null && faction.def.royalTitleTags != null && t.tags.Intersect(faction.def.royalTitleTags).Any()).OrderBy(t => t.seniority).ToList();

        public int GetFavor(Faction faction) => favor.TryGetValue(faction, out int f) ? f : 0;
        public void GainFavor(Faction faction, int amount) => favor[faction] = GetFavor(faction) + amount;

        public bool TryRemoveFavor(Faction faction, int amount)
        {
            if (GetFavor(faction) < amount) return false;
            favor[faction] = GetFavor(faction) - amount;
            return true;
        }

        public RoyalTitleDef GetCurrentTitle(Faction faction) => titles.TryGetValue(faction, out var t) ? t : null;

        private IEnumerable<RoyalTitleDef> TitlesAbove(Faction faction)
        {
            var all = TitlesOf(faction);
            return all.Skip(all.IndexOf(GetCurrentTitle(faction)) + 1);
        }

        public RoyalTitleDef GetTitleAwardedWhenUpdating(Faction faction, int favor)
        {
            RoyalTitleDef awarded = null;
            foreach (var t in TitlesAbove(faction))
            {
                if ((favor -= t.favorCost) < 0) break;
                awarded = t;
            }
            return awarded;
        }

        /// <summary>
        /// Ignores sendLetter, which the game uses to send the title letter.
        /// </summary>
        public bool TryUpdateTitle(Faction faction, bool sendLetter, RoyalTitleDef updateTo)
        {
            if (updateTo == null || updateTo == GetCurrentTitle(faction)) return false;
            foreach (var t in TitlesAbove(faction))
            {
                favor[faction] = GetFavor(faction) - t.favorCost;
                if (t == updateTo) break;
            }
            titles[faction] = updateTo;
            return true;
        }

        public static void MakeLetterTextForTitleChange(Pawn pawn, Faction faction, RoyalTitleDef currentTitle, RoyalTitleDef newTitle, out string headline, out string body)
        {
            // Builds plain untranslated text, unlike the game's translated letter.
            headline = pawn.LabelShort + ": " + (currentTitle?.label ?? "none") + " -> " + newTitle?.label;
            body = faction.Name;
        }

        public void AddPermit(RoyalTitlePermitDef permit, Faction faction) => factionPermits.Add(new FactionPermit { permit = permit, faction = faction });
        public FactionPermit GetPermit(RoyalTitlePermitDef permit, Faction faction) => factionPermits.FirstOrDefault(p => p.permit == permit && p.faction == faction);

        public IEnumerable<Gizmo> GetGizmos() => factionPermits.SelectMany(p => p.permit.Worker.GetPawnGizmos(pawn, p.faction));
    }

    public partial class FactionPermit
    {
        public RoyalTitlePermitDef permit;
        public Faction faction;
        public int lastUsedTick = -1;
        public bool OnCooldown => lastUsedTick >= 0 && Find.TickManager.TicksGame < lastUsedTick + permit.cooldownDays * 60000;
        public void Notify_Used() => lastUsedTick = Find.TickManager.TicksGame;
    }

    public partial class ThingDefCountClass
    {
        public ThingDef thingDef;
        public int count;
    }

    public partial class RoyalAid
    {
        public List<ThingDefCountClass> itemsToDrop;
        public int favorCost;
    }

    public partial class RoyalTitlePermitDef : Def
    {
        public Type workerClass = typeof(RoyalTitlePermitWorker);
        public RoyalAid royalAid;
        public float cooldownDays;
        private RoyalTitlePermitWorker worker;
        public RoyalTitlePermitWorker Worker => worker ??= MakeWorker();
        private RoyalTitlePermitWorker MakeWorker()
        {
            var w = (RoyalTitlePermitWorker)Activator.CreateInstance(workerClass);
            w.def = this;
            return w;
        }
    }

    public partial class RoyalTitlePermitWorker
    {
        public RoyalTitlePermitDef def;
        public virtual IEnumerable<Gizmo> GetPawnGizmos(Pawn pawn, Faction faction) => Enumerable.Empty<Gizmo>();
        public virtual IEnumerable<Gizmo> GetCaravanGizmos(Pawn pawn, Faction faction) => Enumerable.Empty<Gizmo>();
    }

    public partial class RoyalTitlePermitWorker_Targeted : RoyalTitlePermitWorker
    {
        public Map map;
        public Pawn caller;
        public Faction faction;
        public bool free;
    }

    // The game's own delivery: every listed stack, to the caravan or in one drop pod at the chosen cell.
    // A call is free unless the permit is on cooldown, when it costs favor.
    public partial class RoyalTitlePermitWorker_DropResources : RoyalTitlePermitWorker_Targeted
    {
        public override IEnumerable<Gizmo> GetPawnGizmos(Pawn pawn, Faction faction)
        {
            yield return new Command_Action { defaultLabel = def.label, action = () => BeginCallResources(pawn, faction, pawn.Map, !pawn.royalty.GetPermit(def, faction).OnCooldown) };
        }

        public override IEnumerable<Gizmo> GetCaravanGizmos(Pawn pawn, Faction faction)
        {
            yield return new Command_Action { defaultLabel = def.label, action = () => CallResourcesToCaravan(pawn, faction, !pawn.royalty.GetPermit(def, faction).OnCooldown) };
        }

        public void BeginCallResources(Pawn caller, Faction faction, Map map, bool free)
        {
            this.caller = caller;
            this.faction = faction;
            this.map = map;
            this.free = free;
            Find.Targeter.BeginTargeting(TargetingParameters.ForDropPodsDestination(), t => CallResources(t.Cell), caller);
        }

        private List<Thing> MakeItems() => def.royalAid.itemsToDrop.Select(e =>
        {
            var t = ThingMaker.MakeThing(e.thingDef);
            t.stackCount = e.count;
            return t;
        }).ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallResources(IntVec3 cell)
        {
            var info = new ActiveDropPodInfo();
            info.innerContainer.TryAddRangeOrTransfer(MakeItems());
            DropPodUtility.MakeDropPodAt(cell, map, info);
            caller.royalty.GetPermit(def, faction).Notify_Used();
            if (!free) caller.royalty.TryRemoveFavor(faction, def.royalAid.favorCost);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallResourcesToCaravan(Pawn caller, Faction faction, bool free)
        {
            foreach (var t in MakeItems()) CaravanInventoryUtility.GiveThing(caller.GetCaravan(), t);
            caller.royalty.GetPermit(def, faction).Notify_Used();
            if (!free) caller.royalty.TryRemoveFavor(faction, def.royalAid.favorCost);
        }
    }

    public partial class ActiveDropPodInfo
    {
        public ThingOwner innerContainer = new ThingOwner();
    }

    // A landed pod that opens on its next tick, dropping its contents around it.
    public partial class ActiveDropPod : Thing
    {
        public ActiveDropPodInfo Contents;
        public override void Tick()
        {
            var (cell, map) = (Position, Map);
            Destroy();
            Contents.innerContainer.TryDropAll(cell, map, ThingPlaceMode.Near);
        }
    }

    public static partial class DropPodUtility
    {
        public static void MakeDropPodAt(IntVec3 c, Map map, ActiveDropPodInfo info, Faction faction = null)
        {
            // Spawns the open pod directly and ignores faction; the game first spawns a falling
            // pod that lands after a delay.
            var pod = (ActiveDropPod)ThingMaker.MakeThing(DefDatabase<ThingDef>.GetNamed("ActiveDropPod"));
            pod.Contents = info;
            GenSpawn.Spawn(pod, c, map);
        }
    }
}

namespace RimWorld.Planet
{
    using Verse;

    public partial class WorldObject
    {
        public int Tile;
    }

    public partial class Caravan : WorldObject
    {
        public List<Pawn> pawns = new List<Pawn>();
        public IEnumerable<Gizmo> GetGizmos() => pawns.Where(p => p.royalty != null).SelectMany(p => p.royalty.factionPermits.SelectMany(f => f.permit.Worker.GetCaravanGizmos(p, f.faction)));
    }

    // The pawns leave their map to travel together.
    public static partial class CaravanMaker
    {
        /// <summary>
        /// Ignores faction and addToWorldPawnsIfNotAlready, which the game uses to set the
        /// caravan's faction and add its pawns to the world pawns.
        /// </summary>
        public static Caravan MakeCaravan(IEnumerable<Pawn> pawns, Faction faction, int startingTile, bool addToWorldPawnsIfNotAlready)
        {
            var caravan = new Caravan { Tile = startingTile };
            foreach (var p in pawns.ToList())
            {
                if (p.Spawned) p.DeSpawn();
                caravan.pawns.Add(p);
            }
            Find.WorldObjects.Caravans.Add(caravan);
            return caravan;
        }
    }

    public static partial class CaravanUtility
    {
        public static Caravan GetCaravan(this Pawn pawn) => Find.WorldObjects.Caravans.FirstOrDefault(c => c.pawns.Contains(pawn));
    }

    // Items go to the first caravan pawn's inventory.
    public static partial class CaravanInventoryUtility
    {
        /// <summary>
        /// The game instead picks the caravan pawn best able to carry it.
        /// </summary>
        public static void GiveThing(Caravan caravan, Thing thing) => caravan.pawns[0].inventory.innerContainer.TryAdd(thing);
        public static List<Thing> AllInventoryItems(Caravan caravan) => caravan.pawns.SelectMany(p => p.inventory.innerContainer).ToList();
    }

    public partial class WorldObjectsHolder
    {
        public List<Caravan> Caravans = new List<Caravan>();
    }
}

namespace Verse
{
    public partial class Game
    {
        public RimWorld.Planet.WorldObjectsHolder worldObjects = new RimWorld.Planet.WorldObjectsHolder();
    }

    public static partial class Find
    {
        public static RimWorld.Planet.WorldObjectsHolder WorldObjects => Current.Game.worldObjects;
    }
}
