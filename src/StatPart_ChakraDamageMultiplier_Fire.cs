/*
 * Adds a flat 0.2 to the stat, so 1.0 becomes 1.2. This happens when a spawned pawn has the fire
 * tree unlocked and at least one fire is within radius 10 of it. The explanation line applies the
 * same condition.
 */
using RimWorld;
using Verse;
using System.Linq;
using TaranMagicFramework;

namespace NarutoMod
{
    public class StatPart_ChakraDamageMultiplier_Fire : StatPart
	{
		public override string ExplanationPart(StatRequest req)
		{
			Pawn pawn = req.Thing as Pawn;
			if (pawn != null && pawn.Spawned && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuFire) is not null && GenRadial.RadialDistinctThingsAround(pawn.Position, pawn.Map, 10, true).OfType<Fire>().FirstOrDefault() != null) return "WN.FireTreeBoost".Translate().ToString();
            else return null;
        }

		public override void TransformValue(StatRequest req, ref float val)
		{
            Pawn pawn = req.Thing as Pawn;
            // The tree check comes before the radial scan, so pawns without the fire tree never
            // trigger the area search.
            if (pawn != null && pawn.Spawned && TMagicUtils.GetUnlockedTree(pawn, WN_DefOf.WN_NinjutsuFire) is not null && GenRadial.RadialDistinctThingsAround(pawn.Position, pawn.Map, 10, true).OfType<Fire>().FirstOrDefault() != null) val += 0.2f;
        }
	}
}
