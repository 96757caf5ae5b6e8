// Stand-in for the game's work types, race think trees and the work orders of the right-click menu: not the real game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class WorkTypeDef : Def { }

    public partial class RaceProperties
    {
        public ThinkTreeDef thinkTreeMain;
    }

    public partial class Pawn
    {
        // No backstory, trait or race here disables work.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WorkTypeIsDisabled(WorkTypeDef w) => false;
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static partial class WorkTypeDefOf
    {
        public static WorkTypeDef Doctor;
    }

    public static partial class FloatMenuMakerMap
    {
        // Tending is the one work order stood in for: each patient on the clicked cell who needs it, for a pawn whose Doctor work is enabled.
        public static void AddJobGiverWorkOrders(Vector3 clickPos, Pawn pawn, List<FloatMenuOption> opts, bool drafted)
        {
            if (pawn.WorkTypeIsDisabled(WorkTypeDefOf.Doctor)) return;
            foreach (var patient in clickPos.ToIntVec3().GetThingList(pawn.Map).OfType<Pawn>().Where(p => p != pawn && HealthAIUtility.ShouldBeTendedNowByPlayer(p)).ToList())
            {
                opts.Add(new FloatMenuOption("Tend " + patient.LabelShort, () => pawn.jobs.StartJob(JobMaker.MakeJob(JobDefOf.TendPatient, patient))));
            }
        }
    }
}
