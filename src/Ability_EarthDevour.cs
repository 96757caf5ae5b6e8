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
        var size = LevelHumanReadable != 1 ? 8 : 5;
        var damage = LevelHumanReadable != 1 ? 15 : 12;
        var hediffDef = LevelHumanReadable != 1 ? WN_DefOf.WN_EarthDevour_Tier2 : WN_DefOf.WN_EarthDevour_Tier1;
        foreach (var areaCell in GenAdj.OccupiedRect(cell, pawn.Rotation, new IntVec2(size, size)))
        {
            // The cell's pawns are copied with ToList since damage can kill or move them mid-loop.
            foreach (var victim in areaCell.GetThingList(pawn.Map).OfType<Pawn>().ToList())
            {
                // Pawns with no intact bottom-outside part are skipped entirely and get neither
                // the hediff nor the damage.
                if (victim == pawn || !victim.health.hediffSet.GetNotMissingParts(BodyPartHeight.Bottom, BodyPartDepth.Outside).TryRandomElement(out var bodyPart))
                {
                    continue;
                }

                var mote = MakeAnimation(WN_DefOf.WN_EarthDevour);
                mote.Scale = size;
                mote.exactPosition = victim.Position.ToVector3Shifted();
                mote.Attach(victim);
                GenSpawn.Spawn(mote, victim.Position, pawn.Map);
                victim.health.AddHediff(hediffDef);
                DoDamage(victim, new DamageInfo(DamageDefOf.Blunt, damage, 0f, -1f, null, bodyPart));
            }
        }
    }
}
