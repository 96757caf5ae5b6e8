/*
 * One queued reverse summon: the pawn, the map, cell and tick of its return, and the ability that
 * sent it away.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class ReverseSummonData : IExposable
    {
        public Pawn pawn;
        public int tickToAppear;
        public Map map;
        public IntVec3 pos;
        public Ability_ReverseSummonBase sourceAbility;
        public void ExposeData()
        {
            // The pawn is deep-saved, so its full data is written here rather than as a reference.
            Scribe_Deep.Look(ref this.pawn, "pawn");
            Scribe_Values.Look(ref this.tickToAppear, "tickToAppear", 0);
            Scribe_References.Look(ref this.map, "map");
            Scribe_Values.Look(ref this.pos, "pos");
            Scribe_References.Look(ref this.sourceAbility, "sourceAbility");
        }
    }
}
