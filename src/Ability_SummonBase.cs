/*
 * Summons a newly generated pawn of SummonedKind through WN_Utils.SummonPawn, using the subclass's
 * duration and overlay scale, and keeps it in summonedAnimal. The validator refuses a second
 * summon while the earlier one is alive and not destroyed and still carries the WN_Summoned
 * hediff.
 */
using System;
using TaranMagicFramework;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public abstract class Ability_SummonBase : Ability
    {
        public Pawn summonedAnimal;
        public abstract PawnKindDef SummonedKind { get; }
        public abstract float OverlayScale { get; }
        public abstract int SummonDuration { get; }
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            summonedAnimal = PawnGenerator.GeneratePawn(SummonedKind);
            WN_Utils.SummonPawn(pawn, summonedAnimal, SummonDuration, OverlayScale);
        }

        public override Func<string> CanBeActivatedValidator()
        {
            return delegate
            {
                // A dead or destroyed summon, or one whose WN_Summoned hediff is gone, no longer
                // blocks activation.
                if (!summonedAnimal.DestroyedOrNull() && !summonedAnimal.Dead)
                {
                    if (summonedAnimal.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Summoned) != null)
                    {
                        return "WN.CannotSummonMoreThan".Translate(summonedAnimal.kindDef.label);
                    }
                }
                return "";
            };
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Saved by reference so the validator still recognises the earlier summon after a
            // load.
            Scribe_References.Look(ref summonedAnimal, nameof(summonedAnimal));
        }
    }
}
