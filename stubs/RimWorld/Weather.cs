// Stand-in for the game's perceived weather and its weather events: not the real game.
using System;
using System.Collections.Generic;

namespace Verse
{
    // A new map starts with clear weather; what is perceived is the current weather (transitions are instant here).
    public partial class WeatherManager
    {
        public WeatherManager() { curWeather = RimWorld.WeatherDefOf.Clear; }
        public WeatherDef CurWeatherPerceived => curWeather;
    }

    public partial class WeatherDef
    {
        public List<WeatherEventMaker> eventMakers = new List<WeatherEventMaker>();
    }

    public partial class WeatherEventMaker
    {
        public Type eventClass;
    }

    public abstract partial class WeatherEvent { }
}

namespace RimWorld
{
    using Verse;

    public partial class WeatherEvent_LightningStrike : WeatherEvent { }

    [DefOf]
    public static partial class WeatherDefOf
    {
        public static WeatherDef Clear;
    }
}
