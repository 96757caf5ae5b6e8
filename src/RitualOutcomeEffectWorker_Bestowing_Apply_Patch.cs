/*
 * Runs its own Bestowing outcome in place of the game's when the bestower's faction def is the
 * Naruto faction; any other faction, or a null faction, falls through to the normal method. Apply
 * rates the ritual quality and picks an outcome. It then updates the target's title from the favor
 * already held, drops the bestower's carried items, gives witnesses a memory, grants favor from
 * the quality curve, and sends a title letter and an outcome letter.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    /// <summary>
    /// Replaces the Bestowing ritual outcome when the bestower belongs to the Naruto faction.
    /// Prefix returns false in that case so the original Apply is not called.
    /// </summary>
    [HarmonyPatch(typeof(RitualOutcomeEffectWorker_Bestowing), nameof(RitualOutcomeEffectWorker_Bestowing.Apply))]
    public static class RitualOutcomeEffectWorker_Bestowing_Apply_Patch
    {
        public static bool Prefix(
            RitualOutcomeEffectWorker_Bestowing __instance,
            float progress,
            Dictionary<Pawn, int> totalPresence,
            LordJob_Ritual jobRitual)
        {
            // The cast assumes every ritual reaching this worker is a bestowing ceremony.
            // Returning false below is what stops the game's own Apply from also running.
            Faction faction = ((LordJob_BestowingCeremony)jobRitual).bestower.Faction;
            if (faction != null && faction.def == WN_DefOf.WN_NarutoFaction)
            {
                Apply(__instance, progress, totalPresence, jobRitual);
                return false;
            }
            return true;
        }

        public static void Apply(
            RitualOutcomeEffectWorker_Bestowing __instance,
            float progress,
            Dictionary<Pawn, int> totalPresence,
            LordJob_Ritual jobRitual)
        {
            LordJob_BestowingCeremony jobBestowing = (LordJob_BestowingCeremony)jobRitual;
            Pawn pawn    = jobBestowing.target;
            Pawn bestower = jobBestowing.bestower;

            // Quality comes from ritual progress and is reused for both the outcome roll and the
            // honor lookup below.
            float quality  = __instance.GetQuality(jobRitual, progress);
            OutcomeChance outcome = __instance.GetOutcome(quality, jobRitual);

            LookTargets lookTargets = pawn;
            string extraText = null;

            // Only this branch can set extraText or change lookTargets; otherwise extraText stays
            // null and the title letter leaves it out.
            if (jobRitual.Ritual != null)
            {
                __instance.ApplyAttachableOutcome(totalPresence, jobRitual, outcome, out extraText, ref lookTargets);
            }

            // Title change.
            RoyalTitleDef currentTitle       = pawn.royalty.GetCurrentTitle(bestower.Faction);
            // The awarded title is worked out from the favor held now, before this ceremony's
            // honor is added further down, so that honor does not count toward this title change.
            RoyalTitleDef awardedAfterUpdate = pawn.royalty.GetTitleAwardedWhenUpdating(
                bestower.Faction, pawn.royalty.GetFavor(bestower.Faction));
            Pawn_RoyaltyTracker.MakeLetterTextForTitleChange(pawn, bestower.Faction,
                currentTitle, awardedAfterUpdate, out string title, out string text);

            // Apply the new title.
            if (pawn.royalty != null)
                pawn.royalty.TryUpdateTitle(bestower.Faction, false, awardedAfterUpdate);

            // Drop bestowing gifts.
            bestower.inventory.innerContainer.TryDropAll(
                bestower.Position, bestower.Map, ThingPlaceMode.Near, null, null, true);

            // Witness memories.
            foreach (KeyValuePair<Pawn, int> keyValuePair in totalPresence)
            {
                Pawn attendee = keyValuePair.Key;
                // The target pawn is left out, so only the other attendees gain the outcome
                // memory.
                if (attendee != pawn)
                    attendee.needs.mood.thoughts.memories.TryGainMemory(outcome.memory, null, null);
            }

            // Honor.
            int honor = 0;
            // Walks the curve points from last to first and takes the y of the first point whose x
            // the quality reaches. With points (0,0),(0.5,2),(0.9,5) and quality 0.7, the 0.9
            // point fails and the 0.5 point gives 2 honor. Below every x, honor stays 0 and no
            // favor is granted.
            for (int i = __instance.def.honorFromQuality.PointsCount - 1; i >= 0; i--)
            {
                if (quality >= __instance.def.honorFromQuality[i].x)
                {
                    honor = (int)__instance.def.honorFromQuality[i].y;
                    break;
                }
            }
            if (honor > 0)
                pawn.royalty.GainFavor(bestower.Faction, honor);

            // Title letter.
            string titleLetter = title;
            titleLetter = titleLetter + "\n\n" + text;
            if (extraText != null)
                titleLetter = titleLetter + "\n\n" + extraText;
            Find.LetterStack.ReceiveLetter(
                "LetterLabelGainedRoyalTitle".Translate(
                    awardedAfterUpdate.GetLabelCapFor(pawn).Named("TITLE"),
                    pawn.Named("PAWN")),
                titleLetter,
                LetterDefOf.RitualOutcomePositive,
                lookTargets,
                bestower.Faction,
                null,
                null,
                null);

            // Outcome letter.
            string outcomeText = __instance.OutcomeDesc(outcome, quality, progress, jobBestowing, honor, totalPresence.Count);
            // This letter's type follows whether the outcome is positive, while the title letter
            // above always uses the positive type.
            Find.LetterStack.ReceiveLetter(
                "OutcomeLetterLabel".Translate(
                    outcome.label.Named("OUTCOMELABEL"),
                    "RitualBestowingCeremony".Translate().Named("RITUALLABEL")),
                outcomeText,
                outcome.Positive ? LetterDefOf.RitualOutcomePositive : LetterDefOf.RitualOutcomeNegative,
                pawn);
        }
    }
}
