/*
 * Makes a humanlike pawn carrying WN_BugHost and an insect pawn non-hostile, in either argument
 * order.
 */
using System;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace NarutoMod;

[HarmonyPatch(typeof(GenHostility), "HostileTo", new Type[]
{
	typeof(Thing),
	typeof(Thing)
})]
public static class HostileTo_Patch
{
	public static void Postfix(Thing a, Thing b, ref bool __result)
	{
		// Only a true result is ever changed, and only to false, so this never makes things
		// hostile.
		if (__result)
		{
			Pawn human = GetHuman(a, b);
			Pawn insect = GetInsect(a, b);
			if (human != null && insect != null && human.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_BugHost) != null)
			{
				__result = false;
			}
		}
	}

	// Checks a before b and returns the first humanlike pawn, or null; GetInsect works the same
	// way for insects.
	public static Pawn GetHuman(Thing a, Thing b)
	{
		if (a is Pawn pawnA && pawnA.RaceProps.Humanlike)
		{
			return pawnA;
		}
		if (b is Pawn pawnB && pawnB.RaceProps.Humanlike)
		{
			return pawnB;
		}
		return null;
	}

	public static Pawn GetInsect(Thing a, Thing b)
	{
		if (a is Pawn pawnA && pawnA.RaceProps.Insect)
		{
			return pawnA;
		}
		if (b is Pawn pawnB && pawnB.RaceProps.Insect)
		{
			return pawnB;
		}
		return null;
	}
}
