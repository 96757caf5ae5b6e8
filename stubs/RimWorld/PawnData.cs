// Stand-in for the game's pawn data (skills, needs, genes, relations, gear, style, story, ideology): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class Pawn
    {
        public Pawn_SkillTracker skills;
        public Pawn_NeedsTracker needs;
        public Pawn_GeneTracker genes;
        public Pawn_RelationsTracker relations;
        public Pawn_ApparelTracker apparel;
        public Pawn_EquipmentTracker equipment;
        public Pawn_StyleTracker style;
        public Pawn_MechanitorTracker mechanitor;
        public Pawn_AgeTracker ageTracker;
        public Pawn_GuestTracker guest;
        public Pawn_TrainingTracker training;
        public Pawn_PlayerSettings playerSettings;
        public Pawn_RecordsTracker records;
        public bool IsPrisoner => guest != null && guest.guestStatusInt == GuestStatus.Prisoner;
        public bool IsSlave => guest != null && guest.guestStatusInt == GuestStatus.Slave;
    }

    public partial struct AcceptanceReport
    {
        public bool Accepted;
        public string Reason;
        public static implicit operator AcceptanceReport(bool value) => new AcceptanceReport { Accepted = value };
        public static implicit operator AcceptanceReport(string reason) => new AcceptanceReport { Reason = reason };
    }

    public enum ThingCategory { None, Pawn, Item, Building, Plant, Projectile, Filth, Gas, Attachment, Mote, Ethereal }

    public partial class ThingDef
    {
        public ThingCategory category;
        public BuildingProperties building;
        public List<VerbProperties> verbs;
        public bool IsMeleeWeapon => category == ThingCategory.Item && tools != null && tools.Count > 0 && (verbs == null || verbs.Count == 0);
        public T GetCompProperties<T>() where T : CompProperties => comps.OfType<T>().FirstOrDefault();
    }

    public partial class GeneDef
    {
        public Type geneClass = typeof(Gene);
    }

    public partial class Gene : IExposable
    {
        public GeneDef def;
        public Pawn pawn;
        public virtual void ExposeData() => Scribe_Defs.Look(ref def, "def");
    }

    public partial class Pawn_GeneTracker : IExposable
    {
        public Pawn pawn;
        private List<Gene> endogenes = new List<Gene>(), xenogenes = new List<Gene>();

        public Pawn_GeneTracker(Pawn pawn) { this.pawn = pawn; }

        public Gene GetGene(GeneDef geneDef) => endogenes.Concat(xenogenes).FirstOrDefault(g => g.def == geneDef);
        public bool HasGene(GeneDef geneDef) => GetGene(geneDef) != null;

        public Gene AddGene(GeneDef geneDef, bool xenogene)
        {
            var gene = GeneMaker.MakeGene(geneDef, pawn);
            (xenogene ? xenogenes : endogenes).Add(gene);
            return gene;
        }

        public void ExposeData()
        {
            Scribe_Collections.Look(ref endogenes, "endogenes", LookMode.Deep);
            Scribe_Collections.Look(ref xenogenes, "xenogenes", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.LoadingVars) foreach (var g in endogenes.Concat(xenogenes)) g.pawn = pawn;
        }
    }

    public partial class Pawn_EquipmentTracker : IExposable
    {
        public Pawn pawn;
        private List<ThingWithComps> equipment = new List<ThingWithComps>();

        public Pawn_EquipmentTracker(Pawn pawn) { this.pawn = pawn; }

        public ThingWithComps Primary => equipment.FirstOrDefault();
        /// <summary>
        /// Appends without the game's check for an existing primary weapon, so Primary here is just
        /// the first item added.
        /// </summary>
        public void AddEquipment(ThingWithComps newEq)
        {
            newEq.holdingOwner = this;
            equipment.Add(newEq);
        }
        public void ExposeData() => Scribe_Collections.Look(ref equipment, "equipment", LookMode.Deep);
    }

    public partial class ResearchProjectDef : Def { }
}

