/*
 * Runs a cloud of ash things that lasts 1200 ticks and needs rot stink gas in its cell to stay.
 * While it lasts it burns pawns standing in it and blows up on contact with fire or a burning
 * pawn; an explosion spreads through every ash-filled cell joined to it. A Harmony prefix makes
 * hot explosions from elsewhere set off ash in each cell they reach, so blasts can chain through
 * the cloud.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using Verse;


namespace NarutoMod
{
    public class AshBurning : ThingWithComps
    {
        /// <summary>
        /// The spawn tick is saved so the 1200-tick lifetime survives a reload; on load the saved
        /// value is kept.
        /// </summary>
        public int tickSpawned;

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            if (!respawningAfterLoad)
            {
                tickSpawned = Find.TickManager.TicksGame;
            }
        }

        public override void Tick()
        {
            base.Tick();
            if (Find.TickManager.TicksGame >= tickSpawned + 1200)
            {
                // allowDestroyNonDestroyable is raised only around Destroy calls and lowered right
                // after, since the def may be marked as not destroyable.
                allowDestroyNonDestroyable = true;
                this.Destroy();
                allowDestroyNonDestroyable = false;
                return;
            }

            // Any fire on the cell, of any kind, sets the cloud off.
            if (this.Position.GetFirstThing<Fire>(this.Map) != null)
            {
                Explode();
                return;
            }

            if (this.Position.AnyGas(this.Map, GasType.RotStink))
            {
                foreach (var pawn in this.Position.GetThingList(this.Map).OfType<Pawn>().ToList())
                {
                    // A pawn burning with the standard fire sets the cloud off while it stands in
                    // the gas.
                    if (pawn.HasAttachment(ThingDefOf.Fire))
                    {
                        Explode();
                        return;
                    }
                    // Each pawn in the gas takes 6 burn damage once every 120 ticks, on a schedule
                    // based on the pawn rather than the ash.
                    if (pawn.IsHashIntervalTick(120))
                    {
                        pawn.TakeDamage(new DamageInfo(DamageDefOf.Burn, 6f, 0f, -1f));
                    }
                }
            }
            else
            {
                allowDestroyNonDestroyable = true;
                this.Destroy();
                allowDestroyNonDestroyable = false;
                return;
            }
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // Removes the rot stink in this cell as the ash goes, so the gas doesn't outlast it.
            if (this.Position.AnyGas(this.Map, GasType.RotStink))
            {
                ClearGas();
            }
            base.Destroy(mode);
        }

        public void Explode()
        {
            var cells = new List<IntVec3>();
            // Gathers every ash cell joined to this one through neighbouring ash, so the whole
            // connected patch blows up at once and not only this cell.
            Map.floodFiller.FloodFill(this.Position, (IntVec3 x) =>
            {
                return x.GetFirstThing<AshBurning>(this.Map) != null;
            }, delegate (IntVec3 x)
            {
                cells.Add(x);
            });
            var map = this.Map;
            foreach (var cell in cells)
            {
                var ashBurning = cell.GetFirstThing<AshBurning>(map);
                // Each cell gets a radius-1 flame explosion of 68 damage, with the ash in that
                // cell as instigator.
                GenExplosion.DoExplosion(cell, map, 1f, DamageDefOf.Flame, ashBurning, 68,
                    -1f, null, null, null, null, null,
                    0f, 1, null, false, null, 0f, 1, 0.0f, false, null, null, null, true, 1f, 0f, true, null, 1f);
                allowDestroyNonDestroyable = true;
                ashBurning.Destroy();
                allowDestroyNonDestroyable = false;
            }
        }

        private void ClearGas()
        {
            var index = CellIndicesUtility.CellToIndex(this.Position, Map.Size.x);
            // Writes back the cell's current blind smoke and toxic gas and sets rot stink density
            // to 0, so only rot stink is cleared, then redraws the cell's gas.
            Map.gasGrid.SetDirect(index, Map.gasGrid.DensityAt(index, GasType.BlindSmoke), Map.gasGrid.DensityAt(index, GasType.ToxGas), 0);
            Map.mapDrawer.MapMeshDirty(this.Position, MapMeshFlag.Gas);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref tickSpawned, "tickSpawned");
        }

        [HarmonyPatch(typeof(DamageWorker), "ExplosionAffectCell")]
        public static class DamageWorker_ExplosionAffectCell_Patch
        {
            public static void Prefix(DamageWorker __instance, Explosion explosion, IntVec3 c, List<Thing> damagedThings, List<Thing> ignoredThings, bool canThrowMotes)
            {
                // Only explosion types with heat energy of at least 5 per cell count as fire hot
                // enough to set off ash.
                if (__instance.def.explosionHeatEnergyPerCell >= 5)
                {
                    var ashBurning = c.GetFirstThing<AshBurning>(explosion.Map);
                    ashBurning?.Explode();
                }
            }
        }
    }
}
