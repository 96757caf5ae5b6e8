/*
 * Black-flame ability that lasts over time: it counts as active while its tier hediff is on the
 * pawn or any fire it spawned still exists, shows a cancel button while active, and on End
 * destroys every tracked fire. The fire list is filled from outside this class and saved by
 * reference.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    [HotSwappable]
    public class Ability_Kagutsuchi : Ability_Mangekyou_Base
    {
        public override bool IsInstantAction => false;

        public override bool Active
        {
            get
            {
                Hediff tierHediff = this.pawn.health.hediffSet.GetFirstHediffOfDef(AbilityTier.hediffProps.hediff);
                // Either condition keeps it active, so fires still burning after the hediff
                // expires keep the cancel command shown.
                return tierHediff != null || blackFires.Any(x => !x.DestroyedOrNull());
            }
        }

        public override void End()
        {
            base.End();
            // ToList makes a new list, so the Clear at the end of DestroyThings empties that copy;
            // blackFires itself is cleared here, so it keeps no destroyed fires.
            DestroyThings(blackFires.Cast<Thing>().ToList());
            blackFires.Clear();
        }

        private void DestroyThings(List<Thing> things)
        {
            foreach (var thing in things)
            {
                if (!thing.DestroyedOrNull())
                {
                    if (thing is CustomFire fire)
                    {
                        fire.canDestroy = true;
                    }
                    thing.Destroy();
                }
            }
            things.Clear();
        }

        public List<CustomFire> blackFires = new List<CustomFire>();

        public override IEnumerable<Gizmo> GetGizmos()
        {
            float order = 0f;
            foreach (var gizmo in base.GetGizmos())
            {
                // The cancel command takes the order of the last base gizmo so it sorts beside
                // them.
                order = gizmo.Order;
                yield return gizmo;
            }

            if (ShouldShowGizmos && Active)
            {
                Command_Action cancelCommand = new Command_Action();
                cancelCommand.defaultLabel = "WN.CancelKagutsuchi".Translate();
                cancelCommand.defaultDesc = "WN.CancelKagutsuchiDesc".Translate();
                cancelCommand.icon = ContentFinder<Texture2D>.Get("UI/Icons/MangekyouS/CancelKagutsuchi");
                cancelCommand.action = delegate
                {
                    End();
                };
                cancelCommand.Order = order;
                yield return cancelCommand;
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref blackFires, "blackFires", LookMode.Reference);
            // A save with no list loads as null; resetting it lets Active, End and the gizmos
            // iterate without null checks.
            if (Scribe.mode == LoadSaveMode.PostLoadInit && blackFires == null)
            {
                blackFires = new List<CustomFire>();
            }
        }
    }
}
