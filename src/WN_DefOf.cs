/*
 * Gives the rest of the mod typed, static access to its game content, plus the base-game and
 * other-mod content it relies on: resources, abilities, skill trees, animations, body conditions,
 * items, factions, titles, stats, sounds and more. The game's def-binding pass fills each field
 * with the loaded def whose defName matches the field name and whose type matches the field type.
 * Nothing here computes anything, so order matters only in one way: reading a field before that
 * binding pass has run gives null. A field pointing at content the game does not load gets no def.
 */
using RimWorld;
using Verse;
using Verse.AI;
using TaranMagicFramework;
using AnimationDef = TaranMagicFramework.AnimationDef;

namespace NarutoMod
{
	/// <summary>
	/// Because binding goes by both type and defName, one defName can feed several fields of
	/// different def types. Fields whose names differ from their defName rely on DefAlias to say
	/// which name to look up.
	/// </summary>
	[DefOf]
    public static class WN_DefOf
    {
        /// <summary>
        /// This is the resource def that the framework's ability costs would draw on. Its name is
        /// the only link between this field and the loaded content.
        /// </summary>
        public static AbilityResourceDef WN_ChakraEnergy;
		
		public static AbilityDef WN_FlameTrick;

		public static AbilityDef WN_AddFire;

		public static AbilityDef WN_AddWind;

		public static AnimationDef WN_FireWave;

        public static TraitDef WN_Chakra;

        public static AbilityClassDef WN_Clan;

		public static AbilityDef WN_SharinganTomoe;

		public static AbilityDef WN_Byakugan;

		/// <summary>
		/// The field name differs from the defName, so DefAlias binds it to the GeneDef named
		/// WN_Byakugan. The same defName also binds the AbilityDef field WN_Byakugan above, since
		/// gene and ability defs are kept in separate databases.
		/// </summary>
		[DefAlias("WN_Byakugan")]
		public static GeneDef WN_ByakuganGene;

		/// <summary>
		/// This follows a naming pattern different from the aliased gene field above. It has no
		/// alias, so a HediffDef literally named WN_Byakugan_Implant must exist.
		/// </summary>
		public static HediffDef WN_Byakugan_Implant;

		public static GeneDef WN_Sharingan;

		/// <summary>
		/// The alias points this hediff at the defName also used by the WN_SharinganTomoe ability
		/// field. Renaming either def would break both fields at once.
		/// </summary>
		[DefAlias("WN_SharinganTomoe")]
		public static HediffDef WN_SharinganTomoe_Implant;

        /// <summary>
        /// This field has no WN_ prefix. Binding still goes purely by name, so a WeatherDef called
        /// exactly Rain must be among the loaded content.
        /// </summary>
        public static WeatherDef Rain;

		public static AnimationDef WN_CrashingWave;

		public static AnimationDef WN_WaterDragon;

        public static AnimationDef WN_Kirin;

		public static ThingDef WN_Tornado;

		/// <summary>
		/// The hediff tiers here and the ability tiers in WN_DefOfAbilityTiers are separate def
		/// types. For example, WN_Quake_Tier1 below binds both a HediffDef and an AbilityTierDef,
		/// and each lookup is independent.
		/// </summary>
		public static HediffDef WN_Tornado_Tier1;

        public static HediffDef WN_Tornado_Tier2;

		public static AnimationDef WN_RazorWind_TierI;

		public static AnimationDef WN_RazorWind_TierII;

		public static AnimationDef WN_ChidoriCurrent;

        public static AbilityDef WN_LightningBlade;

        public static AnimationDef WN_ChidoriSpearCharge;

        public static ThingDef WN_ChidoriSpear_TierI;

        public static ThingDef WN_ChidoriSpear_TierII;

        public static  AbilityDef WN_Mole;

        public static AbilityDef WN_BurrowSnake;

		public static AbilityDef WN_Invisibility;

		public static ThingDef WN_Hole;

		public static ThingDef WN_HoleSnake;

