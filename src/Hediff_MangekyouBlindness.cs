/*
 * Eye hediff whose stage is built in code. Its part efficiency offset equals the running total
 * passed to AddEyeEfficiencyOffset, and the stage is rebuilt whenever it is missing or flagged for
 * recache.
 */
using Verse;

namespace NarutoMod
{
    public class Hediff_MangekyouBlindness : HediffWithComps
    {
        public float eyeEfficiencyOffset;

        public bool recache;

        private HediffStage curStage;

        public override HediffStage CurStage
        {
            get
            {
                if (curStage == null || recache)
                {
                    curStage = new HediffStage
                    {
                        partEfficiencyOffset = eyeEfficiencyOffset
                    };
                }
                return curStage;
            }
        }

        public void AddEyeEfficiencyOffset(float offset)
        {
            // Offsets add up: -0.2 followed by -0.3 leaves -0.5.
            eyeEfficiencyOffset += offset;
            recache = true;
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Only the total is saved. After loading, curStage is null, so the stage is rebuilt
            // from it on first access.
            Scribe_Values.Look(ref eyeEfficiencyOffset, "eyeEfficiencyOffset", 0f);
        }
    }
}
