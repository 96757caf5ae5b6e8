/*
 * Rewrites the recruit attempt so that the stat value just stored in local 3 is passed through
 * GetTameChance together with the two pawns, then stored back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod;

[HarmonyPatch(typeof(InteractionWorker_RecruitAttempt), "Interacted")]
public class InteractionWorker_RecruitAttempt_Interacted_Patch
{
	public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
	{
		MethodInfo getStatValueInfo = AccessTools.Method(typeof(StatExtension), "GetStatValue");
		MethodInfo getTameChanceInfo = AccessTools.Method(typeof(InteractionWorker_RecruitAttempt_Interacted_Patch), "GetTameChance");
		List<CodeInstruction> codes = instructions.ToList();
		for (int i = 0; i < codes.Count; i++)
		{
			CodeInstruction code = codes[i];
			yield return code;
			// A match needs a stloc.3 whose previous instruction calls GetStatValue. The original
			// store is yielded first, so the inserted code reads the value just stored.
			if (code.opcode == OpCodes.Stloc_3 && i > 1 && codes[i - 1].Calls(getStatValueInfo))
			{
				yield return new CodeInstruction(OpCodes.Ldloc_3);
				// Arguments 1 and 2 of Interacted are the initiator and recipient, which fill the
				// tamer and animal parameters.
				yield return new CodeInstruction(OpCodes.Ldarg_1);
				yield return new CodeInstruction(OpCodes.Ldarg_2);
				yield return new CodeInstruction(OpCodes.Call, getTameChanceInfo);
				yield return new CodeInstruction(OpCodes.Stloc_3);
			}
		}
	}

	public static float GetTameChance(float chance, Pawn tamer, Pawn animal)
	{
		// An insect recipient with a WN_BugHost tamer adds 0.5, so 0.3 becomes 0.8; otherwise the
		// value is returned unchanged.
		if (animal.RaceProps.Insect && tamer.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_BugHost) != null)
		{
			return chance + 0.5f;
		}
		return chance;
	}
}
