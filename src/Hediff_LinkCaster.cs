/*
 * Caster side of a link. targets maps each linked pawn to the hediff def that pawn carries. The
 * hediff removes itself once no target is still alive, not destroyed and holding its hediff. On
 * removal it strips whatever target hediffs remain.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace NarutoMod
{
    public class Hediff_LinkCaster : HediffWithComps
    {
        public Dictionary<Pawn, HediffDef> targets = new Dictionary<Pawn, HediffDef>();

        public override bool ShouldRemove => !targets.Any(x => !x.Key.DestroyedOrNull() && !x.Key.Dead && x.Key.health.hediffSet.GetFirstHediffOfDef(x.Value) != null);

        public override void PostRemoved()
        {
            base.PostRemoved();
            // ToList takes a snapshot of the entries before hediffs are removed.
            foreach (var kvp in targets.ToList())
            {
                var hediff = kvp.Key.health.hediffSet.GetFirstHediffOfDef(kvp.Value);
                if (hediff != null)
                {
                    kvp.Key.health.RemoveHediff(hediff);
                }
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Pawns are saved as references and hediff defs as defs, with pawnKeys and
            // hediffValues as the working lists.
            Scribe_Collections.Look(ref targets, nameof(targets), LookMode.Reference, LookMode.Def, ref pawnKeys, ref hediffValues);
            // A dictionary that comes back null after loading is replaced with an empty one, so
            // ShouldRemove and PostRemoved can enumerate it.
            if (Scribe.mode == LoadSaveMode.PostLoadInit && targets == null)
            {
                targets = new Dictionary<Pawn, HediffDef>();
            }
        }

        private List<Pawn> pawnKeys;
        private List<HediffDef> hediffValues;
    }
}
