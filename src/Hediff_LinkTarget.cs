/*
 * Places a pawn under the caster's faction while the hediff lasts, then restores its old faction
 * and lord on removal. The caster must be set before the hediff is added, because PostAdd reads
 * caster.Faction. A mechanoid that can be overseen, taken by a mechanitor, is given to the player
 * faction and made the caster's overseen subject.
 */
using RimWorld;
using Verse;
using Verse.AI.Group;

namespace NarutoMod
{
    public class Hediff_LinkTarget : HediffWithComps
    {
        public Pawn caster;

        public Faction prevFaction;

        public Lord prevLord;

        public override bool ShouldRemove
        {
            get
            {
                // Ends once the caster is destroyed, null or dead, or when the Disappears comp
                // runs out. Without that comp the comparison is null, which is false, so the
                // hediff stays while the caster lives.
                if (!caster.DestroyedOrNull() && !caster.Dead)
                {
                    return this.TryGetComp<HediffComp_Disappears>()?.ticksToDisappear <= 0;
                }
                return true;
            }
        }

        public override void PostAdd(DamageInfo? dinfo)
        {
            base.PostAdd(dinfo);
            // The old faction and lord are saved before any faction change, so removal can restore
            // them.
            prevFaction = pawn.Faction;
            prevLord = pawn.GetLord();
            if (pawn.Faction != caster.Faction)
            {
                if (pawn.RaceProps.IsMechanoid && caster.IsMechanitor() && pawn.TryGetComp<CompOverseerSubject>() != null)
                {
                    pawn.GetOverseer()?.relations.RemoveDirectRelation(PawnRelationDefOf.Overseer, pawn);
                    pawn.SetFaction(Faction.OfPlayer);
                    caster.relations.AddDirectRelation(PawnRelationDefOf.Overseer, pawn);
                }
                else
                {
                    pawn.SetFaction(caster.Faction, caster);
                }
            }
        }

        public override void PostRemoved()
        {
            base.PostRemoved();
            // The faction is restored only if it differs, which avoids a needless SetFaction call.
            if (prevFaction != pawn.Faction)
            {
                pawn.SetFaction(prevFaction);
            }
            // The overseer relation is cleared for the mechanoid's current overseer, whoever that
            // is.
            if (pawn.RaceProps.IsMechanoid && caster != null && caster.IsMechanitor() && pawn.TryGetComp<CompOverseerSubject>() != null)
            {
                pawn.GetOverseer()?.relations.RemoveDirectRelation(PawnRelationDefOf.Overseer, pawn);
            }
            // The pawn rejoins its old lord only if that lord still exists and the pawn is not
            // already in it.
            if (prevLord != null && pawn.MapHeld?.lordManager.lords.Contains(prevLord) == true && prevLord != pawn.GetLord())
            {
                prevLord.AddPawn(pawn);
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref caster, "caster");
            Scribe_References.Look(ref prevFaction, "prevFaction");
            Scribe_References.Look(ref prevLord, "prevLord");
        }
    }
}
