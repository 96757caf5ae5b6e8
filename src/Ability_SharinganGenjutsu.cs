/*
 * Area genjutsu: each hostile within the tier's radius of the targeted cell, and in line of sight
 * when the tier requires it, falls into a short coma unless it resists. Activation is gated by the
 * shared Sharingan check.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_SharinganGenjutsu : Ability
    {
        public void DoAction(Pawn target)
        {
            // Start checks for this marker to skip pawns already affected, so it must be added
            // here; StopAll then drops the current job before the coma is applied.
            target.health.AddHediff(WN_DefOf.WN_ChakraNetworkDisturbed);
            target.jobs.StopAll();
            Hediff hediff = HediffMaker.MakeHediff(WN_DefOf.WN_Coma, target);
            hediff.TryGetComp<HediffComp_Disappears>().ticksToDisappear = 6 * GenTicks.TicksPerRealSecond;
            target.health.AddHediff(hediff);
        }
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var realTargets = GenRadial.RadialDistinctThingsAround(this.curTarget.Cell, pawn.Map, AbilityTier.AOERadius, true).OfType<Pawn>().Where((Pawn x) => x.HostileTo(pawn)).ToList();
            foreach (Pawn target in realTargets)
            {
                if (!AbilityTier.requireLineOfSight || GenSight.LineOfSight(this.pawn.Position, target.Position, this.pawn.Map))
                {
                    if (target.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ChakraNetworkDisturbed, false) == null)
                    {
                        // The target is affected with
                        // chance 1 minus its ChakraGenResistance (0.3 gives 70%), and never when
                        // its own Sharingan or Byakugan is active: the eye sees through it.
                        if (!Thing_TakeDamage_Patch.HasSharinganOrByakuganActive(target) && Rand.Chance(1f - target.GetStatValue(WN_DefOf.WN_ChakraGenResistance)))
                        {
                            DoAction(target);
                        }
                        else
                        {
                            Messages.Message("WN.ResistedGenjutsu".Translate(target.Named("PAWN")), target, MessageTypeDefOf.CautionInput);
                        }
                    }
                }
            }
        }
        public override System.Func<string> CanBeActivatedValidator()
        {
            return delegate ()
            {
                string sharinganError;
                // An empty string lets the ability activate; otherwise the error text is returned.
                return WN_Utils.SharinganAbilityCanActivate(pawn, out sharinganError) ? "" : sharinganError;
            };
        }
    }
}
