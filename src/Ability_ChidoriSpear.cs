using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;

namespace NarutoMod;

public class Ability_ChidoriSpear : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        pawn.jobs.StopAll();
        pawn.rotationTracker.FaceTarget(curTarget);
        pawn.stances.SetStance(new Stance_Ability(this, int.MaxValue, curTarget));
        var mote = MakeAnimation(WN_DefOf.WN_ChidoriSpearCharge);
        mote.Scale = 2f;
        // The animation angle is the flat angle from the target toward the caster plus 90 degrees.
        // The offset is a half-unit vector rotated 45 degrees further, which places the animation
        // beside the pawn.
        mote.angle = (pawn.DrawPos - curTarget.CenterVector3).AngleFlat() + 90f;
        var vector = (Vector3.one * 0.5f).RotatedBy(mote.angle + 45f);
        mote.exactPosition = pawn.DrawPos + vector;
        mote.Attach(pawn, vector);
        GenSpawn.Spawn(mote, mote.exactPosition.ToIntVec3(), pawn.Map);
        var chidoriSpear = (ChidoriSpear)GenSpawn.Spawn(LevelHumanReadable == 1 ? WN_DefOf.WN_ChidoriSpear_TierI : WN_DefOf.WN_ChidoriSpear_TierII, pawn.Position, pawn.Map);
        chidoriSpear.overlay = mote;
        chidoriSpear.ability = this;
        chidoriSpear.Launch(pawn, pawn.DrawPos, curTarget, curTarget, ProjectileHitFlags.IntendedTarget);
    }
}
