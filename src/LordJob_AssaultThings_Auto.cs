/*
 * Lord job of a summoned swarm: a single toil, LordToil_AssaultThings_Auto, that sends the lord's
 * pawns at the given things. The faction, damage fraction and avoid-grid arguments are taken as
 * given and not used by the toil.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI.Group;

namespace NarutoMod
{
    public class LordJob_AssaultThings_Auto : LordJob
    {
        private List<Thing> things;

        public LordJob_AssaultThings_Auto(Faction assaulterFaction, List<Thing> things, float damageFraction, bool useAvoidGridSmart)
        {
            this.things = things;
        }

        public override StateGraph CreateGraph()
        {
            StateGraph graph = new StateGraph();
            graph.AddToil(new LordToil_AssaultThings_Auto(things));
            return graph;
        }
    }
}
