/*
 * Targeted ability that costs the target's faction 40 goodwill with the caster's faction when the
 * target has a faction, allowing a message and a hostility letter. It then makes the target a
 * slave of the caster's faction and unlocks all of its worn apparel.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_KotoamatsukamiEnslave : Ability_MangekyouSHAbilityBase
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            if (this.curTarget.Pawn.Faction != null)
            {
                this.curTarget.Pawn.Faction.TryAffectGoodwillWith(this.pawn.Faction, -40, true, true);
            }
            this.curTarget.Pawn.guest.SetGuestStatus(this.pawn.Faction, GuestStatus.Slave);
            this.curTarget.Pawn.apparel.UnlockAll();
        }
    }
}
