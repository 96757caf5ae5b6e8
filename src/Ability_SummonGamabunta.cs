/*
 * Summons the WN_Gamabunta pawn kind through the shared summon base. Its overlay is drawn at eight
 * times scale, with a summon duration of 20000 ticks.
 */
using MonoMod.Utils;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_SummonGamabunta : Ability_SummonBase
    {
        public override PawnKindDef SummonedKind => WN_DefOf.WN_Gamabunta;
        public override float OverlayScale => 8f;

        public override int SummonDuration => 20000;
    }
}
