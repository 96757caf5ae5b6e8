// Stand-in for the game's mental states, prisoner resistance, tending, forced sleep, weapon drops and pawn jumpers: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class Pawn
    {
        public MentalStateDef MentalStateDef => MentalState?.def;
    }

    public partial class Thing
    {
        public Thing SpawnedParentOrMe => Spawned ? this : (ParentHolder as Thing)?.SpawnedParentOrMe;
    }

    public partial class MentalStateDef
    {
        public bool recoverFromCollapsingExhausted;
    }

    public partial class Hediff
    {
        public virtual string Label => def.label;
    }

    public partial class HediffSet
    {
        public IEnumerable<Hediff> GetHediffsTendable() => hediffs.Where(h => h.def.tendable);
    }

    public partial class Pawn_HealthTracker
    {
        /// <summary>
        /// Does nothing in this stub; the game's tracker rechecks the pawn's health state here,
        /// which can down or kill it.
        /// </summary>
        public void Notify_HediffChanged(Hediff hediff) { }
    }

    public partial class PawnRenderer
    {
        /// <summary>
        /// Only drafting counts in this stub; the game also looks at the pawn's job, duty and
        /// carried thing.
        /// </summary>
        public bool CarryWeaponOpenly() => pawn.Drafted;
    }

    public partial class Pawn_EquipmentTracker
    {
        // Drops the piece on pos of the pawn's map.
        public bool TryDropEquipment(ThingWithComps eq, out ThingWithComps resultingEq, IntVec3 pos, bool forbid = true)
        {
            resultingEq = null;
            if (!equipment.Remove(eq) || pawn.Map == null) return false;
            eq.holdingOwner = null;
            // forbid is ignored and the piece lands exactly on pos in this stub; the game places
            // it near pos and forbids it when asked.
            resultingEq = (ThingWithComps)GenSpawn.Spawn(eq, pos, pawn.Map);
            return true;
        }
    }

    public partial class HediffCompProperties_TendDuration : HediffCompProperties
    {
        public float baseTendDurationHours = -1f;
        public bool TendIsPermanent => baseTendDurationHours <= 0f;
        public int TendTicksFull => Mathf.RoundToInt(baseTendDurationHours * 2500f);
        public HediffCompProperties_TendDuration() { compClass = typeof(HediffComp_TendDuration); }
    }

    public partial class HediffComp_TendDuration : HediffComp
    {
        public float tendQuality, totalTendQuality;
        public int tendTicksLeft = -1;
        public HediffCompProperties_TendDuration TProps => (HediffCompProperties_TendDuration)props;

        public override void CompPostTick(ref float severityAdjustment)
        {
            if (tendTicksLeft > 0 && !TProps.TendIsPermanent) tendTicksLeft--;
        }
    }

    public static partial class MoteMaker
    {
        public static List<string> texts = new List<string>();
        public static void ThrowText(Vector3 loc, Map map, string text, Color color, float timeBeforeStartFadeout = -1f) => texts.Add(text);
    }

    // Takes the pawn off the map and puts it down on the landing cell a tick per cell later.
    public abstract partial class PawnFlyer : Thing
    {
        private Pawn flyingPawn;
        public int ticksFlying, ticksFlightTime;
        public Pawn FlyingPawn => flyingPawn;

        public static PawnFlyer MakeFlyer(ThingDef flyingDef, Pawn pawn, IntVec3 destCell)
        {
            var flyer = (PawnFlyer)ThingMaker.MakeThing(flyingDef);
            flyer.ticksFlightTime = Math.Max(1, (int)Math.Ceiling(pawn.Position.DistanceTo(destCell)));
            pawn.DeSpawn();
            flyer.flyingPawn = pawn;
            return flyer;
        }

        public override void Tick()
        {
            if (++ticksFlying < ticksFlightTime) return;
            RespawnPawn();
            Destroy();
        }

        public virtual void RespawnPawn() => GenSpawn.Spawn(flyingPawn, Position, Map);
    }

    public partial class LifeStageDef : Def
    {
        public bool involuntarySleepIsNegativeEvent = true;
    }
}

namespace Verse.AI
{
    public partial class Job
    {
        public bool startInvoluntarySleep;
    }

    // Lies down on the target until another job comes.
    public partial class JobDriver_LayDown : JobDriver
    {
        public override IEnumerable<Toil> MakeNewToils()
        {
            var toil = ToilMaker.MakeToil();
            toil.initAction = () => pawn.jobs.posture = job.targetA.Thing is Building_Bed ? PawnPosture.LayingInBed : PawnPosture.LayingOnGroundFaceUp;
            toil.defaultCompleteMode = ToilCompleteMode.Never;
            yield return toil;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class MentalStateDefOf
    {
        public static MentalStateDef Berserk, Wander_Psychotic;
    }

    public static partial class HediffDefOf
    {
        public static HediffDef Malnutrition;
    }

    public static partial class JobDefOf
    {
        public static JobDef LayDown;
    }

    public static partial class MessageTypeDefOf
    {
        public static MessageTypeDef NegativeEvent;
    }

    public static partial class TaleDefOf
    {
        public static TaleDef Exhausted;
    }

    public partial class Pawn_GuestTracker
    {
        public float resistance;
    }

    public partial class Pawn_AgeTracker
    {
        /// <summary>
        /// Always null in this stub, unlike the game, which gives the pawn's current life stage.
        /// </summary>
        public LifeStageDef CurLifeStage => null;
    }

    public partial class PawnJumper : PawnFlyer { }
}
