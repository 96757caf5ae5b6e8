/*
 * Runs a teaching ritual led by the pawn in the "WN_GenjutsuTeacher" role. Before the start it
 * requires that the ideology's genjutsu-teacher role, when present, has a chosen pawn. The ritual
 * plays out as a speech with that teacher speaking. When it ends, a positive letter names the
 * teacher and adds the outcome effect's extra paragraph.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI.Group;

namespace NarutoMod
{
    public class RitualBehaviorWorker_GenjutsuInstruction : RitualBehaviorWorker
	{
		public RitualBehaviorWorker_GenjutsuInstruction()
		{
		}

		public RitualBehaviorWorker_GenjutsuInstruction(RitualBehaviorDef def) : base(def)
		{
		}

		public override LordJob CreateLordJob(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments)
		{
			// First() throws if the role is empty, so role assignment must already be enforced
			// before the lord job is created.
			Pawn speaker = assignments.AssignedPawns("WN_GenjutsuTeacher").First<Pawn>();
			return new LordJob_Joinable_Speech(target, speaker, ritual, this.def.stages, assignments, false);
		}

		public override void PostExecute(TargetInfo target, Pawn organizer, Precept_Ritual ritual, RitualObligation obligation, RitualRoleAssignments assignments)
		{
			Pawn speaker = assignments.AssignedPawns("WN_GenjutsuTeacher").First<Pawn>();
			Find.LetterStack.ReceiveLetter(this.def.letterTitle.Formatted(ritual.Named("RITUAL")), this.def.letterText.Formatted(speaker.Named("SPEAKER"), ritual.Named("RITUAL"), ritual.ideo.MemberNamePlural.Named("IDEOMEMBERS")) + "\n\n" + ritual.outcomeEffect.ExtraAlertParagraph(ritual), LetterDefOf.PositiveEvent, target, null, null, null, null);
		}

		public override string CanStartRitualNow(TargetInfo target, Precept_Ritual ritual, Pawn selectedPawn = null, Dictionary<string, Pawn> forcedForRole = null)
		{
			// An ideology without a genjutsu-teacher role returns null here. That permits the
			// start and bypasses the base checks entirely.
			Precept_Role chosenTeacher = ritual.ideo.RolesListForReading.FirstOrDefault((Precept_Role r) => r.def == WN_DefOf.WN_IdeoRole_GenjutsuTeacher);
			if (chosenTeacher == null)
			{
				return null;
			}
			if (chosenTeacher.ChosenPawnSingle() == null)
			{
				return "CantStartRitualRoleNotAssigned".Translate(chosenTeacher.LabelCap);
			}
			// The base class's own start conditions apply only once the teacher role is known to
			// be filled.
			return base.CanStartRitualNow(target, ritual, selectedPawn, forcedForRole);
		}
	}
}
