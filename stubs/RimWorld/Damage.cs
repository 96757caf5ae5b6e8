// Stand-in for the game's damage, injuries, body parts, death and corpses: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class DamageDef
    {
        public Type workerClass = typeof(DamageWorker);
        public HediffDef hediff;
        public DamageArmorCategoryDef armorCategory;
        private DamageWorker workerInt;
        public DamageWorker Worker => workerInt ??= MakeWorker();

        private DamageWorker MakeWorker()
        {
            var w = (DamageWorker)Activator.CreateInstance(workerClass);
            w.def = this;
            return w;
        }
    }

    public partial struct DamageInfo
    {
        public enum SourceCategory { ThingOrUnknown, Collapse }
        public DamageDef Def;
        public float Amount;
        public float ArmorPenetrationInt;
        public Thing Instigator;
        public BodyPartRecord HitPart;
        public ThingDef Weapon;
        public bool IgnoreArmor, AllowDamagePropagation;
        public BodyPartHeight Height;
        public BodyPartDepth Depth;

        public DamageInfo(DamageDef def, float amount, float armorPenetration = 0f, float angle = -1f, Thing instigator = null, BodyPartRecord hitPart = null, ThingDef weapon = null)
            : this(def, amount, armorPenetration, angle, instigator, hitPart, weapon, SourceCategory.ThingOrUnknown) { }

        /// <summary>
        /// The angle, source category, intended target, guilt and filth arguments are dropped in
        /// this stub, while the game's DamageInfo keeps them.
        /// </summary>
        public DamageInfo(DamageDef def, float amount, float armorPenetration, float angle, Thing instigator, BodyPartRecord hitPart, ThingDef weapon, SourceCategory category, Thing intendedTarget = null, bool instigatorGuilty = true, bool spawnFilth = true)
        {
            Def = def;
            Amount = amount;
            ArmorPenetrationInt = armorPenetration;
            Instigator = instigator;
            HitPart = hitPart;
            Weapon = weapon;
            AllowDamagePropagation = true;
        }

        public void SetAmount(float newAmount) => Amount = newAmount;
        public void SetIgnoreArmor(bool ignoreArmor) => IgnoreArmor = ignoreArmor;
        public void SetAllowDamagePropagation(bool val) => AllowDamagePropagation = val;
        public void SetBodyRegion(BodyPartHeight height = BodyPartHeight.Undefined, BodyPartDepth depth = BodyPartDepth.Undefined)
        {
            Height = height;
            Depth = depth;
        }
    }

    public partial class DamageWorker
    {
        public partial class DamageResult
        {
            public float totalDamageDealt;
            public BodyPartRecord LastHitPart;
            public LogEntry_DamageResult log;
            public void AssociateWithLog(LogEntry_DamageResult log) => this.log = log;
        }

        /// <summary>
        /// This stub's base worker injures pawns itself. Each hit adds one injury whose severity is
        /// the amount, and no armour is taken off. A null or missing part is replaced by a uniform
        /// pick. The game instead leaves injuries to a subclass that weighs armour, and it picks
        /// parts by coverage.
        /// </summary>
        public virtual DamageResult Apply(DamageInfo dinfo, Thing victim)
        {
            var result = new DamageResult();
            if (victim is Pawn pawn)
            {
                if (pawn.Dead || dinfo.Def.hediff == null || dinfo.Amount <= 0f) return result;
                var set = pawn.health.hediffSet;
                var part = dinfo.HitPart;
                if (part == null || set.PartIsMissing(part))
                {
                    var parts = set.GetNotMissingParts(dinfo.Height, dinfo.Depth).ToList();
                    part = parts.Count > 0 ? parts.RandomElement() : null;
                }
                var injury = HediffMaker.MakeHediff(dinfo.Def.hediff, pawn, part);
                injury.Severity = dinfo.Amount;
                pawn.health.AddHediff(injury, part, dinfo, result);
                result.totalDamageDealt = dinfo.Amount;
                result.LastHitPart = part;
                var onPart = set.hediffs.OfType<Hediff_Injury>().Where(h => h.Part == part).ToList();
                // A part is lost once its injuries sum to its def's hit points. These are unscaled
                // here, while the game scales part health by the pawn's health scale.
                if (onPart.Sum(h => h.Severity) < (part != null ? part.def.hitPoints : pawn.MaxHitPoints)) return result;
                if (part == null || part.parent == null) pawn.Kill(dinfo, injury);
                else
                {
                    foreach (var h in onPart) pawn.health.RemoveHediff(h);
                    pawn.health.AddHediff(HediffDefOf.MissingBodyPart, part, dinfo, result);
                }
                return result;
            }
            int amount = Mathf.RoundToInt(dinfo.Amount);
            victim.HitPoints -= amount;
            result.totalDamageDealt = amount;
            if (victim.HitPoints <= 0)
            {
                victim.HitPoints = 0;
                victim.Kill(dinfo);
            }
            return result;
        }
    }

    public partial class LogEntry { }
    public partial class LogEntry_DamageResult : LogEntry { }

    public partial class BattleLogEntry_DamageTaken : LogEntry_DamageResult
    {
        public Pawn recipientPawn, initiatorPawn;
        public RulePackDef ruleDef;
        public BattleLogEntry_DamageTaken(Pawn recipient, RulePackDef ruleDef, Pawn initiator = null)
        {
            recipientPawn = recipient;
            this.ruleDef = ruleDef;
            initiatorPawn = initiator;
        }
    }

    public partial class BattleLog
    {
        public List<LogEntry> RawEntries = new List<LogEntry>();
        public void Add(LogEntry entry) => RawEntries.Add(entry);
    }

    public partial class Game
    {
        public BattleLog battleLog = new BattleLog();
    }

    public static partial class Find
    {
        public static BattleLog BattleLog => Current.Game.battleLog;
    }

    public partial class RulePackDef : Def { }

    public partial class Thing
    {
        public int MaxHitPoints => Mathf.RoundToInt(this.GetStatValue(StatDefOf.MaxHitPoints));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DamageWorker.DamageResult TakeDamage(DamageInfo dinfo)
        {
            if (Destroyed || dinfo.Amount <= 0f) return new DamageWorker.DamageResult();
            PreApplyDamage(ref dinfo, out bool absorbed);
            if (absorbed) return new DamageWorker.DamageResult();
            var result = dinfo.Def.Worker.Apply(dinfo, this);
            PostApplyDamage(dinfo, result.totalDamageDealt);
            return result;
        }

        public virtual void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed) => absorbed = false;
        public virtual void PostApplyDamage(DamageInfo dinfo, float totalDamageDealt) { }
        public virtual void Kill(DamageInfo? dinfo = null, Hediff exactCulprit = null) => Destroy(DestroyMode.KillFinalize);
    }

    public partial class Pawn
    {
        internal Corpse corpseInt;
        public Corpse Corpse => corpseInt;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed) => absorbed = false;

        public override void PostApplyDamage(DamageInfo dinfo, float totalDamageDealt)
        {
            foreach (var h in health.hediffSet.hediffs.ToList()) h.Notify_PawnPostApplyDamage(dinfo, totalDamageDealt);
            if (!Destroyed) health.CheckForStateChange(dinfo, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Kill(DamageInfo? dinfo = null, Hediff exactCulprit = null)
        {
            if (Dead) return;
            var map = Map;
            var pos = Position;
            health.SetDead();
            foreach (var c in AllComps.ToList()) c.Notify_Killed(map, dinfo);
            if (map == null) return;
            DropAndForbidEverything();
            PawnDiedOrDownedThoughtsUtility.TryGiveThoughts(this, dinfo, PawnDiedOrDownedThoughtsKind.Died);
            DeSpawn(DestroyMode.KillFinalize);
            var name = "Corpse_" + def.defName;
            var corpseDef = DefDatabase<ThingDef>.GetNamedSilentFail(name);
            if (corpseDef == null) DefDatabase<ThingDef>.Add(corpseDef = new ThingDef { defName = name, label = def.label + " corpse", thingClass = typeof(Corpse) });
            var corpse = (Corpse)ThingMaker.MakeThing(corpseDef);
            corpse.InnerPawn = this;
            GenSpawn.Spawn(corpse, pos, map);
        }
    }

    public partial class Corpse : ThingWithComps
    {
        private Pawn innerPawn;
        /// <summary>
        /// This stub tracks a pawn's corpse through this back-reference. In the game the corpse
        /// holds the pawn in a container, and the pawn finds its corpse through its holder.
        /// </summary>
        public Pawn InnerPawn { get => innerPawn; set { innerPawn = value; if (value != null) value.corpseInt = this; } }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Deep.Look(ref innerPawn, "innerPawn");
            if (Scribe.mode == LoadSaveMode.LoadingVars) InnerPawn = innerPawn;
        }
    }

    public partial class Hediff
    {
        public virtual HediffStage CurStage => def.stages?.LastOrDefault(s => s.minSeverity <= Severity);
        public virtual void Notify_PawnPostApplyDamage(DamageInfo dinfo, float totalDamageDealt) { }
    }

    public partial class HediffDef
    {
        public List<HediffStage> stages;
    }

    public partial class HediffStage
    {
        public float minSeverity;
        public float partEfficiencyOffset;
    }

    public partial class Hediff_Injury : HediffWithComps { public override bool TryMergeWith(Hediff other) => false; }
    public partial class Hediff_MissingPart : HediffWithComps { }

    public partial class HediffCompProperties_Disappears : HediffCompProperties
    {
        public IntRange disappearsAfterTicks;
        public HediffCompProperties_Disappears() { compClass = typeof(HediffComp_Disappears); }
    }

    public partial class HediffComp_Disappears : HediffComp
    {
        public int ticksToDisappear;
        public HediffCompProperties_Disappears Props => (HediffCompProperties_Disappears)props;
        public override bool CompShouldRemove => ticksToDisappear <= 0;
        public override void CompPostMake() => ticksToDisappear = Props.disappearsAfterTicks.RandomInRange;
        public override void CompPostTick(ref float severityAdjustment) => ticksToDisappear--;
        public override void CompExposeData() => Scribe_Values.Look(ref ticksToDisappear, "ticksToDisappear");
    }

    public enum BodyPartHeight { Undefined, Bottom, Middle, Top }
    public enum BodyPartDepth { Undefined, Inside, Outside }

    public partial class BodyPartDef
    {
        public int hitPoints = 10;
        public List<BodyPartTagDef> tags = new List<BodyPartTagDef>();
    }

    public partial class BodyPartTagDef : Def { }

    public partial class BodyPartRecord
    {
        public BodyDef body;
        public List<BodyPartRecord> parts = new List<BodyPartRecord>();
        public BodyPartHeight height;
        public BodyPartDepth depth;
        public string woundAnchorTag;
    }

    public partial class BodyDef : Def
    {
        public BodyPartRecord corePart;
        private List<BodyPartRecord> allParts;

        public List<BodyPartRecord> AllParts
        {
            get
            {
                if (allParts != null) return allParts;
                allParts = new List<BodyPartRecord>();
                void Add(BodyPartRecord p, BodyPartRecord parent)
                {
                    p.body = this;
                    p.parent = parent;
                    allParts.Add(p);
                    foreach (var c in p.parts) Add(c, p);
                }
                if (corePart != null) Add(corePart, null);
                return allParts;
            }
        }

        public IEnumerable<BodyPartRecord> GetPartsWithDef(BodyPartDef def) => AllParts.Where(p => p.def == def);
    }

    public partial class HediffSet
    {
        public bool PartIsMissing(BodyPartRecord part)
        {
            for (var p = part; p != null; p = p.parent)
            {
                if (hediffs.Any(h => h is Hediff_MissingPart && h.Part == p)) return true;
            }
            return false;
        }

        public IEnumerable<BodyPartRecord> GetNotMissingParts(BodyPartHeight height = BodyPartHeight.Undefined, BodyPartDepth depth = BodyPartDepth.Undefined, BodyPartTagDef tag = null, BodyPartRecord partParent = null) =>
            (pawn.RaceProps.body?.AllParts ?? new List<BodyPartRecord>()).Where(p => !PartIsMissing(p)
                && (height == BodyPartHeight.Undefined || p.height == height) && (depth == BodyPartDepth.Undefined || p.depth == depth)
                && (tag == null || p.def.tags.Contains(tag)) && (partParent == null || p.parent == partParent));
    }

    public partial class RaceProperties
    {
        public BodyDef body;
        public FleshTypeDef fleshType;
        public ThingDef bloodDef;
        public FleshTypeDef FleshType => fleshType;
        public ThingDef BloodDef => bloodDef;
        public bool IsMechanoid => fleshType != null && fleshType == FleshTypeDefOf.Mechanoid;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class FleshTypeDef : Def { }
    public partial class Hediff_AddedPart : HediffWithComps { }

    [DefOf]
    public static partial class DamageDefOf
    {
        public static DamageDef Blunt, Cut, Burn, Stun, EMP, Extinguish;
    }

    [DefOf]
    public static partial class RulePackDefOf
    {
        public static RulePackDef DamageEvent_Fire;
    }

    [DefOf]
    public static partial class HediffDefOf
    {
        public static HediffDef MissingBodyPart, CatatonicBreakdown;
    }

    [DefOf]
    public static partial class BodyPartDefOf
    {
        public static BodyPartDef Torso, Heart, Lung, Liver, Eye;
    }

    [DefOf]
    public static partial class FleshTypeDefOf
    {
        public static FleshTypeDef Mechanoid;
    }
}
