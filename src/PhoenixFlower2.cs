/*
 * Projectile that always attaches fire of size 0.5 to any thing it strikes, then runs the normal
 * animated-bullet impact.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class PhoenixFlower2 : Bullet_Animated
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            if (hitThing != null)
            {
                FireUtility.TryAttachFire(hitThing, 0.5f);
            }
            base.Impact(hitThing, blockedByShield);
        }
    }
}
