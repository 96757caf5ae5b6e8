/*
 * Tenseigan surgery built on the Byakugan one: it requires the Byakugan gene, and on apply it
 * raises canImplant so that the base installs the real part rather than just restoring it.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class Recipe_InstallTenseigan : Recipe_InstallByakugan
    {
        public override AcceptanceReport AvailableReport(Thing thing, BodyPartRecord part = null)
        {

            if (thing is Pawn pawn)
            {
                // Checked before the base, so a pawn without the gene gets this reason first; a
                // gene carrier can still be refused by the base's Byakugan hediff check.
                if (!pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene))
                {
                    return "WN.RequiresByakuganGene".Translate();
                }
            }
            return base.AvailableReport(thing, part);
        }

        public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
        {
            this.canImplant = true;
            base.ApplyOnPawn(pawn, part, billDoer, ingredients, bill);
            // Lowered right after the call so the flag does not stay set on this worker for later
            // surgeries.
            this.canImplant = false;
        }
    }
}
