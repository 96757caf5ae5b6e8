/*
 * Repairs gear each time it runs. Every worn apparel item gains 4 hit points, and so does the
 * primary weapon if it is the WN_ExecutionerBlade def. All values are capped at max hit points.
 */
using HarmonyLib;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    public class Ability_Kubikiribocho : Ability_Toggleable
    {
        public void DoDurabilityHeal(Pawn pawn)
        {
            foreach (var apparel in pawn.apparel.WornApparel)
            {
                apparel.HitPoints += 4;

                if (apparel.HitPoints > apparel.MaxHitPoints)
                {
                    apparel.HitPoints = apparel.MaxHitPoints;
                }
            }

            var weapon = pawn.equipment.Primary;

            // With no weapon equipped, the null-conditional skips this.
            if(weapon?.def == WN_DefOf.WN_ExecutionerBlade)
            {
                weapon.HitPoints += 4;

                if (weapon.HitPoints > weapon.MaxHitPoints)
                {
                    weapon.HitPoints = weapon.MaxHitPoints;
                }
            }
        }
    }
}
