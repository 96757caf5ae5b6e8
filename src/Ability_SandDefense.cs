using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_SandDefense : Ability_Toggleable
    {
    }
}
