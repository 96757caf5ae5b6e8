/*
 * Stores, per pawn, whether each ability's button is enabled, saved by def reference.
 */
using Verse;
using System.Collections.Generic;
using TaranMagicFramework;

namespace NarutoMod
{
    public class UISettings : IExposable
    {
        public Dictionary<AbilityDef, bool> abilityStates = new Dictionary<AbilityDef, bool>();
		public void ExposeData()
		{
			Scribe_Collections.Look<AbilityDef, bool>(ref this.abilityStates, "abilityStates", LookMode.Def, LookMode.Value);
			// A save with no entry leaves the dictionary null after loading. It is recreated empty
			// so callers can index it directly.
			if (Scribe.mode == LoadSaveMode.PostLoadInit && abilityStates == null)
			{
				abilityStates = new Dictionary<AbilityDef, bool>();
			}
		}
    }
}
