// Stand-in for the game's attachments, fire fighting, fire danger and explosion cells: not the real game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;

namespace Verse
{
    public partial class ThingComp
    {
        public virtual void PostDeSpawn(Map map) { }
    }

    public partial class ThingWithComps
    {
        public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            var map = Map;
            base.DeSpawn(mode);
            foreach (var comp in comps.ToList()) comp.PostDeSpawn(map);
        }
    }

    // Holds the things attached to its parent (fires); they go when the parent leaves the map.
    public partial class CompAttachBase : ThingComp
    {
        public List<AttachableThing> attachments = new List<AttachableThing>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasAttachment(ThingDef def) => attachments.Any(a => a.def == def);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Thing GetAttachment(ThingDef def) => attachments.FirstOrDefault(a => a.def == def);

        public void AddAttachment(AttachableThing t) => attachments.Add(t);
        public void RemoveAttachment(AttachableThing t) => attachments.Remove(t);

        public override void PostDeSpawn(Map map)
        {
            foreach (var a in attachments.ToList()) a.Destroy();
        }
    }

    public partial class AttachableThing
    {
        public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            base.DeSpawn(mode);
            parent?.TryGetComp<CompAttachBase>()?.RemoveAttachment(this);
        }
    }

    public partial class ListerThings
    {
        /// <summary>
        /// Built anew from AllThings on each access, so a list changed through it is not kept,
        /// unlike the game's stored lists.
        /// </summary>
        public Dictionary<ThingDef, List<Thing>> listsByDef => AllThings.GroupBy(t => t.def).ToDictionary(g => g.Key, g => g.ToList());
    }

    // A swat: extinguishing damage on the target fire.
    public partial class Verb_BeatFire : Verb
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool TryCastShot()
        {
            var fire = (Fire)currentTarget.Thing;
            fire.TakeDamage(new DamageInfo(DamageDefOf.Extinguish, 32f, 0f, -1f, caster));
            return true;
        }
    }

    public partial class DamageDef
    {
        public float explosionHeatEnergyPerCell;
    }

    public partial class Explosion : Thing
    {
        public Thing instigator;
        public DamageDef damType;
        public int damAmount;
        public float armorPenetration;
        public ThingDef weapon;
        public Thing intendedTarget;
    }

    public partial class DamageWorker
    {
        public DamageDef def;

        // Each thing in the cell not hit yet takes the explosion's damage.
        public virtual void ExplosionAffectCell(Explosion explosion, IntVec3 c, List<Thing> damagedThings, List<Thing> ignoredThings, bool canThrowMotes)
        {
            foreach (var t in c.GetThingList(explosion.Map).ToList())
            {
                if (t == explosion || t.Destroyed || damagedThings.Contains(t) || ignoredThings != null && ignoredThings.Contains(t)) continue;
                damagedThings.Add(t);
                // Full damAmount at every distance here; the game lowers the damage away from the
                // centre.
                t.TakeDamage(new DamageInfo(explosion.damType, explosion.damAmount, explosion.armorPenetration, -1f, explosion.instigator, null, explosion.weapon, DamageInfo.SourceCategory.ThingOrUnknown, explosion.intendedTarget));
            }
        }
    }

    public partial class DamageWorker_AddInjury : DamageWorker { }
}

namespace RimWorld
{
    using Verse;

    public partial class Fire
    {
        public float CurrentSize() => fireSize;

        public override void PostApplyDamage(DamageInfo dinfo, float totalDamageDealt)
        {
            if (Destroyed || dinfo.Def != DamageDefOf.Extinguish) return;
            fireSize -= dinfo.Amount / 100f;
            if (fireSize < 0.1f) Destroy();
        }
    }

    public partial class WorkGiver_Scanner
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn) => null;
    }

    // Finds fires through the game's thing request, so the global list stays the base's.
    public partial class WorkGiver_FightFires : WorkGiver_Scanner { }

    public partial class FireWatcher
    {
        public Map map;
        public float fireDanger = -1f;
        public FireWatcher(Map map) { this.map = map; }

        public void FireWatcherTick()
        {
            if (Find.TickManager.TicksGame % 426 == 0) UpdateObservations();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateObservations()
        {
            fireDanger = 0f;
            foreach (Fire fire in map.listerThings.ThingsOfDef(ThingDefOf.Fire)) fireDanger += 0.5f + fire.fireSize;
        }
    }
}

namespace Verse
{
    public partial class Map
    {
        private RimWorld.FireWatcher fireWatcherInt;
        public RimWorld.FireWatcher fireWatcher => fireWatcherInt ??= new RimWorld.FireWatcher(this);
    }
}
