/*
 * Spinning toggle. Each tick while active it may throw dust. It also hits every other pawn within
 * 1.5 cells with a knockback of 2 from the caster, a one-second stun and 14 blunt damage.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod;

public class Ability_Rotation : Ability_Toggleable
{
    private static float DustMoteSpawnMTB = 0.2f;

    public override void Tick()
    {
        base.Tick();
        if (Active)
        {
            if (Rand.MTBEventOccurs(DustMoteSpawnMTB, 1f, 1.TicksToSeconds()))
            {
                var drawPos = pawn.DrawPos;
                FleckMaker.ThrowDustPuffThick(new Vector3(drawPos.x, 0f, drawPos.z)
                {
                    y = AltitudeLayer.MetaOverlays.AltitudeFor()
                }, pawn.Map, Rand.Range(1.5f, 3f), new Color(1f, 1f, 1f, 2.5f));
            }


            // This runs every tick, so a pawn that stays adjacent is knocked back, stunned and
            // damaged again on each tick.
            var things = GenRadial.RadialDistinctThingsAround(pawn.Position, pawn.Map, 1.5f, true).OfType<Pawn>().ToList();
            foreach (var affected in things)
            {
                if (affected != pawn)
                {
                    Ability_CrashingWave.TryToKnockBack(pawn.Position, affected, 2f);
                    // 60 ticks is one second. A pawn with no stances tracker gets no stun but
                    // still takes damage.
                    affected.stances?.stunner.StunFor(GenTicks.TicksPerRealSecond, pawn);
                    DoDamage(affected, new DamageInfo(DamageDefOf.Blunt, 14));
                }   
            }
        }
    }
}
