/*
 * Strikes pawns in a square area around the target cell. Level 1 uses a 5x5 square, 12 damage and
 * the tier 1 hediff; higher levels use 8x8, 15 damage and the tier 2 hediff. Each pawn other than
 * the caster gets an earth animation scaled to the square's side, the hediff, and blunt damage
 * aimed at a random intact lower outer body part.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod;

public class Ability_EarthDevour : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        var cell = curTarget.Cell;
        var which = LevelHumanReadable != 1 ? 8 : 5;
        var damage = LevelHumanReadable != 1 ? 15 : 12;
        var hediffDef = LevelHumanReadable != 1 ? WN_DefOf.WN_EarthDevour_Tier2 : WN_DefOf.WN_EarthDevour_Tier1;
        foreach (var item in GenAdj.OccupiedRect(cell, pawn.Rotation, new IntVec2(which, which)))
        {
            // The cell's pawns are copied with ToList since damage can kill or move them mid-loop.
            foreach (var item2 in item.GetThingList(pawn.Map).OfType<Pawn>().ToList())
            {
                // Pawns with no intact bottom-outside part are skipped entirely and get neither
                // the hediff nor the damage.
                if (item2 == pawn || !item2.health.hediffSet.GetNotMissingParts(BodyPartHeight.Bottom, BodyPartDepth.Outside).TryRandomElement(out var result))
                {
                    continue;
                }

                var mote = MakeAnimation(WN_DefOf.WN_EarthDevour);
                mote.Scale = which;
                mote.exactPosition = item2.Position.ToVector3Shifted();
                mote.Attach(item2);
                GenSpawn.Spawn(mote, item2.Position, pawn.Map);
                item2.health.AddHediff(hediffDef);
                DoDamage(item2, new DamageInfo(DamageDefOf.Blunt, damage, 0f, -1f, null, result));
            }
        }
    }
}
