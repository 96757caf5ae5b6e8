/*
 * Throws a cone of ash from the user toward the target: a 26-degree arc around that direction,
 * reaching as far as the tier's effect radius, that leaves ash things and rot stink gas behind it.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_AshBurning : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var pawnPos = pawn.Position;
            // The angle is in degrees with z negated: a target straight east gives 0, for a cone
            // from -13 to 13 degrees.
            var angle = (float)System.Math.Atan2(-(curTarget.Cell.z - pawnPos.z), curTarget.Cell.x - pawnPos.x) * (180 / (float)System.Math.PI);
            var angleRange = new FloatRange(angle - 13f, angle + 13f);
            GenExplosion.DoExplosion(pawnPos, pawn.MapHeld, AbilityTier.effectRadius, DamageDefOf.Smoke, null, -1, -1f, null, null, null, null, WN_DefOf.WN_AshBurning, 1f, 1, GasType.RotStink, false, null, 0f, 1, 0.0f, false, null, null, angleRange, false, 0.6f, 0f, false, null, 1f);
        }
    }
}
