/*
 * Lord toil that sends each owned pawn to assault a random one of the given things. Only pawns
 * with no duty, or whose duty focus was destroyed, get a new duty. That happens when a pawn
 * reaches its duty location and every 300 ticks in the toil.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace NarutoMod
{
    public class LordToil_AssaultThings_Auto : LordToil
    {
        private List<Thing> things;

        public const int UpdateIntervalTicks = 300;

        public override bool ForceHighStoryDanger => true;

        public override bool AllowSatisfyLongNeeds => false;

        public LordToil_AssaultThings_Auto(IEnumerable<Thing> things)
        {
            // The incoming sequence is copied once, so later changes to the caller's collection
            // have no effect here.
            this.things = new List<Thing>(things);
        }

        public override void Notify_ReachedDutyLocation(Pawn pawn)
        {
            UpdateAllDuties();
        }

        public override void UpdateAllDuties()
        {
            for (int i = 0; i < lord.ownedPawns.Count; i++)
            {
                PawnDuty duty = lord.ownedPawns[i].mindState.duty;
                if (duty == null || duty.focus.ThingDestroyed)
                {
                    // Null or despawned things are skipped. When none are left, the pawn gets the
                    // assault duty with no focus.
                    if (things.Where((Thing t) => t?.Spawned ?? false).TryRandomElement<Thing>(out var target))
                    {
                        lord.ownedPawns[i].mindState.duty = new PawnDuty(WN_DefOf.WN_AssaultThings, target);
                    }
                    else
                    {
                        lord.ownedPawns[i].mindState.duty = new PawnDuty(WN_DefOf.WN_AssaultThings);
                    }
                }
            }
        }

        public override void LordToilTick()
        {
            // Tick 0 also triggers an update.
            if (lord.ticksInToil % UpdateIntervalTicks == 0)
            {
                UpdateAllDuties();
            }
        }
    }
}
