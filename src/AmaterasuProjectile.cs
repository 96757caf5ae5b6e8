/*
 * On impact, puts black fire on what was hit, or on the first thing in the landing cell that can
 * hold one, and otherwise spawns it on the bare cell. Each fire made is added to the casting
 * Ability_Amaterasu's blackFires list before the normal bullet impact runs.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    public class AmaterasuProjectile : Bullet_Ability
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            // The fire may go on another thing in the cell; the bullet still hits what it hit.
            Thing originalHitThing = hitThing;
            if (hitThing == null || !CustomFire.CanAttach(hitThing, WN_DefOf.WN_BlackFire))
            {
                hitThing = Position.GetThingList(Map).FirstOrDefault(x => CustomFire.CanAttach(x, WN_DefOf.WN_BlackFire));
            }
            if (hitThing != null)
            {
                var fire = CustomFire.TryAttachFire(hitThing, WN_DefOf.WN_BlackFire, 1f);
                // If attaching still fails, a loose fire of size 1 is spawned on the cell, so one
                // fire is still recorded.
                if (fire is null)
                {
                    fire = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, Position, Map, 1f);
                }
                (ability as Ability_Amaterasu).blackFires.Add(fire);
            }
            else
            {
                var fire = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, Position, Map, 1f);
                (ability as Ability_Amaterasu).blackFires.Add(fire);
            }
            base.Impact(originalHitThing, blockedByShield);
        }
    }
}
