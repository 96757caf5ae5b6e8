/*
 * Summons two megaspiders and two spelopedes for the caster through WN_Utils.SummonPawn. All four
 * then go under one new lord of the caster's faction with an assault job, so they act as a single
 * attacking group.
 */
using System.Collections.Generic;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI.Group;

namespace NarutoMod
{
    public class Ability_SummonSwarm : Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            List<Pawn> summons = new List<Pawn>();
            for (int i = 0; i < 2; i++)
            {
                summons.Add(PawnGenerator.GeneratePawn(PawnKindDefOf.Megaspider, null));
            }
            for (int i = 0; i < 2; i++)
            {
                summons.Add(PawnGenerator.GeneratePawn(PawnKindDefOf.Spelopede, null));
            }
            foreach (Pawn summon in summons)
            {
                WN_Utils.SummonPawn(pawn, summon, 25000, 1f);
            }
            LordMaker.MakeNewLord(pawn.Faction, new LordJob_AssaultThings_Auto(pawn.Faction, new List<Thing>(), 1f, false), pawn.Map, summons);
        }
    }
}
