/*
 * Drains chakra from another pawn into this ability's own resource. The target loses a random
 * amount, and the caster gains that same amount up to its cap.
 */
using HarmonyLib;
using RimWorld;
using System;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_ChakraLeech : Ability_Toggleable
    {
        public void DoChakraLeech(Pawn target)
        {
            // Non-pawns, pawns without the abilities comp or without a chakra resource are left untouched.
            var comp = target?.GetComp<CompAbilities>();
            if (comp != null)
            {
                var abilityResource = comp.abilityResources.TryGetValue(WN_DefOf.WN_ChakraEnergy);
                if (abilityResource != null)
                {
                    int minTakeAmount = 5;
                    int maxTakeAmount = 15;

                    // Rolls a uniform amount from 5 up to, but not including, 15.
                    float amountToRemove = (float)new System.Random().NextDouble() * (maxTakeAmount - minTakeAmount) + minTakeAmount;

                    // If the target holds no more than the roll, it is drained to zero and only
                    // what it had is moved. For example, 4.2 energy against a roll of 9 moves 4.2.
                    float removed;
                    if (abilityResource.energy > amountToRemove)
                    {
                        abilityResource.energy -= amountToRemove;
                        removed = amountToRemove; // We’ve removed the full amount.
                    }
                    else
                    {
                        removed = abilityResource.energy; // We’ve removed all remaining energy.
                        abilityResource.energy = 0; // Set energy to 0.
                    }
                    // The caster's energy rises by the removed amount, capped at its MaxEnergy.
                    this.abilityResource.energy = this.abilityResource.energy + removed > this.abilityResource.MaxEnergy ? this.abilityResource.MaxEnergy : this.abilityResource.energy += removed;
                }
            }
        }
    }
}
