// Stand-in for the game's game, maps, factions and ticking: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public partial class Game : IExposable
    {
        public List<GameComponent> components = new List<GameComponent>();
        public List<Map> maps = new List<Map>();
        public TickManager tickManager = new TickManager();
        public RimWorld.FactionManager factionManager = new RimWorld.FactionManager();

        public List<Map> Maps => maps;

        public Game() { Current.Game = this; }

        public T GetComponent<T>() where T : GameComponent => components.OfType<T>().FirstOrDefault();

        public void FillComponents()
        {
            foreach (var type in GenTypes.AllTypes.Where(t => typeof(GameComponent).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(GameComponent)))
            {
                if (!components.Any(c => c.GetType() == type)) components.Add((GameComponent)Activator.CreateInstance(type, this));
            }
        }

        public void ExposeData()
        {
            Scribe_Deep.Look(ref tickManager, "tickManager");
            Scribe_Deep.Look(ref factionManager, "factionManager");
            Scribe_Collections.Look(ref maps, "maps", LookMode.Deep);
            Scribe_Collections.Look(ref components, "components", LookMode.Deep, this);
            if (Scribe.mode == LoadSaveMode.LoadingVars) FillComponents();
        }
    }

    public abstract partial class GameComponent : IExposable
    {
        public GameComponent() { }
        public GameComponent(Game game) { }
        public virtual void GameComponentTick() { }
        public virtual void ExposeData() { }
    }

    public static partial class Current
    {
        public static Game Game;
    }

    public partial class TickManager : IExposable
    {
        private int ticksGameInt;
        public int TicksGame => ticksGameInt;
        /// <summary>
        /// Here TicksAbs always equals TicksGame. In RimWorld it adds the absolute tick the game
        /// started on, so the two differ.
        /// </summary>
        public int TicksAbs => ticksGameInt;

        public void DoSingleTick()
        {
            ticksGameInt++;
            foreach (var map in Find.Maps.ToList())
            {
                map.lordManager.LordManagerTick();
                map.fireWatcher.FireWatcherTick();
                // Here every spawned thing gets Tick() on each tick, whatever its ticker type.
                // RimWorld ticks normal tickers each tick, rare and long ones only at intervals,
                // and never-tickers not at all.
                foreach (var thing in map.listerThings.AllThings.ToList())
                {
                    if (thing.Spawned) thing.Tick();
                }
            }
            foreach (var comp in Current.Game.components.ToList()) comp.GameComponentTick();
        }

        public void ExposeData() => Scribe_Values.Look(ref ticksGameInt, "ticksGame");
    }

    public static partial class Find
    {
        public static TickManager TickManager => Current.Game.tickManager;
        public static List<Map> Maps => Current.Game.maps;
        /// <summary>
        /// Here the first map stands for the current one. RimWorld returns the map the player is
        /// viewing.
        /// </summary>
        public static Map CurrentMap => Maps.FirstOrDefault();
        public static Map AnyPlayerHomeMap => Maps.FirstOrDefault(m => m.IsPlayerHome);
        public static RimWorld.FactionManager FactionManager => Current.Game.factionManager;
    }

    public partial class Map : IExposable, ILoadReferenceable
    {
        public int uniqueID;
        public IntVec3 Size;
        public ListerThings listerThings = new ListerThings();
        /// <summary>
        /// Here this is a settable field that starts true. In RimWorld it is a read-only value that
        /// follows the map's parent and faction.
        /// </summary>
        public bool IsPlayerHome = true;

        public CellRect BoundsRect => new CellRect(0, 0, Size.x, Size.z);
        public IEnumerable<IntVec3> AllCells => BoundsRect.Cells;

        public void ExposeData()
        {
            Scribe_Values.Look(ref uniqueID, "uniqueID");
            Scribe_Values.Look(ref Size, "size");
            Scribe_Values.Look(ref IsPlayerHome, "isPlayerHome");
            if (Scribe.mode == LoadSaveMode.Saving) loadedThings = listerThings.AllThings.ToList();
            Scribe_Collections.Look(ref loadedThings, "things", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                foreach (var thing in loadedThings) thing.SpawnSetup(this, true);
            }
        }

        private List<Thing> loadedThings;

        public string GetUniqueLoadID() => "Map_" + uniqueID;
    }

    public partial class ListerThings
    {
        public readonly List<Thing> AllThings = new List<Thing>();
        public void Add(Thing t) => AllThings.Add(t);
        public void Remove(Thing t) => AllThings.Remove(t);
        public List<Thing> ThingsOfDef(ThingDef def) => AllThings.Where(t => t.def == def).ToList();
    }
}

namespace RimWorld
{
    using Verse;

    public static class GenDate
    {
        public const int TicksPerHour = 2500;
        public const int TicksPerDay = 60000;
    }

    public partial class Faction : IExposable, ILoadReferenceable
    {
        public FactionDef def;
        public int loadID;
        public string Name;
        public bool hostileToPlayer;

        public static Faction OfPlayer => Find.FactionManager.OfPlayer;
        public bool IsPlayer => def != null && def.isPlayer;

        // A permanent enemy is hostile to every other faction; the others only to or from the player.
        public bool HostileTo(Faction other) => other != null && other != this &&
            (def?.permanentEnemy == true || other.def?.permanentEnemy == true || (IsPlayer ? other.hostileToPlayer : other.IsPlayer && hostileToPlayer));

        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref loadID, "loadID");
            Scribe_Values.Look(ref Name, "name");
            Scribe_Values.Look(ref hostileToPlayer, "hostileToPlayer");
        }

        public string GetUniqueLoadID() => "Faction_" + loadID;
    }

    public partial class FactionManager : IExposable
    {
        public List<Faction> allFactions = new List<Faction>();
        public Faction OfPlayer => allFactions.FirstOrDefault(f => f.IsPlayer);
        public IEnumerable<Faction> AllFactions => allFactions;

        public void Add(Faction f) => allFactions.Add(f);

        public void ExposeData()
        {
            Scribe_Collections.Look(ref allFactions, "allFactions", LookMode.Deep);
        }
    }
}