        /// <summary>
        /// The ThingDefs here use roman-numeral suffixes (TierI, TierII), while the matching
        /// hediffs use arabic ones (Tier1, Tier2). The field names must match each defName exactly,
        /// so the two styles cannot be unified by renaming only one side.
        /// </summary>
        public static ThingDef WN_Quake_TierI;

        public static ThingDef WN_Quake_TierII;

		public static HediffDef WN_Quake_Tier1;
		
		public static HediffDef WN_Quake_Tier2;

		public static AnimationDef WN_EarthDevour;

		public static HediffDef WN_EarthDevour_Tier1;

        public static HediffDef WN_EarthDevour_Tier2;

		public static AbilityTreeDef WN_NinjutsuFire;

		public static AbilityTreeDef WN_NinjutsuWater;

		public static AbilityTreeDef WN_NinjutsuWind;

		public static AbilityTreeDef WN_NinjutsuLightning;

		public static AbilityTreeDef WN_NinjutsuEarth;

		public static AbilityTreeDef WN_NinjutsuBasic;

		public static JobDef WN_ReadChakraPaper;

		public static AbilityDef WN_SubstitutionJutsu;

		public static AnimationDef WN_SubstitutionJutsuOverlay;

		public static TattooDef WN_ByakuganTattoo;

		public static AbilityDef WN_GentleFist;

		public static AbilityDef WN_Rotation;

		public static ThingDef WN_SixtyFourPalms;

		public static ThingDef WN_HundredTwentyEightPalms;
		
		public static HediffDef WN_ChakraMute;

		public static AnimationDef WN_FireAddHit;

		public static AnimationDef WN_GentleFistHit;

		public static AnimationDef WN_ImpactAnimation_TierI;

		public static AnimationDef WN_ImpactAnimation_TierII;

		public static AnimationDef WN_ImpactAnimation_TierIII;

		public static AnimationDef WN_ImpactAnimation_TierIV;

		public static HediffDef WN_SandCoffin;

		public static AnimationDef WN_SandTsunami;
		
		public static AnimationDef WN_SandNegation;

		public static AbilityDef WN_SandDefense;

		public static AbilityDef WN_SandGourd;

		public static HediffDef WN_ChakraNetworkDisturbed;

		public static MentalStateDef WN_Flee;

		public static StatDef WN_ChakraGenResistance;

		public static JobDef WN_ReadScroll;

		public static ThingDef WN_NinjutsuScroll;

		public static ThingDef WN_GenjutsuScroll;

		public static AbilityClassDef WN_Ninjutsu;

		public static AbilityClassDef WN_Genjutsu;

		public static AbilityClassDef WN_Taijutsu;

        /// <summary>
        /// MayRequireIdeology lets this field stay unbound without an error when the Ideology
        /// expansion is not active. Any code reading this field or the other MayRequireIdeology
        /// fields must then expect null.
        /// </summary>
        [MayRequireIdeology]
        public static HistoryEventDef WN_UsedNinjutsu;

		[MayRequireIdeology]
		public static HistoryEventDef WN_UsedGenjutsu;

		[MayRequireIdeology]
		public static HistoryEventDef WN_UsedTaijutsu;

        [MayRequireIdeology]
		public static PreceptDef WN_IdeoRole_NinjutsuTeacher;

		[MayRequireIdeology]
		public static PreceptDef WN_IdeoRole_GenjutsuTeacher;

        public static StatDef WN_ChakraDamageMultiplier;

        public static StatDef WN_ChakraUsageMultiplier;

        public static StatDef WN_ChakraCastTimeMultiplier;

        public static StatDef WN_ChakraSkillCooldown;

        public static StatDef WN_ChakraNinResistance;
		
		/// <summary>
		/// These two stats use other prefixes than WN_, but they are bound the same way. If no
		/// StatDef with that exact name is loaded, the field gets no def.
		/// </summary>
		public static StatDef VEF_MeleeAttackSpeedFactor;
		
		public static StatDef TMF_MeleeAttackDamageOffset;

		public static AbilityDef WN_Rasengan;

