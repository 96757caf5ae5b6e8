// Replacement of the framework mod's hediff and overlay types, written from the mod's calls.
using Verse;

namespace TaranMagicFramework
{
    public partial class HediffProps
    {
        public HediffDef hediff;
        public int durationTicks;
        public bool onTarget;
    }

    public partial class OverlayProps
    {
        public AnimationDef overlay;
        public bool onTarget;
        public bool destroyOverlaysOnEnd = true;
        public int duration;
    }

    public partial class HediffAbility : HediffWithComps
    {
        public Ability ability;
        public int durationTicks;

        public override bool ShouldRemove => base.ShouldRemove || durationTicks > 0 && ageTicks >= durationTicks;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref ability, "ability");
            Scribe_Values.Look(ref durationTicks, "durationTicks");
        }
    }

    public partial class Hediff_Drawable : HediffWithComps { }

    public partial class HediffCompProperties_Drawable : HediffCompProperties
    {
        public AnimationDef animation;
        public HediffCompProperties_Drawable() { compClass = typeof(HediffComp_Drawable); }
    }

    public partial class HediffComp_Drawable : HediffComp
    {
        public Mote_Animation moteAnimation;

        public override void CompPostPostAdd(DamageInfo? dinfo)
        {
            base.CompPostPostAdd(dinfo);
            var def = (props as HediffCompProperties_Drawable)?.animation;
            if (def == null) return;
            moteAnimation = (Mote_Animation)ThingMaker.MakeThing(def);
            moteAnimation.expireInTick = -1;
            moteAnimation.Attach(Pawn);
            if (Pawn.Spawned)
            {
                moteAnimation.exactPosition = Pawn.DrawPos;
                GenSpawn.Spawn(moteAnimation, Pawn.Position, Pawn.Map);
            }
        }

        public override void CompPostPostRemoved()
        {
            base.CompPostPostRemoved();
            if (moteAnimation != null && !moteAnimation.Destroyed) moteAnimation.Destroy();
        }

        public override void CompExposeData()
        {
            base.CompExposeData();
            Scribe_References.Look(ref moteAnimation, "moteAnimation");
        }
    }
}
