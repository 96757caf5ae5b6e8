/*
 * Surgery that installs a Sharingan eye part and is refused for a pawn that already has a tomoe
 * hediff, unless canImplant is set. A patient with the Sharingan gene, while canImplant is false,
 * only has the part restored and its previous parts spawned, with surgery tale, harvest thoughts,
 * violation report and ideology event as usual. All other patients get the base recipe's install.
 * Graphics are re-resolved afterwards.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Recipe_InstallSharingan : Recipe_InstallArtificialBodyPart
    {
        /// <summary>
        /// When true, this skips both the tomoe refusal and the gene-carrier restore path, so the
        /// base install runs.
        /// </summary>
        public bool canImplant = false;
        public override AcceptanceReport AvailableReport(Thing thing, BodyPartRecord part = null)
        {
            if (thing is Pawn pawn)
            {
                // The list of tomoe hediffs that were found is not read.
                if (PawnGraphicSet_ResolveGeneGraphics_Patch.HasTomoeHediff(pawn, out List<Hediff> sharinganHediffs) && !canImplant)
                {
                    return "WN.AlreadyHasSharinganTomoe".Translate();
                }
            }
            return base.AvailableReport(thing, part);
        }
        public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
        {
            if (pawn.genes.HasGene(WN_DefOf.WN_Sharingan) && !canImplant)
            {
                // Read before the restore, since restoring the part changes what IsClean sees.
                bool wasClean = MedicalRecipesUtility.IsClean(pawn, part);
                // A pawn that is still being generated never produces a violation.
                bool violation = !PawnGenerator.IsBeingGenerated(pawn) && IsViolationOnPawn(pawn, part, Faction.OfPlayer);
                if (billDoer != null)
                {
                    // On failure the method returns early, so the graphics refresh below does not
                    // run.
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
                    // Organ-harvest thoughts only when the part was clean, the surgery was a
                    // violation and the part def spawns something on removal.
                    if (wasClean && violation && part.def.spawnThingOnRemoved != null)
                    {
                        ThoughtUtility.GiveThoughtsForPawnOrganHarvested(pawn, billDoer);
                    }
                    if (violation)
                    {
                        // -70 is the goodwill change passed for the patient's home faction.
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
