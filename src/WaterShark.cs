/*
 * Explodes like a normal explosive projectile, then destroys any fire on the cell it hit.
 */
using RimWorld;
using System.Linq;
using Verse;

namespace NarutoMod
{
    public class WaterShark : Projectile_Explosive
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            // Position and Map are captured first because the base impact removes the projectile.
            var pos = Position;
            var map = Map;
            base.Impact(hitThing, blockedByShield);
            // Copied to a list because destroying fires changes the cell's thing list.
            foreach (var fire in map.thingGrid.ThingsListAt(pos).Where(x => x is Fire).ToList())
            {
                fire.Destroy();
            }
        }
    }
}
