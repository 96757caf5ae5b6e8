// Stand-in for the game's gizmos, targeter, targeting parameters and hostility: not the real game.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public abstract partial class Gizmo
    {
        public bool disabled;
        public string disabledReason;
        public void Disable(string reason = null)
        {
            disabled = true;
            disabledReason = reason;
        }
    }

    public partial class Command_Toggle : Command
    {
        public Func<bool> isActive;
        public Action toggleAction;
        public override void ProcessInput(Event ev) => toggleAction();
    }

    public partial class Thing
    {
        public virtual IEnumerable<Gizmo> GetGizmos() { yield break; }
    }

    public partial class ThingWithComps
    {
        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (var comp in comps)
            {
                foreach (var gizmo in comp.CompGetGizmosExtra()) yield return gizmo;
            }
        }
    }

    public partial class ThingComp
    {
        public virtual IEnumerable<Gizmo> CompGetGizmosExtra() { yield break; }
    }

    public partial class Pawn
    {
        /// <summary>
        /// A colonist held by another faction still counts as player-controlled here; the game also
        /// requires the pawn to have no host faction.
        /// </summary>
        public bool IsColonistPlayerControlled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Spawned && IsColonist && !InMentalState;
        }

        /// <summary>
        /// Only comp gizmos reach the player here; the game's pawn also adds its own commands, such
        /// as drafting and equipment gizmos.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (var gizmo in base.GetGizmos()) yield return gizmo;
        }
    }

    public partial struct TargetInfo
    {
        public Thing Thing => thingInt;
        public bool HasThing => thingInt != null;
        public IntVec3 Cell => thingInt?.Position ?? cellInt;
    }

    public partial struct LocalTargetInfo
    {
        public TargetInfo ToTargetInfo(Map map) => HasThing ? new TargetInfo(Thing) : new TargetInfo(Cell, map);
    }

    public static partial class Find
    {
        public static Targeter Targeter => Current.Game.targeter;
    }

    public partial class Game
    {
        public Targeter targeter = new Targeter();
    }
}

namespace RimWorld
{
    using Verse;

    public partial class TargetingParameters
    {
        public bool canTargetPawns = true, canTargetBuildings = true, canTargetLocations;
        public Predicate<TargetInfo> validator;

        public bool CanTarget(TargetInfo targ)
        {
            if (validator != null && !validator(targ)) return false;
            if (!targ.HasThing) return canTargetLocations && targ.Cell.IsValid;
            return targ.Thing is Pawn ? canTargetPawns : targ.Thing is Building && canTargetBuildings;
        }
    }

    // Holds one targeting at a time; Pick stands for the player's click on the map.
    public partial class Targeter
    {
        public TargetingParameters targetParams;
        public Action<LocalTargetInfo> action;
        public Pawn caster;

        public bool IsTargeting => action != null;

        public void BeginTargeting(TargetingParameters targetParams, Action<LocalTargetInfo> action, Pawn caster = null)
        {
            this.targetParams = targetParams;
            this.action = action;
            this.caster = caster;
        }

        public void StopTargeting() => action = null;

        // A target the parameters accept ends the targeting and gets the action; another leaves it on.
        public bool Pick(LocalTargetInfo target)
        {
            var act = action;
            if (act == null || !target.IsValid || !targetParams.CanTarget(target.ToTargetInfo(caster?.Map ?? Find.CurrentMap))) return false;
            StopTargeting();
            act(target);
            return true;
        }
    }

    public static partial class GenHostility
    {
        /// <summary>
        /// Only faction relations count here, so a pawn with no faction is never hostile; the game
        /// also treats things such as manhunting animals and berserk pawns as hostile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HostileTo(this Thing a, Thing b) => a != b && a.Faction != null && b.Faction != null && a.Faction.HostileTo(b.Faction);
    }

    public static partial class MessageTypeDefOf
    {
        public static MessageTypeDef RejectInput;
    }
}

namespace RimWorld.Utility
{
    // Ability_Kamui.cs imports this namespace.
    internal static class NamespaceInUse { }
}
