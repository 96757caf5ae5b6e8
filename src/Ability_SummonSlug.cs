/*
 * Summon settings for WN_Katsuyu: overlay scale 8 and a duration of 20000 ticks, passed to the
 * base class's SummonPawn call.
 */
using TaranMagicFramework;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_SummonSlug : Ability_SummonBase
    {
        public override PawnKindDef SummonedKind => WN_DefOf.WN_Katsuyu;
        public override float OverlayScale => 8;
        public override int SummonDuration => 20000;
    }
}
