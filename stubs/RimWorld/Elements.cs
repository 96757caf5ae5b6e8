// Stand-in for the game's traps, turrets, explosive projectiles and tweak values: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    [AttributeUsage(AttributeTargets.Field)]
    public partial class TweakValue : Attribute
    {
        public TweakValue(string category, float min = 0f, float max = 100f) { }
    }

    public partial class DefModExtension
    {
        public virtual IEnumerable<string> ConfigErrors() => Enumerable.Empty<string>();
    }

    public partial class ProjectileProperties
    {
        public float explosionRadius;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Building_Turret : Building { }

    public partial class Building_TurretGun : Building_Turret { }

    // Springs on a pawn that steps onto its cell and doesn't know of it (not of the trap's faction).
    public partial class Building_Trap : Building
    {
        public List<Pawn> touchingPawns = new List<Pawn>();

        public override void Tick()
        {
            base.Tick();
            foreach (var p in Position.GetThingList(Map).OfType<Pawn>().ToList())
            {
                if (touchingPawns.Contains(p)) continue;
                touchingPawns.Add(p);
                CheckSpring(p);
            }
            touchingPawns.RemoveAll(p => !p.Spawned || p.Position != Position);
        }

        public bool KnowsOfTrap(Pawn p) => p.Faction != null && p.Faction == Faction;

        public float SpringChance(Pawn p) => KnowsOfTrap(p) ? 0f : 1f;

        public void CheckSpring(Pawn p)
        {
            if (Spawned && Rand.Chance(SpringChance(p))) Spring(p);
        }

        public virtual void Spring(Pawn p) { }
    }

    public partial class Building_TrapExplosive : Building_Trap
    {
        public override void Spring(Pawn p) => GetComp<CompExplosive>()?.StartWick();
    }

    public partial class CompProperties_Explosive : CompProperties
    {
        public float explosiveRadius = 1.9f;
        public DamageDef explosiveDamageType;
        public int wickTicks = 15;
        public CompProperties_Explosive() { compClass = typeof(CompExplosive); }
    }

    // Burns its wick, then blows its parent up.
    public partial class CompExplosive : ThingComp
    {
        public int wickTicksLeft = -1;
        public CompProperties_Explosive Props => (CompProperties_Explosive)props;

        public void StartWick()
        {
            if (wickTicksLeft < 0) wickTicksLeft = Props.wickTicks;
        }

        public override void CompTick()
        {
            if (wickTicksLeft < 0 || --wickTicksLeft > 0) return;
            var map = parent.Map;
            parent.Destroy(DestroyMode.KillFinalize);
            GenExplosion.DoExplosion(parent.Position, map, Props.explosiveRadius, Props.explosiveDamageType, parent);
        }
    }

    // Explodes where it lands, with its projectile's radius, damage and amount.
    public partial class Projectile_Explosive : Projectile
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            var map = Map;
            base.Impact(hitThing, blockedByShield);
            GenExplosion.DoExplosion(Position, map, def.projectile.explosionRadius, def.projectile.damageDef, launcher, DamageAmount, ArmorPenetration, null, equipmentDef, def, intendedTarget.Thing);
        }
    }
}
