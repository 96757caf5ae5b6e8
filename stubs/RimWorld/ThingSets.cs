// Stand-in for the game's loot tables (thing set makers): not the real game.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class ThingSetMakerDef : Def
    {
        public ThingSetMaker root;
    }

    [DefOf]
    public static partial class ThingSetMakerDefOf
    {
        public static ThingSetMakerDef MapGen_AncientComplexRoomLoot_Default;
    }

    public partial struct ThingSetMakerParams
    {
        public IntRange? countRange;
        public ThingFilter filter;
        public Faction makingFaction;
        public TraderKindDef traderDef;
    }

    public partial class ThingFilter
    {
        public List<ThingDef> thingDefs = new List<ThingDef>();
    }

    public abstract partial class ThingSetMaker
    {
        public ThingSetMakerParams fixedParams;

        public List<Thing> Generate() => Generate(fixedParams);

        public List<Thing> Generate(ThingSetMakerParams parms)
        {
            var things = new List<Thing>();
            Generate(parms, things);
            return things;
        }

        protected abstract void Generate(ThingSetMakerParams parms, List<Thing> outThings);
    }

    public partial class ThingSetMaker_RandomOption : ThingSetMaker
    {
        public List<Option> options = new List<Option>();

        public partial class Option
        {
            public ThingSetMaker thingSetMaker;
            public float weight;
        }

        /// <summary>
        /// The parms passed in are dropped, and the chosen maker runs on its own fixed params; the
        /// game passes parms on to the chosen maker.
        /// </summary>
        protected override void Generate(ThingSetMakerParams parms, List<Thing> outThings) =>
            outThings.AddRange(options.RandomElementByWeight(o => o.weight).thingSetMaker.Generate());
    }

    public partial class ThingSetMaker_StackCount : ThingSetMaker
    {
        protected override void Generate(ThingSetMakerParams parms, List<Thing> outThings)
        {
            var thing = ThingMaker.MakeThing(parms.filter.thingDefs.RandomElement());
            thing.stackCount = parms.countRange.Value.RandomInRange;
            outThings.Add(thing);
        }
    }
}
