/*
 * Turret building tied to the ice mirror ability that created it.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class IceMirror : Building_TurretGun
    {
        public Ability_IceMirror source;
        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            base.Destroy(mode);
            // Removing itself from the ability's iceMirrors list keeps that list to live mirrors.
            source.iceMirrors.Remove(this);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Saved as a reference so the link to the ability survives save and load.
            Scribe_References.Look<Ability_IceMirror>(ref source, "source");
        }
    }
}
