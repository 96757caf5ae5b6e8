/*
 * Targeted ability that moves the target pawn straight into the caster's faction and unlocks all
 * of its apparel, with no goodwill change.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_KotoamatsukamiRecruit : Ability_MangekyouSHAbilityBase
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            this.curTarget.Pawn.SetFaction(this.pawn.Faction);
            this.curTarget.Pawn.apparel.UnlockAll();
        }
    }
}
