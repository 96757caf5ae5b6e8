/*
 * Ability that, on start, stuns every spawned pawn on the caster's map that is hostile to the
 * caster for 7500 ticks, three in-game hours, whatever the distance. Pawns without a stunner are
 * skipped.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_Distortion : Ability_Mangekyou_Base
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            pawn.Map.mapPawns.AllPawnsSpawned.ForEach(otherPawn =>
            {
                if (otherPawn.HostileTo(pawn))
                {
                    if (otherPawn.stances?.stunner is not null)
                    {
                        otherPawn.stances.stunner.StunFor(7500, pawn, addBattleLog: true, showMote: true);
                    }
                }
            });
        }
    }
}
