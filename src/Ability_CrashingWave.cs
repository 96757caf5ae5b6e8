/*
 * Sends a wave onto a target cell. Everything within the tier's area radius is collected, and
 * fires among it are destroyed. Every other thing except the caster takes blunt damage: 15 at
 * level 1 and 18 above. Pawns are also pushed away from the centre, up to 4 or 6 cells by level,
 * and given a breathing-difficulty hediff for 600 ticks. TryToKnockBack is static and accepts any
 * spawned thing.
 */
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace NarutoMod;

using TaranMagicFramework;

public class Ability_CrashingWave : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        var center = curTarget.Cell;
        var mote = MakeAnimation(WN_DefOf.WN_CrashingWave);
        mote.exactPosition = center.ToVector3Shifted();
        // Gathered before the loop so things pushed inside it aren't collected twice.
        var things = GenRadial.RadialDistinctThingsAround(center, pawn.Map, AbilityTier.AOERadius).ToList();
        mote.Scale = AbilityTier.AOERadius;
        GenSpawn.Spawn(mote, center, pawn.Map);
        var damage = LevelHumanReadable == 1 ? 15 : 18;
        var knockBackDistance = LevelHumanReadable == 1 ? 4 : 6;
        foreach (var item in things)
        {
            if (item is Fire)
            {
                item.Destroy();
                continue;
            }

            if (item == pawn)
            {
                continue;
            }

            if (item is Pawn targetPawn)
            {
                TryToKnockBack(center, targetPawn, knockBackDistance);
                AddHediff(new HediffProps
                {
                    hediff = WN_DefOf.WN_CrashingWaveBreathingDifficulties,
                    durationTicks = 600
                }, targetPawn);
            }

            DoDamage(item, new DamageInfo(DamageDefOf.Blunt, damage));
        }
    }

    public static void TryToKnockBack(IntVec3 root, Thing thing, float knockBackDistance)
    {
        if (thing?.Spawned != true)
        {
            return;
        }

        // Caps the push factor at the thing's current distance from root. For example, a pawn 2
        // cells from root with a 6-cell knockback gets 2.
        var distanceDiff = root.DistanceTo(thing.Position) < knockBackDistance ? root.DistanceTo(thing.Position) : knockBackDistance;
        // A cell qualifies when it is walkable, in sight of the thing, at least knockBackDistance
        // from it, and no closer to root than the thing is. It must also either lie beyond the
        // thing, roughly in line with root, or the thing must stand on root itself.
        bool Validator(IntVec3 x)
        {
            if (x.DistanceTo(thing.Position) < knockBackDistance)
            {
                return false;
            }

            if (!x.Walkable(thing.Map) || !GenSight.LineOfSight(thing.Position, x, thing.Map))
            {
                return false;
            }

            var thingDistance = root.DistanceTo(thing.Position);
            var cellDistance = root.DistanceTo(x);
            var travelDistance = thing.Position.DistanceTo(x);
            if (thingDistance > cellDistance)
            {
                return false;
            }

            // Because the distance from root to x can be at most the distance from root to the
            // thing plus the distance from the thing to x, this holds only for cells nearly
            // straight out from root.
            if (cellDistance > travelDistance + (distanceDiff - 1f))
            {
                return true;
            }

            if (root == thing.Position)
            {
                return true;
            }

            return false;
        }

        // Searching radius knockBackDistance + 1 together with the minimum-distance rule leaves
        // only a ring about one cell thick as candidates.
        var source = GenRadial.RadialCellsAround(thing.Position, knockBackDistance + 1f, true).Where(x => Validator(x));
        if (!source.Any())
        {
            // If no cell passes, the thing stays where it is.
            return;
        }

        var position = source.RandomElement();
        thing.Position = position;
        if (thing is Pawn pawn)
        {
            // Pathing and jobs stop so the pawn doesn't keep following a path from its former
            // position.
            pawn.pather.StopDead();
            pawn.jobs.StopAll();
        }
    }
}
