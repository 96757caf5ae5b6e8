/*
 * Game-wide store of read scrolls and queued reverse summons. The constructor sets the static
 * Instance, so the most recently built component is the one reached. Each game tick, due summons
 * are carried out and removed from the queue.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;
using TaranMagicFramework;

namespace NarutoMod
{
    public class GameComponent_Naruto : GameComponent
    {
        public static GameComponent_Naruto Instance;

        public HashSet<ThingDef> readScrolls = new HashSet<ThingDef>();

        public List<ReverseSummonData> reverseSummonDatas = new List<ReverseSummonData>();

        public GameComponent_Naruto()
        {
            Instance = this;
        }

        public GameComponent_Naruto(Game game)
        {
            Instance = this;
        }

        public override void GameComponentTick()
        {
            base.GameComponentTick();
            // Walks the list backwards so that RemoveAt does not skip the next entry.
            for (int i = reverseSummonDatas.Count - 1; i >= 0; i--)
            {
                ReverseSummonData reverseSummonData = reverseSummonDatas[i];
                if (Find.TickManager.TicksGame >= reverseSummonData.tickToAppear)
                {
                    Map map = reverseSummonData.map;
                    // If the saved map is missing or gone, the summon goes to any player home map.
                    // If there is none, the entry stays queued and is tried again next tick.
                    if (map == null || !Find.Maps.Contains(map))
                    {
                        map = Find.AnyPlayerHomeMap;
                    }
                    if (map != null)
                    {
                        SummonPawn(reverseSummonData, map);
                        reverseSummonDatas.RemoveAt(i);
                    }
                }
            }
        }

        private static void SummonPawn(ReverseSummonData data, Map map)
        {
            IntVec3 pos = data.pos;
            // An invalid or unwalkable saved cell is replaced by a random walkable, unfogged cell.
            if (!pos.IsValid || !pos.Walkable(map))
            {
                pos = (from x in map.AllCells
                       where x.Walkable(map) && !x.Fogged(map)
                       select x).RandomElement();
            }
            // The pawn is handed to the summoning overlay rather than spawned directly here.
            SummoningOverlay summoningOverlay = ThingMaker.MakeThing(WN_DefOf.WN_SummoningOverlay) as SummoningOverlay;
            summoningOverlay.exactPosition = pos.ToVector3Shifted();
            summoningOverlay.Scale = 1f;
            summoningOverlay.pawn = data.pawn;
            GenSpawn.Spawn(summoningOverlay, pos, map);
            AbilityClass abilityClass = data.pawn.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Ninjutsu);
            // The chance to learn is the Ninjutsu level divided by 20. Level 5 gives 25%, and
            // level 20 or more always succeeds; otherwise the source ability's fail handler runs.
            if (Rand.Chance(abilityClass.level / 20f))
            {
                abilityClass.LearnAbility(data.sourceAbility.AbilityToLearn);
            }
            else
            {
                data.sourceAbility.OnLearnFail();
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref readScrolls, "readScrolls", LookMode.Def);
            Scribe_Collections.Look(ref reverseSummonDatas, "reverseSummonDatas", LookMode.Deep);
            // A save without these keys loads them as null, so empty collections are put in their
            // place.
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                if (readScrolls == null)
                {
                    readScrolls = new HashSet<ThingDef>();
                }
                if (reverseSummonDatas == null)
                {
                    reverseSummonDatas = new List<ReverseSummonData>();
                }
            }
        }
    }
}
