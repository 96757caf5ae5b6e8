/*
 * Hooks the game's damage, rendering, job, targeting and save code through Harmony patches, so
 * that ability states and health conditions change how a character fights, looks and is seen.
 * Damage goes through one prefix that can change the amount, cancel it, send it back to the
 * attacker, or stun the attacker's target. Eye implants add extra eye graphics at graphics setup
 * time, and a second patch later limits them to the eyes that carry the implant. Invisibility is
 * read by the wait, job start, sight and reach patches, while a transparent body swaps the
 * materials used for body, head, hair and beard. Extra per-character data lives in static
 * dictionaries that the save patch fills and writes.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    /// <summary>
    /// Runs after a mental state start attempt, so a character who actually breaks may gain
    /// sharingan progress.
    /// </summary>
    [HarmonyPatch(typeof(MentalStateHandler), "TryStartMentalState")]
    public static class MentalStateHandler_TryStartMentalState_Patch
    {
        /// <summary>
        /// Acts only when the state really started, the character is at least 7 biological years
        /// old, has the ability component and carries the sharingan gene; if any check fails,
        /// nothing happens.
        /// </summary>
        public static void Postfix(Pawn ___pawn, bool __result)
        {
            if (__result && ___pawn.ageTracker.AgeBiologicalYearsFloat >= 7 && ___pawn.GetComp<CompAbilities>() != null)
            {
                var sharingan = ___pawn.genes?.GetGene(WN_DefOf.WN_Sharingan) as Gene_Sharingan;
                if (sharingan != null)
                {
                    sharingan.TryLearnTomoe();
                }
            }
        }
    }

    /// <summary>
    /// Decides before any damage lands whether the hit is taken, cancelled, or sent back to the
    /// attacker; returning false skips the game's own damage handling.
    /// </summary>
    [HarmonyPatch(typeof(Thing), nameof(Thing.TakeDamage))]
    public static class Thing_TakeDamage_Patch
    {
        // Set while a bug host's bite is dealt.
        private static bool biting;

        /// <summary>
        /// Each defense below sets allow to false on its own and none of them stops early, so
        /// several defenses can fire on one hit (sand block and substitution can both roll). Any
        /// cancelled hit hands back an empty damage result.
        /// </summary>
        public static bool Prefix(Thing __instance, ref DamageInfo dinfo, ref DamageWorker.DamageResult __result)
        {
            bool allow = true;
            if (__instance is Pawn victim)
            {
                // Works on any damage, with or without an attacker: heat damage is tripled, so 10
                // becomes 30, before any block is checked.
                if (victim.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ToadOil) != null && dinfo.Def.armorCategory == WN_DefOf.Heat)
                {
                    dinfo.SetAmount(dinfo.Amount * 3);
                }
                // Every defense and stun below needs an attacking character, so damage from things
                // like fire or traps with no pawn instigator goes straight through.
                if (dinfo.Instigator is Pawn instigator)
                {
                    Ability ability = victim.GetAbility(WN_DefOf.WN_SandDefense);
                    // The block chance is 25% while the sand gourd ability is also active and 15%
                    // otherwise.
                    if (ability != null && ability.Active && Rand.Chance((victim.GetAbility(WN_DefOf.WN_SandGourd)?.Active ?? false) ? 0.25f : 0.15f))
                    {
                        Mote_Animation mote = ability.MakeAnimation(WN_DefOf.WN_SandNegation);
                        mote.exactPosition = victim.Position.ToVector3Shifted();
                        GenSpawn.Spawn(mote, victim.Position, victim.Map, WipeMode.Vanish);
                        __result = new DamageWorker.DamageResult();
                        allow = false;
                    }

                    // A reflecting victim never takes the hit. The attacker takes the same damage
                    // with armor ignored, unless the attacker reflects too: the reflected hit
                    // comes back through this prefix with the attacker as victim, and without that
                    // check two reflectors would keep bouncing it between them.
                    if (victim.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Reflect) != null)
                    {
                        __result = new DamageWorker.DamageResult();
                        if (instigator.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Reflect) == null)
                        {
                            dinfo.SetIgnoreArmor(true);
                            instigator.TakeDamage(dinfo);
                        }
                        allow = false;
                    }
                    // Substitution only works against attackers who have neither sharingan tomoe
                    // nor byakugan active.
                    if (!instigator.HasSharinganOrByakuganActive())
                    {
                        ability = victim.GetAbility(WN_DefOf.WN_SubstitutionJutsu);
                        // Level 1 gives a 5% chance and any other level 10%. On success the victim
                        // is knocked back from the cell it faces by 6 cells at level 1 or 9 cells
                        // otherwise, which is the base distance plus one. The ability then ends,
                        // so it can save the victim at most once per activation.
                        if (ability != null && ability.Active && Rand.Chance(ability.LevelHumanReadable == 1 ? 0.05f : 0.1f))
                        {
                            Mote_Animation mote = ability.MakeAnimation(WN_DefOf.WN_SubstitutionJutsuOverlay);
                            mote.exactPosition = victim.Position.ToVector3Shifted();
                            GenSpawn.Spawn(mote, victim.Position, victim.Map, WipeMode.Vanish);
                            int knockBack = ability.LevelHumanReadable == 1 ? 5 : 8;
                            Ability_CrashingWave.TryToKnockBack(victim.Rotation.FacingCell + victim.Position, victim, knockBack + 1);
                            __result = new DamageWorker.DamageResult();
                            ability.End();
                            allow = false;
                        }
                    }
                    // A hit counts as melee when it has no weapon, when the weapon has a race (a
                    // creature's own body), when the weapon is a melee weapon, or when the damage
                    // was recorded in the melee damage set.
                    if (IsMeleeAttack(dinfo))
                    {
                        if (victim.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_BugHost) != null)
                        {
                            // The victim gains 5 chakra, capped at the maximum, so 98 of 100
                            // becomes 100. The attacker then takes 5 cut damage from the victim;
                            // that hit comes back through this prefix with the roles swapped, and
                            // a bitten bug host does not bite back, else two would bite forever.
                            var chakra = victim.GetComp<CompAbilities>().abilityResources[WN_DefOf.WN_ChakraEnergy];
                            chakra.energy = Mathf.Min(chakra.MaxEnergy, chakra.energy + 5f);
                            if (!biting)
                            {
                                biting = true;
                                instigator.TakeDamage(new DamageInfo(DamageDefOf.Cut, 5, 1f, -1f, victim));
                                biting = false;
                                WN_Utils.SpawnAnimation(instigator, WN_DefOf.WN_BugHostOverlay);
                            }
                        }
                        // Stun damage itself never rolls for these stuns.
                        if (dinfo.Def != DamageDefOf.Stun)
                        {
                            // The tomoe stun chance grows with level: 3%, 5% and 7% for levels 1
                            // to 3, and none at other levels. Each stun lasts 120 ticks.
                            ability = instigator.GetAbility(WN_DefOf.WN_SharinganTomoe);
                            if (ability != null && ability.Active)
                            {
                                if (ability.LevelHumanReadable == 1)
                                {
                                    float chance = 0.03f;
                                    if (Rand.Chance(chance))
                                    {
                                        victim.stances.stunner.StunFor(120, instigator, true, true);
                                    }
                                }
                                else if (ability.LevelHumanReadable == 2)
                                {
                                    float chance = 0.05f;
                                    if (Rand.Chance(chance))
                                    {
                                        victim.stances.stunner.StunFor(120, instigator, true, true);
                                    }
                                }
                                else if (ability.LevelHumanReadable == 3)
                                {
                                    float chance = 0.07f;
                                    if (Rand.Chance(chance))
                                    {
                                        victim.stances.stunner.StunFor(120, instigator, true, true);
                                    }
                                }
                            }

                            // The mangekyou roll is separate from the tomoe roll, so a character
                            // with both active rolls twice on each hit.
                            ability = instigator.GetAbility(WN_DefOf.WN_Mangekyou);
                            if (ability != null && ability.Active)
                            {
                                float chance = 0.1f;
                                if (Rand.Chance(chance))
                                {
                                    victim.stances.stunner.StunFor(120, instigator, true, true);
                                }
                            }
                        }
                    }
                    else if (victim.HasActiveAbility(WN_DefOf.WN_Rotation))
                    {
                        // While rotation is active, every non-melee hit from an attacker is
                        // cancelled. Melee hits take the branch above and are never stopped by
                        // rotation.
                        __result = new DamageWorker.DamageResult();
                        allow = false;
                    }
                }
            }
            return allow;
        }

        /// <summary>
        /// An extension method on the damage info, used only by the melee check in the prefix.
        /// </summary>
        private static bool IsMeleeAttack(this DamageInfo dinfo)
        {
            return dinfo.Weapon == null || dinfo.Weapon.race != null ||
                dinfo.Weapon.IsMeleeWeapon || Patch_DamageInfosToApply.meleeDamages.Contains(dinfo);
        }

        /// <summary>
        /// An attacker with either eye power active sees through substitution, and the melee patch
        /// uses the same test to grant surprise attacks.
        /// </summary>
        public static bool HasSharinganOrByakuganActive(this Pawn pawn)
        {
            return pawn.HasActiveAbility(WN_DefOf.WN_SharinganTomoe) || pawn.HasActiveAbility(WN_DefOf.WN_Byakugan);
        }
    }

    /// <summary>
    /// Runs after gene graphics are resolved, and adds eye graphics for characters who have the
    /// matching implant conditions but not the gene itself.
    /// </summary>
    [HarmonyPatch(typeof(PawnGraphicSet), "ResolveGeneGraphics")]
    public static class PawnGraphicSet_ResolveGeneGraphics_Patch
    {
        public static void Postfix(PawnGraphicSet __instance)
        {
            if (__instance.pawn.genes != null)
            {
                if (!__instance.pawn.genes.HasGene(WN_DefOf.WN_Sharingan) && __instance.pawn.HasTomoeHediff(out var hediffs))
                {
                    // The tint is the game's rotting default color, multiplied by skin color when
                    // the skin color is overridden. The same rule is repeated for byakugan below.
                    var color = __instance.pawn.story.SkinColorOverriden ? PawnGraphicSet.RottingColorDefault * __instance.pawn.story.SkinColor : PawnGraphicSet.RottingColorDefault;
                    var skinShader = ShaderUtility.GetSkinShader(__instance.pawn.story.SkinColorOverriden);
                    // The made gene is never added to the character's genes. It exists only as the
                    // source record that lets the eye-drawing patch recognise this graphic later.
                    Gene sourceGene = GeneMaker.MakeGene(WN_DefOf.WN_Sharingan, __instance.pawn);
                    var graphics = WN_DefOf.WN_Sharingan.graphicData.GetGraphics(__instance.pawn, skinShader, color);
                    __instance.geneGraphics.Add(new GeneGraphicRecord(graphics.Item1, graphics.Item2, sourceGene));
                }
                if (!__instance.pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene) && __instance.pawn.HasByakuganHediff(out var byakuganHediffs))
                {
                    var color = __instance.pawn.story.SkinColorOverriden ? PawnGraphicSet.RottingColorDefault * __instance.pawn.story.SkinColor : PawnGraphicSet.RottingColorDefault;
                    var skinShader = ShaderUtility.GetSkinShader(__instance.pawn.story.SkinColorOverriden);
                    Gene sourceGene = GeneMaker.MakeGene(WN_DefOf.WN_ByakuganGene, __instance.pawn);
                    var graphics = WN_DefOf.WN_ByakuganGene.graphicData.GetGraphics(__instance.pawn, skinShader, color);
                    __instance.geneGraphics.Add(new GeneGraphicRecord(graphics.Item1, graphics.Item2, sourceGene));
                }
            }
        }

        /// <summary>
        /// Collects at most one hediff for each of the four sharingan-style defs, and is true when
        /// any was found. The list is passed out so callers can check which body parts carry them.
        /// </summary>
        public static bool HasTomoeHediff(this Pawn pawn, out List<Hediff> hediffs)
        {
            List<HediffDef> list = new List<HediffDef>
            {
                WN_DefOf.WN_SharinganTomoe_Implant,
                WN_DefOf.WN_FalseSharingan,
                WN_DefOf.WN_MangekyouSharingan,
                WN_DefOf.WN_EternalMangekyou,
            };
            hediffs = new List<Hediff>();
            foreach (HediffDef hediffDef in list)
            {
                Hediff firstHediffOfDef = pawn.health.hediffSet.GetFirstHediffOfDef(hediffDef, false);
                if (firstHediffOfDef != null)
                {
                    hediffs.Add(firstHediffOfDef);
                }
            }
            return hediffs.Any<Hediff>();
        }

        /// <summary>
        /// The byakugan version of the same check, which looks at the implant and the false
        /// byakugan defs.
        /// </summary>
        public static bool HasByakuganHediff(this Pawn pawn, out List<Hediff> hediffs)
        {
            hediffs = new List<Hediff>();
            Hediff implant = pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Byakugan_Implant, false);
            if (implant != null)
            {
                hediffs.Add(implant);
            }
            Hediff falseByakugan = pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_FalseByakugan, false);
            if (falseByakugan != null)
            {
                hediffs.Add(falseByakugan);
            }
            return hediffs.Any<Hediff>();
        }
    }

    /// <summary>
    /// Patches an eye-drawing method found by name inside PawnRenderer's nested types. It limits
    /// the added eye graphics to the eyes that actually hold the implant.
    /// </summary>
    [HarmonyPatch]
    public static class DrawGeneEyes_Patch
    {
        /// <summary>
        /// Returns the first method in any nested type of PawnRenderer whose name contains the
        /// searched text, or null when there is none.
        /// </summary>
        public static System.Reflection.MethodBase TargetMethod()
        {
            foreach (Type type in typeof(PawnRenderer).GetNestedTypes(AccessTools.all))
            {
                foreach (var method in type.GetMethods(AccessTools.all))
                {
                    if (method.Name.Contains("DrawExtraEyeGraphic"))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Graphics are matched by reference, so only records whose graphic object is the one being
        /// drawn are touched. Records built by the graphics-setup patch above are recognised by
        /// their source gene's def together with the character lacking that gene.
        /// </summary>
        public static bool Prefix(List<GeneGraphicRecord> ___geneGraphics, Graphic graphic, float scale, float yOffset,
            ref bool drawLeft, ref bool drawRight)
        {
            foreach (var geneGraphic in ___geneGraphics)
            {
                if (ReferenceEquals(graphic, geneGraphic.graphic))
                {
                    if (geneGraphic.sourceGene.def == WN_DefOf.WN_Sharingan && !geneGraphic.sourceGene.pawn.genes.HasGene(WN_DefOf.WN_Sharingan) && geneGraphic.sourceGene.pawn.HasTomoeHediff(out var hediffs))
                    {
                        // The eyes are found by wound anchor tags on the race's body. If the body
                        // has no such part, the result is null.
                        var leftEye = geneGraphic.sourceGene.pawn.def.race.body.AllParts.FirstOrDefault(p => p.woundAnchorTag == "LeftEye");
                        var rightEye = geneGraphic.sourceGene.pawn.def.race.body.AllParts.FirstOrDefault(p => p.woundAnchorTag == "RightEye");
                        // The side flags come from where the hediffs sit: an implant only on the
                        // right eye gives drawLeft false and drawRight true.
                        drawLeft = hediffs.Any(x => x.Part == leftEye);
                        drawRight = hediffs.Any(x => x.Part == rightEye);
                    }

                    if (geneGraphic.sourceGene.def == WN_DefOf.WN_ByakuganGene && !geneGraphic.sourceGene.pawn.genes.HasGene(WN_DefOf.WN_ByakuganGene) && geneGraphic.sourceGene.pawn.HasByakuganHediff(out var byakuganHediffs))
                    {
                        var leftEye = geneGraphic.sourceGene.pawn.def.race.body.AllParts.FirstOrDefault(p => p.woundAnchorTag == "LeftEye");
                        var rightEye = geneGraphic.sourceGene.pawn.def.race.body.AllParts.FirstOrDefault(p => p.woundAnchorTag == "RightEye");
                        drawLeft = byakuganHediffs.Any(x => x.Part == leftEye);
                        drawRight = byakuganHediffs.Any(x => x.Part == rightEye);
                    }
                }
            }
            // Always lets the original method run, now with the adjusted side flags.
            return true;
        }
    }

    /// <summary>
    /// The lightning blade and rasengan each last for a single melee swing: the prefix may make the
    /// swing a surprise attack, and the postfix ends both abilities afterwards.
    /// </summary>
    [HarmonyPatch(typeof(Verb_MeleeAttack), "TryCastShot")]
    public static class Verb_MeleeAttack_TryCastShot_Patch
    {
        /// <summary>
        /// A surprise attack needs one of the two abilities active together with an active
        /// sharingan or byakugan.
        /// </summary>
        public static void Prefix(Verb_MeleeAttack __instance)
        {
            if (__instance.caster is Pawn pawn)
            {
                if (pawn.HasActiveAbility(WN_DefOf.WN_LightningBlade) && pawn.HasSharinganOrByakuganActive())
                {
                    __instance.surpriseAttack = true;
                }
                if (pawn.HasActiveAbility(WN_DefOf.WN_Rasengan) && pawn.HasSharinganOrByakuganActive())
                {
                    __instance.surpriseAttack = true;
                }
            }
        }
        /// <summary>
        /// Both abilities end after any melee cast, whether or not it was a surprise attack.
        /// </summary>
        public static void Postfix(Verb_MeleeAttack __instance) 
        {
            if (__instance.caster is Pawn pawn)
            {
                Ability ability = pawn.GetAbility(WN_DefOf.WN_LightningBlade);
                if (ability != null && ability.Active)
                {
                    ability.End();
                }
                ability = pawn.GetAbility(WN_DefOf.WN_Rasengan);
                if (ability != null && ability.Active)
                {
                    ability.End();
                }
            }
        }
    }

    [HarmonyPatch(typeof(JobDriver_Wait), "CheckForAutoAttack")]
    public static class JobDriver_Wait_CheckForAutoAttack_Patch
    {
        /// <summary>
        /// A waiting invisible character skips the automatic attack check entirely.
        /// </summary>
        public static bool Prefix(JobDriver_Wait __instance)
        {
            if (WN_Utils.HasInvisibility(__instance.pawn))
            {
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(Pawn_JobTracker), nameof(Pawn_JobTracker.StartJob))]
    public static class Pawn_JobTracker_StartJob_Patch
    {
        private static void Postfix(Pawn_JobTracker __instance, Pawn ___pawn, Job newJob, JobTag? tag)
        {
            // Starting any job other than combat waiting, moving, or holding posture ends the
            // invisibility ability. A null job leaves it active.
            if (WN_Utils.HasInvisibility(___pawn, out var ability) && newJob != null &&
                newJob.def != JobDefOf.Wait_Combat && newJob.def != JobDefOf.Goto && newJob.def != JobDefOf.Wait_MaintainPosture)
            {
                ability.End();
            }
        }
    }

    /// <summary>
    /// Rewrites the body and head-hair drawing methods so every material they get from the graphic
    /// can be swapped for a transparent one.
    /// </summary>
    [HarmonyPatch]
    public static class PawnRenderer_MatAt_Patch
    {
        [HarmonyTargetMethods]
        public static IEnumerable<System.Reflection.MethodBase> TargetMethods()
        {
            yield return AccessTools.Method(typeof(PawnRenderer), "DrawPawnBody");
            yield return AccessTools.Method(typeof(PawnRenderer), "DrawHeadHair");
        }

        /// <summary>
        /// After each call to the two-argument MatAt, the material left on the stack is passed with
        /// the renderer and the render flags into ModifyMatIfNeed, and whatever it returns takes
        /// the material's place.
        /// </summary>
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, System.Reflection.MethodBase method)
        {
            var matAtInfo = AccessTools.Method(typeof(Graphic), nameof(Graphic.MatAt), new Type[]
            {
                typeof(Rot4),
                typeof(Thing)
            });
            var modifyMatIfNeedInfo = AccessTools.Method(typeof(PawnRenderer_MatAt_Patch), nameof(ModifyMatIfNeed));
            // Argument slot 0 is the renderer instance, so the flags' argument slot is its
            // parameter index plus one; a flags parameter at index 3 is loaded as argument 4.
            int flagsArgIndex = method.GetParameters().FirstIndexOf(x => x.ParameterType == typeof(PawnRenderFlags)) + 1;
            foreach (var instruction in instructions)
            {
                yield return instruction;
                if (instruction.Calls(matAtInfo))
                {
                    yield return new CodeInstruction(OpCodes.Ldarg_0);
                    yield return new CodeInstruction(OpCodes.Ldarg_S, flagsArgIndex);
                    yield return new CodeInstruction(OpCodes.Call, modifyMatIfNeedInfo);
                }
            }
        }

        /// <summary>
        /// Portrait drawing is never made transparent, so only drawing outside portraits shows the
        /// effect.
        /// </summary>
        public static Material ModifyMatIfNeed(Material mat, PawnRenderer instance, PawnRenderFlags flags)
        {
            if (!flags.FlagSet(PawnRenderFlags.Portrait) && instance.pawn.HasTransparentBody())
            {
                return WN_Utils.GetTransparentMat(mat);
            }
            return mat;
        }
    }

    /// <summary>
    /// The hair, beard and head patches below follow the same rule: outside portraits, a character
    /// with a transparent body gets a transparent copy of the material.
    /// </summary>
    [HarmonyPatch(typeof(PawnGraphicSet), nameof(PawnGraphicSet.HairMatAt))]
    public static class PawnGraphicSet_HairMatAt_Patch
    {
        public static void Postfix(PawnGraphicSet __instance, ref Material __result, Rot4 facing, bool portrait = false, bool cached = false)
        {
            if (!portrait && __instance.pawn.HasTransparentBody())
            {
                __result = WN_Utils.GetTransparentMat(__result);
            }
        }
    }
    [HarmonyPatch(typeof(PawnGraphicSet), nameof(PawnGraphicSet.BeardMatAt))]
    public static class PawnGraphicSet_BeardMatAt_Patch
    {
        public static void Postfix(PawnGraphicSet __instance, ref Material __result, Rot4 facing, bool portrait = false, bool cached = false)
        {
            if (!portrait && __instance.pawn.HasTransparentBody())
            {
                __result = WN_Utils.GetTransparentMat(__result);
            }
        }
    }
    [HarmonyPatch(typeof(PawnGraphicSet), nameof(PawnGraphicSet.HeadMatAt))]
    public static class PawnGraphicSet_HeadMatAt_Patch
    {
        public static void Postfix(PawnGraphicSet __instance, ref Material __result, Rot4 facing, RotDrawMode bodyCondition = RotDrawMode.Fresh, bool stump = false, bool portrait = false, bool allowOverride = true)
        {
            if (!portrait && __instance.pawn.HasTransparentBody())
            {
                __result = WN_Utils.GetTransparentMat(__result);
            }
        }
    }
    /// <summary>
    /// Here the transparent material is built from the original material passed in rather than from
    /// the method's result, so any override chosen by the game is replaced.
    /// </summary>
    [HarmonyPatch(typeof(PawnRenderer), "OverrideMaterialIfNeeded")]
    public static class PawnRenderer_OverrideMaterialIfNeeded_Patch
    {
        private static void Postfix(PawnRenderer __instance, Pawn ___pawn, ref Material __result, Material original, Pawn pawn, bool portrait = false)
        {
            if (!portrait && ___pawn.HasTransparentBody())
            {
                __result = WN_Utils.GetTransparentMat(original);
            }
        }
    }

    [HarmonyPatch(typeof(AttackTargetFinder), "CanSee")]
    public static class AttackTargetFinder_CanSee_Patch
    {
        /// <summary>
        /// A target pawn with invisibility is reported as not seen, even when the game's own test
        /// said it was.
        /// </summary>
        public static void Postfix(ref bool __result, Thing seer, Thing target, Func<IntVec3, bool> validator = null)
        {
            if (__result)
            {
                if (target is Pawn pawn && pawn.HasInvisibility())
                {
                    __result = false;
                }
            }
        }
    }
    [HarmonyPatch(typeof(PawnUtility), "IsInvisible")]
    public static class PawnUtility_IsInvisible_Patch
    {
        public static void Postfix(ref bool __result, Pawn pawn)
        {
            if (__result)
            {
                if (pawn.HasInvisibility())
                {
                    __result = false;
                }
            }
        }
    }

    [HarmonyPatch(typeof(ReachabilityImmediate), nameof(ReachabilityImmediate.CanReachImmediate),
        new Type[]
        {
            typeof(IntVec3),
            typeof(LocalTargetInfo),
            typeof(Map),
            typeof(PathEndMode),
            typeof(Pawn)
        })]
    public static class ReachabilityImmediate_CanReachImmediate_Patch
    {
        // A target pawn with invisibility is reported as not immediately reachable, even when the
        // game's own test said it was.
        public static void Postfix(ref bool __result, LocalTargetInfo target)
        {
            if (__result)
            {
                if (target.Thing is Pawn pawn && pawn.HasInvisibility())
                {
                    __result = false;
                }
            }
        }
    }

    /// <summary>
    /// Saves and loads each character's extra data alongside the character. The same postfix runs
    /// in every scribe mode.
    /// </summary>
    [HarmonyPatch(typeof(Pawn), "ExposeData")]
    public static class Pawn_ExposeData_Patch
    {
        /// <summary>
        /// These static maps are keyed by the character object and hold the live data between
        /// saves. The getters below fill them on demand.
        /// </summary>
        public static Dictionary<Pawn, PaperData> pawnPaperDatas = new Dictionary<Pawn, PaperData>();

        public static Dictionary<Pawn, UISettings> pawnUISettingsData = new Dictionary<Pawn, UISettings>();

        public static Dictionary<Pawn, TriggersData> pawnTriggersData = new Dictionary<Pawn, TriggersData>();

        public static void Postfix(Pawn __instance)
        {
            // When saving, the getter supplies the existing data, or fresh data if there is none.
            // The value is stored back only when it is not null after the scribe call, so an empty
            // result never overwrites an entry.
            PaperData paperData = GetPaperData(__instance);
            Scribe_Deep.Look(ref paperData, "paperData");
            if (paperData != null)
            {
                pawnPaperDatas[__instance] = paperData;
            }

            UISettings uiSettingsData = GetUISettingsData(__instance);
            Scribe_Deep.Look(ref uiSettingsData, "uiSettingsData");
            if (uiSettingsData != null)
            {
                pawnUISettingsData[__instance] = uiSettingsData;
            }
            TriggersData triggersData = GetTriggersData(__instance);
            Scribe_Deep.Look(ref triggersData, "triggersData");
            if (triggersData != null)
            {
                pawnTriggersData[__instance] = triggersData;
            }

            // After loading, the taijutsu ability class level is set to the melee skill level. A
            // character with melee 12 and class level 9 is set to 12, and one without skills is
            // set to 0.
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                var comp = __instance.GetComp<CompAbilities>();
                if (comp != null)
                {
                    var abilityClass = comp.GetAbilityClass(WN_DefOf.WN_Taijutsu);
                    if (abilityClass != null)
                    {
                        var skillLevel = __instance.skills?.GetSkill(SkillDefOf.Melee)?.Level;
                        if ((skillLevel ?? 0) != abilityClass.level)
                        {
                            abilityClass.SetLevel(skillLevel ?? 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The getters create and store an empty instance whenever the entry is missing or null, so
        /// they never return null. Reading data therefore also adds an entry.
        /// </summary>
        public static PaperData GetPaperData(this Pawn pawn)
        {
            if (!pawnPaperDatas.TryGetValue(pawn, out PaperData paperData) || paperData == null)
            {
                pawnPaperDatas[pawn] = paperData = new PaperData();
            }
            return paperData;
        }
        public static UISettings GetUISettingsData(this Pawn pawn)
        {
            if (!pawnUISettingsData.TryGetValue(pawn, out var uiSettingsData) || uiSettingsData == null)
            {
                pawnUISettingsData[pawn] = uiSettingsData = new UISettings();
            }
            return uiSettingsData;
        }
        public static TriggersData GetTriggersData(this Pawn pawn)
        {
            if (!pawnTriggersData.TryGetValue(pawn, out TriggersData triggersData) || triggersData == null)
            {
                pawnTriggersData[pawn] = triggersData = new TriggersData();
            }
            return triggersData;
        }
    }

    /// <summary>
    /// Runs after an ability class adjusts damage, and leaves the returned value unchanged.
    /// </summary>
    [HarmonyPatch(typeof(AbilityClass), nameof(AbilityClass.AdjustDamage))]
    public static class AbilityClass_AdjustDamage_Patch
    {
        public static void Postfix(AbilityClass __instance, ref float __result)
        {
            if (__instance.UnlockedTrees.Contains(WN_DefOf.WN_NinjutsuFire) && __instance.pawn.Spawned)
            {
                // For spawned characters whose class has unlocked the fire ninjutsu tree, each
                // call destroys one fire within 10 cells. Black fire is skipped.
                var fire = __instance.pawn.Position.RadialDistinctThingsAround(__instance.pawn.Map, 10, true).OfType<Fire>()
                    .Where(x => x.def != WN_DefOf.WN_BlackFire).FirstOrDefault();
                if (fire != null)
                {
                    fire.Destroy(DestroyMode.Vanish);
                }
            }
        }
    }
}
