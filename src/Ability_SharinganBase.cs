/*
 * Base for Sharingan eye toggles. On start, for a pawn with the Sharingan gene, each intact eye
 * gets the subclass's chosen hediff unless it already has one of the assigned ones, and any other
 * added part on that eye is taken off and stored. On end, stored parts return to eyes that still
 * exist, the added hediffs are removed, and an active frog or snake sage mode re-adds its own
 * eyes. Losing every eye ends the toggle the next time Active is read, and resource regen doubles
 * for pawns without the gene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    [HotSwappable]
    public abstract class Ability_SharinganBase : Ability_Toggleable
    {
        /// <summary>
        /// Eye parts taken off on start. They are saved deeply because they are not on the pawn
        /// while stored.
        /// </summary>
        public List<Hediff> storedHediffs = new();
        /// <summary>
        /// Hediffs this ability added. They are saved by reference because they live in the pawn's
        /// hediff set.
        /// </summary>
        public List<Hediff> newHediffs = new();
        public override float? ResourceRegenRate
        {
            get
            {
                // The rate is nullable, so doubling a null leaves it null.
                var rate = base.ResourceRegenRate;
                if (!pawn.genes.HasGene(WN_DefOf.WN_Sharingan))
                {
                    rate *= 2;
                }
                return rate;
            }
        }

        /// <summary>
        /// Defs that subclasses treat as their own eye. An eye carrying any of these gets no new
        /// hediff.
        /// </summary>
        public abstract List<HediffDef> AllAssignedHediffs { get; }

        /// <summary>
        /// The def added to an eye that has none of the assigned hediffs.
        /// </summary>
        public abstract HediffDef GetHediffToAssign { get; }

        public override bool Active
        {
            get
            {
                if (pawn != null)
                {
                    // Reading Active has a side effect: if the toggle is on and no eye remains, it
                    // calls End, which restores stored parts, and reports false.
                    if (base.Active && !pawn.health.hediffSet.GetNotMissingParts().Any(x => x.def == BodyPartDefOf.Eye))
                    {
                        this.End();
                        return false;
                    }
                }
                return base.Active;
            }
        }

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var assignedHediffs = AllAssignedHediffs;
            // Without the gene, Start only runs the base toggle and touches no eyes.
            if (pawn.genes.HasGene(WN_DefOf.WN_Sharingan))
            {
                foreach (var eyePart in this.pawn.RaceProps.body.GetPartsWithDef(BodyPartDefOf.Eye))
                {
                    if (!pawn.health.hediffSet.PartIsMissing(eyePart))
                    {
                        // Only added parts on this exact eye are considered.
                        var relevantHediffs = pawn.health.hediffSet.hediffs.OfType<Hediff_AddedPart>().Where(x => x.part == eyePart).ToList();
                        // foreignPart is the first added part not in the assigned set, and
                        // assignedPart is the first one in it. One eye may have both.
                        var foreignPart = relevantHediffs.Where(x => !assignedHediffs.Contains(x.def)).FirstOrDefault();
                        var assignedPart = relevantHediffs.Where(x => assignedHediffs.Contains(x.def)).FirstOrDefault();
                        // A new hediff is added only when no assigned one is present, so starting
                        // again does not stack them.
                        if (assignedPart == null)
                        {
                            var newHediff = HediffMaker.MakeHediff(GetHediffToAssign, this.pawn, eyePart);
                            TMagicUtils.AddHediffWithoutAbilityExtension(this.pawn, newHediff);
                            newHediffs.Add(newHediff);
                        }
                        // A foreign part is stored and removed even when an assigned hediff was
                        // already on the eye.
                        if (foreignPart != null)
                        {
                            this.storedHediffs.Add(foreignPart);
                            TMagicUtils.RemoveHediffWithoutAbilityExtension(this.pawn, foreignPart);
                        }
                    }
                }
            }
        }

        public override void End()
        {
            base.End();
            foreach (var hediff in this.storedHediffs)
            {
                // A stored part whose eye has since been lost is not restored, and is dropped when
                // the list is cleared below.
                if (!this.pawn.health.hediffSet.PartIsMissing(hediff.part))
                {
                    TMagicUtils.AddHediffWithoutAbilityExtension(this.pawn, hediff);
                }
            }
            foreach (var newHediff in this.newHediffs)
            {
                TMagicUtils.RemoveHediffWithoutAbilityExtension(this.pawn, newHediff);
            }
            // Both lists are cleared so the next start begins empty.
            this.newHediffs.Clear();
            this.storedHediffs.Clear();
            // Frog sage mode is checked first, so if both are active only the frog eyes are
            // re-added.
            if (TMagicUtils.HasActiveAbility(this.pawn, WN_DefOf.WN_FrogSageMode))
            {
                (TMagicUtils.GetAbility(this.pawn, WN_DefOf.WN_FrogSageMode) as Ability_FrogSageMode).AddEyes();
            }
            else if(TMagicUtils.HasActiveAbility(this.pawn, WN_DefOf.WN_SnakeSageMode))
            {
                (TMagicUtils.GetAbility(this.pawn, WN_DefOf.WN_SnakeSageMode) as Ability_SnakeSageMode).AddEyes();
            }

        }
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref this.storedHediffs, "storedHediffs", LookMode.Deep);
            Scribe_Collections.Look(ref this.newHediffs, "newHediffs", LookMode.Reference);
            // Lists still null after loading are replaced with empty ones, so Start and End can
            // iterate them.
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                if (this.storedHediffs == null)
                {
                    this.storedHediffs = new List<Hediff>();
                }
                if (this.newHediffs == null)
                {
                    this.newHediffs = new List<Hediff>();
                }
            }
        }

        public override Func<string> CanBeActivatedValidator()
        {
            return () =>
            {
                // At least one eye must still be present.
                if (!this.pawn.health.hediffSet.GetNotMissingParts().Any(x => x.def == BodyPartDefOf.Eye))
                {
                    return "WN.SharinganEyeMustBeImplanted".Translate();
                }
                // Two or more added parts on eyes are refused unless a tomoe hediff is found. Both
                // failures show the same message.
                if (this.pawn.health.hediffSet.hediffs.Where(x => x is Hediff_AddedPart).Where(x => x.Part?.def == BodyPartDefOf.Eye).ToList().Count >= 2
                    && !PawnGraphicSet_ResolveGeneGraphics_Patch.HasTomoeHediff(this.pawn, out _))
                {
                    return "WN.SharinganEyeMustBeImplanted".Translate();
                }
                if (!WN_Utils.SharinganAbilityCanActivate(this.pawn, out var error))
                {
                    return error;
                }
                // Returns an empty string once all three checks pass.
                return "";
            };
        }
    }
}
