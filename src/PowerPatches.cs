/*
 * Harmony patches that change game methods to add the mod's powers. A transpiler raises insect
 * taming chance, and marriages or seeing a close pawn die feed the per-pawn trigger data that can
 * awaken powers. Custom fire defs are passed off as vanilla Fire in attachment lookups,
 * firefighting work and fire danger. The static Patch_Pawn_Kill.pawnBeingKilled turns that off for
 * the pawn inside Kill, so its custom fire can be moved to the corpse. Other patches drain a
 * shield hediff before damage, gate equipment on a chakra resource, keep shadow clones out of
 * thoughts, alerts and operations, and give draftable animals the trackers they need.
 */
using RimWorld;
using Verse;
using HarmonyLib;
using TaranMagicFramework;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Reflection;
using System.Linq;
using UnityEngine;

namespace NarutoMod
{
    /// <summary>
    /// Replaces the training chance that TryTrain's toil reads from a stat with the value from
    /// GetTrainChance.
    /// </summary>
    [HarmonyPatch]
    public class Toils_Interpersonal_TryTrain_Patch
    {
        [HarmonyTargetMethod]
        public static MethodBase TargetMethod()
        {
            // Takes the first void method on any nested type of Toils_Interpersonal whose name
            // contains "<TryTrain>", which is the delegate body TryTrain builds; First throws if
            // nothing matches, so the patch then fails to apply.
            return typeof(RimWorld.Toils_Interpersonal).GetNestedTypes(AccessTools.all).SelectMany(x => x.GetMethods(AccessTools.all)).First(x => x.Name.Contains("<TryTrain>") && x.ReturnType == typeof(void));
        }

        /// <summary>
        /// After each store to local 3 that directly follows a GetStatValue call, it pushes local
        /// 3, local 0 and local 1, calls GetTrainChance and stores the result back into local 3.
        /// Later code in the method then reads the adjusted chance. Locals 0 and 1 must hold the
        /// tamer and the animal in that order to match GetTrainChance's parameters. The i &gt; 1
        /// check keeps the look-back inside the list.
        /// </summary>
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            MethodInfo getStatValueInfo = AccessTools.Method(typeof(StatExtension), "GetStatValue");
            MethodInfo getTrainChanceInfo = AccessTools.Method(typeof(Toils_Interpersonal_TryTrain_Patch), "GetTrainChance");
            List<CodeInstruction> codes = instructions.ToList();
            for (int i = 0; i < codes.Count; i++)
            {
                CodeInstruction code = codes[i];
                yield return code;
                if (code.opcode == OpCodes.Stloc_3 && i > 1 && codes[i - 1].Calls(getStatValueInfo))
                {
                    yield return new CodeInstruction(OpCodes.Ldloc_3);
                    yield return new CodeInstruction(OpCodes.Ldloc_0);
                    yield return new CodeInstruction(OpCodes.Ldloc_1);
                    yield return new CodeInstruction(OpCodes.Call, getTrainChanceInfo);
                    yield return new CodeInstruction(OpCodes.Stloc_3);
                }
            }
        }

