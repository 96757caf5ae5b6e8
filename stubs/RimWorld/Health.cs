// Stand-in for the game's health: hediffs, their comps, body parts and damage. Not the real game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public partial class Pawn_HealthTracker : IExposable
    {
        public Pawn pawn;
        public HediffSet hediffSet;
        /// <summary>
        /// downed is never set in this stub, so Downed stays false; the game derives it from the
        /// pawn's capacities.
        /// </summary>
        private bool dead, downed;

        public Pawn_HealthTracker(Pawn pawn)
        {
            this.pawn = pawn;
            hediffSet = new HediffSet(pawn);
        }

        public bool Dead => dead;
        public bool Downed => downed;

        public Hediff AddHediff(HediffDef def, BodyPartRecord part = null, DamageInfo? dinfo = null, DamageWorker.DamageResult result = null)
        {
            var hediff = HediffMaker.MakeHediff(def, pawn, part);
            AddHediff(hediff, part, dinfo, result);
            return hediff;
        }

        /// <summary>
        /// The game afterwards checks whether the pawn becomes downed or dies; this stub does not.
        /// </summary>
        public void AddHediff(Hediff hediff, BodyPartRecord part = null, DamageInfo? dinfo = null, DamageWorker.DamageResult result = null)
        {
            if (part != null) hediff.Part = part;
            hediff.pawn = pawn;
            if (hediffSet.hediffs.Any(h => h.TryMergeWith(hediff))) return;
            hediffSet.hediffs.Add(hediff);
            result?.hediffs.Add(hediff);
            hediff.PostAdd(dinfo);
        }

        public void RemoveHediff(Hediff hediff)
        {
            if (!hediffSet.hediffs.Remove(hediff)) return;
            hediff.PostRemoved();
        }

        public void HealthTick()
        {
            if (dead) return;
            foreach (var hediff in hediffSet.hediffs.ToList())
            {
                hediff.Tick();
                hediff.PostTick();
            }
            foreach (var hediff in hediffSet.hediffs.Where(h => h.ShouldRemove).ToList()) RemoveHediff(hediff);
        }

        public void SetDead() => dead = true;

        public void ExposeData()
        {
            Scribe_Values.Look(ref dead, "dead");
            Scribe_Values.Look(ref downed, "downed");
            Scribe_Deep.Look(ref hediffSet, "hediffSet", pawn);
        }
    }

    public partial class HediffSet : IExposable
    {
        public Pawn pawn;
        public List<Hediff> hediffs = new List<Hediff>();

        public HediffSet(Pawn pawn) { this.pawn = pawn; }

        /// <summary>
        /// mustBeVisible is ignored in this stub, so hidden hediffs count too; the game skips them
        /// when it is true.
        /// </summary>
        public Hediff GetFirstHediffOfDef(HediffDef def, bool mustBeVisible = false) => hediffs.FirstOrDefault(h => h.def == def);
        public bool HasHediff(HediffDef def, bool mustBeVisible = false) => GetFirstHediffOfDef(def) != null;
        public T GetFirstHediff<T>() where T : Hediff => hediffs.OfType<T>().FirstOrDefault();

        public void ExposeData()
        {
            Scribe_Collections.Look(ref hediffs, "hediffs", LookMode.Deep);
            if (Scribe.mode != LoadSaveMode.LoadingVars) return;
            foreach (var h in hediffs)
            {
                h.pawn = pawn;
                if (h.partIndex >= 0) h.part = pawn.RaceProps.body.AllParts[h.partIndex];
            }
        }
    }

    public partial class Hediff : IExposable, ILoadReferenceable
    {
        public HediffDef def;
        public Pawn pawn;
        public int ageTicks;
        public int loadID;
        public float severityInt;
        public BodyPartRecord part;
        public int partIndex = -1;
        private static int nextID = 1;

        public virtual BodyPartRecord Part { get => part; set => part = value; }
        /// <summary>
        /// The setter stores any value in this stub; the game clamps it to the def's severity range
        /// and reacts to stage changes and lethal severity.
        /// </summary>
        public virtual float Severity { get => severityInt; set => severityInt = value; }
        public virtual bool ShouldRemove => false;

        public virtual void PostMake() { }

        // A hediff of the same def on the same part adds its severity to this one.
        public virtual bool TryMergeWith(Hediff other)
        {
            if (other == null || other.def != def || other.Part != Part) return false;
            Severity += other.Severity;
            return true;
        }

        public virtual void PostAdd(DamageInfo? dinfo) { }
        public virtual void PostRemoved() { }
        public virtual void Tick() => ageTicks++;
        public virtual void PostTick() { }

        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref loadID, "loadID");
            Scribe_Values.Look(ref ageTicks, "ageTicks");
            Scribe_Values.Look(ref severityInt, "severity");
            if (Scribe.mode == LoadSaveMode.Saving) partIndex = part == null ? -1 : part.body.AllParts.IndexOf(part);
            Scribe_Values.Look(ref partIndex, "partIndex", -1);
        }

        public string GetUniqueLoadID() => "Hediff_" + loadID;

        internal static int NextID() => nextID++;
    }

    public partial class HediffWithComps : Hediff
    {
        public List<HediffComp> comps = new List<HediffComp>();

        public override void PostMake()
        {
            base.PostMake();
            comps = new List<HediffComp>();
            foreach (var props in def.comps ?? new List<HediffCompProperties>())
            {
                var comp = (HediffComp)Activator.CreateInstance(props.compClass);
                comp.props = props;
                comp.parent = this;
                comps.Add(comp);
                comp.CompPostMake();
            }
        }

        public override void PostAdd(DamageInfo? dinfo)
        {
            base.PostAdd(dinfo);
            foreach (var comp in comps) comp.CompPostPostAdd(dinfo);
        }

        public override void PostRemoved()
        {
            base.PostRemoved();
            foreach (var comp in comps) comp.CompPostPostRemoved();
        }

        public override void PostTick()
        {
            base.PostTick();
            foreach (var comp in comps) comp.CompPostTick(ref severityInt);
        }

        public override bool ShouldRemove => comps.Any(c => c.CompShouldRemove) || base.ShouldRemove;

        public override void ExposeData()
        {
            base.ExposeData();
            if (Scribe.mode == LoadSaveMode.LoadingVars) PostMake();
            foreach (var comp in comps) comp.CompExposeData();
        }
    }

    public partial class HediffCompProperties
    {
        public Type compClass = typeof(HediffComp);
    }

    public partial class HediffComp
    {
        public HediffWithComps parent;
        public HediffCompProperties props;

        public Pawn Pawn => parent.pawn;
        public virtual bool CompShouldRemove => false;
        public virtual void CompPostMake() { }
        public virtual void CompPostPostAdd(DamageInfo? dinfo) { }
        public virtual void CompPostPostRemoved() { }
        public virtual void CompPostTick(ref float severityAdjustment) { }
        public virtual void CompExposeData() { }
    }

    public static partial class HediffUtility
    {
        public static T TryGetComp<T>(this Hediff hd) where T : HediffComp => (hd as HediffWithComps)?.comps.OfType<T>().FirstOrDefault();
    }

    public static partial class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn, BodyPartRecord partRecord = null)
        {
            var hediff = (Hediff)Activator.CreateInstance(def.hediffClass);
            hediff.def = def;
            hediff.pawn = pawn;
            hediff.loadID = Hediff.NextID();
            hediff.Part = partRecord;
            hediff.severityInt = def.initialSeverity;
            hediff.PostMake();
            return hediff;
        }
    }

    public partial class BodyPartRecord
    {
        public BodyPartDef def;
        public BodyPartRecord parent;
    }

    public partial class DamageWorker
    {
        public partial class DamageResult { }
    }
}
