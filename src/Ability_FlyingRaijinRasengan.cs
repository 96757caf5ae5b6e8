/*
 * Adds a Rasengan hit to the Flying Raijin teleport. The overlay made at the start is kept, and
 * saved, until the arrival, when the target is struck.
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System.Security.Policy;
using TaranMagicFramework;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_FlyingRaijinRasengan : Ability_FlyingRaijin
    {
        public Mote_Animation rasenganAnimation;
        public override void StartTeleport(Thing target)
        {
            base.StartTeleport(target);
            rasenganAnimation = MakeAnimation(new OverlayProps
            {
                overlay = WN_DefOf.WN_RasenganOverlay,
                onTarget = false
            });
            WN_DefOf.WN_RasenganSound.PlayOneShot((SoundInfo)(Thing)base.pawn);
        }

        public override void DoAction(Thing target)
        {
            base.DoAction(target);

            var rasengan = TMagicUtils.GetAbility(pawn, WN_DefOf.WN_Rasengan);

            // Knockback and 54 blunt damage happen only if the caster also has the Rasengan
            // ability. The overlay is destroyed either way.
            if (rasengan != null)
            {
                Ability_CrashingWave.TryToKnockBack(rasengan.pawn.Position, target, 6);
                rasengan.DoDamage(target, new DamageInfo(DamageDefOf.Blunt, 54));
            }

            rasenganAnimation.Destroy();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Saved by reference, so a save between start and arrival still lets DoAction destroy
            // the overlay.
            Scribe_References.Look(ref rasenganAnimation, "rasenganAnimation");
        }
    }
}
