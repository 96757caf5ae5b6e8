/*
 * Recalls a pawn already linked to the caster. Targeting accepts only pawns whose chakra-enhanced
 * target hediff names this pawn as its caster. Start plays a desummoning overlay and despawns the
 * target, then spawns a summoning overlay that holds the target at scale 1.
 */
using TaranMagicFramework;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class Ability_SummonMech : Ability
    {
        public override bool CanHitTarget(LocalTargetInfo target)
        {
            if (target.Thing is not Pawn pawn)
            {
                return false;
            }
            if (pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraEnhanced_Target) is not Hediff_LinkTarget hediff)
            {
                return false;
            }
            if (hediff.caster != this.pawn)
            {
                return false;
            }
            return base.CanHitTarget(target);
        }

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            Pawn mech = curTarget.Pawn;
            WN_Utils.SpawnAnimation(mech, WN_DefOf.WN_DesummoningOverlay);
            mech.DeSpawn();
            var overlay = ThingMaker.MakeThing(WN_DefOf.WN_SummoningOverlay) as SummoningOverlay;
            overlay.pawn = mech;
            // The overlay uses the caster's exact draw position and cell, not the target's.
            overlay.exactPosition = this.pawn.DrawPos;
            overlay.Scale = 1f;
            GenSpawn.Spawn(overlay, this.pawn.Position, this.pawn.Map);
        }
    }
}
