/*
 * Teleports the caster to the target cell. It then hits every other distinct thing within the
 * tier's area radius with 20 blunt damage and attaches an impact animation to each.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod;

public class Ability_DynamicEntry : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        var intVec = curTarget.Cell;
        pawn.Position = intVec;
        pawn.Notify_Teleported(false, true);
        // The radius is gathered after the move, so it centres on the landing cell. It is copied
        // with ToList because damage can destroy things while the loop runs.
        foreach (var item in GenRadial.RadialDistinctThingsAround(intVec, pawn.Map, base.AbilityTier.AOERadius).ToList())
        {
            if (item == pawn)
            {
                continue;
            }

            DoDamage(item, new DamageInfo(DamageDefOf.Blunt, 20f, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
            var mote = MakeAnimation(WN_DefOf.WN_ImpactAnimation);
            mote.Attach(item);
            GenSpawn.Spawn(mote, item.Position, pawn.Map);
        }
    }
}
