// Replacement of the framework mod's def types, written from the mod's calls.
using Verse;

namespace TaranMagicFramework
{
    public class AbilityResourceDef : Def { }
    public class AbilityDef : Def { }
    public class AnimationDef : ThingDef { }
    public class AbilityClassDef : Def { }
    public class AbilityTreeDef : Def { }
    public class AbilityModGroupDef : Def { }
    public class AbilityTierDef : Def { }
}
