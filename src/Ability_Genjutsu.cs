/*
 * Base for mind-affecting abilities. A single target, or every pawn in an area, gets a resistance
 * roll, and each failed roll runs DoAction. By default DoAction adds the chakra-disturbed hediff.
 * Single-target casts are refused up front if the target already has that hediff, while area casts
 * skip such pawns inside Start. Subclasses extend DoAction, and calling the base keeps the
 * disturbed marker that blocks repeat casts.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public abstract class Ability_Genjutsu : Ability
    {
        public virtual void DoAction(Pawn target)
        {
            target.health.AddHediff(WN_DefOf.WN_ChakraNetworkDisturbed);
        }

        public override bool IsValid(LocalTargetInfo target, bool throwMessages = false)
        {
            // A radius of zero or less means single-target mode. Area casts skip this check and
            // filter each pawn in Start instead.
            if (AbilityTier.AOERadius <= 0f)
            {
                var targetPawn = target.Thing as Pawn;
                if (targetPawn != null && targetPawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraNetworkDisturbed) != null)
                {
                    if (throwMessages)
                    {
                        Messages.Message("WN.CannotCastOnChakraDisturbedNetwork".Translate(targetPawn.Named("PAWN")), targetPawn, MessageTypeDefOf.CautionInput);
                    }
                    return false;
                }
            }
          return base.IsValid(target, throwMessages);
        }

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            if (AbilityTier.AOERadius <= 0f)
            {
                var targetPawn = curTarget.Pawn;
                var resistance = targetPawn.GetStatValue(WN_DefOf.WN_ChakraGenResistance);
                // Resistance is a chance to shrug the effect off. A stat of 0.3 gives
                // Rand.Chance(0.7), a 70% hit, and a stat of 1 or more never lands.
                if (Rand.Chance(1 - resistance))
                {
                    DoAction(targetPawn);
                    return;
                }
                Messages.Message("WN.ResistedGenjutsu".Translate(targetPawn.Named("PAWN")), targetPawn, MessageTypeDefOf.CautionInput);
                return;
            }

            // Pawns are gathered around the target cell, not the caster. Nothing here excludes the
            // caster, so a caster inside the radius is rolled against too.
            var things = GenRadial.RadialDistinctThingsAround(curTarget.Cell, pawn.Map, AbilityTier.AOERadius, true).OfType<Pawn>().ToList();
            foreach (var affected in things)
            {
                // When the tier requires it, line of sight is traced from the caster's position to
                // each pawn.
                if (AbilityTier.requireLineOfSight && !GenSight.LineOfSight(pawn.Position, affected.Position, pawn.Map))
                {
                    continue;
                }
                // Pawns that are already disturbed are skipped silently, with no resist message.
                if (affected.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraNetworkDisturbed) != null)
                {
                    continue;
                }
                var resistance = affected.GetStatValue(WN_DefOf.WN_ChakraGenResistance);
                if (Rand.Chance(1 - resistance))
                {
                    DoAction(affected);
                    continue;
                }
                // Each resisting pawn posts its own message, so a crowded area can produce several
                // at once.
                Messages.Message("WN.ResistedGenjutsu".Translate(affected.Named("PAWN")), affected, MessageTypeDefOf.CautionInput);
            }
        }

        
    }
}