namespace RimWorld
{
    using Verse;

    public static partial class PawnComponentsUtility
    {
        /// <summary>
        /// Creates far fewer trackers than the game and never a mechanitor tracker, though
        /// ExposeComponents still saves and loads one.
        /// </summary>
        public static void CreateInitialComponents(Pawn pawn)
        {
            pawn.needs ??= new Pawn_NeedsTracker(pawn);
            pawn.relations ??= new Pawn_RelationsTracker(pawn);
            pawn.ageTracker ??= new Pawn_AgeTracker(pawn);
            pawn.guest ??= new Pawn_GuestTracker(pawn);
            pawn.records ??= new Pawn_RecordsTracker(pawn);
            pawn.playerSettings ??= new Pawn_PlayerSettings(pawn);
            if (!pawn.RaceProps.Humanlike) pawn.training ??= new Pawn_TrainingTracker(pawn);
            if (!pawn.RaceProps.Humanlike) return;
            pawn.skills ??= new Pawn_SkillTracker(pawn);
            pawn.genes ??= new Pawn_GeneTracker(pawn);
            pawn.apparel ??= new Pawn_ApparelTracker(pawn);
            pawn.equipment ??= new Pawn_EquipmentTracker(pawn);
            pawn.style ??= new Pawn_StyleTracker(pawn);
        }

        public static void ExposeComponents(Pawn pawn)
        {
            Scribe_Deep.Look(ref pawn.needs, "needs", pawn);
            Scribe_Deep.Look(ref pawn.relations, "relations", pawn);
            Scribe_Deep.Look(ref pawn.ageTracker, "ageTracker", pawn);
            Scribe_Deep.Look(ref pawn.guest, "guest", pawn);
            Scribe_Deep.Look(ref pawn.records, "records", pawn);
            Scribe_Deep.Look(ref pawn.playerSettings, "playerSettings", pawn);
            Scribe_Deep.Look(ref pawn.training, "training", pawn);
            Scribe_Deep.Look(ref pawn.skills, "skills", pawn);
            Scribe_Deep.Look(ref pawn.genes, "genes", pawn);
            Scribe_Deep.Look(ref pawn.apparel, "apparel", pawn);
            Scribe_Deep.Look(ref pawn.equipment, "equipment", pawn);
            Scribe_Deep.Look(ref pawn.style, "style", pawn);
            Scribe_Deep.Look(ref pawn.mechanitor, "mechanitor", pawn);
        }
    }

    public partial class BuildingProperties
    {
        public bool isNaturalRock;
    }

    public partial class SkillDef : Def { }

    [DefOf]
    public static partial class SkillDefOf
    {
        public static SkillDef Melee;
    }

    public partial class SkillRecord : IExposable
    {
        private const float XpPerLevel = 1000f;
        public Pawn pawn;
        public SkillDef def;
        public int levelInt;
        public float xpSinceLastLevel;

        public SkillRecord(Pawn pawn) { this.pawn = pawn; }
        public SkillRecord(Pawn pawn, SkillDef def) { this.pawn = pawn; this.def = def; }

