/*
 * Chained palm strike that runs over many ticks. Start spawns the tier's animation, gathers the
 * hostiles in the radius, stuns them all and teleports the caster beside the first. Each Tick then
 * waits for the teleport tween to settle and strikes the current target once. It waits for a
 * cooldown stance before jumping to the next living, non-downed target, and ends when none remain.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_SixtyFourPalms : Ability
    {
        /// <summary>
        /// Holds only the targets not yet visited. Each pawn is removed when it becomes curTarget,
        /// and End sets the list to null.
        /// </summary>
        public List<Pawn> pawnsToAttack;
        public bool initiatedChainingAttack;
        /// <summary>
        /// True from a strike until the cooldown stance is seen, so each target is hit only once.
        /// </summary>
        public bool attackedNow;
        public bool finishAttack;
        /// <summary>
        /// Set every tick: true once the draw position has settled at the pawn's cell, false while
        /// the tween is still moving.
        /// </summary>
        public bool justJumped;
        public override bool IsInstantAction => false;
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            GenSpawn.Spawn(LevelHumanReadable == 1 ? WN_DefOf.WN_SixtyFourPalms : WN_DefOf.WN_HundredTwentyEightPalms, pawn.Position, pawn.Map);
            pawnsToAttack = GenRadial.RadialDistinctThingsAround(pawn.PositionHeld, pawn.MapHeld, AbilityTier.AOERadius, true).OfType<Pawn>().Where((x) => x.HostileTo(pawn) && x != pawn).ToList();
            this.pawn.stances.SetStance(new Stance_Mobile());
            if (pawnsToAttack.Any())
            {
                foreach(var target in pawnsToAttack)
                {
                    // Every target is stunned for 180 ticks up front, so they stay put while the
                    // caster works through the chain.
                    target.stances?.stunner.StunFor(180, this.pawn, true, true);
                }
                initiatedChainingAttack = true;
                // The first target leaves the queue before the jump, which keeps the queue limited
                // to unvisited pawns.
                this.curTarget = pawnsToAttack.First();
                pawnsToAttack.Remove(curTarget.Pawn);
                JumpTo(curTarget.Pawn);
            }
        }

        /// <summary>
        /// Moves the caster instantly instead of walking, and resets lastActivatedTick to the
        /// current tick on every jump.
        /// </summary>
        private void JumpTo(Pawn target)
        {
            this.pawn.rotationTracker.FaceTarget(target);
            pawn.Position = GetTeleportPosition(target);
            pawn.Notify_Teleported(false, false);
            this.lastActivatedTick = Find.TickManager.TicksGame;
        }

        /// <summary>
        /// Final cell of a path that ends touching the target, so the caster lands within striking
        /// range. A target no path reaches (walled off) is landed on in its own cell.
        /// </summary>
        public IntVec3 GetTeleportPosition(Pawn target)
        {
            var path = pawn.Map.pathFinder.FindPath(pawn.Position, target, pawn, PathEndMode.Touch);
            var cell = path.Found ? path.LastNode : target.Position;
            path.ReleaseToPool();
            return cell;
        }

        public override void Tick()
        {
            base.Tick();
            if (Active)
            {
                // A gap under 0.1 between the tweened and root draw positions means the teleport
                // animation has finished; nothing else runs until then.
                if (Vector3.Distance(pawn.drawer.tweener.tweenedPos, pawn.drawer.tweener.TweenedPosRoot()) < 0.1f)
                {
                    this.justJumped = true;
                    if (!this.attackedNow)
                    {
                        // No current target means the last one was struck (curTarget is nulled
                        // after the hit), so the next living, non-downed queued pawn is chosen.
                        if (!curTarget.HasThing)
                        {
                            if (pawnsToAttack.Where(x => !x.Dead && !x.Downed).Any())
                            {
                                this.curTarget = pawnsToAttack.Where(x => !x.Dead && !x.Downed).ToList()[0];
                                pawnsToAttack.Remove(curTarget.Pawn);
                                JumpTo(curTarget.Pawn);
                            }
                        }
                        else
                        {
                            var mote = MakeAnimation(WN_DefOf.WN_GentleFistHit);
                            mote.Attach(curTarget.Pawn);
                            GenSpawn.Spawn(mote, curTarget.Pawn.PositionHeld, curTarget.Pawn.MapHeld);
                            // Worked example: tier 1 deals six 10-damage blunt hits (60) and tier
                            // 2 six 20-damage hits (120). Both add a 45% chance of one extra 6 or
                            // 12 hit to an organ.
                            float damageFactor = LevelHumanReadable == 1 ? 1f : 2f;
                            this.pawn.rotationTracker.FaceTarget(curTarget);
                            curTarget.Pawn.health.AddHediff(WN_DefOf.WN_ChakraMute);
                            // Candidate organs are the target's remaining lungs, heart, liver and
                            // kidneys. If none remain, the organ hit is skipped.
                            var lesionParts = curTarget.Pawn.health.hediffSet.GetNotMissingParts().Where(x => x.def == BodyPartDefOf.Lung || x.def == BodyPartDefOf.Heart || x.def == BodyPartDefOf.Liver || x.def == DefDatabase<BodyPartDef>.GetNamed("Kidney"));
                            if (lesionParts.Any() && Rand.Chance(0.45f) && lesionParts.TryRandomElement(out BodyPartRecord organ))
                            {
                                this.DoDamage(curTarget.Pawn, new DamageInfo(DamageDefOf.Blunt, 6 * damageFactor, 0, -1, pawn, organ));
                            }
                            for (int i = 0; i < 6; i++)
                            {
                                this.DoDamage(curTarget.Pawn, new DamageInfo(DamageDefOf.Blunt, 10 * damageFactor, 2, -1, pawn));
                            }
                            this.attackedNow = true;
                            this.curTarget = null;
                        }
                    }
                    // Advances only after a strike, once the caster's stance is a Stance_Cooldown.
                    // The stance is forced back to mobile before the next jump or End.
                    if (attackedNow && this.pawn.stances.curStance is Stance_Cooldown)
                    {
                        this.attackedNow = false;
                        this.pawn.stances.SetStance(new Stance_Mobile());
                        if (initiatedChainingAttack)
                        {
                            if (pawnsToAttack.Where(x => !x.Dead && !x.Downed).ToList().Any())
                            {
                                this.curTarget = pawnsToAttack.Where(x => !x.Dead && !x.Downed).ToList()[0];
                                pawnsToAttack.Remove(curTarget.Pawn);
                                JumpTo(curTarget.Pawn);
                            }
                            else { this.End(); }
                        }
                        else { this.End(); }
                    }
                    if (this.finishAttack)
                    {
                        this.End();
                        this.finishAttack = false;
                    }
                }
                else
                {
                    this.justJumped = false;
                }
            }
        }

        /// <summary>
        /// Clears all chain state so a later Start begins with a fresh queue.
        /// </summary>
        public override void End()
        {
            base.End();
            this.curTarget = null;
            this.pawnsToAttack = null;
            this.initiatedChainingAttack = false;
            this.attackedNow = false;
            this.finishAttack = false;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref this.pawnsToAttack, "pawnsToAttack", LookMode.Reference);
            Scribe_Values.Look(ref this.initiatedChainingAttack, "initiatedChainingAttack", false, false);
            Scribe_Values.Look(ref this.attackedNow, "attackedNow", false, false);
            Scribe_Values.Look(ref this.finishAttack, "finishAttack", false, false);
            Scribe_Values.Look(ref this.justJumped, "justJumped", false, false);
        }
    }
}
