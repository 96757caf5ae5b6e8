/*
 * Shared toggle behind the sage modes. Start swaps in the subclass's face tattoo and keeps the old
 * one in prevFaceTattoo. It also adds sage eye hediffs to intact natural eyes and fills the
 * ability resource to its maximum. Tick ends the mode as soon as the tier's hediff disappears. End
 * removes every sage eye hediff and restores the saved tattoo.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public abstract class Ability_SageModeBase : Ability_Toggleable
    {
        public TattooDef prevFaceTattoo;
        public abstract TattooDef FaceTattoo { get; }
        public abstract HediffDef SageEyes { get; }
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            if (FaceTattoo != null)
            {
                // The previous tattoo is saved before it is overwritten so that End can put it
                // back. ExposeData also keeps it across saves.
                this.prevFaceTattoo = pawn.style.faceTattoo;
                this.pawn.style.faceTattoo = FaceTattoo;
                // Called after each style change so the pawn's appearance is refreshed.
                this.pawn.style.Notify_StyleItemChanged();
            }
            if (SageEyes != null)
            {
                AddEyes();
            }
            abilityResource.energy = abilityResource.MaxEnergy;
        }

        public void AddEyes()
        {
            foreach (BodyPartRecord eyePart in pawn.RaceProps.body.GetPartsWithDef(BodyPartDefOf.Eye))
            {
                // Skips missing eyes and eyes replaced by an added part. A pawn with one bionic
                // eye and one natural eye gets a single sage eye hediff.
                if (!pawn.health.hediffSet.PartIsMissing(eyePart) && !pawn.health.hediffSet.hediffs.OfType<Hediff_AddedPart>().Where((Hediff_AddedPart x) => x.part == eyePart).Any())
                {
                    pawn.health.AddHediff(HediffMaker.MakeHediff(SageEyes, pawn, eyePart), eyePart);
                }
            }
        }

        public override void Tick()
        {
            base.Tick();
            // Removing the tier's hediff from outside ends the mode on the next tick.
            if (Active && !pawn.health.hediffSet.HasHediff(AbilityTier.hediffProps.hediff))
            {
                End();
            }
        }

        public override void End()
        {
            base.End();
            if (SageEyes != null)
            {
                // ToList copies the matches first, because RemoveHediff changes the list being
                // enumerated.
                foreach (Hediff eye in pawn.health.hediffSet.hediffs.Where((Hediff x) => SageEyes == x.def).ToList())
                {
                    pawn.health.RemoveHediff(eye);
                }
            }
            if (FaceTattoo != null)
            {
                if (this.prevFaceTattoo != null)
                {
                    this.pawn.style.FaceTattoo = this.prevFaceTattoo;
                }
                else
                {
                    this.pawn.style.FaceTattoo = null;
                }
                this.pawn.style.Notify_StyleItemChanged();
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Defs.Look(ref this.prevFaceTattoo, "prevFaceTattoo");
        }
    }
}
