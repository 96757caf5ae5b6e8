/*
 * Building that removes itself a little more than 180 ticks after it first spawned.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class SixtyFourPalms : Building
    {
        public int creationTicks;

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // The tick is stamped only on a fresh spawn and is saved, so reloading keeps the
            // original deadline.
            if (!respawningAfterLoad)
            {
                this.creationTicks = Find.TickManager.TicksGame;
            }
        }

        public override void Tick()
        {
            base.Tick();
            // Strictly greater: created at tick 1000, it vanishes on tick 1181.
            if (Find.TickManager.TicksGame > this.creationTicks + 180)
            {
                // The global flag is raised only for this Destroy, so a non-destroyable def can
                // still vanish, and it is lowered straight after.
                Thing.allowDestroyNonDestroyable = true;
                Destroy(DestroyMode.Vanish);
                Thing.allowDestroyNonDestroyable = false;
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();

            Scribe_Values.Look(ref creationTicks, "creationTicks");
        }
    }
}
