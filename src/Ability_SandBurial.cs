/*
 * Crushes everyone held in a sand coffin. Every pawn on the map with that hediff loses it and
 * takes 56 crush damage that ignores armour, credited to the caster.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod;

public class Ability_SandBurial : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        // The pawn list is copied because the damage can kill pawns and change the map's list
        // during the loop.
        foreach (var victim in pawn.Map.mapPawns.AllPawns.ToList())
        {
            var hediff = victim.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_SandCoffin);
            if (hediff != null)
            {
                victim.health.RemoveHediff(hediff);
                var damage = new DamageInfo(DamageDefOf.Crush, 56f, 0f, -1f, pawn);
                damage.SetIgnoreArmor(true);
                victim.TakeDamage(damage);
            }
        }
    }
}
