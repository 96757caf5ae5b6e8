/*
 * Wind, lightning, water and genjutsu abilities, plus the animation motes some of them spawn. Most
 * abilities build a mote or thing at the targeted cell and spawn it, and any later damage comes
 * from that mote's own Tick, which calls its sourceAbility for DoDamage and the tier.
 * Ability_Tornado instead keeps a reference to its tornado and counts as active while that thing
 * exists.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    /// <summary>
    /// The pawn field must be set before the animation's action fires; DoAction spawns it at the
    /// overlay's cell and map.
    /// </summary>
    public class SummoningOverlay : Mote_Animation
    {
        public Pawn pawn;

        public override void DoAction()
        {
            base.DoAction();
            GenSpawn.Spawn(pawn, this.Position, this.Map);
        }
    }
    public class Ability_Tornado : Ability
    {
        public WindTornado tornado;
        /// <summary>
        /// Active follows the tornado itself, so the ability ends once the tornado is destroyed or
        /// was never made.
        /// </summary>
        public override bool Active => !tornado.DestroyedOrNull();
        public override bool IsInstantAction => false;
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var position = curTarget.Cell;
            tornado = ThingMaker.MakeThing(WN_DefOf.WN_Tornado) as WindTornado;
            // Visual size and effect radius both come from the tier's AOERadius; radius 5 gives
            // scale (5, 1, 5).
            tornado.ExactScale = new Vector3(this.AbilityTier.AOERadius, 1, this.AbilityTier.AOERadius);
            tornado.ticksLeftToDisappear = 5000;
            tornado.radius = AbilityTier.AOERadius;
            // Level 1 applies the weaker tornado hediff; every higher level uses the tier 2 one.
            if (LevelHumanReadable == 1)
            {
                tornado.hediff = WN_DefOf.WN_Tornado_Tier1;
            }
            else
            {
                tornado.hediff = WN_DefOf.WN_Tornado_Tier2;
            }
            GenSpawn.Spawn(tornado, position, pawn.Map);
        }
        public override IEnumerable<Gizmo> GetGizmos()
        {
            // The cancel button reuses the Order of the last base gizmo so it sorts next to them.
            var order = 0f;
            foreach (var g in base.GetGizmos())
            {
                order = g.Order;
                yield return g;
            }
            if (this.ShouldShowGizmos && this.Active)
            {
                Command_Action cancelCommand = new Command_Action();
                cancelCommand.defaultLabel = "WN.CancelTornado".Translate();
                cancelCommand.defaultDesc = "WN.CancelTornadoDesc".Translate();
                cancelCommand.icon = ContentFinder<Texture2D>.Get("UI/Icons/NatureWind/CancelTornado", true);
                cancelCommand.action = delegate ()
                {
                    End();
                    return;
                };
                cancelCommand.Order = order;
                yield return cancelCommand;
            }
        }
        /// <summary>
        /// End and DestroyOverlay both remove the tornado. DestroyTornado is null-safe and clears
        /// the field, so a second call does nothing.
        /// </summary>
        public override void End()
        {
            base.End();
            DestroyTornado();
        }
        public override void DestroyOverlay()
        {
            base.DestroyOverlay();
            DestroyTornado();
        }
        private void DestroyTornado()
        {
            this.tornado?.Destroy();
            this.tornado = null;
        }
        public override void ExposeData()
        {
            base.ExposeData();
            // Saved by reference so Active still points to the same tornado after loading.
            Scribe_References.Look(ref this.tornado, "tornado", false);
        }
    }
    public class Ability_RazorWind : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var position = curTarget.Cell;
            // Level 1 uses a 6-cell area and higher levels an 8-cell one. The RazorWind mote below
            // derives the same size from its def.
            var animation = LevelHumanReadable == 1 ? WN_DefOf.WN_RazorWind_TierI : WN_DefOf.WN_RazorWind_TierII;
            var mote = MakeAnimation(animation) as Mote_Animation;
            mote.Scale = LevelHumanReadable == 1 ? 6 : 8;
            // Lasts 180 ticks, and the mote's damage pulses only happen during that time.
            mote.expireInTick = GenTicks.TicksPerRealSecond * 3;
            mote.exactPosition = position.ToVector3Shifted();
            GenSpawn.Spawn(mote, position, pawn.Map);
        }
    }
    public class RazorWind : Mote_Animation
    {
        public override void Tick()
        {
            // IsHashIntervalTick fires every 60 ticks, offset by the thing's hash, so a 180-tick
            // mote pulses about three times at 20 cut damage each.
            if (this.IsHashIntervalTick(GenTicks.TicksPerRealSecond))
            {
                int scale = this.def == WN_DefOf.WN_RazorWind_TierI ? 6 : 8;
                foreach (var cell in GenAdj.OccupiedRect(this.Position, this.Rotation, new IntVec2(scale, scale)))
                {
                    // The thing list is copied because damage can change the cell's contents
                    // during the loop. The caster is not excluded.
                    foreach(var pawn in cell.GetThingList(this.Map).OfType<Pawn>().ToList())
                    {
                        this.sourceAbility.DoDamage(pawn, new DamageInfo(DamageDefOf.Cut, 20));
                    }
                }
            }
            base.Tick();
        }
    }
    public class Ability_Kirin : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var mote = MakeAnimation(WN_DefOf.WN_Kirin);
            mote.exactPosition = curTarget.Cell.ToVector3Shifted();
            // Covers an 8×8 area at the target cell, oriented by the caster's rotation.
            var rect = GenAdj.OccupiedRect(curTarget.Cell, pawn.Rotation, new IntVec2(8, 8));
            int damage = LevelHumanReadable == 1 ? 18 : 22;
            mote.Scale = 8f;
            foreach (var cell in rect)
            {
                foreach (var pawn in cell.GetThingList(this.pawn.Map).OfType<Pawn>().ToList())
                {
                    if (pawn != this.pawn)
                    {
                        // Mechanoids are stunned for 600 ticks and die outright 80% of the time,
                        // while others are stunned for 180. Everyone but the caster then takes 18
                        // burn at level 1, or 22 at higher levels.
                        if (pawn.RaceProps.IsMechanoid)
                        {
                            pawn.stances?.stunner?.StunFor(600, this.pawn, true, true);
                            if (Rand.Chance(0.8f))
                            {
                                if (!pawn.Dead)
                                {
                                    pawn.Kill(null, null);
                                }
                            }
                        }
                        else
                        {
                            pawn.stances?.stunner?.StunFor(180, this.pawn, true, true);
                        }
                        this.DoDamage(pawn, new DamageInfo(DamageDefOf.Burn, damage));
                    }
                }
            }
            GenSpawn.Spawn(mote, curTarget.Cell, this.pawn.Map);
        }
    }
    /// <summary>
    /// Second strike: exactly 180 ticks after activation the mote burns an 8×8 area at its own cell
    /// again, this time without excluding the caster. A pawn that stays put at level 1 takes 18 +
    /// 18 = 36 in total.
    /// </summary>
    public class Kirin : Mote_Animation
    {
        public override void Tick()
        {
            base.Tick();
            // Uses equality rather than >=, so this strike happens on a single tick only.
            if (Find.TickManager.TicksGame - activatedTick == (GenTicks.TicksPerRealSecond * 3))
            {
                var rect = GenAdj.OccupiedRect(this.Position, this.Rotation, new IntVec2(8, 8));
                int damage = sourceAbility.LevelHumanReadable == 1 ? 18 : 22;
                foreach (var cell in rect)
                {
                    foreach (var pawn in cell.GetThingList(this.Map).OfType<Pawn>().ToList())
                    {
                        sourceAbility.DoDamage(pawn, new DamageInfo(DamageDefOf.Burn, damage));
                    }
                }
            }
        }
    }
    public class Ability_Torture : Ability_Genjutsu
    {
        public override void DoAction(Pawn target)
        {
            base.DoAction(target);
            if (target.IsPrisoner)
            {
                // Prisoner will drops by 0.1 and is floored at 0, so 0.05 becomes 0.
                target.guest.will = Mathf.Max(0, target.guest.will - 0.1f);
            }
            if (target.IsSlave)
            {
                var suppression = target.needs.TryGetNeed<Need_Suppression>();
                suppression.CurLevel += 0.5f;
            }
            target.needs?.mood?.thoughts.memories.TryGainMemory(WN_DefOf.WN_Tortured);
        }
    }
    public class Ability_WaterDragon : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var position = curTarget.Cell;
            var mote = MakeAnimation(WN_DefOf.WN_WaterDragon);
            mote.exactPosition = position.ToVector3Shifted();
            // Collects every thing in the radius, not only pawns. Fires are put out, and
            // everything else except the caster takes blunt damage.
            var realTargets = GenRadial.RadialDistinctThingsAround(position, pawn.Map, AbilityTier.AOERadius, true).ToList();
            mote.Scale = AbilityTier.AOERadius;
            int damage = LevelHumanReadable == 1 ? 20 : 24;
            int distance = 4;
            foreach (var thing in realTargets)
            {
                if (thing is Fire)
                {
                    thing.Destroy();
                }
                else if (thing != pawn)
                {
                    if (thing is Pawn targetPawn)
                    {
                        // Pawns are pushed 4 cells away from the impact cell and get 600 ticks of
                        // breathing difficulty before taking 20 (level 1) or 24 blunt damage.
                        Ability_CrashingWave.TryToKnockBack(position, targetPawn, distance);
                        AddHediff(new HediffProps() { hediff = WN_DefOf.WN_WaterDragonBreathingDifficulties, durationTicks = GenTicks.TicksPerRealSecond * 10 }, targetPawn);
                    }
                    DoDamage(thing, new DamageInfo(DamageDefOf.Blunt, damage));
                }
            }
            GenSpawn.Spawn(mote, position, pawn.Map);
        }
    }
    public class Ability_Tsukuyomi : Ability_Mangekyou_Base
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var target = curTarget.Pawn;
            // Puts the single targeted pawn into a catatonic breakdown, and empties its rest and
            // food needs where they exist.
            var hediff = HediffMaker.MakeHediff(HediffDefOf.CatatonicBreakdown, target);
            hediff.TryGetComp<HediffComp_Disappears>().ticksToDisappear = GenDate.TicksPerDay * 3;
            target.health.AddHediff(hediff);
            if (target.needs.rest != null)
            {
                target.needs.rest.CurLevel = 0;
            }
            if (target.needs.food != null)
            {
                target.needs.food.CurLevel = 0;
            }
        }
    }
}
