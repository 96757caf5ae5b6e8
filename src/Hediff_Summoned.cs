/*
 * When the hediff is removed, a desummoning animation at overlayScale plays on the pawn, or on its
 * corpse if it has one. That thing is then destroyed, so a summoned pawn vanishes when the hediff
 * ends.
 */
using Verse;

namespace NarutoMod
{
    public class Hediff_Summoned : HediffWithComps
    {
        public float overlayScale = 1f;

        public override void PostRemoved()
        {
            base.PostRemoved();
            Thing thing = (pawn.Corpse != null) ? pawn.Corpse : pawn;
            WN_Utils.SpawnAnimation(thing, WN_DefOf.WN_DesummoningOverlay).Scale = overlayScale;
            thing.Destroy();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref overlayScale, "overlayScale", 1f);
        }
    }
}
