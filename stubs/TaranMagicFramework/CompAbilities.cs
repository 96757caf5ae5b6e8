// Replacement of the framework mod's ability comp on pawns, written from the mod's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using Verse;

namespace TaranMagicFramework
{
    public partial class CompAbilities : ThingComp
    {
        public Dictionary<AbilityClassDef, AbilityClass> abilityClasses = new Dictionary<AbilityClassDef, AbilityClass>();
        public Dictionary<AbilityResourceDef, AbilityResource> abilityResources = new Dictionary<AbilityResourceDef, AbilityResource>();
        private bool wasDowned;

        public Pawn Pawn => parent as Pawn;

        // The abilities the pawn's kind is made with.
        public override void Initialize(CompProperties props)
        {
            base.Initialize(props);
            foreach (var def in (props as CompProperties_Abilities)?.abilities ?? new List<AbilityDef>()) LearnInItsClass(def);
        }

        // Learns the ability at the given tier in the class whose trees hold it, unlocking that class.
        public Ability LearnInItsClass(AbilityDef def, int level = 0)
        {
            var abilityClass = GetAbilityClass(DefDatabase<AbilityClassDef>.AllDefs.First(c => c.abilityTrees.Any(def.abilityTrees.Contains)));
            abilityClass.Unlocked = true;
            return abilityClass.LearnAbility(def, false, level);
        }

        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            MakeMissingClasses();
        }

        private void MakeMissingClasses()
        {
            foreach (var def in DefDatabase<AbilityClassDef>.AllDefs)
            {
                if (!abilityClasses.ContainsKey(def)) abilityClasses[def] = CreateAbilityClass(def, def.unlockedByDefault);
            }
        }

        public AbilityClass GetAbilityClass(AbilityClassDef def)
        {
            MakeMissingClasses();
            return def != null && abilityClasses.TryGetValue(def, out var c) ? c : null;
        }

        public AbilityClass CreateAbilityClass(AbilityClassDef def, bool unlocked)
        {
            var c = new AbilityClass { pawn = Pawn, def = def, compAbilities = this, Unlocked = unlocked };
            c.Init();
            return c;
        }

        internal AbilityResource GetOrMakeResource(AbilityResourceDef def)
        {
            if (def == null) return null;
            if (!abilityResources.TryGetValue(def, out var r))
            {
                abilityResources[def] = r = new AbilityResource { def = def, compAbilities = this };
                r.energy = r.MaxEnergy;
            }
            return r;
        }

        // A snapshot, so abilities may be learned or removed while it is walked.
        internal List<Ability> AllLearnedAbilities => abilityClasses.Values.SelectMany(c => c.LearnedAbilities).ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Gizmo> AbilityGizmos()
        {
            foreach (var ability in AllLearnedAbilities)
            {
                if (!ability.ShouldShowGizmos || !(ability.def.showWhenNotDrafted || Pawn.Drafted)) continue;
                foreach (var gizmo in ability.GetGizmos())
                {
                    GizmoPostProcess(gizmo);
                    yield return gizmo;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GizmoPostProcess(Gizmo gizmo) { }

        public override IEnumerable<Gizmo> CompGetGizmosExtra() => Pawn.Faction != null && Pawn.Faction == Faction.OfPlayer ? AbilityGizmos() : Enumerable.Empty<Gizmo>();

        // A pawn the player doesn't control casts, once a second, the ability whose AI worker (read now) offers the highest priority.
        private void TryCastByAI()
        {
            Ability best = null;
            TargetData bestTarget = null;
            float bestPriority = float.MinValue;
            foreach (var ability in AllLearnedAbilities)
            {
                var workerType = ability.AbilityTier.aiAbilityWorker;
                if (workerType == null || !ability.ShouldShowGizmos) continue;
                var worker = (AIAbilityWorker)Activator.CreateInstance(workerType);
                if (!worker.CanActivate(ability, out var targetData) || targetData == null) continue;
                float priority = worker.Priority(ability);
                if (priority <= bestPriority) continue;
                best = ability;
                bestTarget = targetData;
                bestPriority = priority;
            }
            best?.DoCast(bestTarget.target);
        }

        public float GetStatValueForStat(StatDef stat) => Pawn.GetStatValue(stat);

        public override void CompTick()
        {
            base.CompTick();
            MakeMissingClasses();
            foreach (var c in abilityClasses.Values.ToList()) c.Tick();
            foreach (var r in abilityResources.Values.ToList()) r.Tick();
            var pawn = Pawn;
            if (pawn.Spawned && !pawn.Dead && !pawn.Downed && !pawn.IsColonistPlayerControlled && Find.TickManager.TicksGame % 60 == 0) TryCastByAI();
            if (pawn.Downed && !wasDowned)
            {
                foreach (var ability in AllLearnedAbilities) ability.Notify_CasterDowned();
            }
            wasDowned = pawn.Downed;
        }

        public override void Notify_Killed(Map prevMap, DamageInfo? dinfo = null)
        {
            foreach (var ability in AllLearnedAbilities) ability.Notify_CasterKilled();
        }

        public override void PostExposeData()
        {
            base.PostExposeData();
            Scribe_Collections.Look(ref abilityResources, "abilityResources", LookMode.Def, LookMode.Deep);
            Scribe_Collections.Look(ref abilityClasses, "abilityClasses", LookMode.Def, LookMode.Deep);
            Scribe_Values.Look(ref wasDowned, "wasDowned");
            if (Scribe.mode != LoadSaveMode.LoadingVars) return;
            abilityResources = abilityResources ?? new Dictionary<AbilityResourceDef, AbilityResource>();
            abilityClasses = abilityClasses ?? new Dictionary<AbilityClassDef, AbilityClass>();
            foreach (var r in abilityResources.Values) r.compAbilities = this;
            foreach (var c in abilityClasses.Values)
            {
                c.pawn = Pawn;
                c.compAbilities = this;
                c.abilityResource = GetOrMakeResource(c.def.abilityResource);
                foreach (var ability in c.LearnedAbilities) c.Bind(ability);
            }
        }
    }

    public partial class CompProperties_Abilities : CompProperties
    {
        public List<AbilityDef> abilities = new List<AbilityDef>();
        public CompProperties_Abilities() { compClass = typeof(CompAbilities); }
    }

    [StaticConstructorOnStartup]
    public static class CompAbilitiesOnHumanlikes
    {
        static CompAbilitiesOnHumanlikes()
        {
            foreach (var def in DefDatabase<ThingDef>.AllDefs)
            {
                if (def.race != null && def.race.Humanlike && !def.comps.Any(p => p.compClass == typeof(CompAbilities)))
                {
                    def.comps.Add(new CompProperties { compClass = typeof(CompAbilities) });
                }
            }
        }
    }
}
