using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod;

public class Ability_Quake : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        var pos = curTarget.Cell;
        Quake quake = (ThingMaker.MakeThing(LevelHumanReadable == 1 ? WN_DefOf.WN_Quake_TierI : WN_DefOf.WN_Quake_TierII) as Quake);
        // The lifetime is counted from the tick recorded in SpawnSetup. 2500 ticks at 60 per
        // second is about 42 seconds.
        quake.expireInTick = GenDate.TicksPerHour;
        quake.hediff = LevelHumanReadable == 1 ? WN_DefOf.WN_Quake_Tier1 : WN_DefOf.WN_Quake_Tier2;
        // The ability reference is needed because building damage goes through ability.DoDamage.
        quake.ability = this;
        GenSpawn.Spawn(quake, pos, pawn.Map);
    }
}

public class Quake : ThingWithComps
{
    [TweakValue("Gameplay", 0f, 1f)]
    private static float DustMoteSpawnMTB = 0.05f;

    [TweakValue("Gameplay", 0f, 1f)]
    private static float FilthSpawnMTB = 0.07f;

    /// <summary>
    /// Every pawn hit during the zone's life. Used to strip the hediff from pawns who leave and
    /// from all of them on destroy.
    /// </summary>
    private HashSet<Pawn> affectedPawns = new();
    public Ability ability;
    public int activatedTick;
    public int expireInTick;
    public HediffDef hediff;

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        // Start of the lifetime that Tick compares against. A reload keeps the saved one.
        if (!respawningAfterLoad)
        {
            activatedTick = Find.TickManager.TicksGame;
        }
    }

    public override void Tick()
    {
        base.Tick();
        var range = def == WN_DefOf.WN_Quake_TierI ? 4 : 5;
        var cells = GenAdj.OccupiedRect(Position, Rotation, new IntVec2(range * 2, range * 2));
        // With a 0.07-second mean and a one-tick check, roughly a quarter of ticks make filth;
        // dust with 0.05 comes out near a third.
        if (Rand.MTBEventOccurs(FilthSpawnMTB, 1f, 1.TicksToSeconds()))
        {
            FilthMaker.TryMakeFilth(cells.Cells.RandomElement(), Map, Ability_Mole.filthTypes.RandomElement());
        }

        if (Rand.MTBEventOccurs(DustMoteSpawnMTB, 1f, 1.TicksToSeconds()))
        {
            FleckMaker.ThrowDustPuffThick(cells.RandomVector3, Map, Rand.Range(1.5f, 3f),
                new Color(1f, 1f, 1f, 2.5f));
        }

        // Pulses every 50 ticks, with the timing offset by the thing's hash.
        if (this.IsHashIntervalTick(50))
        {
            var damage = def == WN_DefOf.WN_Quake_TierI ? 5 : 10;
            var affectedThisTick = new List<Pawn>();
            foreach (var cell in cells)
            {
                // The cell's list is copied because damage can destroy things and change that list
                // mid-loop.
                var things = GridsUtility.GetThingList(cell, Map).ToList();
                foreach (var thing in things) 
                {
                    if (thing is Building building)
                    {
                        ability.DoDamage(building, new DamageInfo(DamageDefOf.Blunt, damage));
                    }
                    else if (thing is Pawn pawn)
                    {
                        pawn.health.AddHediff(hediff);
                        affectedPawns.Add(pawn);
                        affectedThisTick.Add(pawn);
                    }
                }
            }

            // Pawns hit earlier but absent from this pulse lose the hediff. They stay in
            // affectedPawns, so returning re-adds it on the next pulse.
            foreach (var pawn in affectedPawns)
            {
                if (!affectedThisTick.Contains(pawn)) {
                    RemoveHediff(pawn);
                }
            }
        }

        // An expireInTick of 0 or less means the zone never expires on its own.
        if (expireInTick > 0 && Find.TickManager.TicksGame >= activatedTick + expireInTick)
        {
            // The guard flag is raised only around this Destroy call so the zone can remove
            // itself.
            Thing.allowDestroyNonDestroyable = true;
            Destroy();
            Thing.allowDestroyNonDestroyable = false;
        }
    }
    /// <summary>
    /// Cleans up the hediff on every destruction path, including expiry from Tick.
    /// </summary>
    public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
    {
        foreach (var pawn in affectedPawns) {
          RemoveHediff(pawn);
        }
        base.Destroy(mode);
    }

    private void RemoveHediff(Pawn pawn)
    {
        // Only the first hediff of this def is removed.
        var existing = pawn.health.hediffSet.GetFirstHediffOfDef(hediff);
        if (existing != null)
        {
            pawn.health.RemoveHediff(existing);
        }
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Defs.Look(ref hediff, "hediff");
        Scribe_Values.Look(ref activatedTick, "activatedTick");
        Scribe_Values.Look(ref expireInTick, "expireInTick");
        // Pawns are saved by reference, so they must also be saved elsewhere to resolve on load.
        Scribe_Collections.Look(ref affectedPawns, "affectedPawns", LookMode.Reference);
        Scribe_References.Look(ref ability, "ability");
    }
}
