/*
 * Animation mote that counts tickToDamage down on each tick while spawned. Once the counter
 * reaches zero it spawns one large rotating beam mote, then deals 75 burn damage on every tick
 * after that to every pawn within the source ability tier's AOE radius. Both the counter and the
 * spawned flag are saved, so a reload resumes partway through.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class MoonBeam : Mote_Animation
    {
        public int tickToDamage;

        public bool moteSpawned;

        public override void Tick()
        {
            base.Tick();
            if (Spawned)

            {
                // Example: a start value of 30 gives 30 ticks without damage, then damage on the
                // 31st spawned tick and on every tick after it, as the counter keeps going
                // negative.
                if (tickToDamage <= 0)
                {
                    if (!moteSpawned)
                    {
                        MakePowerBeamMote(Position, Map);
                        moteSpawned = true;
                    }
                    // The pawns are collected into a list first, so damage that kills or despawns
                    // a pawn does not change the sequence being looped over.
                    var pawns = GenRadial.RadialDistinctThingsAround(Position, Map, sourceAbility.AbilityTier.AOERadius, true).OfType<Pawn>().ToList();
                    foreach (Pawn pawn in pawns)
                    {
                        pawn.TakeDamage(new DamageInfo(DamageDefOf.Burn, 75f));
                    }
                }
                tickToDamage--;
            }
        }

        /// <summary>
        /// The beam is centred on the cell, scaled 30 times and set spinning at 1.2.
        /// </summary>
        public static void MakePowerBeamMote(IntVec3 cell, Map map)
        {
            Mote mote = (Mote)ThingMaker.MakeThing(WN_DefOf.WN_Mote_MoonBeam);
            mote.exactPosition = cell.ToVector3Shifted();
            mote.Scale = 30f;
            mote.rotationRate = 1.2f;
            GenSpawn.Spawn(mote, cell, map);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref moteSpawned, "moteSpawned", false);
            Scribe_Values.Look(ref tickToDamage, "tickToDamage");
        }
    }
}
