/*
 * Sand wave at the target cell. Everything in the ability's area radius except the caster takes 45
 * blunt damage. Pawns are also knocked back 5 from the centre and given the sand-coffin hediff
 * from the caster's coffin ability, which sand burial later crushes.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;

namespace NarutoMod;

public class Ability_SandTsunami : Ability
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        
        var position = curTarget.Cell;
        var mote = MakeAnimation(WN_DefOf.WN_SandTsunami);
        mote.exactPosition = position.ToVector3Shifted();
        var thingsInRange = GenRadial.RadialDistinctThingsAround(position, pawn.Map, AbilityTier.AOERadius, true).ToList();
        // The mote's scale equals the radius, so the visual grows with the tier.
        mote.Scale = AbilityTier.AOERadius;
        var damage = 45;
        var knockbackStrength = 5;
        // The caster must have the coffin ability, and its current tier decides which hediff is
        // applied.
        var coffinAbility = TMagicUtils.GetAbility(pawn, WN_DefOf.WN_SandCoffinAbility);

        foreach (var thing in thingsInRange)
        {
            if (thing == pawn) {continue;}
            if (thing is Pawn target)
            {
                Ability_CrashingWave.TryToKnockBack(position, target, knockbackStrength);
                coffinAbility.AddHediff(coffinAbility.AbilityTier.hediffProps, target);
            }
            DoDamage(thing, new DamageInfo(DamageDefOf.Blunt, damage));
        }
        // The mote is spawned last, after its position and scale are set.
        GenSpawn.Spawn(mote, position, pawn.Map);
    }
}
