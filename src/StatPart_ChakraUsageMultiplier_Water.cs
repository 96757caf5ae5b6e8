/*
 * Subtracts a flat 0.2 from the stat, so 1.0 becomes 0.8, while the map's rain rate is at least
 * 0.01 and the spawned pawn has the water tree unlocked.
 */
using RimWorld;
using Verse;
using TaranMagicFramework;

namespace NarutoMod
{
    public class StatPart_ChakraUsageMultiplier_Water : StatPart
	{
		public override string ExplanationPart(StatRequest req)
		{
			Pawn pawn = req.Thing as Pawn;
			if (pawn != null && pawn.Spawned && pawn.Map.weatherManager.RainRate >= 0.01f && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuWater) is not null) return "WN.WaterTreeBoost".Translate().ToString();
            else return null;
        }

		public override void TransformValue(StatRequest req, ref float val)
		{
            Pawn pawn = req.Thing as Pawn;
            // Any rain rate of 0.01 or more earns the same bonus, whatever its strength.
            if (pawn != null && pawn.Spawned && pawn.Map.weatherManager.RainRate >= 0.01f && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuWater) is not null) val -= .2f;
        }
	}
}