        public int Level
        {
            get => levelInt;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => levelInt = Math.Max(0, Math.Min(20, value));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Learn(float xp, bool direct = false)
        {
            xpSinceLastLevel += xp;
            while (xpSinceLastLevel >= XpPerLevel && levelInt < 20) { xpSinceLastLevel -= XpPerLevel; levelInt++; }
            while (xpSinceLastLevel < 0f && levelInt > 0) { xpSinceLastLevel += XpPerLevel; levelInt--; }
            xpSinceLastLevel = Mathf.Max(0f, xpSinceLastLevel);
        }

        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref levelInt, "level");
            Scribe_Values.Look(ref xpSinceLastLevel, "xpSinceLastLevel");
        }
    }

    public partial class Pawn_SkillTracker : IExposable
    {
        public Pawn pawn;
        public List<SkillRecord> skills;

        public Pawn_SkillTracker(Pawn pawn)
        {
            this.pawn = pawn;
            skills = DefDatabase<SkillDef>.AllDefs.Select(d => new SkillRecord(pawn, d)).ToList();
        }

        public SkillRecord GetSkill(SkillDef skillDef) => skills.FirstOrDefault(s => s.def == skillDef);
        public void ExposeData() => Scribe_Collections.Look(ref skills, "skills", LookMode.Deep, pawn);
    }

    public partial class Need : IExposable
    {
        public Pawn pawn;
        protected float curLevelInt = 0.5f;
        public Need(Pawn pawn) { this.pawn = pawn; }
        public virtual float CurLevel { get => curLevelInt; set => curLevelInt = Mathf.Clamp(value, 0f, 1f); }
        public virtual void ExposeData() => Scribe_Values.Look(ref curLevelInt, "curLevel");
    }

    public partial class Need_Food : Need { public Need_Food(Pawn pawn) : base(pawn) { } }
    public partial class Need_Rest : Need { public Need_Rest(Pawn pawn) : base(pawn) { } }
    public partial class Need_Mood : Need
    {
        public ThoughtHandler thoughts;
        public Need_Mood(Pawn pawn) : base(pawn) { thoughts = new ThoughtHandler(pawn); }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref thoughts.memories.Memories, "memories", LookMode.Deep);
        }
    }
    public partial class Need_Suppression : Need { public Need_Suppression(Pawn pawn) : base(pawn) { } }

    public partial class Pawn_NeedsTracker : IExposable
    {
        public Pawn pawn;
        public Need_Food food;
        public Need_Rest rest;
        public Need_Mood mood;
        public Need_MechEnergy energy;
        private List<Need> needs = new List<Need>();

        public Pawn_NeedsTracker(Pawn pawn)
        {
            this.pawn = pawn;
            needs.Add(food = new Need_Food(pawn));
            needs.Add(rest = new Need_Rest(pawn));
            if (pawn.RaceProps.Humanlike) needs.Add(mood = new Need_Mood(pawn));
            if (pawn.RaceProps.IsMechanoid) needs.Add(energy = new Need_MechEnergy(pawn));
        }

        public T TryGetNeed<T>() where T : Need => needs.OfType<T>().FirstOrDefault();

        // Slaves have a suppression need, others none.
        public void AddOrRemoveNeedsAsAppropriate()
        {
            // Only the suppression need is added or removed here, while the game re-checks every
            // need the pawn should have.
            needs.RemoveAll(n => n is Need_Suppression && !pawn.IsSlave);
            if (pawn.IsSlave && TryGetNeed<Need_Suppression>() == null) needs.Add(new Need_Suppression(pawn));
        }

        public void ExposeData()
        {
            Scribe_Collections.Look(ref needs, "needs", LookMode.Deep, pawn);
            food = TryGetNeed<Need_Food>();
            rest = TryGetNeed<Need_Rest>();
            mood = TryGetNeed<Need_Mood>();
            energy = TryGetNeed<Need_MechEnergy>();
        }
    }

    public static partial class GeneMaker
    {
        public static Gene MakeGene(GeneDef def, Pawn pawn)
        {
            var gene = (Gene)Activator.CreateInstance(def.geneClass);
            gene.def = def;
            gene.pawn = pawn;
            return gene;
        }
    }

    public partial class PawnRelationDef : Def { }

    [DefOf]
    public static partial class PawnRelationDefOf
    {
        public static PawnRelationDef Overseer;
    }

    public partial class DirectPawnRelation : IExposable
    {
        public PawnRelationDef def;
        public Pawn otherPawn;
        public DirectPawnRelation() { }
        public DirectPawnRelation(PawnRelationDef def, Pawn otherPawn) { this.def = def; this.otherPawn = otherPawn; }

        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_References.Look(ref otherPawn, "otherPawn");
        }
    }

    public partial class Pawn_RelationsTracker : IExposable
    {
        public Pawn pawn;
        public List<DirectPawnRelation> directRelations = new List<DirectPawnRelation>();

        public Pawn_RelationsTracker(Pawn pawn) { this.pawn = pawn; }

        public void AddDirectRelation(PawnRelationDef def, Pawn otherPawn) => directRelations.Add(new DirectPawnRelation(def, otherPawn));
        public void RemoveDirectRelation(PawnRelationDef def, Pawn otherPawn) => directRelations.RemoveAll(r => r.def == def && r.otherPawn == otherPawn);
        public void ExposeData() => Scribe_Collections.Look(ref directRelations, "directRelations", LookMode.Deep);
    }

    public static partial class MechanitorUtility
    {
        public static bool IsMechanitor(this Pawn pawn) => pawn.mechanitor != null;

        public static Pawn GetOverseer(this Pawn mech) => mech.MapHeld?.listerThings.AllThings.OfType<Pawn>()
            .FirstOrDefault(p => p.relations != null && p.relations.directRelations.Any(r => r.def == PawnRelationDefOf.Overseer && r.otherPawn == mech));
    }

    public partial class Pawn_MechanitorTracker : IExposable
    {
        public Pawn pawn;
        public Pawn_MechanitorTracker(Pawn pawn) { this.pawn = pawn; }
        public void ExposeData() { }
    }

    public partial class CompOverseerSubject : ThingComp { }

    public enum GuestStatus { Guest, Prisoner, Slave }

    public partial class Pawn_GuestTracker : IExposable
    {
        public Pawn pawn;
        public GuestStatus guestStatusInt;
        public float will;
        public Pawn_GuestTracker(Pawn pawn) { this.pawn = pawn; }

        public void ExposeData()
        {
            Scribe_Values.Look(ref guestStatusInt, "guestStatus");
            Scribe_Values.Look(ref will, "will");
        }
    }

    public partial class Pawn_AgeTracker : IExposable
    {
        public Pawn pawn;
        /// <summary>
        /// Every pawn starts 20 years old, at 3,600,000 ticks a year as in the game, instead of
        /// getting an age set during generation.
        /// </summary>
        public long ageBiologicalTicksInt = 20 * 3600000L;
        public Pawn_AgeTracker(Pawn pawn) { this.pawn = pawn; }
        public float AgeBiologicalYearsFloat => ageBiologicalTicksInt / 3600000f;
        public void ExposeData() => Scribe_Values.Look(ref ageBiologicalTicksInt, "ageBiologicalTicks");
    }

    public partial class TrainableDef : Def
    {
        public List<TrainableDef> prerequisites;
    }

    public partial class Pawn_TrainingTracker : IExposable
    {
        public Pawn pawn;
        public List<TrainableDef> wanted = new List<TrainableDef>(), learned = new List<TrainableDef>();
        public Pawn_TrainingTracker(Pawn pawn) { this.pawn = pawn; }

        /// <summary>
        /// Checks only prerequisites and always sets visible, while the game also checks whether
        /// the pawn's race can learn the trainable.
        /// </summary>
        public AcceptanceReport CanAssignToTrain(TrainableDef td, out bool visible)
        {
            visible = true;
            return td.prerequisites == null || td.prerequisites.All(learned.Contains);
        }

        public void SetWantedRecursive(TrainableDef td, bool checkOn)
        {
            if (checkOn && !wanted.Contains(td)) wanted.Add(td);
            if (!checkOn) wanted.Remove(td);
            if (checkOn && td.prerequisites != null) foreach (var p in td.prerequisites) SetWantedRecursive(p, true);
        }

        /// <summary>
        /// Marks the trainable learned at once and ignores trainer and complete, while the game
        /// advances training step by step.
        /// </summary>
        public void Train(TrainableDef td, Pawn trainer, bool complete = false)
        {
            if (!learned.Contains(td)) learned.Add(td);
        }

        public void ExposeData()
        {
            Scribe_Collections.Look(ref wanted, "wanted", LookMode.Def);
            Scribe_Collections.Look(ref learned, "learned", LookMode.Def);
        }
    }

    public partial class Pawn_PlayerSettings : IExposable
    {
        public Pawn pawn;
        public bool followDrafted;
        public Pawn_PlayerSettings(Pawn pawn) { this.pawn = pawn; }
        public void ExposeData() => Scribe_Values.Look(ref followDrafted, "followDrafted");
    }

    public partial class RecordDef : Def { }

    [DefOf]
    public static partial class RecordDefOf
    {
        public static RecordDef TimesOnFire;
    }

    public partial class Pawn_RecordsTracker : IExposable
    {
        public Pawn pawn;
        public Dictionary<RecordDef, float> records = new Dictionary<RecordDef, float>();
        public Pawn_RecordsTracker(Pawn pawn) { this.pawn = pawn; }
        public void Increment(RecordDef def) => records[def] = (records.TryGetValue(def, out var v) ? v : 0f) + 1f;
        public void ExposeData() => Scribe_Collections.Look(ref records, "records", LookMode.Def, LookMode.Value);
    }

    public partial class Thought_Memory : IExposable
    {
        public ThoughtDef def;
        public Pawn otherPawn;

        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_References.Look(ref otherPawn, "otherPawn");
        }
    }

    public partial class MemoryThoughtHandler
    {
        public Pawn pawn;
        public List<Thought_Memory> Memories = new List<Thought_Memory>();
        public MemoryThoughtHandler(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Ignores sourcePrecept and appends every memory, with none of the game's stacking limits
        /// or merging into existing memories.
        /// </summary>
        public void TryGainMemory(ThoughtDef def, Pawn otherPawn = null, Precept sourcePrecept = null) => TryGainMemory(new Thought_Memory { def = def }, otherPawn);
        public void TryGainMemory(Thought_Memory newThought, Pawn otherPawn = null)
        {
            if (otherPawn != null) newThought.otherPawn = otherPawn;
            Memories.Add(newThought);
        }
    }

    public partial class ThoughtHandler
    {
        public Pawn pawn;
        public MemoryThoughtHandler memories;
        public ThoughtHandler(Pawn pawn) { this.pawn = pawn; memories = new MemoryThoughtHandler(pawn); }
    }

    public partial class Apparel : ThingWithComps { }

    public partial class Pawn_ApparelTracker : IExposable
    {
        public Pawn pawn;
        private List<Apparel> wornApparel = new List<Apparel>();

        public Pawn_ApparelTracker(Pawn pawn) { this.pawn = pawn; }

        public List<Apparel> WornApparel => wornApparel;
        public void ExposeData() => Scribe_Collections.Look(ref wornApparel, "wornApparel", LookMode.Deep);
    }

    public partial class Pawn_StyleTracker : IExposable
    {
        public Pawn pawn;
        public TattooDef faceTattoo;

        public Pawn_StyleTracker(Pawn pawn) { this.pawn = pawn; }

        public TattooDef FaceTattoo { get => faceTattoo; set => faceTattoo = value; }
        public void Notify_StyleItemChanged() => pawn.Drawer.renderer.graphics.ResolveAllGraphics();
        public void ExposeData() => Scribe_Defs.Look(ref faceTattoo, "faceTattoo");
    }

    public partial class Precept { }
    public partial class Precept_Role : Precept { }

    public abstract partial class RoleRequirement
    {
        public abstract string GetLabel(Precept_Role role);
        public abstract bool Met(Pawn p, Precept_Role role);
    }
}
