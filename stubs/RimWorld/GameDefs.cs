// Stand-in for the game's def types: not the real game.
namespace Verse
{
    public class ThingDef : BuildableDef { }
    public class BuildableDef : Def { }
    public class HediffDef : Def { }
    public class BodyPartDef : Def { }
    public class DamageDef : Def { }
    public class DamageArmorCategoryDef : Def { }
    public class EffecterDef : Def { }
    public class JobDef : Def { }
    public class MentalStateDef : Def { }
    public class ShaderTypeDef : Def { }
    public class SoundDef : Def { }
    public class ThinkTreeDef : Def { }
    public class WeatherDef : Def { }
    public class PawnKindDef : Def { }
    public class RecipeDef : Def { }
    public class GeneDef : Def { }
    public class GeneCategoryDef : Def { }
}

namespace Verse.AI
{
    public class DutyDef : Def { }
}

namespace RimWorld
{
    using Verse;
    public class StatDef : Def { }
    public class TraitDef : Def { }
    public class TattooDef : Def { }
    public class HistoryEventDef : Def { }
    public class PreceptDef : Def { }
    public class ThoughtDef : Def { }
    public class FactionDef : Def { }
    public class RoyalTitleDef : Def { }
}
