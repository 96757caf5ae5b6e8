/*
 * Teleports the caster onto the cell of a targeted ice mirror once the base start has run.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_IceMirror_Teleport : Ability
    {
        public override bool IsValid(LocalTargetInfo target, bool throwMessages = false)
        {
            // Only an IceMirror thing passes. Plain cells, pawns and other things are refused
            // before the base checks run.
            if(target.Thing is not IceMirror)
            {
                if (throwMessages)
                {
                    Messages.Message("WN.MustTargetIceMirror".Translate(), MessageTypeDefOf.CautionInput);
                }
                return false;
            }
            return base.IsValid(target, throwMessages);
        }
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            // Setting Position moves the pawn instantly with no pathing. Notify_Teleported follows
            // so the pawn's systems catch up with the new cell.
            pawn.Position = curTarget.Cell;
            pawn.Notify_Teleported(false);
        }
    }
}
