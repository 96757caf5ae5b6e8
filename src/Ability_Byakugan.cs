/*
 * An eye toggle ability. At level 1, Start swaps the pawn's face tattoo and, for pawns with the
 * Byakugan gene, adds an implant hediff to each intact natural eye; End reverses both. While the
 * ability is active, an extra gizmo toggles an x-ray mode that, once every 60 ticks, unfogs every
 * fogged cell within 30 cells of the pawn. The previous tattoo and the x-ray flag are saved. After
 * ending, it calls AddEyes on an active frog sage mode ability, or otherwise on an active snake
 * sage mode ability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod;

public class Ability_Byakugan : Ability_Toggleable
{
    public TattooDef prevFaceTattoo;

    public bool xrayEnabled;

    public override float? ResourceRegenRate
    {
        get
        {
            // Pawns without the gene get twice the base rate. A null base rate stays null through
            // the lifted multiplication.
            var baseRegenRate = base.ResourceRegenRate;
            if (!pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene))
            {
                baseRegenRate *= 2;
            }

            return baseRegenRate;
        }
    }

    public override Func<string> CanBeActivatedValidator()
    {
        return delegate
        {
            // Returns an empty string when WN_Utils.ByakuganAbilityCanActivate passes, and its out
            // text otherwise.
            return WN_Utils.ByakuganAbilityCanActivate(pawn, out var text) ? "" : text;
        };
    }

    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        // Levels other than 1 skip both the tattoo swap and the implants.
        if (LevelHumanReadable != 1)
        {
            return;
        }

        // The current tattoo is stored before being replaced so End can restore it.
        prevFaceTattoo = pawn.style.faceTattoo;
        pawn.style.faceTattoo = WN_DefOf.WN_ByakuganTattoo;
        pawn.style.Notify_StyleItemChanged();
        if (!pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene))
        {
            return;
        }

        var hediffDef = WN_DefOf.WN_Byakugan_Implant;
        foreach (var bodyPartRecord in pawn.RaceProps.body.GetPartsWithDef(BodyPartDefOf.Eye))
        {
            // Eyes that are missing, or that already have an added part, get no implant.
            if (!pawn.health.hediffSet.PartIsMissing(bodyPartRecord) && !pawn.health.hediffSet.hediffs.OfType<Hediff_AddedPart>().Where(x => x.Part == bodyPartRecord).Any())
            {
                pawn.health.AddHediff(HediffMaker.MakeHediff(hediffDef, pawn, bodyPartRecord), bodyPartRecord);
            }
        }
    }

    public override void Tick()
    {
        base.Tick();
        // Work happens only when x-ray is on, the ability is active, the pawn is spawned (so
        // pawn.Map is usable), and the game tick is a multiple of 60.
        if (!xrayEnabled || Find.TickManager.TicksGame % 60 != 0 || !Active || !pawn.Spawned)
        {
            return;
        }

        // The query is materialized with ToList before unfogging so the fog grid isn't changed
        // while the lazy query is still reading it.
        foreach (var cell in (from x in pawn.Map.AllCells
            where x.DistanceTo(pawn.Position) <= 30f && x.Fogged(pawn.Map)
            select x).ToList())
        {
            pawn.Map.fogGrid.Unfog(cell);
        }
    }

    public override IEnumerable<Gizmo> GetGizmos()
    {
        // Holds the Order of the last base gizmo so the x-ray toggle sorts beside it.
        var order = 0f;
        foreach (var gizmo in base.GetGizmos())
        {
            order = gizmo.Order;
            yield return gizmo;
        }

        // The x-ray toggle appears only while the ability is active. xrayEnabled isn't reset in
        // End, so x-ray resumes on the next activation.
        if (!Active)
        {
            yield break;
        }

        var xrayToggle = new Command_Toggle
        {
            defaultLabel = "WN.XRay".Translate(),
            defaultDesc = "WN.XRayDesc".Translate(),
            icon = ContentFinder<Texture2D>.Get("UI/Icons/Byakugan/XRayMode"),
            toggleAction = delegate
            {
                xrayEnabled = !xrayEnabled;
            },
            isActive = () => xrayEnabled,
            Order = order
        };
        yield return xrayToggle;
    }

    public override void End()
    {
        base.End();
        // Cleanup runs only at level 1, the same level at which Start applied the tattoo and
        // implants.
        if (LevelHumanReadable == 1)
        {
            if (pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene))
            {
                // Copied with ToList because RemoveHediff changes the hediff list being iterated.
                foreach (var implant in pawn.health.hediffSet.hediffs.Where(x => WN_DefOf.WN_Byakugan_Implant == x.def).ToList())
                {
                    pawn.health.RemoveHediff(implant);
                }
            }

            if (prevFaceTattoo != null)
            {
                pawn.style.FaceTattoo = prevFaceTattoo;
            }
            else
            {
                pawn.style.FaceTattoo = null;
            }

            pawn.style.Notify_StyleItemChanged();
        }

        if (pawn.HasActiveAbility(WN_DefOf.WN_FrogSageMode))
        {
            (pawn.GetAbility(WN_DefOf.WN_FrogSageMode) as Ability_FrogSageMode).AddEyes();
            return;
        }

        if (pawn.HasActiveAbility(WN_DefOf.WN_SnakeSageMode))
        {
            (pawn.GetAbility(WN_DefOf.WN_SnakeSageMode) as Ability_SnakeSageMode).AddEyes();
        }
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Defs.Look(ref prevFaceTattoo, "prevFaceTattoo");
        Scribe_Values.Look(ref xrayEnabled, "xrayEnabled");
    }
}
