/*
 * Frog variant of the sage mode. It supplies the face tattoo and eye hediff that the base class
 * applies, and adds a blunt strike that attaches an impact animation to the victim.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_FrogSageMode : Ability_SageModeBase
    {
        public override TattooDef FaceTattoo => WN_DefOf.WN_FrogSageModeTattoo;
        public override HediffDef SageEyes => WN_DefOf.WN_FrogSageEyes;

        public void DamagePawn(Thing victim, BodyPartRecord bodyPartRecord)
        {
            var animation = MakeAnimation(WN_DefOf.WN_ImpactAnimation);
            animation.Attach(victim);
            GenSpawn.Spawn(animation, victim.PositionHeld, pawn.Map);
            // Deals 10 blunt damage with armour penetration 1 to the given part, and credits the
            // pawn that owns this ability.
            DoDamage(victim, new DamageInfo(DamageDefOf.Blunt, 10f, 1, -1, pawn, bodyPartRecord));
        }
    }
}
