/*
 * Resolves a finished ninjutsu teaching ritual. It scores quality and picks an outcome, then gives
 * that outcome's memory to attendees near the organizer. It sends one letter covering the outcome,
 * any interruption, attachable extras and development points. Last, it rewards attendees who have
 * the ability comp: those with an unlocked ninjutsu class gain experience scaled by the outcome,
 * and the rest get a 25% chance at the chakra trait.
 */
using RimWorld;
using Verse;
using TaranMagicFramework;
using System.Collections.Generic;

namespace NarutoMod
{
    public class RitualOutcomeEffectWorker_NinjutsuInstruction : RitualOutcomeEffectWorker_FromQuality
	{
		public override bool SupportsAttachableOutcomeEffect
		{
			get
			{
				return false;
			}
		}

		public RitualOutcomeEffectWorker_NinjutsuInstruction()
		{
		}

		public RitualOutcomeEffectWorker_NinjutsuInstruction(RitualOutcomeEffectDef def) : base(def)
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
				// The organizer gets no memory here, and attendees more than 18 cells away
				// horizontally are left out of the mood effect.
				if (attendee != organizer && organizer.Position.InHorDistOf(attendee.Position, 18f))
				{
					Thought_Memory newThought = base.MakeMemory(attendee, jobRitual, memoryDef);
					newThought.otherPawn = organizer;
					attendee.needs.mood.thoughts.memories.TryGainMemory(newThought, null);
				}
			}
			TaggedString taggedString = "WN.LetterFinishedInstruction".Translate(organizer.Named("ORGANIZER")).CapitalizeFirst() + " " + memoryDef.defName.Translate() + "\n\n" + this.OutcomeQualityBreakdownDesc(quality, progress, jobRitual);
			// Progress below 1 means the ritual ended early, and the letter then states how far it
			// got as a percentage.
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
			// Only a positivityIndex above zero gets the positive letter type, so a neutral
			// outcome of 0 is sent as a negative one.
			Find.LetterStack.ReceiveLetter("OutcomeLetterLabel".Translate(outcome.label.Named("OUTCOMELABEL"), jobRitual.Ritual.Label.Named("RITUALLABEL")), taggedString, outcome.positivityIndex > 0 ? LetterDefOf.RitualOutcomePositive : LetterDefOf.RitualOutcomeNegative, lookTargets, null, null, null, null);
			// Starts from 500 and scales by outcome: index -2 gives 250, -1 gives 375 and 2 gives
			// 1000, while 0, 1 and any other index keep 500.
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
                // Multiplies by one plus the repeat penalty. For example, a penalty of -0.2 turns
                // 500 into 400.
                expGain *= 1 + jobRitual.Ritual.RepeatQualityPenalty;
            }
            // Unlike the memory loop, this covers every attendee, including the organizer and
            // pawns beyond 18 cells. A pawn without CompAbilities gets nothing.
            foreach (Pawn pawn in totalPresence.Keys)
            {
                CompAbilities comp = pawn.GetComp<CompAbilities>();
                if (comp != null)
                {
                    AbilityClass abilityClass = comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu);
                    if (abilityClass != null && abilityClass.Unlocked)
                    {
                        abilityClass.GainXP(expGain);
                    }
                    else
                    {
                        // One independent 25% roll per pawn per ritual. It applies both when the
                        // class is missing and when it exists but is still locked.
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