        /// <summary>
        /// Adds a flat 0.5 when the animal is an insect and the tamer has a WN_BugHost hediff, so
        /// 0.3 becomes 0.8. Nothing here clamps the sum, so 0.7 goes on as 1.2.
        /// </summary>
        public static float GetTrainChance(float chance, Pawn tamer, Pawn animal)
        {
            if (animal.RaceProps.Insect && tamer.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_BugHost) != null)
            {
                return chance + 0.5f;
            }
            return chance;
        }
    }

    [HarmonyPatch(typeof(Pawn), nameof(Pawn.Kill))]
    public static class Pawn_Kill_Patch
    {
        /// <summary>
        /// Runs after Kill and removes the WN_Summoned hediff only when the pawn really ended up
        /// dead. If it survived the call, the hediff stays.
        /// </summary>
        private static void Postfix(Pawn __instance)
        {
            if (__instance.Dead)
            {
                Hediff summoned = __instance.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Summoned);
                if (summoned != null)
                {
                    __instance.health.RemoveHediff(summoned);
                }
            }
        }
    }

    [HarmonyPatch(typeof(Pawn_HealthTracker), nameof(Pawn_HealthTracker.MakeDowned))]
    public static class Pawn_HealthTracker_MakeDowned_Patch
    {
        /// <summary>
        /// Same cleanup for downing: ___pawn is the tracker's private pawn field, and the hediff
        /// goes only if MakeDowned left the pawn downed.
        /// </summary>
        private static void Postfix(Pawn ___pawn)
        {
            if (___pawn.Downed)
            {
                Hediff summoned = ___pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Summoned);
                if (summoned != null)
                {
                    ___pawn.health.RemoveHediff(summoned);
                }
            }
        }
    }

    [HarmonyPatch(typeof(PawnDiedOrDownedThoughtsUtility), nameof(PawnDiedOrDownedThoughtsUtility.AppendThoughts_ForHumanlike))]
    public static class PawnDiedOrDownedThoughtsUtility_AppendThoughts_ForHumanlike_Patch
    {
        /// <summary>
        /// Brfalse jumps when Witnessed returned false, so code placed right after it runs only on
        /// the fall-through path where the event was witnessed. At that point it calls
        /// RegisterDeathWitnessEvent with local 4 as the witness and argument 0 as the victim.
        /// </summary>
        public static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> codeInstructions)
        {
            MethodInfo witnessedInfo = AccessTools.Method(typeof(ThoughtUtility), nameof(ThoughtUtility.Witnessed));
            List<CodeInstruction> codes = codeInstructions.ToList();
            for (int i = 0; i < codes.Count; i++)
            {
                CodeInstruction code = codes[i];
                yield return code;
                if (code.opcode == OpCodes.Brfalse && codes[i - 1].Calls(witnessedInfo))
                {
                    yield return new CodeInstruction(OpCodes.Ldloc_S, 4);
                    yield return new CodeInstruction(OpCodes.Ldarg_0);
                    yield return new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(PawnDiedOrDownedThoughtsUtility_AppendThoughts_ForHumanlike_Patch), nameof(RegisterDeathWitnessEvent)));
                }
            }
        }

        /// <summary>
        /// Only a relation whose opinionOffset is 10 or more counts as close. The flag is always
        /// set for a close witness so later trigger checks can see it. DoTriggers runs at once only
        /// when the witness already has WN_SharinganTomoe at human-readable level 3.
        /// </summary>
        public static void RegisterDeathWitnessEvent(Pawn witness, Pawn victim)
        {
            if (witness.GetRelations(victim).Any(x => x.opinionOffset >= 10))
            {
                Pawn_ExposeData_Patch.GetTriggersData(witness).witnessedDeathOfCloseOnes = true;
                Ability ability = witness.GetAbility(WN_DefOf.WN_SharinganTomoe);
                if (ability != null && ability.LevelHumanReadable == 3)
                {
                    Pawn_ExposeData_Patch.GetTriggersData(witness).DoTriggers(witness);
                }
            }
        }
    }

    [HarmonyPatch(typeof(MarriageCeremonyUtility), nameof(MarriageCeremonyUtility.Married))]
    public static class MarriageCeremonyUtility_Married_Patch
    {
        /// <summary>
        /// Gives both spouses a trigger check right after the wedding. Which conditions fire is
        /// left to each pawn's trigger data.
        /// </summary>
        public static void Postfix(Pawn firstPawn, Pawn secondPawn)
        {
            Pawn_ExposeData_Patch.GetTriggersData(firstPawn).DoTriggers(firstPawn);
            Pawn_ExposeData_Patch.GetTriggersData(secondPawn).DoTriggers(secondPawn);
        }
    }

    [HarmonyPatch(typeof(HealthUtility), nameof(HealthUtility.FixWorstHealthCondition))]
    public static class HealthUtility_FixWorstHealthCondition_Patch
    {
        /// <summary>
        /// Acts only when vanilla found nothing to fix and returned an empty string. In that case
        /// it cures the first WN_MangekyouBlindness hediff and returns the cure text, so this
        /// blindness is healed only once no other condition is left.
        /// </summary>
        public static void Postfix(ref TaggedString __result, Pawn pawn)
        {
            if (__result.NullOrEmpty())
            {
                Hediff hediff = pawn.health.hediffSet.hediffs.FirstOrDefault(x => x.def == WN_DefOf.WN_MangekyouBlindness);
                if (hediff != null)
                {
                    __result = HealthUtility.Cure(hediff);
                }
            }
        }
    }

    [HarmonyPatch(typeof(CompAttachBase), nameof(CompAttachBase.HasAttachment))]
    public static class CompAttachBase_HasAttachment_Patch
    {
        /// <summary>
        /// A Fire query that vanilla answered false becomes true if any custom fire def is
        /// attached, so code that asks whether a thing is burning also sees custom fires.
        /// </summary>
        public static void Postfix(ref bool __result, CompAttachBase __instance, ThingDef def)
        {
            if (!__result && def == ThingDefOf.Fire)
            {
                foreach (ThingDef fireDef in WN_Utils.customFires)
                {
                    if (__instance.GetAttachment(fireDef) != null)
                    {
                        __result = true;
                        return;
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(Pawn), nameof(Pawn.Kill))]
    public static class Patch_Pawn_Kill
    {
        /// <summary>
        /// Holds the pawn whose Kill call is in progress. Null outside Kill. The GetAttachment
        /// postfix reads it to skip its custom-fire swap for that pawn.
        /// </summary>
        public static Pawn pawnBeingKilled;
        private static void Prefix(Pawn __instance, out CustomFire __state)
        {
            // Runs before pawnBeingKilled is set, so the GetAttachment postfix still turns a Fire
            // query into an attached custom fire. The cast gives null for a plain vanilla fire,
            // and then the postfix does nothing.
            __state = __instance.GetAttachment(ThingDefOf.Fire) as CustomFire;
            // Even an immune fire goes with the body, so the postfix finds the cell free for its move.
            if (__state != null) __state.canDestroy = true;
            pawnBeingKilled = __instance;
        }

        private static void Postfix(Pawn __instance, CustomFire __state)
        {
            // Cleared before anything else, so lookups after Kill see custom fires again even if
            // the pawn survived.
            pawnBeingKilled = null;
            if (__instance.Dead && __instance.Corpse != null && __state != null)
            {
                float currentSize = __state.CurrentSize();
                // The fire moves to the corpse only when the pawn died, left a corpse, and the
                // fire still had size. It restarts with the same def and size at the corpse's
                // cell.
                if (currentSize > 0)
                {
                    CustomFire.TryStartFireIn(__state.def, __instance.Corpse.Position, __instance.Corpse.Map, currentSize);
                }
            }
        }
    }

    [HarmonyPatch(typeof(CompAttachBase), nameof(CompAttachBase.GetAttachment))]
    public static class CompAttachBase_GetAttachment_Patch
    {
        public static void Postfix(ref Thing __result, CompAttachBase __instance, ThingDef def)
        {
            // When a Fire lookup found nothing, it returns the first custom fire attached, in
            // customFires order. The pawn being killed is skipped. The inner GetAttachment calls
            // pass a custom def rather than Fire, so re-entering this postfix does nothing and
            // does not loop.
            if (__result == null && def == ThingDefOf.Fire && Patch_Pawn_Kill.pawnBeingKilled != __instance.parent)
            {
                foreach (ThingDef fireDef in WN_Utils.customFires)
                {
                    __result = __instance.GetAttachment(fireDef);
                    if (__result != null)
                    {
                        break;
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(Verb_BeatFire), nameof(Verb_BeatFire.TryCastShot))]
    public static class Verb_BeatFire_TryCastShot_Patch
    {
        /// <summary>
        /// The target is cast straight to Fire. A fire at tick 0 since spawn is moved to 1 before
        /// the shot resolves, so the shot never sees a fire on its spawn tick.
        /// </summary>
        public static void Prefix(Verb_BeatFire __instance, bool __result)
        {
            Fire fire = (Fire)__instance.currentTarget.Thing;
            if (fire.ticksSinceSpawn == 0)
            {
                fire.ticksSinceSpawn = 1;
            }
        }
    }

    [HarmonyPatch(typeof(WorkGiver_Scanner), "PotentialWorkThingsGlobal")]
    public static class WorkGiver_Scanner_PotentialWorkThingsGlobal_Patch
    {
        /// <summary>
        /// Only for WorkGiver_FightFires. Each custom fire def with spawned things on the pawn's
        /// map has those things added to the candidate list; a null list starts empty. The work
        /// giver's per-thing checks still decide whether each one is taken.
        /// </summary>
        public static void Postfix(ref IEnumerable<Thing> __result, WorkGiver_Scanner __instance, Pawn pawn)
        {
            if (__instance is WorkGiver_FightFires)
            {
                foreach (ThingDef fireDef in WN_Utils.customFires)
                {
                    if (pawn.Map.listerThings.listsByDef.TryGetValue(fireDef, out var fires) && fires.Any())
                    {
                        var things = __result == null ? new List<Thing>() : __result.ToList();
                        foreach (Thing thing in fires)
                        {
                            things.Add(thing);
                        }
                        __result = things;
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(FireWatcher), "UpdateObservations")]
    public static class FireWatcher_UpdateObservations_Patch
    {
        /// <summary>
        /// Each spawned custom fire adds 0.5 plus its fireSize to the map's fireDanger. For
        /// example, fires of size 0.3 and 1.0 add 0.8 + 1.5 = 2.3. The cast assumes every custom
        /// fire def spawns a Fire.
        /// </summary>
        public static void Postfix(FireWatcher __instance)
        {
            foreach (ThingDef fireDef in WN_Utils.customFires)
            {
                var customFires = __instance.map.listerThings.ThingsOfDef(fireDef);
                for (int i = 0; i < customFires.Count; i++)
                {
                    var fire = customFires[i] as Fire;
                    __instance.fireDanger += 0.5f + fire.fireSize;
                }
            }
        }
    }

    public class DamageWorker_CustomFlame : DamageWorker_AddInjury
    {
        /// <summary>
        /// Vanilla damage for the cell runs first. Then, for WN_FlameCustom only, it rolls the
        /// game's normal fire-start chance for that cell. On success it starts a fire of size 0.2
        /// to 0.6, using the instigator's def as the fire def.
        /// </summary>
        public override void ExplosionAffectCell(Explosion explosion, IntVec3 c, List<Thing> damagedThings, List<Thing> ignoredThings, bool canThrowMotes)
        {
            base.ExplosionAffectCell(explosion, c, damagedThings, ignoredThings, canThrowMotes);
            if (def == WN_DefOf.WN_FlameCustom && Rand.Chance(FireUtility.ChanceToStartFireIn(c, explosion.Map)))
            {
                CustomFire.TryStartFireIn(explosion.instigator.def, c, explosion.Map, Rand.Range(0.2f, 0.6f));
            }
        }
    }

    [HarmonyPatch(typeof(Pawn), "PreApplyDamage")]
    public static class Patch_PreApplyDamage
    {
        /// <summary>
        /// The out parameter shares the name of PreApplyDamage's own absorbed flag, so Harmony
        /// binds them and true marks the hit absorbed. An absorbed hit skips the original, which
        /// would reset the flag; otherwise the original still runs with the lowered damage.
        /// </summary>
        static bool Prefix(Pawn __instance, ref DamageInfo dinfo, out bool absorbed)
        {
            absorbed = false;
            var susanoHediff = __instance.health.hediffSet.hediffs.OfType<Hediff_Susano>().FirstOrDefault();
            if (susanoHediff != null)
            {
                ProcessDamage(__instance, ref dinfo, susanoHediff);
                if (dinfo.Amount <= 0)
                {
                    absorbed = true;
                }
            }
            return !absorbed;
        }

        /// <summary>
        /// Absorbs the smaller of shield points and damage. Shield 30 against 50 damage: 30
        /// absorbed, 20 passes, shield reaches 0 and Break is called. Shield 80 against 50: all 50
        /// absorbed, shield keeps 30. A shield already at 0 or below does nothing.
        /// </summary>
        private static void ProcessDamage(Pawn pawn, ref DamageInfo dinfo, Hediff_Susano hediff)
        {
            float absorbedDamage = Mathf.Min(hediff.shieldPoints, dinfo.Amount);
            if (absorbedDamage > 0)
            {
                hediff.shieldPoints -= absorbedDamage;
                dinfo.SetAmount(dinfo.Amount - absorbedDamage);
                if (hediff.shieldPoints <= 0)
                {
                    hediff.Break();
                }
            }
        }
    }

    [HarmonyPatch(typeof(PawnGraphicSet), nameof(PawnGraphicSet.ResolveApparelGraphics))]
    public static class PawnGraphicSet_ResolveApparelGraphics_Patch
    {
        /// <summary>
        /// While WN_TenseiganChakraMode is active and has no animations, it adds one extra apparel
        /// layer whose texture path ends in the pawn's body type defName. Each time graphics
        /// resolve, the record's apparel is a new parka made from its default stuff.
        /// </summary>
        public static void Postfix(PawnGraphicSet __instance)
        {
            var ability = __instance.pawn.GetAbility(WN_DefOf.WN_TenseiganChakraMode);
            if (ability != null && ability.Active && !ability.animations.Any())
            {
                const string tenseiganModeTexPath = "Things/Humanlike/Apparel/TenseiganMode/TenseiganMode_";
                Shader shader = ShaderDatabase.Cutout;
                var graphic = GraphicDatabase.Get<Graphic_Multi>(tenseiganModeTexPath + __instance.pawn.story.bodyType.defName, shader, Vector2.one, Color.white);
                var apparelGraphicRecord = new ApparelGraphicRecord(graphic, ThingMaker.MakeThing(ThingDefOf.Apparel_Parka, GenStuff.DefaultStuffFor(ThingDefOf.Apparel_Parka)) as Apparel);
                __instance.apparelGraphics.Add(apparelGraphicRecord);
            }
        }
    }

    /// <summary>
    /// Def extension read by the CanEquip postfix. requiresChakra defaults to false, so only defs
    /// that set it to true are gated.
    /// </summary>
    public class ChakraRequirementExtension : DefModExtension
    {
        public bool requiresChakra = false;
    }

    [HarmonyPatch]
    public static class EquipmentUtility_CanEquip_Patch
    {
        public static MethodBase TargetMethod()
        {
            // Picks the four-parameter overload, whose third parameter is the ref string reason.
            return AccessTools.Method(typeof(EquipmentUtility), nameof(EquipmentUtility.CanEquip),
                new Type[] { typeof(Thing), typeof(Pawn), typeof(string).MakeByRefType(), typeof(bool) });
        }

        /// <summary>
        /// Only things whose def has the extension with requiresChakra true are checked. A pawn
        /// passes if it has CompAbilities holding a WN_ChakraEnergy resource entry. Otherwise the
        /// result is forced false and cantReason is replaced with the translated key, even when
        /// vanilla had already refused with its own reason.
        /// </summary>
        public static void Postfix(Thing thing, Pawn pawn, ref string cantReason, ref bool __result)
        {
            var ext = thing.def.GetModExtension<ChakraRequirementExtension>();
            if (ext == null)
            {
                return;
            }
            if (!ext.requiresChakra)
            {
                return;
            }

            var comp = pawn.GetComp<CompAbilities>();
            if (comp != null && comp.abilityResources.TryGetValue(WN_DefOf.WN_ChakraEnergy) != null)
            {
                return;
            }

            __result = false;
            cantReason = "WN.RequiresChakra".Translate();
        }
    }

    [HarmonyPatch(typeof(BackCompatibility), nameof(BackCompatibility.BackCompatibleDefName))]
    public static class BackCompatibility_BackCompatibleDefName
    {
        /// <summary>
        /// Maps the three tier def names to the single WN_SharinganTomoe def for every defType. All
        /// other names keep vanilla's answer.
        /// </summary>
        public static void Postfix(Type defType, string defName, ref string __result)
        {
            if (defName == "WN_SharinganTomoe_TierIII"
                || defName == "WN_SharinganTomoe_TierII"
                || defName == "WN_SharinganTomoe_TierI")
            {
                __result = "WN_SharinganTomoe";
            }
        }
    }

    [HarmonyPatch(typeof(PawnNameColorUtility), nameof(PawnNameColorUtility.PawnNameColorOf))]
    public static class PawnNameColorUtility_PawnNameColorOf_Patch
    {
        /// <summary>
        /// Shadow clones are drawn with blue names.
        /// </summary>
        public static void Postfix(ref Color __result, Pawn pawn)
        {
            if (pawn.IsShadowClone())
            {
                __result = Color.blue;
            }
        }

        public static bool IsShadowClone(this Pawn pawn)
        {
            return pawn.IsShadowClone(out _);
        }

        /// <summary>
        /// A pawn counts as a clone only when its WN_ShadowClone hediff is a Hediff_ShadowClone. A
        /// hediff of that def with another class yields false and a null out value.
        /// </summary>
        public static bool IsShadowClone(this Pawn pawn, out Hediff_ShadowClone cloneHediff)
        {
            cloneHediff = pawn.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ShadowClone) as Hediff_ShadowClone;
            return cloneHediff != null;
        }
    }

    [HarmonyPatch(typeof(ITab_Pawn_Health), "ShouldAllowOperations")]
    internal static class ITab_Pawn_Health_ShouldAllowOperations
    {
        /// <summary>
        /// Can only turn an allowed result off, hiding the operations list for shadow clones.
        /// </summary>
        private static void Postfix(ITab_Pawn_Health __instance, ref bool __result)
        {
            if (__result)
            {
                var pawn = __instance.PawnForHealth;
                if (pawn != null && pawn.IsShadowClone())
                {
                    __result = false;
                }
            }
        }
    }

    [HarmonyPatch(typeof(PawnDiedOrDownedThoughtsUtility), nameof(PawnDiedOrDownedThoughtsUtility.TryGiveThoughts), new Type[]
    {
        typeof(Pawn),
        typeof(DamageInfo?),
        typeof(PawnDiedOrDownedThoughtsKind)
    })]
    internal static class PawnDiedOrDownedThoughtsUtility_TryGiveThoughts_Patch
    {
        // Returning false skips the original, so a clone's death or downing gives no one thoughts.
        private static bool Prefix(Pawn victim, DamageInfo? dinfo, PawnDiedOrDownedThoughtsKind thoughtsKind)
        {
            if (victim.IsShadowClone())
            {
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(PawnUtility), nameof(PawnUtility.ShouldSendNotificationAbout))]
    internal static class PawnUtility_ShouldSendNotificationAbout_Patch
    {
        /// <summary>
        /// Returning false skips the original, so no alert is sent about a shadow clone.
        /// </summary>
        private static bool Prefix(Pawn p)
        {
            if (p.IsShadowClone())
            {
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(IncidentWorker_TraderCaravanArrival), nameof(IncidentWorker_TraderCaravanArrival.FactionCanBeGroupSource))]
    internal static class IncidentWorker_TraderCaravanArrival_FactionCanBeGroupSource_Patch
    {
        /// <summary>
        /// Only WN_NinjaTraders is changed. The first check sets __result outright from whether a
        /// hostile lord blocks the traders; after it, if not desperate, an outdoor or seasonal
        /// temperature outside the def's range makes it false.
        /// </summary>
        private static void Postfix(Faction f, Map map, bool desperate, ref bool __result)
        {
            if (f.def == WN_DefOf.WN_NinjaTraders)
            {
                if (!f.HostileTo(Faction.OfPlayer) && f.def.pawnGroupMakers != null && f.def.pawnGroupMakers.Any((PawnGroupMaker x) => x.kindDef == PawnGroupKindDefOf.Trader))
                {
                    __result = !NeutralGroupIncidentUtility.AnyBlockingHostileLord(map, f);
                }
                if (!desperate)
                {
                    if (!f.def.allowedArrivalTemperatureRange.Includes(map.mapTemperature.OutdoorTemp) || !f.def.allowedArrivalTemperatureRange.Includes(map.mapTemperature.SeasonalTemp))
                    {
                        __result = false;
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(Pawn), nameof(Pawn.IsColonistPlayerControlled), MethodType.Getter)]
    public static class Pawn_IsColonistPlayerControlled_Patch
    {
        /// <summary>
        /// Animals that Pawn_GetGizmos_Patch treats as draftable and controllable count as
        /// player-controlled colonists. Other pawns keep vanilla's answer.
        /// </summary>
        public static void Postfix(Pawn __instance, ref bool __result)
        {
            if (Pawn_GetGizmos_Patch.IsDraftableControllableAnimal(__instance))
            {
                __result = true;
            }
        }
    }

    [HarmonyPatch(typeof(PawnComponentsUtility), nameof(PawnComponentsUtility.AddAndRemoveDynamicComponents))]
    public static class PawnComponentsUtility_AddAndRemoveDynamicComponents_Patch
    {
        /// <summary>
        /// After vanilla builds components, draftable animals get a draft controller and an
        /// equipment tracker if they lack them. Any pawn with CompSkills but no skill tracker gets
        /// one, plus a story tracker when that is missing too.
        /// </summary>
        public static void Postfix(Pawn pawn)
        {
            if (Pawn_GetGizmos_Patch.IsDraftableControllableAnimal(pawn))
            {
                if (pawn.drafter == null)
                {
                    pawn.drafter = new Pawn_DraftController(pawn);
                }

                if (pawn.equipment == null)
                {
                    pawn.equipment = new Pawn_EquipmentTracker(pawn);
                }
            }
            if (pawn.GetComp<CompSkills>() != null && pawn.skills == null)
            {
                pawn.skills = new Pawn_SkillTracker(pawn);
                if (pawn.story == null)
                {
                    pawn.story = new Pawn_StoryTracker(pawn);
                }
            }
        }
    }
}
