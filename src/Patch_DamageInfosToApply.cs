/*
 * The damage infos of melee hits, so a hit can be told apart as melee. Each damage info of a melee
 * verb is held in meleeDamages while the game applies it; after the hit, a pawn attacker's active
 * abilities and hediffs add their on-hit effects to the struck thing.
 */
using System.Collections.Generic;
using HarmonyLib;
using Verse;

namespace NarutoMod
{
    [HarmonyPatch(typeof(Verb_MeleeAttackDamage), "DamageInfosToApply")]
    public static class Patch_DamageInfosToApply
    {
        public static HashSet<DamageInfo> meleeDamages = new HashSet<DamageInfo>();

        public static IEnumerable<DamageInfo> Postfix(IEnumerable<DamageInfo> __result, Verb_MeleeAttackDamage __instance, LocalTargetInfo target)
        {
            foreach (var dinfo in __result)
            {
                meleeDamages.Add(dinfo);
                yield return dinfo;
                meleeDamages.Remove(dinfo);
                if (__instance.CasterPawn is Pawn caster && !target.Thing.DestroyedOrNull())
                {
                    WN_Utils.TryGiveAdditionalDamages(caster, target.Thing, false, dinfo.HitPart);
                }
            }
        }
    }
}
