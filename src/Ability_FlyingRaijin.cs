/*
 * Teleports the caster next to a target thing in two stages. StartTeleport faces the target, holds
 * the caster still for 60 ticks, and starts a teleport overlay that is given the caster, the
 * target and the start tick. DoAction then moves the caster and frees it to act again. Subclasses
 * extend both stages.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System.Linq;
using TaranMagicFramework;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_FlyingRaijin : Ability
    {
        public virtual void StartTeleport(Thing target)
        {
            this.curTarget = target;
            this.pawn.rotationTracker.FaceTarget(this.curTarget);
            this.pawn.stances.SetStance(new Stance_Wait(60, this.curTarget));

            Teleport_Overlay overlay = MakeAnimation(new OverlayProps
            {
                overlay = WN_DefOf.WN_TeleportOverlay,
                destroyOverlaysOnEnd = false
            }) as Teleport_Overlay;

            overlay.activatedTick = Find.TickManager.TicksGame;
            overlay.pawn = this.pawn;
            overlay.target = curTarget.Thing;

            WN_DefOf.WN_FlyingRaijin.PlayOneShot((SoundInfo)(Thing)base.pawn);
        }

        public virtual void DoAction(Thing target)
        {
            // Candidates are the walkable cells in and around the target, nearest to the caster
            // first. If none is walkable, the target's own position is used.
            var cells = target.CellsAdjacent8WayAndInside().Where(x => x.Walkable(pawn.Map)).OrderBy(x => x.DistanceTo(pawn.Position)).ToList();
            var dest = cells.Any() ? cells.First() : target.Position;
            
            this.pawn.Position = dest;

            this.pawn.Notify_Teleported(true, true);
            this.pawn.stances.SetStance(new Stance_Mobile());
        }
    }
}
