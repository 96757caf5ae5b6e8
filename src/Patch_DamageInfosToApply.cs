/*
 * The damage infos of melee hits, so a hit can be told apart as melee. Each damage info of a melee
 * verb is held in meleeDamages while the game applies it; after the hit, a pawn attacker's active
 * abilities and hediffs add their on-hit effects to the struck thing, on the part that the game's
 * melee damage result last struck.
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

        public static IEnumerable<DamageInfo> Postfix(IEnumerable<DamageInfo> __result)
        {
            foreach (var dinfo in __result)
            {
                meleeDamages.Add(dinfo);
                yield return dinfo;
                meleeDamages.Remove(dinfo);
            }
        }
    }

    [HarmonyPatch(typeof(Verb_MeleeAttackDamage), "ApplyMeleeDamageToTarget")]
    public static class Patch_ApplyMeleeDamageToTarget
    {
        public static void Postfix(DamageWorker.DamageResult __result, Verb_MeleeAttackDamage __instance, LocalTargetInfo target)
        {
            if (__instance.CasterPawn is Pawn caster && !target.Thing.DestroyedOrNull())
            {
                WN_Utils.TryGiveAdditionalDamages(caster, target.Thing, false, __result.LastHitPart);
            }
        }
    }
}
