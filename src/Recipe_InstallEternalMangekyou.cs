/*
 * Surgery that upgrades a Mangekyou user to the Eternal Mangekyou by reusing the Sharingan install
 * recipe and setting its canImplant field around base calls. After install, blindness on the
 * operated part is removed when that part now holds the eternal hediff, and a positive letter is
 * sent when it does.
 */
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Recipe_InstallEternalMangekyou : Recipe_InstallSharingan
    {
        public override AcceptanceReport AvailableReport(Thing thing, BodyPartRecord part = null)
        {
            var pawn = thing as Pawn;
            // canImplant follows the Sharingan gene only during the base check, then returns to
            // false.
            this.canImplant = pawn.genes.HasGene(WN_DefOf.WN_Sharingan);
            var res = base.AvailableReport(thing, part);
            this.canImplant = false;
            return res;
        }

        public override bool AvailableOnNow(Thing thing, BodyPartRecord part = null)
        {
            var pawn = thing as Pawn;
            // Only pawns that already hold the Mangekyou ability are offered this surgery.
            if (pawn == null || TMagicUtils.GetAbility(pawn, WN_DefOf.WN_Mangekyou) == null)
            {
                return false;
            }
            return base.AvailableOnNow(thing, part);
        }

        public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
        {
            canImplant = true;
            base.ApplyOnPawn(pawn, part, billDoer, ingredients, bill);
            canImplant = false;
            var blindness = pawn.health.hediffSet.hediffs.FirstOrDefault(x => x.Part == part && x.def == WN_DefOf.WN_MangekyouBlindness);
            var eternalMangekyou = pawn.health.hediffSet.hediffs.FirstOrDefault(x => x.Part == part && x.def == WN_DefOf.WN_EternalMangekyou);
            // Blindness is cleared only when both hediffs sit on the operated part; a part without
            // the eternal hediff keeps it.
            if (blindness != null && eternalMangekyou != null)
            {
                pawn.health.RemoveHediff(blindness);
            }
            // The letter announces the upgrade only when the part now holds the eternal hediff, so
            // a failed surgery sends none.
            if (eternalMangekyou != null)
            {
                Find.LetterStack.ReceiveLetter("WN.EternalMangekyou".Translate(), "WN.EternalMangekyouDesc".Translate(pawn.Named("PAWN")), LetterDefOf.PositiveEvent, pawn, null, null, null);
            }
        }
    }
}
