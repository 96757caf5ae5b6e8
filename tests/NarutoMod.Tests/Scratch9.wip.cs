using System.Linq;
using HarmonyLib;
using RimWorld;
using Verse;
using Xunit;
using Xunit.Abstractions;
namespace NarutoMod.Tests
{
    public class Scratch9
    {
        readonly ITestOutputHelper o;
        public Scratch9(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Dump()
        {
            Game.NewGame();
            var m = AccessTools.Method(typeof(PawnDiedOrDownedThoughtsUtility), "AppendThoughts_ForHumanlike");
            foreach (var ci in PatchProcessor.GetOriginalInstructions(m)) o.WriteLine(ci.ToString());
            o.WriteLine("witnessed " + ThoughtUtility.Witnessed(Game.Colonist(0), Game.Colonist(1)));
            o.WriteLine(string.Join(",", Harmony.GetPatchInfo(m)?.Transpilers.Select(t => t.owner) ?? new string[0]));
            Assert.True(false);
        }
    }
}
