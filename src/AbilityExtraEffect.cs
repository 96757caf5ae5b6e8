/*
 * Three abilities with one-shot effects: one launches the caster as a flyer to the target cell,
 * one (built on the mole burrow ability) crushes and stuns everything next to the caster when the
 * burrow ends, and one replaces the caster with eight summoned copies that inherit its summon
 * overlay scale and remaining lifetime.
 */
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class Ability_FoodCartDestroyer : TaranMagicFramework.Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            // The start position and map are read before MakeFlyer, which takes the pawn into the
            // flyer.
            var position = pawn.Position;
            var targetPosition = curTarget.Cell;
            var map = pawn.Map;
            pawn.jobs.StopAll();
            var flyer = PawnFlyer.MakeFlyer(WN_DefOf.WN_FoodCartDestroyerJumper, pawn, targetPosition);
            if (flyer != null)
            {
                FleckMaker.ThrowDustPuff(position.ToVector3Shifted() + Gen.RandomHorizontalVector(0.5f), map, 2f);
                GenSpawn.Spawn(flyer, targetPosition, map, WipeMode.Vanish);
            }
        }
    }

    public class Ability_BurrowSnake : Ability_Mole
    {
        public override ThingDef Hole => WN_DefOf.WN_HoleSnake;

        public override void End()
        {
            base.End();
            // Radius 1.5 covers the caster's cell and its eight neighbours; every thing there
            // except the caster takes 30 crush damage, and pawns are stunned for 240 ticks first.
            foreach (var thing in GenRadial.RadialDistinctThingsAround(pawn.Position, pawn.Map, 1.5f, true))
            {
                if (thing != pawn)
                {
                    if (thing is Pawn victim)
                    {
                        victim.stances?.stunner?.StunFor(240, this.pawn, true, true);
                    }
                    thing.TakeDamage(new DamageInfo(DamageDefOf.Crush, 30f, 1f, -1f, this.pawn));
                }
            }
        }
    }

    public class Ability_SplitSlug : TaranMagicFramework.Ability
    {
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            Hediff_Summoned casterSummoned = pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Summoned) as Hediff_Summoned;
            for (int i = 0; i < 8; i++)
            {
                Pawn split = PawnGenerator.GeneratePawn(WN_DefOf.WN_KatsuyuSplit);
                GenSpawn.Spawn(split, pawn.Position, pawn.Map);
                WN_Utils.TameAndTrain(pawn, split);
                Hediff_Summoned splitSummoned = HediffMaker.MakeHediff(WN_DefOf.WN_Summoned, split) as Hediff_Summoned;
                splitSummoned.overlayScale = casterSummoned.overlayScale;
                // Each split copies the ticks left on the caster's summon timer, so all eight
                // vanish when the original would have.
                splitSummoned.TryGetComp<HediffComp_Disappears>().ticksToDisappear = casterSummoned.TryGetComp<HediffComp_Disappears>().ticksToDisappear;
                split.health.AddHediff(splitSummoned);
            }

            // The caster is destroyed only after all eight splits are spawned, so they take its
            // place.
            pawn.Destroy();
        }
    }
}
