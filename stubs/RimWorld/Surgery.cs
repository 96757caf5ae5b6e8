// Stand-in for the game's recipes and their products, bills, surgery, ingestion and ingredient values: not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class RecipeDef
    {
        public Type workerClass = typeof(RecipeWorker);
        public Type ingredientValueGetterClass;
        public HediffDef addsHediff;
        public List<IngredientCount> ingredients = new List<IngredientCount>();
        public List<ThingDefCountClass> products = new List<ThingDefCountClass>();
        public float surgerySuccessChanceFactor = 1f;
        private RecipeWorker workerInt;
        private IngredientValueGetter ingredientValueGetterInt;

        public RecipeWorker Worker => workerInt ??= MakeWorker();
        public IngredientValueGetter IngredientValueGetter => ingredientValueGetterInt ??= (IngredientValueGetter)Activator.CreateInstance(ingredientValueGetterClass);

        private RecipeWorker MakeWorker()
        {
            var worker = (RecipeWorker)Activator.CreateInstance(workerClass);
            worker.recipe = this;
            return worker;
        }

        // Small-volume things that an ingredient names alone: their count is already given in units.
        public List<ThingDef> GetPremultipliedSmallIngredients() =>
            ingredients.Select(i => i.filter.AllowedThingDefs.ToList()).Where(l => l.Count == 1 && l[0].smallVolume).Select(l => l[0]).Distinct().ToList();
    }

    public partial struct AcceptanceReport
    {
        public static implicit operator AcceptanceReport(TaggedString reason) => new AcceptanceReport { Reason = reason };
    }

    public partial class BodyPartDef
    {
        public ThingDef spawnThingOnRemoved;
    }

    public partial class ThingDef
    {
        public bool smallVolume;
        public IngestibleProperties ingestible;
        public bool IsStuff => stuffProps != null;
        public float VolumePerUnit => smallVolume ? 0.1f : 1f;
        public bool IsNutritionGivingIngestible => ingestible != null && this.GetStatValueAbstract(StatDefOf.Nutrition) > 0f;
    }

    public partial class HediffDef
    {
        public ThingDef spawnThingOnRemoved;
    }

    // One unit eaten: its outcomes act on the eater.
    public partial class Thing
    {
        /// <summary>
        /// This stub always takes one unit and returns 0 whatever nutritionWanted is, unlike the
        /// game, which returns the nutrition that was eaten.
        /// </summary>
        public float Ingested(Pawn ingester, float nutritionWanted)
        {
            foreach (var doer in def.ingestible.outcomeDoers) doer.DoIngestionOutcome(ingester, this, 1);
            if (--stackCount <= 0) Destroy();
            return 0f;
        }
    }

    public static partial class GenRecipe
    {
        /// <summary>
        /// This stub makes plain stacks of the listed products, unlike the game, which also sets
        /// stuff, quality and art from the ingredients.
        /// </summary>
        public static IEnumerable<Thing> MakeRecipeProducts(RecipeDef recipeDef, Pawn worker, List<Thing> ingredients, Thing dominantIngredient, IBillGiver billGiver)
        {
            foreach (var product in recipeDef.products)
            {
                var thing = ThingMaker.MakeThing(product.thingDef);
                thing.stackCount = product.count;
                yield return thing;
            }
        }
    }

    public static partial class GenString
    {
        public static string ToStringCached(this int value) => value.ToString();
    }

    public partial class IngredientCount
    {
        public ThingFilter filter = new ThingFilter();
        public float count = 1f;
        public float GetBaseCount() => count;
    }

    public partial class Pawn_HealthTracker
    {
        // Takes away what is wrong with the part and the parts below it: wounds, a missing part, an added part.
        public void RestorePart(BodyPartRecord part, Hediff diffException = null, bool checkStateChange = true)
        {
            foreach (var h in hediffSet.hediffs.Where(h => h != diffException && h.Part != null && h.Part.IsInGroupOf(part)
                && (h is Hediff_Injury || h is Hediff_MissingPart || h is Hediff_AddedPart)).ToList()) RemoveHediff(h);
        }
    }

    public partial class BodyPartRecord
    {
        public bool IsInGroupOf(BodyPartRecord ancestor)
        {
            for (var p = this; p != null; p = p.parent) if (p == ancestor) return true;
            return false;
        }
    }

    public partial class Pawn
    {
        public Faction HomeFaction => Faction;
    }

    public static partial class PawnGenerator
    {
        /// <summary>
        /// This stub always gives false, unlike the game, which gives true while the pawn is being
        /// generated.
        /// </summary>
        public static bool IsBeingGenerated(Pawn pawn) => false;
    }

    public partial class Game
    {
        public TaleManager taleManager = new TaleManager();
    }

    public static partial class Find
    {
        public static TaleManager TaleManager => Current.Game.taleManager;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class IngestibleProperties
    {
        public List<IngestionOutcomeDoer> outcomeDoers = new List<IngestionOutcomeDoer>();
    }

    public abstract partial class IngestionOutcomeDoer
    {
        public abstract void DoIngestionOutcome(Pawn pawn, Thing ingested, int ingestedCount);
    }

    public partial class IngestionOutcomeDoer_GiveHediff : IngestionOutcomeDoer
    {
        public HediffDef hediffDef;
        public override void DoIngestionOutcome(Pawn pawn, Thing ingested, int ingestedCount) => pawn.health.AddHediff(hediffDef);
    }

    public partial interface IBillGiver { }

    public partial class ThingFilter
    {
        public IEnumerable<ThingDef> AllowedThingDefs => thingDefs;
        public string Summary => string.Join(", ", thingDefs.Select(d => d.label));
    }

    public partial class Bill
    {
        public RecipeDef recipe;
    }

    public partial class RecipeWorker
    {
        public RecipeDef recipe;

        public virtual AcceptanceReport AvailableReport(Thing thing, BodyPartRecord part = null) => true;
        public virtual bool AvailableOnNow(Thing thing, BodyPartRecord part = null) => true;
        public virtual void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill) { }

        // Operating on another faction's member is a violation.
        public virtual bool IsViolationOnPawn(Pawn pawn, BodyPartRecord part, Faction billDoerFaction) =>
            pawn.Faction != null && billDoerFaction != null && pawn.Faction != billDoerFaction;

        public void ReportViolation(Pawn pawn, Pawn billDoer, Faction factionToInform, int goodwillImpact, HistoryEventDef overrideEventDef = null)
        {
            // Only goodwill changes in this stub and overrideEventDef is ignored, unlike the game,
            // which also records a history event.
            if (factionToInform != null && billDoer?.Faction != null) factionToInform.TryAffectGoodwillWith(billDoer.Faction, goodwillImpact);
        }
    }

    public partial class Recipe_Surgery : RecipeWorker
    {
        // The surgery fails unless a roll passes the recipe's success chance.
        public bool CheckSurgeryFail(Pawn surgeon, Pawn patient, List<Thing> ingredients, BodyPartRecord part, Bill bill) =>
            !Rand.Chance(recipe.surgerySuccessChanceFactor);
    }

    // Replaces what the part held with the recipe's hediff.
    public partial class Recipe_InstallArtificialBodyPart : Recipe_Surgery
    {
        public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
        {
            if (billDoer != null)
            {
                if (CheckSurgeryFail(billDoer, pawn, ingredients, part, bill)) return;
                TaleRecorder.RecordTale(TaleDefOf.DidSurgery, billDoer, pawn);
                MedicalRecipesUtility.RestorePartAndSpawnAllPreviousParts(pawn, part, billDoer.Position, billDoer.Map);
            }
            else pawn.health.RestorePart(part);
            pawn.health.AddHediff(recipe.addsHediff, part);
        }
    }

    public static partial class MedicalRecipesUtility
    {
        public static bool IsClean(Pawn pawn, BodyPartRecord part) => !pawn.Dead && !pawn.health.hediffSet.hediffs.Any(h => h.Part == part);

        // The part's own thing comes out unless the part was missing or replaced; an added part gives its own thing.
        public static void RestorePartAndSpawnAllPreviousParts(Pawn pawn, BodyPartRecord part, IntVec3 pos, Map map)
        {
            foreach (var p in pawn.RaceProps.body.AllParts.Where(p => p.IsInGroupOf(part)))
            {
                var added = pawn.health.hediffSet.hediffs.FirstOrDefault(h => h.Part == p && h is Hediff_AddedPart);
                var thing = added != null ? added.def.spawnThingOnRemoved : pawn.health.hediffSet.PartIsMissing(p) ? null : p.def.spawnThingOnRemoved;
                if (thing != null && map != null) GenSpawn.Spawn(thing, pos, map);
            }
            pawn.health.RestorePart(part);
        }
    }

    public partial class TaleDef : Def { }

    [DefOf]
    public static partial class TaleDefOf
    {
        public static TaleDef DidSurgery;
    }

    public partial class TaleManager
    {
        public List<TaleDef> tales = new List<TaleDef>();
    }

    public static partial class TaleRecorder
    {
        /// <summary>
        /// Only the def is stored in this stub and the pawns are ignored, unlike the game, which
        /// makes a tale that names them.
        /// </summary>
        public static void RecordTale(TaleDef def, params object[] args) => Find.TaleManager.tales.Add(def);
    }

    public static partial class ThoughtUtility
    {
        /// <summary>
        /// Only the victim gains a memory in this stub and billDoer is ignored, unlike the game,
        /// which also gives thoughts to other colonists.
        /// </summary>
        public static void GiveThoughtsForPawnOrganHarvested(Pawn victim, Pawn billDoer) =>
            victim.needs?.mood?.thoughts.memories.TryGainMemory(ThoughtDefOf.MyOrganHarvested);
    }

    public static partial class ThoughtDefOf
    {
        public static ThoughtDef MyOrganHarvested;
    }

    [DefOf]
    public static partial class HistoryEventDefOf
    {
        public static HistoryEventDef InstalledProsthetic;
    }

    public static partial class StatDefOf
    {
        public static StatDef Nutrition;
    }

    public abstract partial class IngredientValueGetter
    {
        public abstract float ValuePerUnitOf(ThingDef t);
        public abstract string BillRequirementsDescription(RecipeDef r, IngredientCount ing);
        public virtual string ExtraDescriptionLine(RecipeDef r) => null;
    }
}
