/*
 * Spins in place and strikes every other pawn within 1.5 cells. Each is passed to TryToKnockBack
 * with a distance of 2, stunned for 240 ticks and dealt 32 blunt damage with the caster as
 * instigator. A razor wind animation is then spawned on the cell the caster faces.
 */
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_LeafWhirlwind : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);

           // The targets are listed first, because knockback moves pawns while the loop runs.
           foreach(var victim in GenRadial.RadialDistinctThingsAround(pawn.Position, pawn.Map, 1.5f, true).OfType<Pawn>().Where(x => x != pawn).ToList())
           {
                Ability_CrashingWave.TryToKnockBack(pawn.Position, victim, 2);
                victim.stances?.stunner.StunFor(240, pawn);
                DoDamage(victim, new DamageInfo(DamageDefOf.Blunt, 32, 0, -1, pawn));
            }

            var position = pawn.Rotation.FacingCell + pawn.Position;

            var animation = MakeAnimation(WN_DefOf.WN_RazorWind);
            animation.exactPosition = position.ToVector3Shifted();

            GenSpawn.Spawn(animation, position, pawn.Map);
        }
    }
}
