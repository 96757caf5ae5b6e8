/*
 * AI rule for Chidori Current. After the base checks pass, it fires when a living, non-downed
 * hostile stands in a square around the caster, 4 cells wide at level 1 and 5 at higher levels.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class AIAbilityWorker_ChidoriCurrent : AIAbilityWorker
    {
        public override float Priority(Ability ability)
        {
            return 9f;
        }
        public override bool CanActivate(Ability ability, out TargetData targetData)
        {
            if (base.CanActivate(ability, out targetData))
            {
                int realScale = ability.LevelHumanReadable == 1 ? 4 : 5;
                var rect = GenAdj.OccupiedRect(ability.pawn.Position, ability.pawn.Rotation, new IntVec2(realScale, realScale));
                foreach (var cell in rect)
                {
                    foreach (var pawn in cell.GetThingList(ability.pawn.Map).OfType<Pawn>().ToList())
                    {
                        // One qualifying hostile is enough. targetData always points at the caster
                        // itself, not at the hostile found.
                        if (pawn != ability.pawn && !pawn.Downed && !pawn.Dead && pawn.HostileTo(ability.pawn))
                        {
                            targetData = new TargetData(null, ability.pawn);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
