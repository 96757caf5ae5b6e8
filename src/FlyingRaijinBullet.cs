/*
 * Projectile for the Flying Raijin ability: a hit on a thing hands that thing to the owning
 * ability's StartTeleport, then the normal bullet impact runs.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class FlyingRaijinBullet : Bullet_Ability
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            // A miss passes a null thing, so no teleport starts.
            if (hitThing != null)
            {
                (ability as Ability_FlyingRaijin).StartTeleport(hitThing);
            }
            base.Impact(hitThing, blockedByShield);
        }
    }
}
