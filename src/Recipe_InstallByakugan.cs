/*
 * Surgery that installs a Byakugan eye part and is refused for any pawn that already carries a
 * Byakugan hediff. For a patient with the Byakugan gene, while canImplant is false, the part is
 * only restored and its previous parts are spawned, with the usual surgery side effects. Every
 * other patient gets the normal install from the base recipe. The pawn's graphics are re-resolved
 * at the end so its look matches the new eyes.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Recipe_InstallByakugan : Recipe_InstallArtificialBodyPart
    {
        /// <summary>
        /// Recipe_InstallTenseigan raises this around its own ApplyOnPawn call so that a gene
        /// carrier gets the real installation instead of a restore.
        /// </summary>
        public bool canImplant = false;
        public override AcceptanceReport AvailableReport(Thing thing, BodyPartRecord part = null)
        {
            if (thing is Pawn pawn)
            {
                List<Hediff> byakuganHediffs;
                // The list of hediffs that were found is not used here.
                if (PawnGraphicSet_ResolveGeneGraphics_Patch.HasByakuganHediff(pawn, out byakuganHediffs))
                {
                    return "WN.AlreadyHasByakugan".Translate();
                }
            }
            return base.AvailableReport(thing, part);
        }
        public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
        {
            if (pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene) && !canImplant)
            {
                // Both values are read before the part is restored, because restoring changes the
                // part's hediffs and with them the clean check.
                bool wasClean = MedicalRecipesUtility.IsClean(pawn, part);
                bool violation = !PawnGenerator.IsBeingGenerated(pawn) && IsViolationOnPawn(pawn, part, Faction.OfPlayer);
                if (billDoer != null)
                {
                    // A failed surgery returns here, which also skips the graphics refresh at the
                    // end.
                    if (CheckSurgeryFail(billDoer, pawn, ingredients, part, bill))
                    {
                        return;
                    }
                    TaleRecorder.RecordTale(TaleDefOf.DidSurgery, new object[]
                    {
                        billDoer,
                        pawn
                    });
                    MedicalRecipesUtility.RestorePartAndSpawnAllPreviousParts(pawn, part, billDoer.Position, billDoer.Map);
                    // Harvest thoughts need all three conditions: the part was clean, the surgery
                    // counts as a violation, and the part def spawns a thing when removed.
                    if (wasClean && violation && part.def.spawnThingOnRemoved != null)
                    {
                        ThoughtUtility.GiveThoughtsForPawnOrganHarvested(pawn, billDoer);
                    }
                    if (violation)
                    {
                        base.ReportViolation(pawn, billDoer, pawn.HomeFaction, -70, null);
                    }
                    if (ModsConfig.IdeologyActive)
                    {
                        Find.HistoryEventsManager.RecordEvent(new HistoryEvent(HistoryEventDefOf.InstalledProsthetic, billDoer.Named(HistoryEventArgsNames.Doer)), true);
                    }
                }
                else if (pawn.Map is not null)
                {
                    MedicalRecipesUtility.RestorePartAndSpawnAllPreviousParts(pawn, part, pawn.Position, pawn.Map);
                }
                else
                {
                    pawn.health.RestorePart(part);
                }
            }
            else
            {
                base.ApplyOnPawn(pawn, part, billDoer, ingredients, bill);
            }
            TMagicUtils.ResolveAllGraphicsSafely(pawn.drawer.renderer.graphics);
        }
    }
}
