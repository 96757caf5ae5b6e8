/*
 * Area attack on the cells within the tier's AOE radius of the target. Each cell gets a dust puff
 * and rubble filth, and loses its roof. Pawns standing there are knocked back from the centre and
 * take 60 crush damage. Collapsed rocks are placed only near the centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_MountainCrush : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            // Each pawn is struck once, though knockback can move it onto a cell still to come.
            var struck = new HashSet<Pawn>();
            foreach (IntVec3 cell in GenRadial.RadialCellsAround(curTarget.Cell, AbilityTier.AOERadius, true).Where(c => c.InBounds(pawn.Map)))
            {
                FleckMaker.ThrowDustPuff(cell.ToVector3Shifted() + Gen.RandomHorizontalVector(0.6f), pawn.Map, 2f);
                // ToList copies the pawns first, because knockback and damage can change the
                // cell's thing list during the loop.
                foreach (Pawn victim in cell.GetThingList(pawn.Map).OfType<Pawn>().Where(struck.Add).ToList())
                {
                    Ability_CrashingWave.TryToKnockBack(curTarget.Cell, victim, 2f);
                    // No instigator is given, so the damage is credited to no pawn.
                    victim.TakeDamage(new DamageInfo(DamageDefOf.Crush, 60));
                }
                if (cell.GetRoof(pawn.Map) != null)
                {
                    pawn.Map.roofGrid.SetRoof(cell, null);
                }
                // A limit of 1.9 covers the centre and its eight neighbours (diagonal distance
                // about 1.41, the next ring 2), so the rocks fill a 3x3 block.
                if (cell.DistanceTo(curTarget.Cell) <= 1.9f)
                {
                    Thing rocks = GenSpawn.Spawn(ThingDefOf.CollapsedRocks, cell, pawn.Map);
                    if (rocks.def.rotatable)
                    {
                        rocks.Rotation = Rot4.Random;
                    }
                }
                FilthMaker.TryMakeFilth(cell, pawn.Map, ThingDefOf.Filth_RubbleRock, 1);
            }
        }
    }
}
