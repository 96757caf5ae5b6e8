/*
 * The Mangekyou Sharingan eye toggle, learned on top of the tomoe. While active it puts the
 * Mangekyou hediff on each eye as the tomoe does its own, and its Active state gates the gizmos of
 * every Mangekyou power. OffsetEyeEfficiency strains the eyes on each cast: every remaining eye
 * without the eternal Mangekyou gets a blindness hediff whose efficiency offset grows by the
 * given amount.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_Mangekyou : Ability_SharinganBase
    {
        public override List<HediffDef> AllAssignedHediffs => new List<HediffDef> { WN_DefOf.WN_MangekyouSharingan, WN_DefOf.WN_EternalMangekyou };
        public override HediffDef GetHediffToAssign => WN_DefOf.WN_MangekyouSharingan;

        public static void OffsetEyeEfficiency(Pawn pawn, float offset)
        {
            foreach (var eye in pawn.health.hediffSet.GetNotMissingParts().Where(x => x.def == BodyPartDefOf.Eye).ToList())
            {
                var hediffs = pawn.health.hediffSet.hediffs.Where(x => x.Part == eye).ToList();
                if (hediffs.Any(x => x.def == WN_DefOf.WN_EternalMangekyou))
                {
                    continue;
                }
                var blindness = hediffs.OfType<Hediff_MangekyouBlindness>().FirstOrDefault();
                if (blindness == null)
                {
                    blindness = (Hediff_MangekyouBlindness)HediffMaker.MakeHediff(WN_DefOf.WN_MangekyouBlindness, pawn, eye);
                    pawn.health.AddHediff(blindness, eye);
                }
                blindness.AddEyeEfficiencyOffset(offset);
            }
        }
    }
}
