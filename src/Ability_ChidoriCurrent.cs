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
        var which = LevelHumanReadable == 1 ? 4 : 5;
        var damage = LevelHumanReadable == 1 ? 10 : 14;
        var num = LevelHumanReadable == 1 ? 4 : 6;
        var num2 = LevelHumanReadable == 1 ? 6 : 8;
        mote.Scale = which;
        GenSpawn.Spawn(mote, pawn.Position, pawn.Map);
        var cellRect = GenAdj.OccupiedRect(pawn.Position, pawn.Rotation, new IntVec2(which, which));
        foreach (var item in cellRect)
        {
            foreach (var item2 in item.GetThingList(pawn.Map).OfType<Pawn>().ToList())
            {
                if (item2 == pawn)
                {
                    continue;
                }

                if (item2.RaceProps.IsMechanoid)
                {
                    // Seconds become ticks at 60 per second, e.g. 6 becomes 360 ticks. The
                    // null-conditionals skip pawns lacking a stance or stunner tracker.
                    item2.stances?.stunner?.StunFor((int)(num2 * 60f), pawn, true, true);
                    DoDamage(item2, new DamageInfo(DamageDefOf.Burn, damage * 2, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                    // The Dead check keeps Kill from running on a mechanoid the double damage
                    // already killed.
                    if (Rand.Chance(0.25f) && !item2.Dead)
                    {
                        item2.Kill();
                    }
                }
                else
                {
                    item2.stances?.stunner?.StunFor((int)(num * 60f), pawn, true, true);
                    DoDamage(item2, new DamageInfo(DamageDefOf.Burn, damage, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                }
            }
        }
    }
}
