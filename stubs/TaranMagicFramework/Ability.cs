// Replacement of the framework mod's abilities, written from the mod's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace TaranMagicFramework
{
    public partial class Ability : IExposable, ILoadReferenceable
    {
        public Pawn pawn;
        public AbilityDef def;
        public int level;
        public AbilityClass abilityClass;
        public CompAbilities compAbilities;
        public AbilityResource abilityResource;
        public LocalTargetInfo curTarget;
        public int lastActivatedTick = -99999;
        public List<Mote_Animation> animations = new List<Mote_Animation>();
        public int loadID = -1;
        private bool active;
        private int castTicksLeft;
        private static int nextLoadID;

        public int LevelHumanReadable => level + 1;
        public AbilityTierDef AbilityTier => def.abilityTiers[level];
        public virtual bool Active { get => active; set => active = value; }
        public virtual bool IsInstantAction => true;
        public virtual bool ShouldShowGizmos => abilityClass.Unlocked && !pawn.Dead;
        public virtual bool CanUseWhileInMentalState => false;
        public virtual bool HasCharge => Find.TickManager.TicksGame >= lastActivatedTick + AbilityTier.cooldownTicks * AbilityResourceDef.Factor(pawn, abilityResource?.def.cooldownStat);
        public virtual float EnergyCost => AbilityTier.EnergyCostFor(pawn, abilityResource?.def);
        public virtual float? ResourceRegenRate => AbilityTier.resourceRegenRate;
        public virtual float MaxEnergyOffset => 0f;
        public virtual TargetingParameters TargetingParameters => AbilityTier.targetingParameters;

        public void AssignLoadID() => loadID = nextLoadID++;
        public string GetUniqueLoadID() => "Ability_" + loadID;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Start(bool consumeEnergy = true)
        {
            if (consumeEnergy) ConsumeEnergy(EnergyCost);
            lastActivatedTick = Find.TickManager.TicksGame;
            if (!IsInstantAction) Active = true;
            var tier = AbilityTier;
            tier.Start(this);
            if (tier.hediffProps?.hediff != null) AddHediff(tier.hediffProps);
            if (tier.overlayProps?.overlay != null) MakeAnimation(tier.overlayProps);
            var verbProps = tier.verbProperties;
            if (verbProps == null || !curTarget.IsValid || !pawn.Spawned) return;
            if (verbProps.defaultProjectile != null)
            {
                var projectile = (Projectile)GenSpawn.Spawn(verbProps.defaultProjectile, pawn.Position, pawn.Map);
                if (projectile is Bullet_Ability bullet) bullet.ability = this;
                projectile.Launch(pawn, pawn.DrawPos, curTarget, curTarget, ProjectileHitFlags.IntendedTarget);
            }
            else if (verbProps.verbClass != null && curTarget.HasThing)
            {
                var verb = (Verb)Activator.CreateInstance(verbProps.verbClass);
                verb.caster = pawn;
                verb.verbProps = verbProps;
                verb.tool = pawn.meleeVerbs.TryGetMeleeVerb(curTarget.Thing).tool;
                if (verb is Verb_MeleeAttackDamageAbility abilityVerb) abilityVerb.ability = this;
                var job = JobMaker.MakeJob(JobDefOf.AttackMelee, curTarget);
                job.verbToUse = verb;
                job.maxNumMeleeAttacks = tier.meleeAttacks;
                pawn.jobs.StartJob(job, JobCondition.InterruptForced);
            }
        }

        public virtual void End()
        {
            active = false;
            var tier = AbilityTier;
            var hp = tier.hediffProps;
            if (hp?.hediff != null && !hp.onTarget)
            {
                foreach (var h in pawn.health.hediffSet.hediffs.Where(h => h.def == hp.hediff).ToList()) pawn.health.RemoveHediff(h);
            }
            if (tier.overlayProps?.destroyOverlaysOnEnd != false) DestroyOverlay();
            if (pawn.stances?.curStance is Stance_Ability stance && stance.ability == this) stance.Expire();
        }

        public virtual void Tick()
        {
            if (castTicksLeft > 0 && --castTicksLeft == 0) Start();
            animations.RemoveAll(m => m == null || m.Destroyed);
        }

        public void ConsumeEnergy(float amount)
        {
            if (abilityResource != null) abilityResource.energy = Math.Max(0f, abilityResource.energy - amount);
        }

        public bool CanBeActivated(float energyCost, out string reason, bool checkCooldown = true, Func<string> validator = null)
        {
            reason = null;
            if (abilityResource != null && abilityResource.energy < energyCost) reason = "TMF.NotEnoughEnergy".Translate();
            else if (checkCooldown && !HasCharge) reason = "TMF.OnCooldown".Translate();
            else if (pawn.InMentalState && !CanUseWhileInMentalState) reason = "TMF.InMentalState".Translate();
            else if (AbilityTier.cannotBeActiveWithHediffs?.Any(h => pawn.health.hediffSet.HasHediff(h)) == true) reason = "TMF.CannotBeActiveWithHediff".Translate();
            else if (validator?.Invoke() is string s && s.Length > 0) reason = s;
            return reason == null;
        }

        public virtual Func<string> CanBeActivatedValidator() => () => "";

        public virtual bool IsValid(LocalTargetInfo target, bool throwMessages = false) => target.IsValid && CanHitTarget(target);

        public virtual bool CanHitTarget(LocalTargetInfo target) => true;

        public void DoCast(Thing target) => DoCast(target != null ? new LocalTargetInfo(target) : new LocalTargetInfo(pawn));

        // Starts after the tier's cast time, scaled by the resource's cast time stat.
        public void DoCast(LocalTargetInfo target)
        {
            curTarget = target;
            castTicksLeft = (int)Math.Round(AbilityTier.castTimeTicks * AbilityResourceDef.Factor(pawn, abilityResource?.def.castTimeStat));
            if (castTicksLeft <= 0) Start();
        }

        public virtual void ChangeLevel(int newLevel) => level = newLevel;
        public virtual void OnRemoved() { }
        public virtual void Notify_CasterDowned() { }
        public virtual void Notify_CasterKilled() { }

        public virtual IEnumerable<Gizmo> GetGizmos()
        {
            yield return GetCommandActivateAbility();
        }

        public Command GetCommandActivateAbility()
        {
            var command = new CommandAbility(this) { defaultLabel = def.LabelCap, defaultDesc = def.description, icon = AbilityIcon() };
            if (!CanBeActivated(EnergyCost, out var reason, true, CanBeActivatedValidator())) command.Disable(reason);
            return command;
        }

        public Gizmo GetToggleAbilityGizmo()
        {
            var command = new Command_ToggleAbility(this)
            {
                defaultLabel = def.LabelCap,
                defaultDesc = def.description,
                icon = AbilityIcon(),
                isActive = () => Active,
                toggleAction = () =>
                {
                    if (Active) End();
                    else TryCast(pawn);
                },
            };
            if (!Active && !CanBeActivated(EnergyCost, out var reason, true, CanBeActivatedValidator())) command.Disable(reason);
            return command;
        }

        // The cast that a click or a picked target asks for: checked again, refused with a message.
        public void TryCast(LocalTargetInfo target)
        {
            if (!IsValid(target, true)) return;
            if (CanBeActivated(EnergyCost, out var reason, true, CanBeActivatedValidator())) DoCast(target);
            else Messages.Message(reason, MessageTypeDefOf.RejectInput, false);
        }

        public Mote_Animation MakeAnimation(AnimationDef def)
        {
            var mote = (Mote_Animation)ThingMaker.MakeThing(def);
            mote.sourceAbility = this;
            return mote;
        }

        public virtual Mote_Animation MakeAnimation(OverlayProps props)
        {
            var target = props.onTarget && curTarget.HasThing ? curTarget.Thing : pawn;
            var mote = MakeAnimation(props.overlay);
            if (props.duration > 0) mote.expireInTick = props.duration;
            mote.Attach(target);
            mote.exactPosition = target.DrawPos;
            if (target.Spawned) GenSpawn.Spawn(mote, target.Position, target.Map);
            animations.Add(mote);
            return mote;
        }

        public virtual void DestroyOverlay()
        {
            foreach (var mote in animations.ToList())
            {
                if (!mote.Destroyed) mote.Destroy();
            }
            animations.Clear();
        }

        public void DoDamage(Thing target, DamageInfo dinfo)
        {
            if (target == null) return;
            dinfo.SetAmount(abilityClass.AdjustDamage(dinfo.Amount));
            target.TakeDamage(dinfo);
        }

        public void AddHediff(HediffProps props, Pawn target = null)
        {
            target = target ?? (props.onTarget ? curTarget.Thing as Pawn : pawn);
            if (target == null) return;
            var hediff = HediffMaker.MakeHediff(props.hediff, target);
            if (hediff is HediffAbility ha)
            {
                ha.ability = this;
                ha.durationTicks = props.durationTicks;
            }
            var disappears = hediff.TryGetComp<HediffComp_Disappears>();
            if (disappears != null && props.durationTicks > 0) disappears.ticksToDisappear = props.durationTicks;
            target.health.AddHediff(hediff);
        }

        public Texture2D AbilityIcon() => (level < def.abilityTiers.Count ? AbilityTier.icon : null) ?? def.icon;

        public string GetAbilityInfo(bool includeDescription) => AbilityTier.GetTierInfo(pawn, abilityClass.def, this, def, includeDescription);

        public IEnumerable<Thing> GetHostileTargets() =>
            pawn.Map.listerThings.AllThings.Where(t => t.Spawned && t.HostileTo(pawn) && !(t is Pawn p && (p.Dead || p.Downed))).ToList();

        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref loadID, "loadID", -1);
            Scribe_Values.Look(ref level, "level");
            Scribe_Values.Look(ref active, "active");
            Scribe_Values.Look(ref lastActivatedTick, "lastActivatedTick", -99999);
            Scribe_Collections.Look(ref animations, "animations", LookMode.Reference);
            if (Scribe.mode == LoadSaveMode.LoadingVars) nextLoadID = Math.Max(nextLoadID, loadID + 1);
            if (Scribe.mode == LoadSaveMode.PostLoadInit) animations = animations?.Where(m => m != null).ToList() ?? new List<Mote_Animation>();
        }
    }

    public partial class Ability_Toggleable : Ability
    {
        public override bool IsInstantAction => false;

        public override IEnumerable<Gizmo> GetGizmos()
        {
            yield return GetToggleAbilityGizmo();
        }
    }
}
