/*
 * Registers each pawn carrying this comp in a static set shared by all instances when it spawns.
 * Adding the same pawn again on respawn changes nothing.
 */
using System.Collections.Generic;
using Verse;

namespace NarutoMod
{
    public class CompProperties_Draftable : CompProperties
    {
        public CompProperties_Draftable()
        {
            this.compClass = typeof(CompDraftable);
        }
    }

    public class CompDraftable : ThingComp
    {
        public static HashSet<Pawn> draftablePawns = new HashSet<Pawn>();

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            draftablePawns.Add(this.parent as Pawn);
            base.PostSpawnSetup(respawningAfterLoad);
        }
    }
}
