/*
 * A lasting ability that ends itself on any tick when the pawn is neither busy aiming at a valid
 * focus target nor carrying its weapon openly.
 */
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod;

public class Ability_ChakraBlade : Ability
{
    public override bool IsInstantAction => false;

    public override void Tick()
    {
        base.Tick();
        if (!Active)
        {
            return;
        }

        if (pawn.stances.curStance is Stance_Busy { neverAimWeapon: false, focusTarg: { IsValid: true } })
        {
            return;
        }

        if (pawn.Drawer.renderer.CarryWeaponOpenly())
        {
            return;
        }

        // Reaching this line means both keep-alive checks failed, so the blade ends on the same
        // tick.
        End();
    }
}
