// Replacement of the framework mod's ability classes and energy resources, written from the mod's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Verse;

namespace TaranMagicFramework
{
    public partial class AbilityClass : IExposable
    {
        public Pawn pawn;
        public AbilityClassDef def;
        public CompAbilities compAbilities;
        public AbilityResource abilityResource;
        public int level, curSpentSkillPoints;
        public float xpPoints, xpSinceLastLevel;
        public HashSet<AbilityTreeDef> UnlockedTrees = new HashSet<AbilityTreeDef>();
        public List<Ability> LearnedAbilities = new List<Ability>();
        private bool unlocked;

        public bool Unlocked { get => unlocked || def.requiredTrait != null && pawn.story?.traits.HasTrait(def.requiredTrait) == true; set => unlocked = value; }
        public float GainedXPSinceLastLevel => xpPoints - xpSinceLastLevel;
        public float RequiredXPForNewLevel => def.xpPerLevel * (level + 1);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            abilityResource = compAbilities.GetOrMakeResource(def.abilityResource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLevel(int level)
        {
            this.level = level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GainXP(float xp)
        {
            if (!Unlocked || !def.usesXPSystem) return;
            xpPoints += xp;
            while (def.usesLevelSystem && RequiredXPForNewLevel > 0f && GainedXPSinceLastLevel >= RequiredXPForNewLevel)
            {
                xpSinceLastLevel += RequiredXPForNewLevel;
                SetLevel(level + 1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float AdjustDamage(float amount)
        {
            return amount * AbilityResourceDef.Factor(pawn, abilityResource?.def.damageStat);
        }

        public Ability LearnAbility(AbilityDef def, bool spendPoints = false, int level = 0)
        {
            var ability = GetLearnedAbility(def);
            if (ability != null) return ability;
            ability = (Ability)Activator.CreateInstance(def.abilityClass);
            ability.def = def;
            ability.level = Math.Max(0, Math.Min(level, def.abilityTiers.Count - 1));
            ability.AssignLoadID();
            Bind(ability);
            LearnedAbilities.Add(ability);
            if (spendPoints) curSpentSkillPoints++;
            return ability;
        }

        public void RemoveAbility(Ability ability)
        {
            if (!LearnedAbilities.Contains(ability)) return;
            if (ability.Active) ability.End();
            LearnedAbilities.Remove(ability);
            ability.OnRemoved();
        }

        public Ability GetLearnedAbility(AbilityDef def) => LearnedAbilities.FirstOrDefault(a => a.def == def);
        public bool Learned(AbilityDef def) => GetLearnedAbility(def) != null;
        public AbilityTierDef GetAbilityTier(AbilityDef def) => GetLearnedAbility(def)?.AbilityTier;
        public bool TreeUnlocked(AbilityTreeDef tree) => UnlockedTrees.Contains(tree);

        internal void Bind(Ability ability)
        {
            ability.pawn = pawn;
            ability.abilityClass = this;
            ability.compAbilities = compAbilities;
            ability.abilityResource = abilityResource;
        }

        internal void Tick()
        {
            foreach (var ability in LearnedAbilities.ToList()) ability.Tick();
        }

        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref unlocked, "unlocked");
            Scribe_Values.Look(ref level, "level");
            Scribe_Values.Look(ref curSpentSkillPoints, "curSpentSkillPoints");
            Scribe_Values.Look(ref xpPoints, "xpPoints");
            Scribe_Values.Look(ref xpSinceLastLevel, "xpSinceLastLevel");
            Scribe_Collections.Look(ref UnlockedTrees, "unlockedTrees", LookMode.Def);
            Scribe_Collections.Look(ref LearnedAbilities, "learnedAbilities", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                UnlockedTrees = UnlockedTrees ?? new HashSet<AbilityTreeDef>();
                LearnedAbilities = LearnedAbilities?.Where(a => a?.def != null).ToList() ?? new List<Ability>();
            }
        }
    }

    public partial class AbilityResource : IExposable
    {
        public AbilityResourceDef def;
        public CompAbilities compAbilities;
        public float energy;

        public float MaxEnergy
        {
            get
            {
                float max = def.maxEnergyStat != null ? compAbilities.GetStatValueForStat(def.maxEnergyStat) : def.maxEnergy;
                foreach (var ability in UsingAbilities) max += ability.MaxEnergyOffset;
                return max;
            }
        }

        private IEnumerable<Ability> UsingAbilities => compAbilities.AllLearnedAbilities.Where(a => a.abilityResource == this);

        internal void Tick()
        {
            float perSecond = def.regenPerSecond;
            foreach (var ability in UsingAbilities)
            {
                if (ability.Active && ability.ResourceRegenRate is float rate) perSecond += rate;
            }
            float max = MaxEnergy;
            if (perSecond > 0f && energy < max) energy = Math.Min(max, energy + perSecond / 60f);
            else if (perSecond < 0f) energy = Math.Max(0f, energy + perSecond / 60f);
        }

        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref energy, "energy");
        }
    }
}
