/*
 * Beam attack that is shown only while the pawn's WN_Byakugan ability is active at level 2. Start
 * spawns a MoonBeam animation centred on the target cell with tickToDamage set to 60.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_MoonBeam : Ability
    {
        public override bool ShouldShowGizmos
        {
            get
            {
                // The level must be exactly 2, so the gizmo is hidden at every other level.
                if (TMagicUtils.GetAbility(pawn, WN_DefOf.WN_Byakugan) is Ability ability && ability.LevelHumanReadable == 2 && ability.Active)
                {
                    return true;
                }
                return false;
            }
        }

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var cell = curTarget.Cell;
            MoonBeam moonBeam = MakeAnimation(WN_DefOf.WN_MoonBeam) as MoonBeam;
            moonBeam.tickToDamage = 60;
            moonBeam.exactPosition = cell.ToVector3Shifted();
            GenSpawn.Spawn(moonBeam, cell, pawn.Map);
        }
    }
}
