/*
 * Resolves a finished genjutsu teaching ritual. It scores quality, picks an outcome and gives the
 * outcome memory to attendees close to the organizer. A single letter then reports the outcome,
 * any early end, attachable extras and development points. Each attendee with the ability comp
 * either gains genjutsu experience, if that class is unlocked, or gets a 25% chance at the chakra
 * trait.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using TaranMagicFramework;

namespace NarutoMod
{
    public class RitualOutcomeEffectWorker_GenjutsuInstruction : RitualOutcomeEffectWorker_FromQuality
	{
		public override bool SupportsAttachableOutcomeEffect
		{
			get
			{
				return false;
			}
		}

		public RitualOutcomeEffectWorker_GenjutsuInstruction()
		{
		}

		public RitualOutcomeEffectWorker_GenjutsuInstruction(RitualOutcomeEffectDef def) : base(def)
		{
		}

		public override void Apply(float progress, Dictionary<Pawn, int> totalPresence, LordJob_Ritual jobRitual)
		{
			Pawn organizer = jobRitual.Organizer;
			float quality = base.GetQuality(jobRitual, progress);
			OutcomeChance outcome = base.GetOutcome(quality, jobRitual);
			ThoughtDef memoryDef = outcome.memory;
			LookTargets lookTargets = organizer;
			string letterExtra = null;
			if (jobRitual.Ritual != null)
			{
				base.ApplyAttachableOutcome(totalPresence, jobRitual, outcome, out letterExtra, ref lookTargets);
			}
			foreach (KeyValuePair<Pawn, int> keyValuePair in totalPresence)
			{
				Pawn attendee = keyValuePair.Key;
				// Skips the organizer and anyone more than 18 cells away horizontally, so those
				// pawns get no mood memory.
				if (attendee != organizer && organizer.Position.InHorDistOf(attendee.Position, 18f))
				{
					Thought_Memory newThought = base.MakeMemory(attendee, jobRitual, memoryDef);
					newThought.otherPawn = organizer;
					attendee.needs.mood.thoughts.memories.TryGainMemory(newThought, null);
				}
			}
			TaggedString taggedString = "WN.LetterFinishedInstruction".Translate(organizer.Named("ORGANIZER")).CapitalizeFirst() + " " + memoryDef.defName.Translate() + "\n\n" + this.OutcomeQualityBreakdownDesc(quality, progress, jobRitual);
			// A progress value under 1 means the ritual stopped early, and the letter shows the
			// reached percentage.
			if (progress < 1f)
			{
				taggedString += "\n\n" + "WN.LetterInstructionInterrupted".Translate(progress.ToStringPercent(), organizer.Named("ORGANIZER"));
			}
			if (letterExtra != null)
			{
				taggedString += "\n\n" + letterExtra;
			}
			string developmentText;
			base.ApplyDevelopmentPoints(jobRitual.Ritual, outcome, out developmentText);
			if (developmentText != null)
			{
				taggedString += "\n\n" + developmentText;
			}
			// The positive letter type needs positivityIndex above zero, so an index of 0 is sent
			// as a negative letter.
			Find.LetterStack.ReceiveLetter("OutcomeLetterLabel".Translate(outcome.label.Named("OUTCOMELABEL"), jobRitual.Ritual.Label.Named("RITUALLABEL")), taggedString, outcome.positivityIndex > 0 ? LetterDefOf.RitualOutcomePositive : LetterDefOf.RitualOutcomeNegative, lookTargets, null, null, null, null);
			// The base of 500 becomes 250 at index -2, 375 at -1 and 1000 at 2. Indices 0, 1 and
			// any others leave it at 500.
			float expGain = 500f;
            switch (outcome.positivityIndex)
            {
                case -2:
                    expGain *= 0.5f;
                    break;
                case -1:
                    expGain *= 0.75f;
                    break;
                case 2:
                    expGain *= 2.0f;
                    break;
            }
            if (jobRitual.repeatPenalty && jobRitual.Ritual != null)
            {
                // Scaled by one plus the repeat penalty, so a penalty of -0.2 turns 500 into 400.
                expGain *= 1 + jobRitual.Ritual.RepeatQualityPenalty;
            }
            // Every attendee is rewarded here, including the organizer and distant pawns, but only
            // pawns that have CompAbilities.
            foreach (Pawn pawn in totalPresence.Keys)
            {
                CompAbilities comp = pawn.GetComp<CompAbilities>();
                if (comp != null)
                {
                    AbilityClass abilityClass = comp.GetAbilityClass(WN_DefOf.WN_Genjutsu);
                    if(abilityClass != null && abilityClass.Unlocked)
                    {
                        abilityClass.GainXP(expGain);
                    }
                    else
                    {
                        // A missing or locked genjutsu class both lead to this independent 25%
                        // roll, made once per pawn per ritual.
                        if (Rand.Chance(0.25f))
                        {
                            pawn.story.traits.GainTrait(new Trait(WN_DefOf.WN_Chakra, 0, false));
                        }
                    }
                }
            }
        }
	}
}
