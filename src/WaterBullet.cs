/*
 * Puts out fires where the shot lands: after the normal bullet impact, every Fire on the
 * projectile's cell is destroyed.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class WaterBullet : Bullet_Ability
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            // Position and map are read before base.Impact because that call despawns the
            // projectile.
            IntVec3 position = this.Position;
            Map map = this.Map;
            base.Impact(hitThing, blockedByShield);
            // The matches are copied to a list because destroying a fire changes the cell's thing
            // list.
            foreach (Thing fire in map.thingGrid.ThingsListAt(position).Where(x => x is Fire).ToList())
            {
                fire.Destroy(DestroyMode.Vanish);
            }
        }
    }
}
