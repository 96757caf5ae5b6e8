/*
 * Raises armour penetration for verbs that have a linked body-parts group when the attacker
 * carries one of the listed hediffs.
 */
using System;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
	[HarmonyPatch(typeof(VerbProperties), nameof(VerbProperties.AdjustedArmorPenetration), new Type[]
	{
		typeof(Verb),
		typeof(Pawn)
	})]
	internal static class AdjustedArmorPenetration_Patch
	{
		public static void Postfix(Verb ownerVerb, Pawn attacker, ref float __result)
		{
			// The else-if chain stops at the first matching hediff, so bonuses never stack. A base
			// of 0.2 with the Tier3 hediff becomes 0.6 whatever other tiers are present.
			if (ownerVerb.verbProps.AdjustedLinkedBodyPartsGroup(ownerVerb.tool) != null)
			{
				if (attacker.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_EightInnerGates_Tier3) != null)
				{
					__result += 0.4f;
				}
				else if (attacker.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_EightInnerGates_Tier4) != null)
				{
					__result += 0.4f;
				}
				else if (attacker.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_EightInnerGates_Tier5) != null)
				{
					__result += 0.4f;
				}
				else if (attacker.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_EightInnerGates_Tier6) != null)
				{
					__result += 0.45f;
				}
			}
		}
	}
}
