/*
 * A settings tab entry that carries the ability class def it belongs to, along with the label,
 * click action and selected check passed to the base TabRecord.
 */
using RimWorld;
using System;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    public class TabRecordAbilityClass : TabRecord
	{
		public TabRecordAbilityClass(AbilityClassDef def, string label, Action clickedAction, Func<bool> selected) : base(label, clickedAction, selected)
		{
			this.def = def;
		}

		public AbilityClassDef def;
	}
}
