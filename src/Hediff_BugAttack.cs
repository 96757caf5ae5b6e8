/*
 * Deals 6 cut damage to the pawn every 120 ticks. The counter starts at 0, so the first bite lands
 * on the first tick.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class Hediff_BugAttack : HediffWithComps
    {
        public int bugAttackTick;

        public override void Tick()
        {
            base.Tick();
            if (bugAttackTick == 0)
            {
                bugAttackTick = 120;
                pawn.TakeDamage(new DamageInfo(DamageDefOf.Cut, 6f));
            }
            bugAttackTick--;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref bugAttackTick, "bugAttackTick", 0);
        }
    }
}
