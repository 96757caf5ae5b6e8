/*
 * Moves the caster beside a chosen humanlike ally of its own faction. Start records the target
 * pawn, turns the caster toward it and holds it still for 60 ticks. The overlay from MakeAnimation
 * is given the caster, the start tick and an expiry. DoAction then moves the caster and ends the
 * ability. The target is saved by reference, so the move can still finish after a load.
 */
using HarmonyLib;
using RimWorld;
using System.Linq;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_Teleport : Ability
    {
        public override bool IsInstantAction => false;
        public Pawn target;
        public override TargetingParameters TargetingParameters => new TargetingParameters
        {
            canTargetPawns = true,
            validator = (TargetInfo x) =>
            {
                // Rejects the caster itself, non-pawns and non-humanlike pawns. Any other pawn
                // passes only if it is in the caster's faction.
                if (this.pawn != x.Thing)
                {
                    if (x.Thing is Pawn ally && ally.RaceProps.Humanlike)
                    {
                        return ally.Faction == this.pawn.Faction;
                    }
                }
                return false;
            }
        };

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            target = this.curTarget.Pawn;
            this.pawn.rotationTracker.FaceTarget(this.curTarget);
            this.pawn.stances.SetStance(new Stance_Wait(60, this.curTarget));
        }

        public override Mote_Animation MakeAnimation(OverlayProps overlayProps)
        {
            // The overlay def must produce a Teleport_Overlay, because the cast result is used
            // directly. Its expiry is taken from the overlay's duration.
            Teleport_Overlay result = base.MakeAnimation(overlayProps) as Teleport_Overlay;
            result.expireInTick = overlayProps.duration;
            result.activatedTick = Find.TickManager.TicksGame;
            result.pawn = pawn;
            return result;
        }

        public virtual void DoAction()
        {
            // Lands on the walkable cell in or around the target that is nearest the caster, or on
            // the target's own cell if none is walkable.
            var landingCells = target.CellsAdjacent8WayAndInside().Where(x => x.Walkable(pawn.Map)).OrderBy(x => x.DistanceTo(pawn.Position)).ToList();
            var dest = landingCells.Any() ? landingCells.First() : target.Position;

            this.pawn.Position = dest;

            this.pawn.Notify_Teleported(true, true);
            this.pawn.stances.SetStance(new Stance_Mobile());
            End();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref target, "target");
        }
    }
}
