/*
 * Sage mode variant that only supplies its own face tattoo and sage eye hediff to the shared base.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace NarutoMod
{
	public class Ability_AnimaSageMode : Ability_SageModeBase
	{
		public override TattooDef FaceTattoo => WN_DefOf.WN_AnimaSageModeTattoo;

		public override HediffDef SageEyes => WN_DefOf.WN_AnimaSageEyes;
	}
}
