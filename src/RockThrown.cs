/*
 * Makes a thrown rock deal splash damage. On impact it throws a dust puff sized by the ability
 * tier's AOE radius. It then damages every distinct thing within that radius except the thing hit
 * directly, logging each hit and staggering pawns. Finally it passes the direct hit to the base
 * impact.
 */
using RimWorld;
using UnityEngine;
using Verse;
using TaranMagicFramework;

namespace NarutoMod
{
    public class RockThrown : Bullet_Ability
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            FleckMaker.ThrowDustPuffThick(base.Position.ToVector3Shifted(), base.Map, ability.AbilityTier.AOERadius, new Color(1f, 1f, 1f, 2.5f));
            foreach (Thing damageThing in GenRadial.RadialDistinctThingsAround(base.Position, base.Map, ability.AbilityTier.AOERadius, true))
            {
                // The directly hit thing is left out here and is passed on to base.Impact below
                // instead.
                if (damageThing != hitThing)
                {
                    BattleLogEntry_RangedImpact logEntry = new BattleLogEntry_RangedImpact(this.launcher, damageThing, this.intendedTarget.Thing, this.equipmentDef, this.def, this.targetCoverDef);
                    // Uses the projectile's damage def, damage amount and armor penetration at the
                    // flight angle. The instigator counts as guilty unless the launcher is a
                    // drafted pawn, so a non-pawn launcher always counts.
                    DamageInfo dinfo = new DamageInfo(this.def.projectile.damageDef, this.DamageAmount, this.ArmorPenetration, this.ExactRotation.eulerAngles.y, this.launcher, null, this.equipmentDef, DamageInfo.SourceCategory.ThingOrUnknown, this.intendedTarget.Thing, ((this.launcher as Pawn) != null) ? (!((Pawn)this.launcher).Drafted) : true, true);
                    damageThing.TakeDamage(dinfo).AssociateWithLog(logEntry);
                    Pawn pawn = damageThing as Pawn;
                    if (pawn != null && pawn.stances != null)
                    {
                        pawn.stances.stagger.Notify_BulletImpact(this);
                    }
                }
            }
            // Runs only after every splash hit has been applied.
            base.Impact(hitThing, blockedByShield);
        }
    }
}
