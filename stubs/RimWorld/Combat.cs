// Stand-in for the game's combat (verbs, melee, projectiles, stances and stuns): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class Pawn
    {
        private Pawn_StanceTracker stancesInt;
        private Pawn_MeleeVerbs meleeVerbsInt;

        public Pawn_StanceTracker stances { get => stancesInt ??= new Pawn_StanceTracker(this); set => stancesInt = value; }
        public Pawn_MeleeVerbs meleeVerbs { get => meleeVerbsInt ??= new Pawn_MeleeVerbs(this); set => meleeVerbsInt = value; }
    }

    public partial class ThingDef
    {
        public ProjectileProperties projectile;
        public List<Tool> tools;
    }

    public partial class Tool
    {
        public string label;
        public float power;
        public float cooldownTime;
    }

    public partial class VerbProperties
    {
        public Type verbClass;
        public ThingDef defaultProjectile;
        public float defaultCooldownTime = 2f;
        public DamageDef meleeDamageDef;

        /// <summary>
        /// The tool's cooldown is returned unscaled here; the game also adjusts it by the
        /// attacker's stats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float AdjustedCooldown(Tool tool, Pawn attacker, Thing equipment) => tool?.cooldownTime ?? defaultCooldownTime;
    }

    public abstract partial class Verb
    {
        public Thing caster;
        public VerbProperties verbProps = new VerbProperties();
        public Tool tool;
        public LocalTargetInfo currentTarget;
        public bool surpriseAttack;

        public Pawn CasterPawn => caster as Pawn;

        public abstract bool TryCastShot();

        // Casts at once (no warmup).
        public bool TryStartCastOn(LocalTargetInfo castTarg, bool surpriseAttack = false)
        {
            currentTarget = castTarg;
            this.surpriseAttack = surpriseAttack;
            return TryCastShot();
        }
    }

    // A swing always lands on a target the caster can reach, then the caster cools down.
    public abstract partial class Verb_MeleeAttack : Verb
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool TryCastShot()
        {
            var pawn = CasterPawn;
            if (pawn == null || !currentTarget.HasThing || !ReachabilityImmediate.CanReachImmediate(pawn.Position, currentTarget, pawn.Map, PathEndMode.Touch, pawn)) return false;
            var target = currentTarget;
            ApplyMeleeDamageToTarget(target);
            int cooldown = (int)(verbProps.AdjustedCooldown(tool, pawn, null) * 60f);
            if (cooldown > 0) pawn.stances.SetStance(new Stance_Cooldown(cooldown, target, this));
            return true;
        }

        public abstract DamageWorker.DamageResult ApplyMeleeDamageToTarget(LocalTargetInfo target);
    }

    // One hit of the verb's damage def at the tool's power; each damage info is applied in turn while the target stands.
    public partial class Verb_MeleeAttackDamage : Verb_MeleeAttack
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<DamageInfo> DamageInfosToApply(LocalTargetInfo target)
        {
            yield return new DamageInfo(verbProps.meleeDamageDef ?? RimWorld.DamageDefOf.Blunt, tool?.power ?? 1f, verbProps.AdjustedArmorPenetration(this, CasterPawn), -1f, caster);
        }

        public override DamageWorker.DamageResult ApplyMeleeDamageToTarget(LocalTargetInfo target)
        {
            var result = new DamageWorker.DamageResult();
            foreach (var dinfo in DamageInfosToApply(target))
            {
                if (target.Thing.Destroyed) break;
                result = target.Thing.TakeDamage(dinfo);
            }
            return result;
        }
    }

    public partial class Pawn_MeleeVerbs
    {
        public Pawn pawn;
        private Verb meleeVerb;

        public Pawn_MeleeVerbs(Pawn pawn) { this.pawn = pawn; }

        // The race's first tool, or a bare blunt hit of 1 when the race has none.
        public Verb TryGetMeleeVerb(Thing target) => meleeVerb ??= new Verb_MeleeAttackDamage { caster = pawn, tool = pawn.def.tools?.FirstOrDefault(), verbProps = new VerbProperties { verbClass = typeof(Verb_MeleeAttackDamage) } };

        public bool TryMeleeAttack(Thing target, Verb verbToUse = null, bool surpriseAttack = false)
        {
            if (pawn.stances.FullBodyBusy) return false;
            return (verbToUse ?? TryGetMeleeVerb(target)).TryStartCastOn(target, surpriseAttack);
        }
    }

    public partial class Pawn_StanceTracker
    {
        public Pawn pawn;
        public Stance curStance;
        public StunHandler stunner;

        public Pawn_StanceTracker(Pawn newPawn)
        {
            pawn = newPawn;
            stunner = new StunHandler(newPawn);
            SetStance(new Stance_Mobile());
        }

        public bool FullBodyBusy => stunner.Stunned || curStance.StanceBusy;

        public void SetStance(Stance newStance)
        {
            newStance.stanceTracker = this;
            curStance = newStance;
        }

        public void StanceTrackerTick() => curStance.StanceTick();
    }

    public abstract partial class Stance
    {
        public Pawn_StanceTracker stanceTracker;
        public virtual bool StanceBusy => false;
        public virtual void StanceTick() { }
    }

    public partial class Stance_Mobile : Stance { }

    // Busy for ticksLeft ticks, then mobile again.
    public abstract partial class Stance_Busy : Stance
    {
        public int ticksLeft;
        public Verb verb;
        public LocalTargetInfo focusTarg;
        public bool neverAimWeapon;

        public Stance_Busy(int ticks, LocalTargetInfo focusTarg, Verb verb)
        {
            ticksLeft = ticks;
            this.focusTarg = focusTarg;
            this.verb = verb;
        }

        public override bool StanceBusy => true;

        public override void StanceTick()
        {
            if (--ticksLeft <= 0) Expire();
        }

        public virtual void Expire()
        {
            if (stanceTracker.curStance == this) stanceTracker.SetStance(new Stance_Mobile());
        }
    }

    public partial class Stance_Cooldown : Stance_Busy
    {
        public Stance_Cooldown(int ticks, LocalTargetInfo focusTarg, Verb verb) : base(ticks, focusTarg, verb) { }
    }

    // Stunned until the game tick that the longest stun so far reaches.
    public partial class StunHandler
    {
        public Thing parent;
        private int stunnedUntilTick = -1;

        public StunHandler(Thing parent) { this.parent = parent; }

        public int StunTicksLeft => Math.Max(0, stunnedUntilTick - Find.TickManager.TicksGame);
        public bool Stunned => StunTicksLeft > 0;

        public void StunFor(int ticks, Thing instigator, bool addBattleLog = true, bool showMote = true) =>
            stunnedUntilTick = Math.Max(stunnedUntilTick, Find.TickManager.TicksGame + ticks);
    }

    [Flags]
    public enum ProjectileHitFlags { None = 0, IntendedTarget = 1, NonTargetPawns = 2, NonTargetWorld = 4, All = -1 }

    public partial class ProjectileProperties
    {
        public float speed = 100f;
        public DamageDef damageDef;
        public int damageAmountBase = 1;
        public float armorPenetrationBase;
    }

    // Flies straight from origin to the used target at speed/100 cells a tick, then hits the intended
    // target if it is in the landing cell, else (with NonTargetPawns) another pawn there, else nothing.
    public abstract partial class Projectile : ThingWithComps
    {
        public Thing launcher;
        public Vector3 origin, destination;
        public LocalTargetInfo usedTarget, intendedTarget;
        public ThingDef equipmentDef, targetCoverDef;
        public ProjectileHitFlags HitFlags;
        public int ticksToImpact;
        public bool landed;

        public virtual int DamageAmount => def.projectile.damageAmountBase;
        public float ArmorPenetration => def.projectile.armorPenetrationBase;
        public int StartingTicksToImpact => Math.Max(1, (int)Math.Ceiling(Math.Sqrt(Sq(destination.x - origin.x) + Sq(destination.z - origin.z)) / (def.projectile.speed / 100f)));
        public float DistanceCoveredFraction => Mathf.Clamp(1f - (float)ticksToImpact / StartingTicksToImpact, 0f, 1f);
        public Vector3 ExactPosition => origin + (destination - origin) * DistanceCoveredFraction;
        /// <summary>
        /// This is always 0 in this stub, so no projectile flies in an arc; the game derives the
        /// arc height from the projectile def.
        /// </summary>
        public float ArcHeightFactor => 0f;

        private static double Sq(float f) => f * f;

        public void Launch(Thing launcher, LocalTargetInfo usedTarget, LocalTargetInfo intendedTarget, ProjectileHitFlags hitFlags, bool preventFriendlyFire = false, Thing equipment = null, ThingDef targetCoverDef = null) =>
            Launch(launcher, Position.ToVector3Shifted(), usedTarget, intendedTarget, hitFlags, preventFriendlyFire, equipment, targetCoverDef);

        /// <summary>
        /// preventFriendlyFire is stored nowhere and has no effect in this stub.
        /// </summary>
        public void Launch(Thing launcher, Vector3 origin, LocalTargetInfo usedTarget, LocalTargetInfo intendedTarget, ProjectileHitFlags hitFlags, bool preventFriendlyFire = false, Thing equipment = null, ThingDef targetCoverDef = null)
        {
            this.launcher = launcher;
            this.origin = origin;
            this.usedTarget = usedTarget;
            this.intendedTarget = intendedTarget;
            HitFlags = hitFlags;
            equipmentDef = equipment?.def;
            this.targetCoverDef = targetCoverDef;
            destination = usedTarget.Cell.ToVector3Shifted();
            ticksToImpact = StartingTicksToImpact;
        }

        /// <summary>
        /// Nothing in the cells passed on the way is hit here; only the landing cell is checked,
        /// whereas the game can hit things it flies past.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (landed) return;
            ticksToImpact--;
            var pos = ExactPosition;
            Position = new IntVec3((int)Math.Floor(pos.x), 0, (int)Math.Floor(pos.z));
            if (ticksToImpact > 0) return;
            landed = true;
            var cellThings = Position.GetThingList(Map);
            Thing hit = (HitFlags & ProjectileHitFlags.IntendedTarget) != 0 && intendedTarget.HasThing && cellThings.Contains(intendedTarget.Thing) ? intendedTarget.Thing
                : (HitFlags & ProjectileHitFlags.NonTargetPawns) != 0 ? cellThings.FirstOrDefault(t => t is Pawn && t != launcher) : null;
            Impact(hit);
        }

        public virtual void Impact(Thing hitThing, bool blockedByShield = false)
        {
            if (!Destroyed) Destroy();
        }

        /// <summary>
        /// This draws nothing in this stub.
        /// </summary>
        public void DrawShadow(Vector3 drawLoc, float height) { }
    }

    public partial class Bullet : Projectile
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            base.Impact(hitThing, blockedByShield);
            hitThing?.TakeDamage(new DamageInfo(def.projectile.damageDef, DamageAmount, ArmorPenetration, -1f, launcher, null, equipmentDef));
        }
    }
}
