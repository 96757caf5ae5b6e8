/*
 * Binds the mod's ability tier defs to static fields, so that code can check or grant a specific
 * tier without a string lookup. Tier defs live in their own database. That is why names such as
 * WN_SandDefense, WN_Byakugan and WN_Quake_Tier1 can also be used for ability or hediff fields in
 * WN_DefOf without clashing.
 */
using TaranMagicFramework;
using RimWorld;

namespace NarutoMod
{
	/// <summary>
	/// The fields are filled by exact defName during the game's def-binding pass. Reading them
	/// earlier gives null, and any name with no loaded AbilityTierDef leaves its field unbound.
	/// </summary>
	[DefOf]
	public static class WN_DefOfAbilityTiers
	{
		/// <summary>
		/// These first tier fields have no tier suffix, so each defName equals the name of its
		/// ability, as in the WN_SandDefense ability in WN_DefOf.
		/// </summary>
		public static AbilityTierDef WN_SandDefense;
		
		public static AbilityTierDef WN_SandShuriken;
		
		public static AbilityTierDef WN_SharinganTomoe_Tier3;
		
		public static AbilityTierDef WN_Byakugan;
		
		public static AbilityTierDef WN_Kai_Tier1;
		
		public static AbilityTierDef WN_Kai_Tier2;
		
		public static AbilityTierDef WN_Daze_Tier1;
		
		public static AbilityTierDef WN_Daze_Tier2;
		
		public static AbilityTierDef WN_Hunger_Tier1;
		
		public static AbilityTierDef WN_Hunger_Tier2;
		
		public static AbilityTierDef WN_PhoenixFlower_Tier1;
		
		public static AbilityTierDef WN_PhoenixFlower_Tier2;
		
		public static AbilityTierDef WN_Fireball_Tier1;
		
		public static AbilityTierDef WN_Fireball_Tier2;

		public static AbilityTierDef WN_WindSlash_Tier1;

		public static AbilityTierDef WN_WindSlash_Tier2;

        public static AbilityTierDef WN_ChidoriSpear_Tier1;

        public static AbilityTierDef WN_ChidoriSpear_Tier2;
		
		public static AbilityTierDef WN_WaterBullet_Tier1;
		
		public static AbilityTierDef WN_WaterBullet_Tier2;
		
		public static AbilityTierDef WN_WaterPrison_Tier1;
		
		public static AbilityTierDef WN_WaterPrison_Tier2;

        /// <summary>
        /// Haste is the only ability here with four tiers (Tier1 through Tier4). Each tier is a
        /// distinct def that must be loaded under its exact name.
        /// </summary>
        public static AbilityTierDef WN_Haste_Tier1;

        public static AbilityTierDef WN_Haste_Tier2;
		
		public static AbilityTierDef WN_Haste_Tier3;
		
		public static AbilityTierDef WN_Haste_Tier4;
		
		public static AbilityTierDef WN_ChidoriCurrent_Tier1;
		
		public static AbilityTierDef WN_ChidoriCurrent_Tier2;
		
		public static AbilityTierDef WN_SandGourd;
		
		public static AbilityTierDef WN_SharinganGenjutsu;

		public static AbilityTierDef WN_GentleFist;

		public static AbilityTierDef WN_SixtyFourPalms;

		public static AbilityTierDef WN_Fear_Tier1;

		public static AbilityTierDef WN_Fear_Tier2;

        public static AbilityTierDef WN_Sleep_Tier1;

        public static AbilityTierDef WN_Sleep_Tier2;

		public static AbilityTierDef WN_Berserk;

		public static AbilityTierDef WN_MajesticFlameDestroyer_Tier1;

		public static AbilityTierDef WN_MajesticFlameDestroyer_Tier2;

		public static AbilityTierDef WN_LightningBlade_Tier1;

		public static AbilityTierDef WN_LightningBlade_Tier2;

		public static AbilityTierDef WN_CrashingWave_Tier1;

		public static AbilityTierDef WN_CrashingWave_Tier2;

		public static AbilityTierDef WN_RockThrow_Tier1;

		public static AbilityTierDef WN_RockThrow_Tier2;

		public static AbilityTierDef WN_Quake_Tier1;

		public static AbilityTierDef WN_Quake_Tier2;

		public static AbilityTierDef WN_Kick_Tier1;

		public static AbilityTierDef WN_Kick_Tier2;

		public static AbilityTierDef WN_Combo_Tier1;

		public static AbilityTierDef WN_Combo_Tier2;
	}
}
