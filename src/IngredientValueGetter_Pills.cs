/*
 * Values and describes ingredients for pill recipes. Food counts by nutrition, stuff by volume per
 * unit, and anything else as 1 per item. The bill text follows the same split.
 */
using System.Linq;
using Verse;
using RimWorld;

namespace NarutoMod
{
    public class IngredientValueGetter_Pills : IngredientValueGetter
    {
        public override float ValuePerUnitOf(ThingDef t)
        {
            if (t.IsNutritionGivingIngestible)
            {
                return t.GetStatValueAbstract(StatDefOf.Nutrition);
            }
            if (t.IsStuff)
            {
                return t.VolumePerUnit;
            }
            return 1f;
        }

        public override string BillRequirementsDescription(RecipeDef r, IngredientCount ing)
        {
            if (ing.filter.AllowedThingDefs.Any((ThingDef x) => x.IsNutritionGivingIngestible))
            {
                // When any allowed ingredient gives nutrition, the count is shown as nutrition,
                // not as items.
                return ing.GetBaseCount() + "x " + "BillNutrition".Translate() + " (" + ing.filter.Summary + ")";
            }
            // Small-volume ingredients that the recipe does not already premultiply are shown at
            // ten times the base count. For example, a base of 0.5 is shown as "5x".
            if (ing.filter.AllowedThingDefs.Any((ThingDef td) => td.smallVolume) && !ing.filter.AllowedThingDefs.Any((ThingDef td) => td.smallVolume && !r.GetPremultipliedSmallIngredients().Contains(td)))
            {
                return ing.GetBaseCount() * 10f + "x " + ing.filter.Summary;
            }
            return ing.GetBaseCount() + "x " + ing.filter.Summary;
        }

        public override string ExtraDescriptionLine(RecipeDef r)
        {
            // The extra "may vary" line, with 10 as its figure, appears when any ingredient allows
            // such a small-volume item.
            if (r.ingredients.Any((IngredientCount ing) => ing.filter.AllowedThingDefs.Any((ThingDef td) => td.smallVolume && !r.GetPremultipliedSmallIngredients().Contains(td))))
            {
                return "BillRequiresMayVary".Translate(10.ToStringCached());
            }
            return null;
        }
    }
}
