// Replacement of the framework mod's ability commands and ability tab, written from the mod's calls.
using System;
using RimWorld;
using UnityEngine;
using Verse;

namespace TaranMagicFramework
{
    public partial class CommandAbility : Command
    {
        public Ability Ability { get; }
        public CommandAbility(Ability ability) { Ability = ability; }
        public override void ProcessInput(Event ev) => Ability.DoCast((Thing)null);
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
    }
}
