/*
 * Snake variant of the sage mode. It supplies only the face tattoo and eye hediff that the base
 * class adds and removes.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_SnakeSageMode : Ability_SageModeBase
    {
        public override TattooDef FaceTattoo => WN_DefOf.WN_SnakeSageModeTattoo;
        public override HediffDef SageEyes => WN_DefOf.WN_SnakeSageEyes;
    }
}
