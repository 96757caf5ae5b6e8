/*
 * Projectile that, when it strikes a thing, has a 50% chance to attach fire of size 0.5 before the
 * normal animated-bullet impact. Shots that hit no thing never ignite.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class PhoenixFlower1 : Bullet_Animated
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            if (hitThing != null && Rand.Chance(0.5f))
            {
                FireUtility.TryAttachFire(hitThing, 0.5f);
            }
            base.Impact(hitThing, blockedByShield);
        }
    }
}
