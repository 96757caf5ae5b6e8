/*
 * Releases lightning in a square around the caster. Level 1 uses a 4x4 area, 10 burn damage, and
 * stuns of 4 seconds for organic pawns and 6 for mechanoids. Higher levels use 5x5, 14 damage, and
 * stuns of 6 and 8 seconds. Mechanoids take double damage and, if still alive, have a 25% chance
 * of being killed outright.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod;

public class Ability_ChidoriCurrent : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        var mote = MakeAnimation(WN_DefOf.WN_ChidoriCurrent);
        mote.exactPosition = pawn.Position.ToVector3Shifted();
        var size = LevelHumanReadable == 1 ? 4 : 5;
        var damage = LevelHumanReadable == 1 ? 10 : 14;
        var stunSeconds = LevelHumanReadable == 1 ? 4 : 6;
        var mechStunSeconds = LevelHumanReadable == 1 ? 6 : 8;
        mote.Scale = size;
        GenSpawn.Spawn(mote, pawn.Position, pawn.Map);
        var cellRect = GenAdj.OccupiedRect(pawn.Position, pawn.Rotation, new IntVec2(size, size));
        foreach (var cell in cellRect)
        {
            foreach (var victim in cell.GetThingList(pawn.Map).OfType<Pawn>().ToList())
            {
                if (victim == pawn)
                {
                    continue;
                }

                if (victim.RaceProps.IsMechanoid)
                {
                    // Seconds become ticks at 60 per second, e.g. 6 becomes 360 ticks. The
                    // null-conditionals skip pawns lacking a stance or stunner tracker.
                    victim.stances?.stunner?.StunFor(mechStunSeconds * GenTicks.TicksPerRealSecond, pawn, true, true);
                    DoDamage(victim, new DamageInfo(DamageDefOf.Burn, damage * 2, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                    // The Dead check keeps Kill from running on a mechanoid the double damage
                    // already killed.
                    if (Rand.Chance(0.25f) && !victim.Dead)
                    {
                        victim.Kill();
                    }
                }
                else
                {
                    victim.stances?.stunner?.StunFor(stunSeconds * GenTicks.TicksPerRealSecond, pawn, true, true);
                    DoDamage(victim, new DamageInfo(DamageDefOf.Burn, damage, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                }
            }
        }
    }
}
