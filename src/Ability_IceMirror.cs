/*
 * Ice mirror ability: makes an ice mirror turret at the target cell and keeps the mirrors it made;
 * each mirror takes itself off the list when destroyed.
 */
using System.Collections.Generic;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    public class Ability_IceMirror : Ability
    {
        public List<IceMirror> iceMirrors = new List<IceMirror>();

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            var mirror = (IceMirror)ThingMaker.MakeThing(WN_DefOf.WN_IceMirror);
            mirror.source = this;
            mirror.SetFaction(pawn.Faction);
            iceMirrors.Add((IceMirror)GenSpawn.Spawn(mirror, curTarget.Cell, pawn.Map));
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref iceMirrors, "iceMirrors", LookMode.Reference);
        }
    }
}
