/*
 * Think-tree job giver. It scans spawned pawns that have any hediff and returns a tend-patient job
 * on the first other pawn that passes HasJobOnThing. If none qualifies, it returns null.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
	public class JobGiver_Tend : ThinkNode_JobGiver
	{
		public override Job TryGiveJob(Pawn pawn)
		{
			foreach (Pawn tendee in pawn.Map.mapPawns.SpawnedPawnsWithAnyHediff)
			{
				if (pawn != tendee && HasJobOnThing(pawn, tendee))
				{
					return JobMaker.MakeJob(JobDefOf.TendPatient, tendee);
				}
			}
			return null;
		}

		public static bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
		{
			// Rejects things that aren't pawns, patients not lying properly, patients that need no
			// tending now, and forbidden or unreservable pawns. It also rejects pawns in an
			// aggressive mental state, unless they have scaria.
			if (t is not Pawn patient || !GoodLayingStatusForTend(patient, pawn) || !HealthAIUtility.ShouldBeTendedNowByPlayer(patient) || patient.IsForbidden(pawn) || !pawn.CanReserve(patient, 1, -1, null, forced) || (patient.InAggroMentalState && !patient.health.hediffSet.HasHediff(HediffDefOf.Scaria)))
			{
				return false;
			}
			return true;
		}

		public static bool GoodLayingStatusForTend(Pawn patient, Pawn doctor)
		{
			// Humanlike patients must be in bed. Any other patient only has to be off its feet.
			if (patient.RaceProps.Humanlike)
			{
				return patient.InBed();
			}
			return patient.GetPosture() != PawnPosture.Standing;
		}
	}
}
