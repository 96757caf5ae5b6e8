/*
 * Group maker type whose CanGenerateFrom result a Harmony postfix forces to false for raids of 750
 * points or fewer. Other group makers are not changed.
 */
using HarmonyLib;
using RimWorld;

namespace NarutoMod
{
	public class PawnGroupMaker_LargeRaid : PawnGroupMaker
	{

		[HarmonyPatch(typeof(PawnGroupMaker), nameof(PawnGroupMaker.CanGenerateFrom))]
		public static class PawnGroupMaker_CanGenerateFrom_Patch
		{
			public static void Postfix(PawnGroupMaker __instance, ref bool __result, PawnGroupMakerParms parms)
			{
				if (__instance is PawnGroupMaker_LargeRaid)
				{
					// 750 points is rejected and 751 keeps the base result. The postfix only turns
					// true into false, never the reverse.
					if (parms.points <= 750)
					{
						__result = false;
					}
					
				}
			}
		}
	}
}
