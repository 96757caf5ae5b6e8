using System.Linq;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Xunit;
using Xunit.Abstractions;
namespace NarutoMod.Tests
{
    public class I6Debug
    {
        readonly ITestOutputHelper o; public I6Debug(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Dbg()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            var enemy = Game.Spawn(pawn.Position + new IntVec3(1, 0, 0), true);
            var ab = Game.Learn(pawn, DefDatabase<AbilityDef>.GetNamed("WN_Combo"));
            var g = Game.Cast(pawn, ab.def, enemy);
            o.WriteLine($"gizmo {g} dis {g?.disabledReason} job {pawn.CurJob?.def} verb {pawn.CurJob?.verbToUse} tp {ab.TargetingParameters} vp {ab.AbilityTier.verbProperties?.verbClass} last {ab.lastActivatedTick} targeting {Find.Targeter.IsTargeting}");
            GameHost.Tick(1);
            o.WriteLine($"job {pawn.CurJob?.def} n {(pawn.jobs.curDriver as JobDriver_AttackMelee)?.numMeleeAttacksMade} stance {pawn.stances.curStance} hurt {enemy.health.hediffSet.hediffs.Count}");
            o.WriteLine(string.Join("|", Messages.sent.Select(m => m.text)));
        }
    }
}
