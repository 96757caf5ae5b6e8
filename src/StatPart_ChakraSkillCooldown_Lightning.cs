/*
 * Lowers a stat by a flat 0.25 when two things hold: the pawn's perceived weather includes
 * lightning-strike events, and the spawned pawn has the lightning ninjutsu tree unlocked. The
 * explanation shows a boost note under the same test. Both methods repeat the condition, so any
 * change must be made in both.
 */
using RimWorld;
using Verse;
using TaranMagicFramework;

namespace NarutoMod
{
    public class StatPart_ChakraSkillCooldown_Lightning : StatPart
	{
		public override string ExplanationPart(StatRequest req)
		{
			Pawn pawn = req.Thing as Pawn;
			if (pawn != null && pawn.Spawned && pawn.Map.weatherManager.CurWeatherPerceived?.eventMakers?.Find((WeatherEventMaker x) => x.eventClass == typeof(WeatherEvent_LightningStrike)) != null
				&& TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuLightning) is not null) return "WN.LightningTreeBoost".Translate().ToString();
            else return null;
        }

		public override void TransformValue(StatRequest req, ref float val)
		{
            Pawn pawn = req.Thing as Pawn;
            // The null-conditionals make weather without event makers count as no lightning. For
            // example, a value of 1.0 becomes 0.75.
            if (pawn != null && pawn.Spawned && pawn.Map.weatherManager.CurWeatherPerceived?.eventMakers?.Find((WeatherEventMaker x) => x.eventClass == typeof(WeatherEvent_LightningStrike)) != null
                && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuLightning) is not null) val -= .25f;
        }
	}
}
