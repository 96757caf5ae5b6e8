/*
 * Saved state for one paper: how many times it was read and whether it failed, written and read
 * under matching keys.
 */
using Verse;

namespace NarutoMod
{
    public class PaperData : IExposable
    {
        public int readCount;

        public bool failed;

        public void ExposeData()
        {
            Scribe_Values.Look(ref this.readCount, "readCount");
            Scribe_Values.Look(ref this.failed, "failed");
        }
    }
}
