// Replacement of the framework mod's helpers, AI workers and stances, written from the mod's calls.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace TaranMagicFramework
{
    public static partial class TMagicUtils
    {
        public static Ability GetAbility(this Pawn pawn, AbilityDef def) =>
            pawn?.GetComp<CompAbilities>()?.abilityClasses.Values.Select(c => c.GetLearnedAbility(def)).FirstOrDefault(a => a != null);

        public static bool HasActiveAbility(this Pawn pawn, AbilityDef def) => pawn.GetAbility(def)?.Active == true;

        public static void AdjustSeverity(this Pawn pawn, HediffDef hediffDef, float amount) => HealthUtility.AdjustSeverity(pawn, hediffDef, amount);

        public static IEnumerable<AbilityClass> GetUnlockedAbilityClasses(this Pawn pawn) =>
            pawn?.GetComp<CompAbilities>()?.abilityClasses.Values.Where(c => c.Unlocked).ToList() ?? new List<AbilityClass>();

        public static AbilityClass GetUnlockedTree(Pawn pawn, AbilityTreeDef tree) => pawn.GetUnlockedAbilityClasses().FirstOrDefault(c => c.TreeUnlocked(tree));

        public static void AddHediffWithoutAbilityExtension(Pawn pawn, Hediff hediff) => pawn.health.AddHediff(hediff);

        public static void RemoveHediffWithoutAbilityExtension(Pawn pawn, Hediff hediff) => pawn.health.RemoveHediff(hediff);

        public static void ResolveAllGraphicsSafely(PawnGraphicSet graphics) => graphics?.ResolveAllGraphics();
    }

    public partial class TargetData
    {
        public LocalTargetInfo? first;
        public LocalTargetInfo target;
        public TargetData(LocalTargetInfo? first, LocalTargetInfo target) { this.first = first; this.target = target; }
    }

    public partial class AIAbilityWorker
    {
        // Usable now with a hostile on the map: aimed at the nearest hostile it may target, or at the caster when it takes no target.
        public virtual bool CanActivate(Ability ability, out TargetData targetData)
        {
            targetData = null;
            if (ability.Active || !ability.CanBeActivated(ability.EnergyCost, out _, true, ability.CanBeActivatedValidator())) return false;
            var targetParams = ability.TargetingParameters;
            var target = ability.GetHostileTargets().Where(t => targetParams == null || targetParams.CanTarget(t) && ability.IsValid(t))
                .OrderBy(t => t.Position.DistanceTo(ability.pawn.Position)).FirstOrDefault();
            if (target == null) return false;
            targetData = new TargetData(null, targetParams == null ? ability.pawn : target);
            return true;
        }

        public virtual float Priority(Ability ability) => 1f;
    }

    public partial class Stance_Wait : Stance_Busy
    {
        public Stance_Wait(int ticks, LocalTargetInfo focusTarg) : base(ticks, focusTarg, null) { }
    }

    public partial class Stance_Ability : Stance_Busy
    {
        public Ability ability;
        // Held until the ability's End releases it (or its ticks run out).
        public Stance_Ability(Ability ability, int ticks, LocalTargetInfo focusTarg) : base(ticks, focusTarg, null) { this.ability = ability; }
    }
}
