// Stand-in for the game's relations, marriage, thoughts about deaths and downings, taming, training and teaching: not the real game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using Verse.AI;

namespace Verse
{
    public partial class RaceProperties
    {
        public bool Insect => fleshType != null && fleshType == FleshTypeDefOf.Insectoid;
    }
}

namespace Verse.AI
{
    public enum TargetIndex { None, A, B }

    public partial class Job
    {
        public LocalTargetInfo GetTarget(TargetIndex ind) => ind == TargetIndex.A ? targetA : ind == TargetIndex.B ? targetB : LocalTargetInfo.Invalid;
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class FleshTypeDefOf
    {
        public static FleshTypeDef Insectoid;
    }

    public partial class PawnRelationDef
    {
        public int opinionOffset;
    }

    public static partial class PawnRelationDefOf
    {
        public static PawnRelationDef Spouse;
    }

    public static partial class PawnRelationUtility
    {
        /// <summary>
        /// Only the direct relations stored on me that point at other are listed. Kin that the game
        /// works out through its relation workers, such as siblings, never appear here.
        /// </summary>
        public static IEnumerable<PawnRelationDef> GetRelations(this Pawn me, Pawn other) =>
            me.relations.directRelations.Where(r => r.otherPawn == other).Select(r => r.def).ToList();
    }

    public static partial class MarriageCeremonyUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Married(Pawn firstPawn, Pawn secondPawn)
        {
            firstPawn.relations.AddDirectRelation(PawnRelationDefOf.Spouse, secondPawn);
            secondPawn.relations.AddDirectRelation(PawnRelationDefOf.Spouse, firstPawn);
        }
    }

    [DefOf]
    public static partial class ThoughtDefOf
    {
        public static ThoughtDef WitnessedDeathAlly, WitnessedDeathNonAlly, WitnessedDeathFamily, ColonistDowned;
    }

    public enum PawnDiedOrDownedThoughtsKind { Died, Downed }

    public partial struct IndividualThoughtToAdd
    {
        public ThoughtDef thought;
        public Pawn addTo, otherPawn;
        public IndividualThoughtToAdd(ThoughtDef thoughtDef, Pawn addTo, Pawn otherPawn = null)
        {
            thought = thoughtDef;
            this.addTo = addTo;
            this.otherPawn = otherPawn;
        }
    }

    public static partial class ThoughtUtility
    {
        // Awake, seeing, within 12 cells and in line of sight.
        public static bool Witnessed(Pawn p, Pawn victim) => p.Spawned && victim.Spawned && p.Map == victim.Map && !p.Downed && !p.Dead &&
            p.health.capacities.GetLevel(PawnCapacityDefOf.Sight) > 0f && p.Position.DistanceTo(victim.Position) <= 12f && GenSight.LineOfSight(victim.Position, p.Position, victim.Map);
    }

    public static partial class PawnDiedOrDownedThoughtsUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TryGiveThoughts(Pawn victim, DamageInfo? dinfo, PawnDiedOrDownedThoughtsKind thoughtsKind)
        {
            if (!victim.RaceProps.Humanlike) return;
            var thoughts = new List<IndividualThoughtToAdd>();
            AppendThoughts_ForHumanlike(victim, dinfo, thoughtsKind, thoughts);
            foreach (var t in thoughts) t.addTo.needs?.mood?.thoughts.memories.TryGainMemory(t.thought, t.otherPawn);
        }

        // Every humanlike who saw it gets a thought: kin and allies always, others unless hostile to the victim's
        // faction; a downing only moves allies. The witness is local 4, and Witnessed is followed by the brfalse
        // that skips the unseen (the shape the game's method has).
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendThoughts_ForHumanlike(Pawn victim, DamageInfo? dinfo, PawnDiedOrDownedThoughtsKind thoughtsKind, List<IndividualThoughtToAdd> outIndividualThoughts)
        {
            List<Pawn> pawns = victim.Map.listerThings.AllThings.OfType<Pawn>().ToList();
            bool died = thoughtsKind == PawnDiedOrDownedThoughtsKind.Died;
            Faction faction = victim.Faction;
            int i = 0;
            Pawn witness = null;
            while (i < pawns.Count)
            {
                witness = pawns[i++];
                ThoughtDef thought = !ThoughtUtility.Witnessed(witness, victim) ? null
                    : witness == victim || witness.Dead || witness.needs?.mood == null || !witness.RaceProps.Humanlike ? null
                    : !died ? (witness.Faction == faction ? ThoughtDefOf.ColonistDowned : null)
                    : witness.GetRelations(victim).Any() ? ThoughtDefOf.WitnessedDeathFamily
                    : witness.Faction == faction ? ThoughtDefOf.WitnessedDeathAlly
                    : witness.Faction != null && witness.Faction.HostileTo(faction) ? null : ThoughtDefOf.WitnessedDeathNonAlly;
                if (thought != null) outIndividualThoughts.Add(new IndividualThoughtToAdd(thought, witness, victim));
            }
        }
    }

    public abstract partial class InteractionWorker
    {
        public virtual void Interacted(Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks, out string letterText, out string letterLabel, out LetterDef letterDef, out LookTargets lookTargets)
        {
            letterText = letterLabel = null;
            letterDef = null;
            lookTargets = null;
        }
    }

    // An animal joins the initiator's faction by the tame chance, which is stored in local 3 (the game's shape).
    public partial class InteractionWorker_RecruitAttempt : InteractionWorker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Interacted(Pawn initiator, Pawn recipient, List<RulePackDef> extraSentencePacks, out string letterText, out string letterLabel, out LetterDef letterDef, out LookTargets lookTargets)
        {
            letterText = letterLabel = null;
            letterDef = null;
            lookTargets = recipient;
            bool animal = !recipient.RaceProps.Humanlike;
            Faction faction = initiator.Faction;
            string label = recipient.LabelShort;
            float chance = initiator.GetStatValue(StatDefOf.TameAnimalChance);
            if (animal && Rand.Chance(chance))
            {
                recipient.SetFaction(faction, initiator);
                letterLabel = "LetterLabelTame".Translate(label);
            }
        }
    }

    public partial class Pawn_TrainingTracker
    {
        public TrainableDef NextTrainableToTrain() => wanted.FirstOrDefault(td => !learned.Contains(td) && CanAssignToTrain(td, out _).Accepted);
    }

    public static partial class Toils_Interpersonal
    {
        // The trainer (local 0) teaches the animal (local 1) its next wanted trainable by the train chance (local 3).
        public static Toil TryTrain(TargetIndex traineeInd)
        {
            Toil toil = ToilMaker.MakeToil("TryTrain");
            toil.initAction = delegate
            {
                Pawn actor = toil.actor;
                Pawn pawn = (Pawn)actor.jobs.curJob.GetTarget(traineeInd).Thing;
                TrainableDef td = pawn.training.NextTrainableToTrain();
                float num = actor.GetStatValue(StatDefOf.TrainAnimalChance);
                if (td != null && Rand.Chance(num)) pawn.training.Train(td, actor);
            };
            return toil;
        }
    }

    public partial class JobDriver_Train : JobDriver
    {
        public override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Interpersonal.TryTrain(TargetIndex.A);
        }
    }

    public static partial class SchoolUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanTeachNow(Pawn teacher) => teacher.Spawned && !teacher.Downed && !teacher.InMentalState;
    }
}
