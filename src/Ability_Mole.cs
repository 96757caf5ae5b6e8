/*
 * Burrowing toggle. On start it spawns a hole at the caster's cell; while active it charges energy
 * for each cell moved, scatters dirt and dust, and ends itself when energy runs out. End destroys
 * the hole. curPosition and hole are saved so a loaded game keeps charging moves and can still
 * remove the hole.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod;

public class Ability_Mole : Ability_Toggleable
{
    /// <summary>
    /// Mean seconds between dust puffs, tested once per tick.
    /// </summary>
    private static float DustMoteSpawnMTB = 0.2f;
    private static float FilthSpawnMTB = 0.3f;
    public IntVec3 curPosition;
    public Thing hole;

    /// <summary>
    /// Dirt appears three times, so it is picked three times as often as rubble. Quake reuses this
    /// list.
    /// </summary>
    public static List<ThingDef> filthTypes = new()
    {
        ThingDefOf.Filth_Dirt,
        ThingDefOf.Filth_Dirt,
        ThingDefOf.Filth_Dirt,
        ThingDefOf.Filth_RubbleRock
    };

    public virtual ThingDef Hole => WN_DefOf.WN_Hole;

    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        curPosition = pawn.Position;
        // The hole stays where it was spawned and does not follow the pawn.
        hole = GenSpawn.Spawn(Hole, pawn.Position, pawn.Map);
    }

    public override void End()
    {
        base.End();
        // The global flag is raised around Destroy so a non-destroyable hole can be removed, then
        // lowered so no other thing is affected.
        Thing.allowDestroyNonDestroyable = true;
        hole?.Destroy();
        Thing.allowDestroyNonDestroyable = false;
    }

    public override void Tick()
    {
        base.Tick();
        if (Active)
        {
            // Energy is charged once per change of cell, not per tick, so a pawn standing still
            // pays nothing.
            if (abilityResource != null && curPosition != pawn.Position)
            {
                curPosition = pawn.Position;
                ConsumeEnergy(CostPerCell);
            }

            var drawPos = pawn.DrawPos;
            if (Rand.MTBEventOccurs(FilthSpawnMTB, 1f, 1.TicksToSeconds()))
            {
                FilthMaker.TryMakeFilth(pawn.Position, pawn.Map, filthTypes.RandomElement());
            }

            if (Rand.MTBEventOccurs(DustMoteSpawnMTB, 1f, 1.TicksToSeconds()))
            {
                FleckMaker.ThrowDustPuffThick(new Vector3(drawPos.x, 0f, drawPos.z)
                {
                    y = AltitudeLayer.MetaOverlays.AltitudeFor()
                }, pawn.Map, Rand.Range(1.5f, 3f), new Color(1f, 1f, 1f, 2.5f));
            }

            // This is checked after the move charge, so the move that empties the pool also ends
            // the burrow in the same tick.
            if (abilityResource != null && abilityResource.energy <= 0)
            {
                End();
            }
        }
    }

    public int CostPerCell
    {
        get
        {
            // Level 1 costs 4 per cell, falling to 1 at level 4. Any other level costs nothing.
            return LevelHumanReadable switch
            {
                1 => 4,
                2 => 3,
                3 => 2,
                4 => 1,
                _ => 0
            };
        }
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref curPosition, "curPosition");
        Scribe_References.Look(ref hole, "hole");
    }
}
