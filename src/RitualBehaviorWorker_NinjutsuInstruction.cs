/*
 * Runs a teaching ritual led by the pawn in the "WN_NinjutsuTeacher" role. Before the start it
 * checks that the ideology's ninjutsu-teacher role, if the ideology has one, has a chosen pawn.
 * The ritual runs as a speech with that teacher as speaker. Afterwards a positive letter names the
 * teacher and appends the outcome effect's extra paragraph.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI.Group;

namespace NarutoMod
{
    public class RitualBehaviorWorker_NinjutsuInstruction : RitualBehaviorWorker
	{
		public RitualBehaviorWorker_NinjutsuInstruction()
		{
		}

		public RitualBehaviorWorker_NinjutsuInstruction(RitualBehaviorDef def) : base(def)
		{
		}

		public override LordJob CreateLordJob(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments)
		{
			// First() throws when no pawn holds the role, so this relies on the role having been
			// filled before the lord job is created.
			Pawn speaker = assignments.AssignedPawns("WN_NinjutsuTeacher").First<Pawn>();
			return new LordJob_Joinable_Speech(target, speaker, ritual, this.def.stages, assignments, false);
		}

		public override void PostExecute(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments)
		{
			Pawn speaker = assignments.AssignedPawns("WN_NinjutsuTeacher").First<Pawn>();
			Find.LetterStack.ReceiveLetter(this.def.letterTitle.Formatted(ritual.Named("RITUAL")), this.def.letterText.Formatted(speaker.Named("SPEAKER"), ritual.Named("RITUAL"), ritual.ideo.MemberNamePlural.Named("IDEOMEMBERS")) + "\n\n" + ritual.outcomeEffect.ExtraAlertParagraph(ritual), LetterDefOf.PositiveEvent, target, null, null, null, null);
		}

		public override string CanStartRitualNow(TargetInfo target, Precept_Ritual ritual, Pawn selectedPawn = null, Dictionary<string, Pawn> forcedForRole = null)
		{
			// When the ideology has no ninjutsu-teacher role at all, null is returned at once.
			// That allows the start and also skips the base checks.
			Precept_Role chosenTeacher = ritual.ideo.RolesListForReading.FirstOrDefault((Precept_Role r) => r.def == WN_DefOf.WN_IdeoRole_NinjutsuTeacher);
			if (chosenTeacher == null)
			{
				return null;
			}
			if (chosenTeacher.ChosenPawnSingle() == null)
			{
				return "CantStartRitualRoleNotAssigned".Translate(chosenTeacher.LabelCap);
			}
			// Only after the role check passes do the base class's own start conditions get a say.
			return base.CanStartRitualNow(target, ritual, selectedPawn, forcedForRole);
		}
	}
}
