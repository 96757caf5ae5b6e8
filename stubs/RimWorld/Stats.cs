// Stand-in for the game's stats and pawn capacities: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace RimWorld
{
    using Verse;

    public partial class StatDef
    {
        public float defaultBaseValue = 1f;
        public Type workerClass = typeof(StatWorker);
        public List<StatPart> parts;
        private StatWorker workerInt;

        public StatWorker Worker => workerInt ??= MakeWorker();

        private StatWorker MakeWorker()
        {
            var w = (StatWorker)Activator.CreateInstance(workerClass);
            w.stat = this;
            return w;
        }

        public override void ResolveReferences()
        {
            base.ResolveReferences();
            if (parts != null) foreach (var p in parts) p.parentStat = this;
        }
    }

    public partial class StatModifier
    {
        public StatDef stat;
        public float value;
    }

    public partial struct StatRequest
    {
        public Thing Thing;
        public BuildableDef Def;
        public static StatRequest For(Thing thing) => new StatRequest { Thing = thing, Def = thing.def };
        /// <summary>
        /// The stuff argument is dropped in this stub, so a material never changes a value here,
        /// unlike the game, whose request keeps its stuff.
        /// </summary>
        public static StatRequest For(BuildableDef def, ThingDef stuffDef) => new StatRequest { Def = def };
    }

    public partial class StatWorker
    {
        public StatDef stat;

        public float GetValue(StatRequest req, bool applyPostProcess = true)
        {
            float val = GetValueUnfinalized(req, applyPostProcess);
            FinalizeValue(req, ref val, applyPostProcess);
            return val;
        }

        // The base value, plus a pawn's hediff stage offsets.
        public virtual float GetValueUnfinalized(StatRequest req, bool applyPostProcess = true) =>
            (req.Def?.statBases?.FirstOrDefault(m => m.stat == stat)?.value ?? stat.defaultBaseValue)
            + ((req.Thing as Pawn)?.health?.hediffSet.hediffs.Sum(h => h.CurStage?.statOffsets?.Where(m => m.stat == stat).Sum(m => m.value) ?? 0f) ?? 0f);

        /// <summary>
        /// Only the parts run here and applyPostProcess is ignored, unlike the game, which after
        /// the parts also applies the stat's post-process curve, rounding and clamping to its
        /// minimum and maximum.
        /// </summary>
        public virtual void FinalizeValue(StatRequest req, ref float val, bool applyPostProcess)
        {
            if (stat.parts != null) foreach (var part in stat.parts) part.TransformValue(req, ref val);
        }
    }

    public abstract partial class StatPart
    {
        public StatDef parentStat;
        public abstract void TransformValue(StatRequest req, ref float val);
        public abstract string ExplanationPart(StatRequest req);
    }

    public static partial class StatExtension
    {
        public static float GetStatValue(this Thing thing, StatDef stat, bool applyPostProcess = true, int cacheStaleAfterTicks = -1) =>
            stat.Worker.GetValue(StatRequest.For(thing), applyPostProcess);

        public static float GetStatValueAbstract(this BuildableDef def, StatDef stat, ThingDef stuff = null) =>
            stat.Worker.GetValue(StatRequest.For(def, stuff));
    }

    [DefOf]
    public static partial class StatDefOf
    {
        public static StatDef MaxHitPoints, Flammability, TameAnimalChance, TrainAnimalChance;
    }

    [DefOf]
    public static partial class PawnCapacityDefOf
    {
        public static PawnCapacityDef Sight;
    }

    [DefOf]
    public static partial class BodyPartTagDefOf
    {
        public static BodyPartTagDef SightSource;
    }

    public partial class PawnCapacityWorker_Sight : PawnCapacityWorker
    {
        public override float CalculateCapacityLevel(HediffSet diffSet, List<PawnCapacityUtility.CapacityImpactor> impactors = null)
        {
            var eyes = diffSet.pawn.RaceProps.body?.AllParts.Where(p => p.def.tags.Contains(BodyPartTagDefOf.SightSource)).ToList();
            if (eyes == null || eyes.Count == 0) return 1f;
            return eyes.Average(p => PawnCapacityUtility.CalculatePartEfficiency(diffSet, p, false, impactors));
        }
    }
}

namespace Verse
{
    public partial class BuildableDef
    {
        public List<StatModifier> statBases;
    }

    public partial class PawnCapacityDef : Def
    {
        public Type workerClass = typeof(PawnCapacityWorker);
        private PawnCapacityWorker workerInt;
        public PawnCapacityWorker Worker => workerInt ??= (PawnCapacityWorker)Activator.CreateInstance(workerClass);
    }

    public partial class PawnCapacityWorker
    {
        public virtual float CalculateCapacityLevel(HediffSet diffSet, List<PawnCapacityUtility.CapacityImpactor> impactors = null) => 1f;
    }

    public partial class PawnCapacitiesHandler
    {
        public Pawn pawn;
        public PawnCapacitiesHandler(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// The level is worked out again on each call in this stub, unlike the game, which caches
        /// capacity levels until they are marked dirty.
        /// </summary>
        public float GetLevel(PawnCapacityDef capacity) => pawn.Dead ? 0f : capacity.Worker.CalculateCapacityLevel(pawn.health.hediffSet);
    }

    public partial class Pawn_HealthTracker
    {
        private PawnCapacitiesHandler capacitiesInt;
        public PawnCapacitiesHandler capacities => capacitiesInt ??= new PawnCapacitiesHandler(pawn);
    }

    public static partial class PawnCapacityUtility
    {
        public partial class CapacityImpactor { }

        public static float CalculatePartEfficiency(HediffSet diffSet, BodyPartRecord part, bool ignoreAddedParts = false, List<CapacityImpactor> impactors = null)
        {
            if (part == null) return 1f;
            if (diffSet.PartIsMissing(part)) return 0f;
            var on = diffSet.hediffs.Where(h => h.Part == part).ToList();
            float health = 1f - on.OfType<Hediff_Injury>().Sum(h => h.Severity) / part.def.hitPoints;
            return Mathf.Max(0f, health + on.Sum(h => h.CurStage?.partEfficiencyOffset ?? 0f));
        }
    }
}
