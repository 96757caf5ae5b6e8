// Stand-in for the game's pawns and their trackers: not the real game.
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class Pawn : ThingWithComps
    {
        public PawnKindDef kindDef;
        public Name Name;
        public Pawn_HealthTracker health;
        public Pawn_StoryTracker story;

        public RaceProperties RaceProps => def.race;
        public bool Dead => health.Dead;
        public bool Downed => health.Downed;
        public bool IsColonist => Faction != null && Faction.IsPlayer && RaceProps.Humanlike;
        public override string Label => Name?.ToStringShort ?? def.label;

        public override void PostMake()
        {
            base.PostMake();
            health = new Pawn_HealthTracker(this);
            if (RaceProps.Humanlike) story = new Pawn_StoryTracker(this);
            PawnComponentsUtility.CreateInitialComponents(this);
        }

        /// <summary>
        /// Only the pather, stances, jobs, mind state and health tick in this stub; the game's pawn
        /// also ticks its needs, age and other trackers.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (!Spawned) return;
            pather.PatherTick();
            stances.StanceTrackerTick();
            jobs.JobTrackerTick();
            mindState.MindStateTick();
            health.HealthTick();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Defs.Look(ref kindDef, "kindDef");
            Scribe_Deep.Look(ref Name, "name");
            Scribe_Deep.Look(ref health, "healthTracker", this);
            Scribe_Deep.Look(ref story, "story", this);
            PawnComponentsUtility.ExposeComponents(this);
        }
    }

    public partial class Pawn_RotationTracker
    {
        public static Rot4 RotFromAngleBiased(float angle)
        {
            angle = (angle % 360f + 360f) % 360f;
            return angle < 45f || angle >= 315f ? Rot4.North : angle < 135f ? Rot4.East : angle < 225f ? Rot4.South : Rot4.West;
        }
    }

    public static partial class PawnGenerator
    {
        private static int nextName = 1;

        public static Pawn GeneratePawn(PawnKindDef kindDef, Faction faction = null) => GeneratePawn(new PawnGenerationRequest(kindDef, faction));
    }

    public partial class Name : IExposable
    {
        public string first, nick, last;
        public string ToStringShort => nick ?? first;
        public string ToStringFull => first + " '" + nick + "' " + last;
        public void ExposeData()
        {
            Scribe_Values.Look(ref first, "first");
            Scribe_Values.Look(ref nick, "nick");
            Scribe_Values.Look(ref last, "last");
        }
    }

    public partial class RaceProperties
    {
        public bool humanlike;
        public bool Humanlike => humanlike;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Pawn_StoryTracker : IExposable
    {
        public Pawn pawn;
        public TraitSet traits;

        public Pawn_StoryTracker(Pawn pawn)
        {
            this.pawn = pawn;
            traits = new TraitSet(pawn);
        }

        public void ExposeData()
        {
            Scribe_Deep.Look(ref traits, "traits", pawn);
            Scribe_Values.Look(ref favoriteColor, "favoriteColor");
        }
    }

    public partial class TraitSet : IExposable
    {
        public Pawn pawn;
        public List<Trait> allTraits = new List<Trait>();

        public TraitSet(Pawn pawn) { this.pawn = pawn; }

        public bool HasTrait(TraitDef def) => allTraits.Any(t => t.def == def);
        /// <summary>
        /// suppressConflicts is ignored, and a trait the pawn already has is added a second time;
        /// the game refuses a duplicate trait and keeps the set unchanged.
        /// </summary>
        public void GainTrait(Trait trait, bool suppressConflicts = false) => allTraits.Add(trait);
        public void ExposeData() => Scribe_Collections.Look(ref allTraits, "allTraits", LookMode.Deep);
    }

    public partial class Trait : IExposable
    {
        public TraitDef def;
        public Trait() { }
        public Trait(TraitDef def) { this.def = def; }
        public void ExposeData() => Scribe_Defs.Look(ref def, "def");
    }
}
