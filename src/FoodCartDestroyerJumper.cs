/*
 * Before the jumping pawn is put back, damages everything within 2.5 cells of its position with
 * crush damage credited to the flying pawn. Ordinary things take 10 damage and buildings take 100.
 */
using System.Linq;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class FoodCartDestroyerJumper : PawnJumper
    {
        public override void RespawnPawn()
        {
            // ToList copies the things first, because damage may destroy some of them during the
            // loop.
            foreach (Thing thing in GenRadial.RadialDistinctThingsAround(Position, Map, 2.5f, true).ToList())
            {
                int damage = 10;
                if (thing is Building)
                {
                    damage *= 10;
                }
                thing.TakeDamage(new DamageInfo(DamageDefOf.Crush, damage, 0, -1, FlyingPawn));
            }
            base.RespawnPawn();
        }
    }
}
