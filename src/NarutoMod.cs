/*
 * Mod entry point. It loads the settings and applies every Harmony patch in the assembly,
 * including the raid group postfix. The settings live in static fields that ExposeData writes and
 * reads by reference. The settings window is drawn by the same routine the in-game interface
 * settings use, and saving reapplies the settings through WN_Utils.ApplySettings. A role
 * requirement here is met only by pawns with an unlocked ninjutsu class.
 */
using HarmonyLib;
using TaranMagicFramework;
using RimWorld;
using UnityEngine;
using Verse;

namespace NarutoMod
{
	public class NarutoMod : Mod
	{
		public static NarutoModSettings settings;

		public NarutoMod(ModContentPack pack) : base(pack)
		{
			// initialize settings
			settings = GetSettings<NarutoModSettings>();
			// PatchAll applies every HarmonyPatch-attributed class in this assembly.
			var harmony = new Harmony("NarutoMod");
			harmony.PatchAll();
		}

		public override void DoSettingsWindowContents(Rect inRect)
		{
			base.DoSettingsWindowContents(inRect);
			settings.DoSettingsWindowContents(inRect);
		}

		public override string SettingsCategory() => Content.Name;

		public override void WriteSettings()
		{
			base.WriteSettings();
			// Runs after the base call has written the settings, so the values applied are the
			// ones just saved.
			WN_Utils.ApplySettings();
		}
	}
	
	public class NarutoModSettings : ModSettings
	{
		/// <summary>
		/// Static, so any code can read these without the settings instance.
		/// </summary>
		public static bool smallUIMode = false;
		public static bool minimizeGizmos = false;
		public static bool hideCombatAbilitiesWhenNotDrafted = true;
		public static AIMode AIMode = AIMode.Normal;

		public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Values.Look(ref NarutoModSettings.smallUIMode, "smallUIMode");
			Scribe_Values.Look(ref NarutoModSettings.minimizeGizmos, "minimizeGizmos");
			// Defaults are given so that a missing key restores the intended value; for this key
			// the default is true rather than the bool default of false.
			Scribe_Values.Look(ref NarutoModSettings.hideCombatAbilitiesWhenNotDrafted, "hideCombatAbilitiesWhenNotDrafted", true);
			Scribe_Values.Look(ref NarutoModSettings.AIMode, "AIMode", AIMode.Normal);
		}

		public void DoSettingsWindowContents(Rect inRect)
		{
			// The cursor starts at the rect's top-left and is passed by ref so the drawing routine
			// can move it.
			Vector2 pos = new Vector2(inRect.x, inRect.y);
			Window_UISettings.MainSettings(inRect.width, ref pos);
		}

	}

	public class NinjutsuRequirement : RoleRequirement
	{
		public override string GetLabel(Precept_Role role)
		{
			return "WN.MustUnlock".Translate(WN_DefOf.WN_Ninjutsu.label);
		}

		public override bool Met(Pawn p, Precept_Role role)
		{
			var comp = p.GetComp<CompAbilities>();
			var ninjutsu = comp?.GetAbilityClass(WN_DefOf.WN_Ninjutsu);
			// False when the pawn has no CompAbilities (the null-conditional gives null), has no
			// ninjutsu class, or has it locked.
			if (ninjutsu == null || !ninjutsu.Unlocked)
			{
				return false;
			}

			return true;
		}
	}
}
