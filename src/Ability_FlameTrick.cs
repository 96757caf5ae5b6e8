/*
 * Starting the toggle detonates every burning ash thing on the pawn's map.
 */
using System.Linq;
using TaranMagicFramework;

namespace NarutoMod;

public class Ability_FlameTrick : Ability_Toggleable
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        ExplodeAllAshBurning();
    }

    private void ExplodeAllAshBurning()
    {
        // Each pass re-reads the first remaining ash instead of iterating the list, since
        // exploding changes it. The loop ends only when none remain.
        while (true)
            if (pawn.Map.listerThings.ThingsOfDef(WN_DefOf.WN_AshBurning).FirstOrDefault() is AshBurning ashBurning)
                ashBurning.Explode();
            else break;
    }
}