		public static ThoughtDef WN_Tortured;

		public static AnimationDef WN_ImpactAnimation;

		public static ThingDef WN_SwordOfKarasu;
		
		public static AbilityDef WN_SwordOfKarasuAbility;

		public static AbilityDef WN_ChakraLeech;

		public static ThingDef WN_ExecutionerBlade;
		
		public static AbilityDef WN_Kubikiribocho;

		public static FactionDef WN_NarutoFaction;

        public static EffecterDef WN_Fire_SpewLong;

		public static ThingDef WN_MeleeWeapon_ChakraBlade;

		public static ShaderTypeDef MoteGlow;
		
		public static AbilityDef WN_ChakraBladeAbility;
		
		public static FactionDef WN_RogueNinja;
		
		public static PawnKindDef WN_Anbu;
		
		public static PawnKindDef WN_Kage;
		
		public static RoyalTitleDef WN_Genin;
		
		public static RoyalTitleDef WN_AdvancedGenin;
		
		public static RoyalTitleDef WN_Chunin;
		
		public static RoyalTitleDef WN_Jounin;
		
		public static RoyalTitleDef WN_EliteJounin;
		
		/// <summary>
		/// The alias reuses the defName WN_Kage, which the PawnKindDef field WN_Kage also uses.
		/// This works because titles and pawn kinds are separate def types.
		/// </summary>
		[DefAlias("WN_Kage")]
		public static RoyalTitleDef WN_KageTitle;
		
		public static ThingDef WN_Headband;
		
		public static ThingDef WN_VillageFlakJacket;
		
		public static ThingDef WN_MeleeWeapon_Katana;
		
		public static ThingDef WN_KageRobes;
		
		public static ThingDef WN_KageHat;
		
		/// <summary>
		/// This armour ThingDef is aliased to WN_Anbu, the same defName as the PawnKindDef field
		/// WN_Anbu.
		/// </summary>
		[DefAlias("WN_Anbu")]
		public static ThingDef WN_AnbuArmor;
		
		public static AbilityModGroupDef WN_NarutoMod;
		
		public static TraitDef WN_TaijutsuSpecialist;
		
		public static HediffDef WN_EightInnerGates_Tier1;
		
		public static HediffDef WN_EightInnerGates_Tier3;
		
		public static HediffDef WN_EightInnerGates_Tier4;
		
		public static HediffDef WN_EightInnerGates_Tier5;
		
		public static HediffDef WN_EightInnerGates_Tier6;

		public static HediffDef WN_GatesStrain;

		public static HediffDef WN_ExtremeGatesStrain;

		public static ThingDef WN_AshBurning;

		/// <summary>
		/// The alias lets the ability share the defName WN_SandCoffin with the HediffDef field of
		/// that name declared earlier.
		/// </summary>
		[DefAlias("WN_SandCoffin")]
		public static AbilityDef WN_SandCoffinAbility;
		
		public static HediffDef WN_CrashingWaveBreathingDifficulties;
		
		public static HediffDef WN_WaterDragonBreathingDifficulties;
		
		public static HediffDef WN_ChakraStrain;

		public static HediffDef WN_Coma;

		public static RecipeDef WN_InstallFalseSharingan;

		public static HediffDef WN_FalseSharingan;
		
		public static HediffDef WN_FalseByakugan;
		
		public static HediffDef WN_BugHost;
		
		public static HediffDef WN_BugAttack;
		
		public static AnimationDef WN_BugHostOverlay;
		
		public static HediffDef WN_Summoned;
		
		public static AnimationDef WN_SummoningOverlay;
		
		public static AnimationDef WN_DesummoningOverlay;
		
		public static AbilityDef WN_Mangekyou;

		public static DutyDef WN_AssaultThings;

		public static AbilityTreeDef WN_MangekyouI;

		public static AbilityTreeDef WN_MangekyouF;

		public static AbilityTreeDef WN_MangekyouSH;

		public static AbilityTreeDef WN_MangekyouS;

		public static AbilityTreeDef WN_MangekyouM;

