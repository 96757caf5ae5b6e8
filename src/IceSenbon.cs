/*
 * After the normal ability-bullet impact, a struck pawn gains 0.05 to 0.08 hypothermia severity;
 * other targets are unaffected.
 */
using RimWorld;
using System;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class IceSenbon : Bullet_Ability
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            base.Impact(hitThing, blockedByShield);
            if (hitThing is Pawn pawn)
            {
                HealthUtility.AdjustSeverity(pawn, HediffDefOf.Hypothermia, Rand.Range(0.05f, 0.08f));
            }
        }
    }
}
