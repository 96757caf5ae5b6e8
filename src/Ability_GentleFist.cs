/*
 * Toggleable ability with no behaviour beyond the inherited on and off state.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class Ability_GentleFist : Ability_Toggleable
    {

    }
}
