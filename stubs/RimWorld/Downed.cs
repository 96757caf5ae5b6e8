// Stand-in for the game's downing, dropping and equipping gear, notifications about pawns and health fixes: not the real game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;

namespace Verse
{
    public partial class Pawn_HealthTracker
    {
        // Down once the injuries add up to half the pawn's hit points.
        public void CheckForStateChange(DamageInfo? dinfo, Hediff hediff)
        {
            // The game downs a pawn when it cannot stay awake or move, or when pain passes its
            // shock threshold, rather than by summed severity.
            if (!dead && !downed && hediffSet.hediffs.OfType<Hediff_Injury>().Sum(h => h.Severity) >= pawn.MaxHitPoints * 0.5f) MakeDowned(dinfo, hediff);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MakeDowned(DamageInfo? dinfo, Hediff hediff)
        {
            if (downed) return;
            downed = true;
            pawn.jobs.StopAll();
            pawn.DropAndForbidEverything(true);
            PawnDiedOrDownedThoughtsUtility.TryGiveThoughts(pawn, dinfo, PawnDiedOrDownedThoughtsKind.Downed);
            if (PawnUtility.ShouldSendNotificationAbout(pawn)) Messages.Message("MessageDowned".Translate(pawn.LabelShort), pawn, MessageTypeDefOf.NegativeHealthEvent);
        }
    }

    public partial class Pawn
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropAndForbidEverything(bool keepInventoryAndEquipmentIfInBed = false, bool rememberPrimary = false)
        {
            if (Spawned) equipment?.DropAllEquipment(Position, true, rememberPrimary);
        }
    }

    public partial class Pawn_EquipmentTracker
    {
        public List<ThingWithComps> AllEquipmentListForReading => equipment;

        // Drops every piece on the pawn's map at pos.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropAllEquipment(IntVec3 pos, bool forbid = true, bool rememberPrimary = false)
        {
            // The forbid argument is ignored in this stub; the game can forbid dropped gear when
            // it is set.
            var map = pawn.Map;
            foreach (var eq in equipment.ToList())
            {
                equipment.Remove(eq);
                eq.holdingOwner = null;
                if (map != null) GenSpawn.Spawn(eq, pos, map);
            }
        }

        public void DestroyAllEquipment(DestroyMode mode = DestroyMode.Vanish)
        {
            foreach (var eq in equipment.ToList()) eq.Destroy(mode);
            equipment.Clear();
        }
    }

    public static partial class HealthUtility
    {
        // Cures the worst injury or missing part; with nothing to fix the text is empty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TaggedString FixWorstHealthCondition(Pawn pawn, params HediffDef[] hediffDefsToIgnore)
        {
            // The game chooses what to fix by a fixed order of condition kinds, not by severity
            // alone.
            var worst = pawn.health.hediffSet.hediffs.Where(h => (h is Hediff_Injury || h is Hediff_MissingPart) && !hediffDefsToIgnore.Contains(h.def))
                .OrderByDescending(h => h.Severity).FirstOrDefault();
            return worst == null ? new TaggedString("") : Cure(worst);
        }

        public static TaggedString Cure(Hediff hediff)
        {
            hediff.pawn.health.RemoveHediff(hediff);
            return "HealingCureHediff".Translate(hediff.def.label);
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static partial class MessageTypeDefOf
    {
        public static MessageTypeDef NegativeHealthEvent;
    }

    public static partial class ThingDefOf
    {
        public static ThingDef Apparel_Parka;
    }

    public static partial class EquipmentUtility
    {
        // A pawn that carries gear can equip anything but pawns and corpses.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanEquip(Thing thing, Pawn pawn, out string cantReason, bool checkBonded = true)
        {
            cantReason = pawn.equipment == null ? "NoEquipment" : null;
            return cantReason == null && !(thing is Pawn) && !(thing is Corpse);
        }
    }

    public static partial class PawnUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ShouldSendNotificationAbout(Pawn p) => p.Faction != null && p.Faction.IsPlayer;
    }
}
