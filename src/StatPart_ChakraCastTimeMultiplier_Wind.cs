/*
 * Subtracts a flat 0.1 from the stat, so 1.0 becomes 0.9, when a spawned pawn with an unlocked
 * wind tree perceives clear weather. The explanation text uses the identical test.
 */
using RimWorld;
using Verse;
using TaranMagicFramework;

namespace NarutoMod
{
    public class StatPart_ChakraCastTimeMultiplier_Wind : StatPart
	{
		public override string ExplanationPart(StatRequest req)
		{
			Pawn pawn = req.Thing as Pawn;
			if (pawn != null && pawn.Spawned && pawn.Map.weatherManager.CurWeatherPerceived == WeatherDefOf.Clear && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuWind) is not null) return "WN.WindTreeBoost".Translate().ToString();
            else return null;
        }

		public override void TransformValue(StatRequest req, ref float val)
		{
            Pawn pawn = req.Thing as Pawn;
            // Compares against the Clear def itself, so any other weather gives no bonus.
            if (pawn != null && pawn.Spawned && pawn.Map.weatherManager.CurWeatherPerceived == WeatherDefOf.Clear && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuWind) is not null) val -= 0.1f;
        }
	}
}
