/*
 * On impact, spreads oil filth over every cell in the explosion radius and coats each pawn there
 * with the toad oil hediff; the fire spawn patch ignites that filth.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class ToadOil : Bullet_Ability
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            foreach (var cell in GenRadial.RadialCellsAround(Position, def.projectile.explosionRadius, true))
            {
                FilthMaker.TryMakeFilth(cell, Map, WN_DefOf.WN_ToadOilFilth);
            }
            var pawns = GenRadial.RadialDistinctThingsAround(Position, Map, def.projectile.explosionRadius, true).OfType<Pawn>().ToList();
            foreach (var pawn in pawns)
            {
                var hediff = HediffMaker.MakeHediff(WN_DefOf.WN_ToadOil, pawn);
                // Each coating disappears after 5000 ticks.
                hediff.TryGetComp<HediffComp_Disappears>().ticksToDisappear = 5000;
                pawn.health.AddHediff(hediff);
            }
            // The base impact runs last, so Position and Map are still valid for the spreading
            // above.
            base.Impact(hitThing, blockedByShield);
        }
    }
}
