/*
 * Breathes a 26-degree cone of flame from the caster toward the target cell, with a long fire
 * effecter kept alive for 30 ticks alongside it.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace NarutoMod;

public class Ability_MajesticFlameDestroyer : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        var initialPos = pawn.Position;
        // Make effecter
        AddEffecterToMaintain(WN_DefOf.WN_Fire_SpewLong.Spawn(pawn.Position, curTarget.Cell, pawn.Map), pawn.Position, curTarget.Cell, 30, pawn.Map);
        // Angle in degrees from the caster to the target, with z negated. A target due east gives
        // 0, and one directly at +z gives -90.
        var angle = Mathf.Atan2(-(curTarget.Cell.z - initialPos.z), curTarget.Cell.x - initialPos.x) * (180f / Mathf.PI);
        // The explosion is centred on the caster with the tier's effect radius. It deals 58 flame
        // damage at level 1 and 68 otherwise, limited to the aim angle plus or minus 13 degrees.
        // The caster is its instigator and is spared.
        GenExplosion.DoExplosion(initialPos, pawn.MapHeld, AbilityTier.effectRadius, DamageDefOf.Flame, pawn,
            LevelHumanReadable == 1 ? 58 : 68, -1, null, null, null, null,
            null, 1f, 1, null, false, null, 0f, 1, 1, false,
            null, new List<Thing> { pawn }, new FloatRange(angle - 13, angle + 13), false, 0.6f);
    }
}
