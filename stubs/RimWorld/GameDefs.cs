// Stand-in for the game's def types: not the real game.
using System;
using System.Collections.Generic;
namespace Verse
{
    public partial class ThingDef : BuildableDef
    {
        public Type thingClass = typeof(Thing);
        public List<CompProperties> comps = new List<CompProperties>();
        public RaceProperties race;
    }
    public partial class BuildableDef : Def { }
    public partial class HediffDef : Def
    {
        /// <summary>
        /// Defaults to HediffWithComps here; the game's HediffDef defaults to Hediff.
        /// </summary>
        public Type hediffClass = typeof(HediffWithComps);
        public List<HediffCompProperties> comps;
        public float initialSeverity = 0.5f;
    }
    public partial class BodyPartDef : Def { }
    public partial class DamageDef : Def { }
    public partial class DamageArmorCategoryDef : Def { }
    public partial class EffecterDef : Def { }
    public partial class JobDef : Def { }
    public partial class MentalStateDef : Def { }
    public partial class ShaderTypeDef : Def { }
    public partial class SoundDef : Def { }
    public partial class ThinkTreeDef : Def { }
    public partial class WeatherDef : Def { }
    public partial class PawnKindDef : Def
    {
        public ThingDef race;
    }
    public partial class RecipeDef : Def { }
    public partial class GeneDef : Def { }
    public partial class GeneCategoryDef : Def { }
}

namespace Verse.AI
{
    public partial class DutyDef : Def { }
}

namespace RimWorld
{
    using Verse;
    public partial class StatDef : Def { }
    public partial class TraitDef : Def { }
    public partial class TattooDef : Def { }
    public partial class HistoryEventDef : Def { }
    public partial class PreceptDef : Def { }
    public partial class ThoughtDef : Def { }
    public partial class FactionDef : Def
    {
        public bool isPlayer;
    }
    public partial class RoyalTitleDef : Def { }
}
