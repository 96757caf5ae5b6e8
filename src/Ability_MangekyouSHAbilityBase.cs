/*
 * Base for abilities that must target a pawn outside the player's faction. A non-pawn or
 * player-faction target is refused before the base checks run, with a caution message only when
 * messages are requested.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public abstract class Ability_MangekyouSHAbilityBase : Ability_Mangekyou_Base
    {
        public override bool IsValid(LocalTargetInfo target, bool throwMessages)
        {
            // Factionless pawns pass this check, since their null faction is not the player's.
            if (target.Pawn is null || target.Pawn.Faction == Faction.OfPlayer)
            {
                if (throwMessages)
                {
                    Messages.Message("WN.MustTargetNonColonists".Translate(), MessageTypeDefOf.CautionInput, historical: true);
                }
                return false;
            }
            return base.IsValid(target, throwMessages);
        }
    }
}
