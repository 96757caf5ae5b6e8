// Replacement of the framework mod's ability commands and ability tab, written from the mod's calls.
using System;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace TaranMagicFramework
{
    public partial class CommandAbility : Command
    {
        public Ability Ability { get; }
        public CommandAbility(Ability ability) { Ability = ability; }

        // Without targeting parameters the ability casts on its caster; otherwise the picked target casts.
        public override void ProcessInput(Event ev)
        {
            var targetParams = Ability.TargetingParameters;
            if (targetParams == null) Ability.TryCast(Ability.pawn);
            else Find.Targeter.BeginTargeting(targetParams, Ability.TryCast, Ability.pawn);
        }
    }

    public partial class Command_ToggleAbility : CommandAbility
    {
        public Action toggleAction;
        public Func<bool> isActive;
        public Command_ToggleAbility(Ability ability) : base(ability) { }
        public override void ProcessInput(Event ev) => toggleAction();
    }

    public partial class ITabAbility : ITab
    {
        public AbilityTabDef tabDef;
        public ITabAbility(AbilityTabDef tabDef) { this.tabDef = tabDef; }
        public Pawn PawnToShowInfoAbout => SelThing as Pawn;
        public override bool IsVisible => PawnToShowInfoAbout?.GetComp<CompAbilities>() != null;
    }

    public partial class AbilityTabDef
    {
        public Type tabClass;
    }

    // One tab instance per AbilityTabDef, made with its def, on every pawn's inspect pane; it shows where the pawn has CompAbilities.
    [StaticConstructorOnStartup]
    public static class AbilityTabs
    {
        static AbilityTabs()
        {
            foreach (var tabDef in DefDatabase<AbilityTabDef>.AllDefs)
            {
                var tab = (ITabAbility)Activator.CreateInstance(tabDef.tabClass, tabDef);
                foreach (var def in DefDatabase<ThingDef>.AllDefs.Where(d => d.race != null)) def.inspectorTabsResolved.Add(tab);
            }
        }
    }
}
