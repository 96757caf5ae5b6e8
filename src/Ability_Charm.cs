/*
 * Applies the charm genjutsu: runs the base genjutsu effect, weakens a prisoner's resistance, then
 * gives the target a memory tied to the caster.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System.Linq;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_Charm : Ability_Genjutsu
    {
        public override void DoAction(Pawn target)
        {
            base.DoAction(target);
            if(target.IsPrisoner)
            {
                // Resistance drops by 0.7 but not below zero, so 0.5 becomes 0.
                target.guest.resistance = Mathf.Max(0, target.guest.resistance - 0.7f);
            }
            target.needs.mood.thoughts.memories.TryGainMemory(WN_DefOf.WN_CharmedMe, base.pawn);
        }
    }
}
