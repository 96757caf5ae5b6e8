/*
 * Ability that moves the caster's ailments onto the target. Injuries, missing parts, addictions
 * and any tendable, sick-thought or immunizable hediff are removed from the caster and added again
 * to the target.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_Transfer : Ability_Mangekyou_Base
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            // ToList copies the matches first, because RemoveHediff changes the collection being
            // enumerated.
            foreach (Hediff h in pawn.health.hediffSet.hediffs.Where(x => x is Hediff_Injury or Hediff_MissingPart or Hediff_Addiction || x.def.tendable || x.def.makesSickThought || x.def.HasComp(typeof(HediffComp_Immunizable))).ToList())
            {
                pawn.health.RemoveHediff(h);
                // A hediff bound to a part the target is already missing is dropped rather than
                // moved; the caster still loses it.
                if (h.Part == null || !curTarget.Pawn.health.hediffSet.PartIsMissing(h.Part))
                {
                    h.pawn = curTarget.Pawn;
                    curTarget.Pawn.health.AddHediff(h);
                }
            }
        }
    }
}
