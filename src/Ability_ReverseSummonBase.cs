/*
 * Reverse summoning. Start queues a ReverseSummonData in GameComponent_Naruto that holds the pawn,
 * its map, its position and a return tick seven days ahead (7 × 60000 ticks). It then plays the
 * desummoning overlay and despawns the pawn.
 */
using TaranMagicFramework;
using RimWorld;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public abstract class Ability_ReverseSummonBase : Ability
    {
        public abstract AbilityDef AbilityToLearn { get; }
        /// <summary>
        /// The gizmo hides once the pawn already has AbilityToLearn.
        /// </summary>
        public override bool ShouldShowGizmos => base.ShouldShowGizmos && TMagicUtils.GetAbility(pawn, AbilityToLearn) == null;
        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            GameComponent_Naruto.Instance.reverseSummonDatas.Add(new ReverseSummonData()
            {
                pawn = pawn,
                map = pawn.Map,
                pos = pawn.Position,
                tickToAppear = Find.TickManager.TicksGame + GenDate.TicksPerDay * 7,
                sourceAbility = this
            });

            // The overlay is spawned before DeSpawn, while the pawn still has a map and a
            // position.
            WN_Utils.SpawnAnimation(this.pawn, WN_DefOf.WN_DesummoningOverlay);
            pawn.DeSpawn();
        }

        public virtual void OnLearnFail()
        {

        }
    }
}
