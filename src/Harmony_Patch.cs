/*
 * Harmony hooks that change RimWorld and TaranMagicFramework behaviour for the ninja factions and
 * their pawns. Melee verbs get shorter cooldowns, and some skill and ability experience is
 * doubled. The Melee skill and the Taijutsu ability class keep each other's levels equal through
 * four patches that call into each other, and inequality checks stop that loop. Generation hooks
 * edit trader stock, faction colour, pawn age, loyalty, traits and backstories. Other patches
 * replace site ownership rules for one faction, retry failed raid group picks with more points,
 * and give ability experience to colonists lent out in quests.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using HarmonyLib;
using RimWorld;
using Verse;
using System.Reflection.Emit;
using RimWorld.Planet;
using Verse.AI;
using TaranMagicFramework;
using System.ComponentModel.Design;
using Verse.AI.Group;
using UnityEngine;
using Verse.Sound;

namespace NarutoMod
{
    /// <summary>
    /// Patches the AdjustedCooldown overload that takes the equipment as a Thing. The ThingDef
    /// overload is patched separately below, and both feed into AdjustCooldown.
    /// </summary>
    [HarmonyPatch(typeof(VerbProperties), "AdjustedCooldown", new Type[] { typeof(Tool), typeof(Pawn), typeof(Thing)})]
    internal static class AdjustedCooldown_Patch
    {
        public static void Postfix(VerbProperties __instance, Tool tool, Pawn attacker, Thing equipment, ref float __result)
        {
            AdjustCooldown(__instance, tool, attacker, ref __result);
        }
        // Only melee verbs with a known attacker are affected, and only while WN_GentleFist is
        // active. The cooldown is then cut by a quarter, so 2.0 seconds becomes 1.5 seconds.
        public static void AdjustCooldown(VerbProperties __instance, Tool tool, Pawn attacker, ref float __result)
        {
            if (attacker != null && __instance.IsMeleeAttack)
            {
                if (TMagicUtils.HasActiveAbility(attacker, WN_DefOf.WN_GentleFist))
                {
                    __result *= 0.75f;
                }
            }
        }
    }

    /// <summary>
    /// Covers the AdjustedCooldown overload that takes equipment and stuff as ThingDefs, so melee
    /// through either path gets the same reduction.
    /// </summary>
    [HarmonyPatch(typeof(VerbProperties), "AdjustedCooldown", new Type[] { typeof(Tool), typeof(Pawn), typeof(ThingDef), typeof(ThingDef) })]
    internal static class AdjustedCooldown_ThingDefs_Patch
    {
        public static void Postfix(VerbProperties __instance, Tool tool, Pawn attacker, ThingDef equipment, ThingDef equipmentStuff, ref float __result)
        {
            AdjustedCooldown_Patch.AdjustCooldown(__instance, tool, attacker, ref __result);
        }
    }

    /// <summary>
    /// Copies any Melee level set through the Level setter into the Taijutsu ability class. The
    /// SetLevel patch below writes back into Level, so without the inequality check the two
    /// postfixes would call each other forever.
    /// </summary>
    [HarmonyPatch(typeof(SkillRecord), nameof(SkillRecord.Level), MethodType.Setter)]
    public static class SkillRecord_Level_Patch
    {
        public static void Postfix(SkillRecord __instance)
        {
            if (__instance.def == SkillDefOf.Melee)
            {
                // Pawns without CompAbilities or without a Taijutsu class are skipped, so ordinary
                // pawns keep plain Melee behaviour.
                var comp = __instance.pawn.GetComp<CompAbilities>();
                if (comp != null)
                {
                    AbilityClass abilityClass = comp.GetAbilityClass(WN_DefOf.WN_Taijutsu);
                    if (abilityClass != null)
                    {
                        if (__instance.levelInt != abilityClass.level) // making sure no endless recursion!!
                            abilityClass.SetLevel(__instance.levelInt);
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(SkillRecord), "Learn")]
    public static class SkillRecord_Learn_Patch
    {
        /// <summary>
        /// Doubles experience for every skill, not only Melee, when the pawn has the Taijutsu
        /// specialist trait, so 50 xp becomes 100. A pawn with no story or traits fails the == true
        /// test and is left alone.
        /// </summary>
        public static void Prefix(SkillRecord __instance, ref float xp)
        {
            if (__instance.pawn.story?.traits?.HasTrait(WN_DefOf.WN_TaijutsuSpecialist) == true)
            {
                xp *= 2;
            }
        }

        /// <summary>
        /// Runs the same sync after Learn, comparing levelInt directly, so a Melee level reached
        /// through experience also moves Taijutsu.
        /// </summary>
        public static void Postfix(SkillRecord __instance)
        {
            if (__instance.def == SkillDefOf.Melee)
            {
                var comp = __instance.pawn.GetComp<CompAbilities>();
                if (comp != null)
                {
                    AbilityClass abilityClass = comp.GetAbilityClass(WN_DefOf.WN_Taijutsu);
                    if (abilityClass != null)
                    {
                        if (__instance.levelInt != abilityClass.level) // making sure no endless recursion!!
                            abilityClass.SetLevel(__instance.levelInt);
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(AbilityClass), "Init")]
    public static class AbilityClass_Init_Patch
    {
        /// <summary>
        /// When a Taijutsu class is initialised, it takes the pawn's current Melee level. A pawn
        /// with no skills or no Melee record gets level 0.
        /// </summary>
        public static void Postfix(AbilityClass __instance)
        {
            if (__instance.def == WN_DefOf.WN_Taijutsu)
            {
                int level = __instance.pawn.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
                if (__instance.level != level)
                    __instance.SetLevel(level);
            }
        }
    }

    [HarmonyPatch(typeof(AbilityClass), "SetLevel")]
    public static class AbilityClass_SetLevel_Patch
    {
        /// <summary>
        /// This sync runs the other way, pushing the Taijutsu level into Melee through the Level
        /// setter. That fires the setter patch, which then sees equal levels and stops.
        /// </summary>
        public static void Postfix(AbilityClass __instance)
        {
            if (__instance.def == WN_DefOf.WN_Taijutsu)
            {
                var skill = __instance.pawn.skills.GetSkill(SkillDefOf.Melee);
                int level = skill?.Level ?? 0;
                if (__instance.level != level)
                    skill.Level = __instance.level;
            }
        }
    }

    [HarmonyPatch(typeof(ThingSetMaker_TraderStock), "Generate")]
    public static class ThingSetMaker_TraderStock_Generate_Patch
    {
        /// <summary>
        /// Adds stock only for the Naruto faction, rolling each item in WN_Utils.tradeableItems on
        /// its own. Settlement trader kinds use the settlement chance and amount, and any other
        /// trader, such as a caravan, uses the caravan values. With a chance of 0.3, about three of
        /// ten stock lists get that item.
        /// </summary>
        public static void Postfix(ThingSetMakerParams parms, List<Thing> outThings)
        {
            if (parms.makingFaction?.def != null && parms.makingFaction.def == WN_DefOf.WN_NarutoFaction)
            {
                // A trader kind is treated as a settlement trader when it appears in the faction
                // def's baseTraderKinds list.
                if (parms.makingFaction.def.baseTraderKinds.Contains(parms.traderDef))
                {
                    foreach (ThingDef td in WN_Utils.tradeableItems)
                    {
                        ThingExtension extension = td.GetModExtension<ThingExtension>();
                        if (Rand.Chance(extension.settlementTradesChance))
                        {
                            AddThing(outThings, td, extension.settlementTradeAmount.RandomInRange);
                        }
                    }
                }
                else
                {
                    foreach(ThingDef td in WN_Utils.tradeableItems)
                    {
                        ThingExtension extension = td.GetModExtension<ThingExtension>();      
                        if(Rand.Chance(extension.caravanTradesChance))
                        {
                            AddThing(outThings, td, extension.caravanTradeAmount.RandomInRange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes a single Thing of the given def with no stuff and puts the whole rolled amount
        /// into its stackCount.
        /// </summary>
        private static void AddThing(List<Thing> outThings, ThingDef thingDef, int stackCount)
        {
            Thing thing = ThingMaker.MakeThing(thingDef, null);
            thing.stackCount = stackCount;
            outThings.Add(thing);
        }
    }

    [HarmonyPatch(typeof(Ability), "Start")]
    public static class Ability_Start_Patch
    {
        public static void Postfix(Ability __instance)
        {
            // Defers the history event until the current long event has finished. Events are
            // recorded only with Ideology active, and there is one event per ability class, so
            // Taijutsu, Ninjutsu and Genjutsu each raise their own.
            LongEventHandler.ExecuteWhenFinished(delegate
            {
                if (ModsConfig.IdeologyActive)
                {
                    if (__instance.abilityClass.def == WN_DefOf.WN_Ninjutsu)
                    {
                        Find.HistoryEventsManager.RecordEvent(new HistoryEvent(WN_DefOf.WN_UsedNinjutsu, __instance.pawn.Named(HistoryEventArgsNames.Doer)), true);
                    }
                    else if (__instance.abilityClass.def == WN_DefOf.WN_Genjutsu)
                    {
                        Find.HistoryEventsManager.RecordEvent(new HistoryEvent(WN_DefOf.WN_UsedGenjutsu, __instance.pawn.Named(HistoryEventArgsNames.Doer)), true);
                    }
                    else if (__instance.abilityClass.def == WN_DefOf.WN_Taijutsu)
                    {
                        Find.HistoryEventsManager.RecordEvent(new HistoryEvent(WN_DefOf.WN_UsedTaijutsu, __instance.pawn.Named(HistoryEventArgsNames.Doer)), true);
                    }
                }   
            });
        }
    }

    [HarmonyPatch(typeof(AbilityClass), nameof(AbilityClass.GainXP))]
    public static class AbilityClass_GainXP_Patch
    {
        /// <summary>
        /// Doubles Ninjutsu or Genjutsu experience only when the pawn holds the matching teacher
        /// role, so 40 xp becomes 80. Taijutsu and other classes are never changed here.
        /// </summary>
        public static void Prefix(AbilityClass __instance, ref float xp)
        {
            if (ModsConfig.IdeologyActive)
            {
                if (__instance.def == WN_DefOf.WN_Ninjutsu && HasRole(__instance.pawn, WN_DefOf.WN_IdeoRole_NinjutsuTeacher))
                {
                    xp *= 2;
                }
                else if (__instance.def == WN_DefOf.WN_Genjutsu && HasRole(__instance.pawn, WN_DefOf.WN_IdeoRole_GenjutsuTeacher))
                {
                    xp *= 2;
                }
            }
        }

        /// <summary>
        /// Returns true only if a role of the given def in the pawn's ideo is assigned to that
        /// pawn. A null pawn, ideo or role list gives false.
        /// </summary>
        public static bool HasRole(this Pawn p, PreceptDef role)
        {
            if (p?.Ideo?.RolesListForReading != null)
            {
                foreach (Precept_Role precept in p.Ideo.RolesListForReading)
                {
                    if (precept != null && precept.IsAssigned(p) && precept.def == role)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    // modifieds forcedQuality for armors specific to Naruto
    public class QualityExtension : DefModExtension
    {
        /// <summary>
        /// Fixed quality read from a def's mod extension.
        /// </summary>
        public QualityCategory forcedQuality;        
    }

    // modifieds color for faction member apparel
    [HarmonyPatch(typeof(FactionGenerator), nameof(FactionGenerator.NewGeneratedFaction))]
    public static class FactionGenerator_NewGeneratedFaction_Patch
    {
        public static void Postfix(Faction __result)
        {
            // Each new Naruto faction gets one of four Unity colours, picked with equal odds.
            if (__result.def == WN_DefOf.WN_NarutoFaction)
            {
                List<Color> colors = new List<Color>() { Color.red, Color.blue, Color.green, Color.black };
                __result.color = colors.RandomElement<Color>();
            }
        }
    }

    // for giving bandits custom Naruto related backstories
    public class PawnKindExtension : DefModExtension
    {
        /// <summary>
        /// When null, the vanilla childhood backstory is kept.
        /// </summary>
        public List<BackstoryDef> childhoodBackstories;
        /// <summary>
        /// When null, the vanilla adulthood backstory is kept. It is also applied only to pawns
        /// aged 20 or more.
        /// </summary>
        public List<BackstoryDef> adulthoodBackstories;
        /// <summary>
        /// When set, the pawn's age is fixed to a value from this range instead of normal age
        /// generation.
        /// </summary>
        public FloatRange? ageRange;
        /// <summary>
        /// When true, generated pawns of this kind cannot be recruited.
        /// </summary>
        public bool unwaveringLoyal;
    }

    [HarmonyPatch(typeof(PawnGenerator), "GeneratePawn", new Type[] { typeof(PawnGenerationRequest) })]
    public static class PawnGenerator_GeneratePawn_Patch
    {
        // Uses one random value from ageRange for both biological and chronological age, so a 16
        // to 30 range might give 22.4 for both. The other age ranges are cleared so they cannot
        // conflict with the fixed age.
        public static void Prefix(ref PawnGenerationRequest request)
        {
            PawnKindExtension extension = request.KindDef.GetModExtension<PawnKindExtension>();
            if (extension != null && extension.ageRange != null)
            {
                request.FixedBiologicalAge = request.FixedChronologicalAge = extension.ageRange.Value.RandomInRange;
                request.BiologicalAgeRange = null;
                request.ExcludeBiologicalAgeRange = null;
            }
        }

        // After generation, loyal kinds are made unrecruitable. Every humanlike pawn of the Naruto
        // faction also gets the Chakra trait, but only if it does not already have it.
        public static void Postfix(Pawn __result)
        {
            if (__result != null)
            {
                PawnKindExtension extension = __result.kindDef.GetModExtension<PawnKindExtension>();
                if (extension != null && extension.unwaveringLoyal == true)
                {
                    __result.guest.Recruitable = false;
                }
                if (__result.RaceProps.Humanlike)
                {
                    if (__result.Faction?.def == WN_DefOf.WN_NarutoFaction && __result.story.traits.HasTrait(WN_DefOf.WN_Chakra) == false)
                        __result.story.traits.GainTrait(new Trait(WN_DefOf.WN_Chakra));
                }
            }
        }
    }

    // FOR GIVING BANDITS CUSTOM BACKSTORIES
    [HarmonyPatch(typeof(PawnBioAndNameGenerator), "GiveShuffledBioTo")]
    public static class PawnBioAndNameGenerator_GiveShuffledBioTo_Patch
    {
        /// <summary>
        /// Lowest priority, so this postfix runs after the other postfixes on GiveShuffledBioTo,
        /// and its backstory choices overwrite theirs.
        /// </summary>
        [HarmonyPriority(int.MinValue)]
        public static void Postfix(Pawn pawn)
        {
            PawnKindExtension extension = pawn.kindDef.GetModExtension<PawnKindExtension>();
            if (extension != null)
            {
                if (extension.childhoodBackstories != null)
                {
                    pawn.story.Childhood = extension.childhoodBackstories.RandomElement();
                }                    
                // Pawns younger than 20 keep the adulthood they were given, even when the
                // extension lists adulthood backstories.
                if (extension.adulthoodBackstories != null && pawn.ageTracker.AgeBiologicalYearsFloat >= 20)
                {
                    pawn.story.Adulthood = extension.adulthoodBackstories.RandomElement();
                }
                // Backstories can disable work types, so the pawn is told to rebuild its cached
                // work settings after the swap.
                pawn.Notify_DisabledWorkTypesChanged();
            }
        }
    }

    // Equipment Drawing
    [HarmonyPatch(typeof(PawnRenderer), "DrawEquipmentAiming", new Type[] { typeof(Thing), typeof(Vector3), typeof(float) })]
    [StaticConstructorOnStartup]
    public static class PawnRenderer_DrawEquipmentAiming_Patch
    {
        // Drawing the aimed Chakra Blade is used as the trigger to start its ability for pawns
        // with the Chakra trait. The Active check keeps it from restarting on every frame.
        private static void Postfix(Thing eq, Vector3 drawLoc, float aimAngle, PawnRenderer __instance)
        {
            if (eq.def == WN_DefOf.WN_MeleeWeapon_ChakraBlade && __instance.pawn.story.traits.HasTrait(WN_DefOf.WN_Chakra))
            {
                var ability = TMagicUtils.GetAbility(__instance.pawn, WN_DefOf.WN_ChakraBladeAbility);
                if (ability != null && ability.Active == false)
                    ability.Start();        
            }
        }
    }

    [HarmonyPatch(typeof(SitePartDef), nameof(SitePartDef.FactionCanOwn))]
    public static class SitePartDef_FactionCanOwn_Patch
    {
        /// <summary>
        /// For the rogue ninja faction, this replaces the original check and skips it by returning
        /// false. Every other faction goes through the original method.
        /// </summary>
        public static bool Prefix(SitePartDef __instance, Faction faction, ref bool __result)
        {
            if (faction != null && faction.def == WN_DefOf.WN_RogueNinja)
            {
                __result = FactionCanOwn(__instance, faction);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the site part's rules in order: required faction, minimum tech level, player or
        /// defeated faction, and finally the worker's own test. A part that needs Industrial tech
        /// rejects a Medieval faction.
        /// </summary>
        public static bool FactionCanOwn(SitePartDef __instance, Faction faction)
        {
            if (__instance.requiresFaction && faction == null)
            {
                return false;
            }
            if (__instance.minFactionTechLevel != TechLevel.Undefined && (faction == null || faction.def.techLevel < __instance.minFactionTechLevel))
            {
                return false;
            }
            if (faction != null && (faction.IsPlayer || faction.defeated))
            {
                return false;
            }
            return __instance.Worker.FactionCanOwn(faction);
        }
    }

    [HarmonyPatch(typeof(PawnGroupMakerUtility), nameof(PawnGroupMakerUtility.TryGetRandomPawnGroupMaker))]
    public static class PawnGroupMakerUtility_TryGetRandomPawnGroupMaker_Patch
    {
        /// <summary>
        /// Acts only when the normal pick failed for one of the two ninja factions. It retries up
        /// to ten times, adding 100 points each time, so 300 points tries 300, 400 and so on up to
        /// 1200. parms.points keeps the last value tried.
        /// </summary>
        public static void Postfix(ref bool __result, PawnGroupMakerParms parms, ref PawnGroupMaker pawnGroupMaker)
        {
            if (!__result)
            {
                if (parms.faction?.def == WN_DefOf.WN_NarutoFaction || parms.faction?.def == WN_DefOf.WN_RogueNinja)
                {
                    float initialPawnPoints = parms.points;
                    for (int i = 0; i < 10; i++)
                    {
                        parms.points = initialPawnPoints + 100 * i; // try to find a pawn kind with larger def instead
                        __result = TryGetRandomPawnGroupMaker(parms, out pawnGroupMaker);
                        if (__result) break;
                    }
                }
            }
        }        

        /// <summary>
        /// Pushes the seed when one is given, so the same parms always give the same group maker.
        /// Candidates must match the group kind and be able to generate from the parms, and the
        /// pick is weighted by commonality.
        /// </summary>
        private static bool TryGetRandomPawnGroupMaker(PawnGroupMakerParms parms, out PawnGroupMaker pawnGroupMaker)
        {
            if (parms.seed != null)
            {
                Rand.PushState(parms.seed.Value);
            }
            bool result = parms.faction.def.pawnGroupMakers.Where(gm => gm.kindDef == parms.groupKind && gm.CanGenerateFrom(parms)).TryRandomElementByWeight(gm => gm.commonality, out pawnGroupMaker);
            // Pops the state only if it was pushed, which keeps the Rand stack balanced.
            if (parms.seed != null) Rand.PopState();
            return result;
        }
    }

    [HarmonyPatch(typeof(QuestPart_LendColonistsToFaction), "Complete")]
    public static class QuestPart_LendColonistsToFaction_Complete_Patch
    {
        /// <summary>
        /// Runs before Complete and uses the first QuestPart_GiveExperiences in the same quest. A
        /// quest without one gives no ability experience.
        /// </summary>
        private static void Prefix(QuestPart_LendColonistsToFaction __instance)
        {
            QuestPart_GiveExperiences experiences = __instance.quest.PartsListForReading.OfType<QuestPart_GiveExperiences>().FirstOrDefault();
            if (experiences != null)
            {
                // OfType keeps only pawns from the lent things and drops any other things or
                // nulls.
                List<Pawn> pawns = __instance.lentColonists.OfType<Pawn>().ToList();
                foreach (Pawn pawn in pawns)
                {
                    var comp = pawn.GetComp<CompAbilities>();
                    if (comp != null)
                    {
                        // Experience is given only when it is positive and the pawn's class is
                        // unlocked. GainXP passes through the prefix above, so a Ninjutsu or
                        // Genjutsu teacher gets double.
                        if (experiences.xpNinjutsu > 0 && comp.abilityClasses.TryGetValue(WN_DefOf.WN_Ninjutsu, out AbilityClass ninjutsuClass) && ninjutsuClass.Unlocked)
                        {
                            ninjutsuClass.GainXP(experiences.xpNinjutsu);
                        }
                        if (experiences.xpGenjutsu > 0 && comp.abilityClasses.TryGetValue(WN_DefOf.WN_Genjutsu, out AbilityClass genjutsuClass) && genjutsuClass.Unlocked)
                        {
                            genjutsuClass.GainXP(experiences.xpGenjutsu);
                        }
                    }
                }
            }
        }
    }
}
