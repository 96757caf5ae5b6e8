/*
 * Fight job giver that searches a fixed 56-cell radius for targets. FindAttackTarget builds scan
 * flags from the pawn's weapon and hands them to the stock target finder. TryFindShootingPosition
 * then picks a cast spot for the pawn's current enemy target.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class JobGiver_AIFightEnemies_Auto : JobGiver_AIFightEnemy
    {
        private readonly bool needLOSToAcquireNonPawnTargets;
        private readonly float targetAcquireRadius = 56f;

        public override Thing FindAttackTarget(Pawn pawn)
        {
            TargetScanFlags targetScanFlags = TargetScanFlags.NeedLOSToPawns | TargetScanFlags.NeedReachableIfCantHitFromMyPos | TargetScanFlags.NeedThreat | TargetScanFlags.NeedAutoTargetable;
            if (needLOSToAcquireNonPawnTargets)
            {
                targetScanFlags |= TargetScanFlags.NeedLOSToNonPawns;
            }
            // A pawn whose primary weapon is incendiary skips targets that are already burning.
            if (PrimaryVerbIsIncendiary(pawn))
            {
                targetScanFlags |= TargetScanFlags.NeedNonBurning;
            }
            return (Thing)AttackTargetFinder.BestAttackTarget(pawn, targetScanFlags, (Thing x) => ExtraTargetValidator(pawn, x), 0f, targetAcquireRadius, GetFlagPosition(pawn), GetFlagRadius(pawn));
        }

        /// <summary>
        /// Only the first verb marked primary decides the result. A pawn with no equipment, or no
        /// primary weapon, counts as non-incendiary.
        /// </summary>
        private bool PrimaryVerbIsIncendiary(Pawn pawn)
        {
            if (pawn.equipment != null && pawn.equipment.Primary != null)
            {
                var allVerbs = pawn.equipment.Primary.GetComp<CompEquippable>().AllVerbs;
                for (int i = 0; i < allVerbs.Count; i++)
                {
                    if (allVerbs[i].verbProps.isPrimary)
                    {
                        return allVerbs[i].IsIncendiary_Ranged();
                    }
                }
            }
            return false;
        }

        public override bool TryFindShootingPosition(Pawn pawn, out IntVec3 dest, Verb verbToUse = null)
        {
            Thing enemyTarget = pawn.mindState.enemyTarget;
            // Colonists are never given manual-cast weapons; other pawns may be.
            bool allowManualCastWeapons = !pawn.IsColonist;
            Verb verb = pawn.TryGetAttackVerb(enemyTarget, allowManualCastWeapons);
            // With no usable attack verb there is no position, so the result is false with
            // IntVec3.Invalid.
            if (verb == null)
            {
                dest = IntVec3.Invalid;
                return false;
            }
            // The spot must be within the verb's range of the target. Cover is sought only when
            // that range is over 5 cells.
            return CastPositionFinder.TryFindCastPosition(new CastPositionRequest
            {
                caster = pawn,
                target = enemyTarget,
                verb = verb,
                maxRangeFromTarget = verb.verbProps.range,
                wantCoverFromTarget = verb.verbProps.range > 5f
            }, out dest);
        }
    }
}
