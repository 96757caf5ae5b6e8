// Stand-in for the game's pawn data that a copy of a pawn carries over (names, genes, age, looks, policies, schedule, apparel, ideo): not the real game.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class NameTriple : Name
    {
        public NameTriple(string first, string nick, string last)
        {
            this.first = first;
            this.nick = nick;
            this.last = last;
        }

        public NameTriple() { }
        public string First => first;
        public string Nick => nick;
        public string Last => last;
    }

    public partial class Hediff
    {
        public virtual Hediff Clone() => (Hediff)MemberwiseClone();
    }

    public partial class HediffWithComps
    {
        public override Hediff Clone()
        {
            var clone = (HediffWithComps)base.Clone();
            clone.comps = comps.Select(c => (HediffComp)c.Clone()).ToList();
            foreach (var c in clone.comps) c.parent = clone;
            return clone;
        }
    }

    public partial class HediffComp
    {
        public HediffComp Clone() => (HediffComp)MemberwiseClone();
    }

    public partial class UniqueIDsManager
    {
        public int GetNextHediffID() => Hediff.NextID();
    }

    public static partial class Find
    {
        public static readonly UniqueIDsManager UniqueIDsManager = new UniqueIDsManager();
    }

    public partial class Pawn
    {
        public Pawn_FoodRestrictionTracker foodRestriction;
        public Pawn_OutfitTracker outfits;
        public Pawn_DrugPolicyTracker drugs;
        public Pawn_TimetableTracker timetable;
        public Pawn_IdeoTracker ideo;
        public Ideo Ideo => ideo?.Ideo;
    }

    public partial class Pawn_GeneTracker
    {
        public XenotypeDef xenotype;
        public string xenotypeName;
        public List<Gene> GenesListForReading => endogenes.Concat(xenogenes).ToList();
        public List<Gene> Xenogenes => xenogenes;

        public void RemoveGene(Gene gene)
        {
            endogenes.Remove(gene);
            xenogenes.Remove(gene);
        }
    }

    public partial class XenotypeDef : Def { }

    public partial class ThingDef
    {
        public ApparelProperties apparel;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Pawn_AgeTracker
    {
        public Pawn_AgeTracker Clone() => (Pawn_AgeTracker)MemberwiseClone();
    }

    public partial class HairDef : Def { }
    public partial class BeardDef : Def { }

    public partial class Pawn_StoryTracker
    {
        public Color skinColorBase = Color.white, hairColor = Color.white;
        public HairDef hairDef;
    }

    public partial class Pawn_StyleTracker
    {
        public BeardDef beardDef;
    }

    public enum HostilityResponseMode { Ignore, Attack, Flee }
    public enum MedicalCareCategory { NoCare, NoMeds, HerbalOrWorse, NormalOrWorse, Best }

    public partial class Area { }

    public partial class Pawn_PlayerSettings
    {
        public HostilityResponseMode hostilityResponse = HostilityResponseMode.Flee;
        public Area AreaRestriction;
        public MedicalCareCategory medCare = MedicalCareCategory.Best;
        public bool selfTend;
    }

    public partial class FoodRestriction { }
    public partial class Outfit { }
    public partial class DrugPolicy { }
    public partial class TimeAssignmentDef : Def { }

    public partial class Pawn_FoodRestrictionTracker
    {
        public FoodRestriction CurrentFoodRestriction;
    }

    public partial class Pawn_OutfitTracker
    {
        public Outfit CurrentOutfit;
    }

    public partial class Pawn_DrugPolicyTracker
    {
        public DrugPolicy CurrentPolicy;
    }

    public partial class Pawn_TimetableTracker
    {
        public Pawn pawn;
        public List<TimeAssignmentDef> times = new List<TimeAssignmentDef>();
        public Pawn_TimetableTracker(Pawn pawn) { this.pawn = pawn; }
    }

    public partial class Pawn_IdeoTracker
    {
        public Ideo ideo;
        public Ideo Ideo => ideo;
    }

    public partial class MemoryThoughtHandler
    {
        public void RemoveMemory(Thought_Memory th) => Memories.Remove(th);
    }

    public partial class Pawn_RelationsTracker
    {
        public void ClearAllRelations() => directRelations.Clear();
    }

    public enum Passion { None, Minor, Major }

    public partial class SkillRecord
    {
        public Passion passion;
        public float xpSinceMidnight;
    }

    public partial class ApparelLayerDef : Def { }

    [DefOf]
    public static partial class ApparelLayerDefOf
    {
        public static ApparelLayerDef Belt;
    }

    public partial class ApparelProperties
    {
        public List<ApparelLayerDef> layers = new List<ApparelLayerDef>();
    }

    public partial class Pawn_ApparelTracker
    {
        /// <summary>
        /// Nothing already worn is taken off or dropped in this stub, so dropReplacedApparel does
        /// nothing; the game first removes worn apparel that conflicts with the new piece.
        /// </summary>
        public void Wear(Apparel newApparel, bool dropReplacedApparel = true, bool locked = false)
        {
            wornApparel.Add(newApparel);
            if (locked) lockedApparel.Add(newApparel);
        }

        public void LockAll() => lockedApparel = wornApparel.ToList();

        public void DestroyAll(DestroyMode mode = DestroyMode.Vanish)
        {
            foreach (var a in wornApparel.ToList()) a.Destroy(mode);
            wornApparel.Clear();
            lockedApparel.Clear();
        }
    }
}

namespace Unity.Jobs
{
    // Ability_ShadowClone.cs imports this namespace.
    internal static class NamespaceInUse { }
}
