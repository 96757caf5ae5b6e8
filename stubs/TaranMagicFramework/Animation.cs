// Replacement of the framework mod's animation motes and graphics, written from the mod's calls.
using System;
using UnityEngine;
using Verse;

namespace TaranMagicFramework
{
    public interface IAnimated
    {
        AnimationDef AnimationDef { get; }
        int CurInd { get; set; }
        int CurLoopInd { get; set; }
        int PrevTick { get; set; }
        float Angle { get; }
        Vector3 ExactScale { get; set; }
        Vector2? SizeOverride { get; }
        void OnCycle_Completion();
    }

    public partial class Graphic_Animation : Graphic_Collection
    {
        public IAnimated animated;
    }

    public partial class Mote_Animation : Mote, IAnimated
    {
        public Ability sourceAbility;
        public int activatedTick, expireInTick, curInd, curLoopInd, prevTick;
        public float angle;
        private bool actionDone;

        public AnimationDef AnimationDef => def as AnimationDef;
        public int CurInd { get => curInd; set => curInd = value; }
        public int CurLoopInd { get => curLoopInd; set => curLoopInd = value; }
        public int PrevTick { get => prevTick; set => prevTick = value; }
        public float Angle => angle;
        public Vector3 ExactScale { get => new Vector3(Scale, 1f, Scale); set => Scale = value.x; }
        public Vector2? SizeOverride => null;
        public void OnCycle_Completion() => curLoopInd++;

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            if (!respawningAfterLoad) activatedTick = prevTick = Find.TickManager.TicksGame;
        }

        public override void Tick()
        {
            base.Tick();
            if (Destroyed) return;
            int age = Find.TickManager.TicksGame - activatedTick;
            int perFrame = Math.Max(1, AnimationDef?.ticksPerFrame ?? 1), frames = Math.Max(1, AnimationDef?.frameCount ?? 1), cycle = perFrame * frames;
            curInd = age / perFrame % frames;
            if (age > 0 && age % cycle == 0) OnCycle_Completion();
            prevTick = Find.TickManager.TicksGame;
            int actionFrame = AnimationDef?.actionFrame ?? -1;
            if (!actionDone && age >= (actionFrame < 0 ? frames - 1 : actionFrame) * perFrame)
            {
                actionDone = true;
                DoAction();
            }
            if (!Destroyed && (expireInTick > 0 ? age >= expireInTick : expireInTick == 0 && age >= cycle)) Destroy();
        }

        public virtual void DoAction() { }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref sourceAbility, "sourceAbility");
            Scribe_Values.Look(ref activatedTick, "activatedTick");
            Scribe_Values.Look(ref expireInTick, "expireInTick");
            Scribe_Values.Look(ref curInd, "curInd");
            Scribe_Values.Look(ref curLoopInd, "curLoopInd");
            Scribe_Values.Look(ref actionDone, "actionDone");
            Scribe_Values.Look(ref angle, "angle");
        }
    }
}
