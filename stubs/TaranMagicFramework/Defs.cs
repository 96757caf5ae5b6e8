// Replacement of the framework mod's def types, written from the mod's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace TaranMagicFramework
{
    public partial class AbilityResourceDef : Def
    {
        public StatDef maxEnergyStat, energyCostStat, cooldownStat, castTimeStat, damageStat;
        public float maxEnergy = 100f;
        public float regenPerSecond = 1f;

        // The pawn's value of a stat that scales a cost, cooldown, cast time or damage; 1 without the stat.
        internal static float Factor(Pawn pawn, StatDef stat) => stat != null ? pawn.GetStatValue(stat) : 1f;
    }

    public partial class AbilityDef : Def
    {
        public Type abilityClass = typeof(Ability);
        public List<AbilityTierDef> abilityTiers = new List<AbilityTierDef>();
        public List<AbilityTreeDef> abilityTrees = new List<AbilityTreeDef>();
        public AbilityModGroupDef abilityModGroup;
        public bool showWhenNotDrafted;
        public Vector2 uiPosition;
        public Texture2D icon;
        public string iconPath;

        public override void PostLoad()
        {
            if (iconPath != null) icon = ContentFinder<Texture2D>.Get(iconPath);
        }
    }

    public partial class AnimationDef : ThingDef
    {
        public int frameCount = 10, ticksPerFrame = 3, actionFrame = -1;
        public AnimationDef() { thingClass = typeof(Mote_Animation); }
    }

    public partial class AbilityClassDef : Def
    {
        public List<AbilityTreeDef> abilityTrees = new List<AbilityTreeDef>();
        public AbilityResourceDef abilityResource;
        public bool usesLevelSystem = true, usesXPSystem = true, unlockedByDefault;
        public TraitDef requiredTrait;
        public float xpPerLevel = 1000f;
    }

    public partial class AbilityTreeDef : Def
    {
        public Texture2D backgroundTexture;
        public IEnumerable<AbilityDef> AllAbilities => DefDatabase<AbilityDef>.AllDefs.Where(a => a.abilityTrees.Contains(this));
    }

    public partial class AbilityModGroupDef : Def { }

    public partial class AbilityTabDef : Def
    {
        public List<AbilityClassDef> abilityClasses = new List<AbilityClassDef>();
    }

    public partial class AbilityTierDef : Def
    {
        public Texture2D icon;
        public HediffProps hediffProps;
        public OverlayProps overlayProps;
        public float effectRadius, AOERadius, energyCost;
        public bool requireLineOfSight;
        public int cooldownTicks, castTimeTicks;
        public float? resourceRegenRate;
        public AcquireRequirement acquireRequirement = new AcquireRequirement();
        public List<HediffDef> cannotBeActiveWithHediffs;
        public Type aiAbilityWorker;
        public TargetingParameters targetingParameters;
        public VerbProperties verbProperties;
        public int meleeAttacks = 1;

        public virtual float EnergyCostFor(Pawn pawn, AbilityResourceDef abilityResourceDef, bool doMasteryCheck = true) => energyCost * AbilityResourceDef.Factor(pawn, abilityResourceDef?.energyCostStat);

        public virtual void Start(Ability ability) { }

        protected virtual IEnumerable<string> GetTierData(Pawn pawn, AbilityClassDef abilityClassDef, Ability ability, AbilityDef def, bool includeDescription, bool showSkillPoints)
        {
            yield return (label ?? def?.label).CapitalizeFirst();
            if (includeDescription && !description.NullOrEmpty()) yield return description;
            if (energyCost > 0f) yield return "Energy: " + EnergyCostFor(pawn, abilityClassDef?.abilityResource);
            if (cooldownTicks > 0) yield return "Cooldown: " + cooldownTicks;
        }

        public string GetTierInfo(Pawn pawn, AbilityClassDef abilityClassDef, Ability ability, AbilityDef def, bool includeDescription = true, bool showSkillPoints = false) =>
            string.Join("\n", GetTierData(pawn, abilityClassDef, ability, def, includeDescription, showSkillPoints));
    }

    public partial class AcquireRequirement
    {
        public int minLevel;
        public virtual bool RequirementSatisfied(AbilityClass abilityClass) => abilityClass.level >= minLevel;
    }
}
