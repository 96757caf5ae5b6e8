/*
 * Summons a thrumbo for 12500 ticks at overlay scale 8, links it to the caster with
 * chakra-enhancement hediffs of the same length, and gives it a new lord that assists the colony
 * around the caster's position.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI.Group;

namespace NarutoMod
{
    public class Ability_AspectOfThrumbo : Ability_SummonBase
    {
        public override PawnKindDef SummonedKind => PawnKindDefOf.Thrumbo;

        public override float OverlayScale => 8;

        public override int SummonDuration => 12500;

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            WN_Utils.LinkTarget(pawn, summonedAnimal, WN_DefOf.WN_ChakraEnhanced_Caster, WN_DefOf.WN_ChakraEnhanced_Target_Temporary, SummonDuration);
            LordMaker.MakeNewLord(summonedAnimal.Faction, new LordJob_AssistColony(summonedAnimal.Faction, pawn.Position), pawn.Map, summonedAnimal.YieldSingle());
        }
    }
}
