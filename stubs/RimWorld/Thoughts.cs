// Stand-in for the game's situational thoughts (thought workers and their stages): not the real game.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class ThoughtDef
    {
        public Type workerClass;
        public List<ThoughtStage> stages = new List<ThoughtStage>();
        private ThoughtWorker workerInt;

        public ThoughtWorker Worker => workerClass == null ? null : workerInt ??= MakeWorker();

        private ThoughtWorker MakeWorker()
        {
            var w = (ThoughtWorker)Activator.CreateInstance(workerClass);
            w.def = this;
            return w;
        }
    }

    public partial class ThoughtStage
    {
        public string label;
        public float baseMoodEffect;
    }

    public partial struct ThoughtState
    {
        private int stageIndex;
        public bool Active => stageIndex >= 0;
        public int StageIndex => stageIndex;
        public static ThoughtState Inactive => new ThoughtState { stageIndex = -1 };
        public static ThoughtState ActiveAtStage(int stageIndex) => new ThoughtState { stageIndex = stageIndex };
    }

    public abstract partial class ThoughtWorker
    {
        public ThoughtDef def;
        public ThoughtState CurrentState(Pawn p) => CurrentStateInternal(p);
        public abstract ThoughtState CurrentStateInternal(Pawn p);
    }

    public abstract partial class ThoughtWorker_Precept : ThoughtWorker
    {
        /// <summary>
        /// Calls ShouldHaveThought with no check that the Ideology expansion is active; the game's
        /// precept worker returns inactive when it is not.
        /// </summary>
        public override ThoughtState CurrentStateInternal(Pawn p) => ShouldHaveThought(p);
        public abstract ThoughtState ShouldHaveThought(Pawn p);
    }

    public partial class Thought_Situational
    {
        public ThoughtDef def;
        public Pawn pawn;
        public int CurStageIndex;
        public ThoughtStage CurStage => def.stages[CurStageIndex];
        public float MoodOffset() => CurStage.baseMoodEffect;
    }

    // Asks every thought def with a worker whether the pawn has its thought now, and at which stage.
    public partial class SituationalThoughtHandler
    {
        public Pawn pawn;
        public SituationalThoughtHandler(Pawn pawn) { this.pawn = pawn; }

        public void AppendMoodThoughts(List<Thought_Situational> outThoughts)
        {
            foreach (var def in DefDatabase<ThoughtDef>.AllDefs.Where(d => d.workerClass != null))
            {
                var state = def.Worker.CurrentState(pawn);
                if (state.Active) outThoughts.Add(new Thought_Situational { def = def, pawn = pawn, CurStageIndex = Math.Min(state.StageIndex, def.stages.Count - 1) });
            }
        }
    }

    public partial class ThoughtHandler
    {
        private SituationalThoughtHandler situationalInt;
        public SituationalThoughtHandler situational => situationalInt ??= new SituationalThoughtHandler(pawn);
    }
}
