/*
 * Animation mote that, when its animation fires its action, forwards the call to whichever
 * teleport ability it belongs to: Ability_Teleport gets a plain DoAction and Ability_FlyingRaijin
 * gets the stored target.
 */
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    public class Teleport_Overlay : Mote_Animation
    {
        public Pawn pawn;

        public Thing target;

        public override void DoAction()
        {
            base.DoAction();
            if (sourceAbility is Ability_Teleport teleport)
            {
                teleport.DoAction();
            }
            else if (sourceAbility is Ability_FlyingRaijin flyingRaijin)
            {
                flyingRaijin.DoAction(target);
            }
        }

        /// <summary>
        /// Pawn and target are saved as references so a reloaded mote still passes the same target.
        /// </summary>
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref pawn, "pawn");
            Scribe_References.Look(ref target, "target");
        }
    }
}
