// Replacement of the framework mod's effecter upkeep on abilities, written from the mod's calls.
using System.Collections.Generic;
using Verse;

namespace TaranMagicFramework
{
    public partial class Ability
    {
        public List<Effecter> maintainedEffecters = new List<Effecter>();

        public void AddEffecterToMaintain(Effecter eff, IntVec3 posA, IntVec3 posB, int ticks, Map map)
        {
            eff.ticksLeft = ticks;
            maintainedEffecters.Add(eff);
        }
    }
}
