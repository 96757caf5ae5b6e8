// Stand-in for the game's gear, health and character tabs, pawn name colours, undrafted orders, command extras and caravan forming: not the real game.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Verse;

namespace UnityEngine
{
    public partial struct Color
    {
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
    }
}

namespace Verse
{
    public partial class KeyBindingDef : Def { }

    public partial class FloatMenuOption
    {
        public string Label;
        public System.Action action;
    }

    public abstract partial class Command
    {
        public KeyBindingDef hotKey;
        public int groupKey;
        public bool shrinkable;
    }

    public partial class Command_Toggle
    {
        public SoundDef turnOnSound, turnOffSound;
    }
}

namespace RimWorld
{
    [DefOf]
    public static partial class KeyBindingDefOf
    {
        public static KeyBindingDef Command_ColonistDraft;
    }

    public static partial class SoundDefOf
    {
        public static SoundDef DraftOn, DraftOff;
    }

    public abstract partial class ITab
    {
        public Pawn SelPawn => SelThing as Pawn;
    }

    // A row per piece of equipment, apparel and inventory: its label, and a drop button where the player controls the pawn.
    public partial class ITab_Pawn_Gear : ITab
    {
        public Pawn SelPawnForGear => SelThing is Corpse corpse ? corpse.InnerPawn : SelPawn;

        public bool CanControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => SelPawnForGear.Spawned && !SelPawnForGear.Downed && !SelPawnForGear.InMentalState && SelPawnForGear.Faction == Faction.OfPlayer;
        }

        public override bool IsVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => SelPawnForGear != null && (SelPawnForGear.RaceProps.Humanlike || SelPawnForGear.equipment != null || SelPawnForGear.inventory.innerContainer.Count > 0);
        }

        /// <summary>
        /// Only a row per thing is drawn in this stub, unlike the game's tab, which also shows
        /// mass, comfortable temperature and armor.
        /// </summary>
        public override void FillTab()
        {
            float y = 0f;
            var pawn = SelPawnForGear;
            foreach (var t in pawn.equipment?.AllEquipmentListForReading.ToList() ?? new List<ThingWithComps>()) DrawThingRow(ref y, size.x, t);
            foreach (var t in pawn.apparel?.WornApparel.ToList() ?? new List<Apparel>()) DrawThingRow(ref y, size.x, t);
            foreach (var t in pawn.inventory.innerContainer.ToList()) DrawThingRow(ref y, size.x, t, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawThingRow(ref float y, float width, Thing thing, bool inventory = false)
        {
            if (CanControl) Widgets.ButtonText(new Rect(width - 24f, y, 24f, 24f), "DropThing".Translate());
            Widgets.Label(new Rect(36f, y, width - 60f, 28f), thing.LabelCap);
            y += 28f;
        }
    }

    // The overview, and the operations list where the pawn can have any.
    public partial class ITab_Pawn_Health : ITab
    {
        public Pawn PawnForHealth => SelThing is Corpse corpse ? corpse.InnerPawn : SelPawn;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldAllowOperations() => PawnForHealth != null && !PawnForHealth.Dead && PawnForHealth.RaceProps.Humanlike;

        /// <summary>
        /// Only two labels are drawn in this stub, unlike the game, which draws the full health
        /// card.
        /// </summary>
        public override void FillTab()
        {
            Widgets.Label(new Rect(0f, 0f, 120f, 30f), "HealthOverview".Translate());
            if (ShouldAllowOperations()) Widgets.Label(new Rect(120f, 0f, 120f, 30f), "MedicalOperations".Translate());
        }
    }

    public partial class ITab_Pawn_Character : ITab
    {
        public Pawn PawnToShowInfoAbout => SelThing is Corpse corpse ? corpse.InnerPawn : SelPawn;

        public override bool IsVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => PawnToShowInfoAbout?.story != null;
        }
    }

    public static partial class PawnNameColorUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color PawnNameColorOf(Pawn pawn) => pawn.Faction != null && pawn.Faction.HostileTo(Faction.OfPlayer) ? Color.red : Color.white;
    }

    public static partial class FloatMenuMakerMap
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddUndraftedOrders(Vector3 clickPos, Pawn pawn, List<FloatMenuOption> opts) => AddJobGiverWorkOrders(clickPos, pawn, opts, false);
    }
}

namespace RimWorld.Planet
{
    using RimWorld;

    public static partial class CaravanFormingUtility
    {
        // The player's pawns on the map who can leave.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Pawn> AllSendablePawns(Map map, bool allowEvenIfDowned = false, bool allowEvenIfInMentalState = false) =>
            map.listerThings.AllThings.OfType<Pawn>().Where(p => p.Faction == Faction.OfPlayer && !p.Dead && (allowEvenIfDowned || !p.Downed) && (allowEvenIfInMentalState || !p.InMentalState)).ToList();
    }
}
