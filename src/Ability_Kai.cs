/*
 * Self-cast that may break the caster out of a mental state, and always leaves the caster
 * chakra-disturbed.
 */
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;

namespace NarutoMod;

public class Ability_Kai : Ability
{
    /// <summary>
    /// Must stay true, because ending the caster's own mental state is this ability's main effect.
    /// </summary>
    public override bool CanUseWhileInMentalState => true;

    public override bool ShouldShowGizmos => true;

    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        // Level 1 succeeds half the time and other levels succeed 75% of the time.
        var chance = LevelHumanReadable == 1 ? 0.5f : 0.75f;
        if (Rand.Chance(chance))
        {
            pawn.MentalState?.RecoverFromState();
            Messages.Message("WN.KaiUse".Translate(pawn.Named("PAWN")), pawn, MessageTypeDefOf.CautionInput);
        }
        // This runs whether or not the roll succeeded.
        pawn.health.AddHediff(WN_DefOf.WN_ChakraNetworkDisturbed);
    }
}
