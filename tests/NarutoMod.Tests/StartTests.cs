using System.Linq;
using System.Reflection;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    public class StartTests
    {
        public StartTests() => Game.Start();

        [Fact]
        public void J_DefBinding_every_field_gets_its_def()
        {
            var fields = typeof(WN_DefOf).GetFields().Concat(typeof(WN_DefOfAbilityTiers).GetFields());
            Assert.Empty(fields.Where(f => f.GetValue(null) == null).Select(f => f.Name));
            Assert.Equal("WN_Byakugan", WN_DefOf.WN_ByakuganGene.defName);
            Assert.NotSame((Def)WN_DefOf.WN_Byakugan, WN_DefOf.WN_ByakuganGene);
            Assert.Empty(Log.errors);
        }
    }
}