		public static AbilityTreeDef WN_MangekyouO;

		public static AbilityTreeDef WN_MangekyouIN;

		public static ThingDef WN_IceMirror;

		/// <summary>
		/// The alias ties this ability to the same defName as the ThingDef field WN_IceMirror just
		/// above.
		/// </summary>
		[DefAlias("WN_IceMirror")]
		public static AbilityDef WN_IceMirror_Ability;

		public static WeatherDef SnowGentle;

		public static AnimationDef WN_BlizzardOverlay;

		public static HediffDef WN_MangekyouBlindness;
		
		public static GeneDef WN_IceRelease;
		
		public static HediffDef WN_MangekyouSharingan;
		
		public static HediffDef WN_EternalMangekyou;
		
		public static DamageDef WN_FlameCustom;

		public static ThingDef WN_SparkCustom;
		
		public static AnimationDef WN_IceMirrorOverlay;
		
		public static ThingDef WN_BlackFire;
		
		/// <summary>
		/// Ear, HearingLoss and Heat carry no mod prefix, and each must match a loaded def of its
		/// own type by exact name.
		/// </summary>
		public static BodyPartDef Ear;
		
		public static HediffDef HearingLoss;
		
		public static ThingDef WN_AmaterasuProjectile;
		
		public static HediffDef WN_Reflect;

		public static HediffDef WN_Kagutsuchi;

		public static AnimationDef WN_MoonBeam;

		public static GeneCategoryDef WN_MangekyouType;

		public static AbilityDef WN_TenseiganChakraMode;

		public static ThingDef WN_Mote_MoonBeam;

		public static AbilityDef WN_EightInnerGates;

		public static AbilityDef WN_MorningPeacock;

		/// <summary>
		/// The alias lets this animation share the defName of the WN_MorningPeacock ability field
		/// just above.
		/// </summary>
		[DefAlias("WN_MorningPeacock")]
		public static AnimationDef WN_MorningPeacockAnimation;

		public static HediffDef WN_ShadowClone;

		public static AnimationDef WN_TeleportOverlay;
		
		public static AnimationDef WN_RasenganOverlay;
		
		public static SoundDef WN_FlyingRaijin;
		
		public static SoundDef WN_RasenganSound;
		
		public static AbilityDef WN_LightningChakraMode;

		public static FactionDef WN_NinjaTraders;

		public static AnimationDef WN_RazorWind;

		public static ThoughtDef WN_CharmedMe;

		public static PawnKindDef WN_Gamabunta;

		public static PawnKindDef WN_Manda;

		public static PawnKindDef WN_Katsuyu;

		public static ThingDef WN_FoodCartDestroyerJumper;

		public static ThingDef WN_ToadOilFilth;

		public static HediffDef WN_ToadOil;

		public static DamageArmorCategoryDef Heat;

		public static AbilityDef WN_FrogSageMode;

		public static AbilityDef WN_SnakeSageMode;

		public static TattooDef WN_FrogSageModeTattoo;

		public static TattooDef WN_SnakeSageModeTattoo;

		public static TattooDef WN_MechanitorSageModeTattoo;

		public static TattooDef WN_AnimaSageModeTattoo;

		public static HediffDef WN_FrogSageEyes;

		public static HediffDef WN_SnakeSageEyes;

		public static HediffDef WN_AnimaSageEyes;

		public static HediffDef WN_MechanitorSageEyes;

        public static PawnKindDef WN_KatsuyuSplit;

		public static ThinkTreeDef WN_Slug;

        public static HediffDef WN_ChakraEnhanced_Target;

		public static HediffDef WN_ChakraEnhanced_Target_Temporary;

        public static HediffDef WN_ChakraEnhanced_Caster;

		public static SoundDef AnimaTreeScream;

		public static HediffDef WN_AnimaScream;

		/// <summary>
		/// Like the other unprefixed fields, this DamageDef binds only if a damage def with exactly
		/// this name is loaded.
		/// </summary>
		public static DamageDef ScratchToxic;
	}
}
