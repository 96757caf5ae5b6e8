/*
 * Sets up startup data for the mod's defs and provides shared helpers used during play. The static
 * constructor runs once after defs load. It collects custom fire defs, scroll defs and tradeable
 * items, adds dungeon loot options and adds Eight Inner Gates exclusions to ninjutsu and genjutsu
 * tiers. It then records every tier's AI worker in savedAIWorkers before calling ApplySettings,
 * which removes or restores those workers by difficulty. During combat, TryGiveAdditionalDamages
 * adds extra damage from each active ability to a hit, while the other helpers check sight and
 * invisibility, cache translucent materials, summon and tame pawns, and keep link hediffs on
 * casters and targets consistent.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    [HotSwappable]
    [StaticConstructorOnStartup]
    public static class WN_Utils
    {
        /// <summary>
        /// All static field initializers below run before this body, so the lists, dictionaries and
        /// the normalMode and hardMode tables already exist when it fills them. Because the
        /// constructor runs once per launch, each def change here and each appended stat
        /// description happens exactly once.
        /// </summary>
        static WN_Utils()
        {
            // Any def whose thing class is CustomFire or derives from it is kept, so subclasses of
            // CustomFire are counted as custom fires too.
            foreach (ThingDef thingDef in DefDatabase<ThingDef>.AllDefs)
            {
                if (typeof(CustomFire).IsAssignableFrom(thingDef.thingClass))
                {
                    WN_Utils.customFires.Add(thingDef);
                }
            }
            foreach (AbilityDef abilityDef in DefDatabase<AbilityDef>.AllDefsListForReading)
            {
                if (abilityDef.abilityModGroup == WN_DefOf.WN_NarutoMod)
                {
                    // The original hidden-when-undrafted state is recorded before the setting
                    // below can overwrite it, so the list still reflects the def as loaded.
                    if (!abilityDef.showWhenNotDrafted)
                    {
                        WN_Utils.abilitiesDontShowWhenNonDrafted.Add(abilityDef);
                    }
                    // When the setting does not hide combat abilities, every mod ability is forced
                    // visible while undrafted. This is only a def change; nothing here sets it
                    // back.
                    if (!NarutoModSettings.hideCombatAbilitiesWhenNotDrafted)
                    {
                        abilityDef.showWhenNotDrafted = true;
                    }
                }
                // Each tree of the ability is tested. An ability that sits in two trees listed
                // under Ninjutsu or Genjutsu goes through the tier loop once per matching tree and
                // adds the three gate hediffs each time.
                foreach (AbilityTreeDef abilityTreeDef in abilityDef.abilityTrees)
                {
                    if (WN_DefOf.WN_Ninjutsu.abilityTrees.Contains(abilityTreeDef) || WN_DefOf.WN_Genjutsu.abilityTrees.Contains(abilityTreeDef))
                    {
                        foreach (AbilityTierDef abilityTierDef in abilityDef.abilityTiers)
                        {
                            // A tier with no exclusion list gets an empty one first so the Add
                            // calls below have a list to append to.
                            if (abilityTierDef.cannotBeActiveWithHediffs == null)
                            {
                                abilityTierDef.cannotBeActiveWithHediffs = new List<HediffDef>();
                            }
                            // Once added, a tier of this ability cannot be active while the pawn
                            // has Eight Inner Gates tier 4, 5 or 6.
                            abilityTierDef.cannotBeActiveWithHediffs.Add(WN_DefOf.WN_EightInnerGates_Tier4);
                            abilityTierDef.cannotBeActiveWithHediffs.Add(WN_DefOf.WN_EightInnerGates_Tier5);
                            abilityTierDef.cannotBeActiveWithHediffs.Add(WN_DefOf.WN_EightInnerGates_Tier6);
                        }
                    }
                }
                // Runs for every ability, not only mod abilities, so savedAIWorkers holds the
                // original worker of any tier that had one. It must come before ApplySettings,
                // which may set these workers to null.
                foreach (AbilityTierDef abilityTierDef in abilityDef.abilityTiers)
                {
                    if (abilityTierDef.aiAbilityWorker != null)
                    {
                        WN_Utils.savedAIWorkers[abilityTierDef] = abilityTierDef.aiAbilityWorker;
                    }
                }
            }
            foreach (ThingDef thingDef in DefDatabase<ThingDef>.AllDefsListForReading)
            {
                // Any thing def carrying a scroll comp is recorded. IsDisabled later scans
                // scrollDefs in this DefDatabase order.
                if (thingDef.GetCompProperties<CompProperties_Scroll>() != null)
                {
                    WN_Utils.scrollDefs.Add(thingDef);
                }
                ThingExtension modExtension = thingDef.GetModExtension<ThingExtension>();
                if (modExtension != null)
                {
                    // An item counts as tradeable if either chance is above zero, for example a
                    // settlement chance of 0 and a caravan chance of 0.2.
                    if (modExtension.settlementTradesChance > 0f || modExtension.caravanTradesChance > 0f)
                    {
                        WN_Utils.tradeableItems.Add(thingDef);
                    }
                    // Items with a positive dungeon chance get their own weighted option in the
                    // vanilla ancient complex room loot table.
                    if (modExtension.ancientDungeonSpawnChance > 0f)
                    {
                        ThingSetMakerDef mapGen_AncientComplexRoomLoot_Default = ThingSetMakerDefOf.MapGen_AncientComplexRoomLoot_Default;
                        if (mapGen_AncientComplexRoomLoot_Default != null)
                        {
                            // The cast requires the loot table's root to be a
                            // ThingSetMaker_RandomOption; its options list is changed in place, so
                            // the new entry is shared by every later loot roll.
                            List<ThingSetMaker_RandomOption.Option> options = (mapGen_AncientComplexRoomLoot_Default.root as ThingSetMaker_RandomOption).options;
                            // The weight is compared against the other options' weights. Each
                            // option yields a stack of this single def with a count drawn from
                            // ancientDungeonSpawnAmount.
                            ThingSetMaker_RandomOption.Option option = new ThingSetMaker_RandomOption.Option
                            {
                                weight = modExtension.ancientDungeonSpawnChance,
                                thingSetMaker = new ThingSetMaker_StackCount
                                {
                                    fixedParams = new ThingSetMakerParams
                                    {
                                        countRange = new IntRange?(modExtension.ancientDungeonSpawnAmount),
                                        filter = new ThingFilter
                                        {
                                            thingDefs = new List<ThingDef>
                                            {
                                                thingDef
                                            }
                                        }
                                    }
                                }
                            };
                            options.Add(option);
                        }
                    }
                }
            }
            // Runs after savedAIWorkers is filled, so that restoring workers in Normal or Hard
            // mode finds the saved types.
            WN_Utils.ApplySettings();
            StatDef tameAnimalChance = StatDefOf.TameAnimalChance;
            // The same translated note is appended to both the tame and train chance stat
            // descriptions.
            tameAnimalChance.description = tameAnimalChance.description + "\n" + "WN.BugHostInsectTameChance".Translate();
            StatDef trainAnimalChance = StatDefOf.TrainAnimalChance;
            trainAnimalChance.description = trainAnimalChance.description + "\n" + "WN.BugHostInsectTameChance".Translate();
        }

        /// <summary>
        /// Fails when the pawn's overall sight is zero. It also fails when any body part that
        /// carries Mangekyou blindness has zero efficiency. For example, a pawn with one working
        /// eye still has sight above zero, but if the blinded eye's efficiency is 0 the ability is
        /// refused.
        /// </summary>
        public static bool SharinganAbilityCanActivate(Pawn pawn, out string failReason)
        {
            if (pawn.health.capacities.GetLevel(PawnCapacityDefOf.Sight) <= 0f)
            {
                failReason = "WN.PawnLostSight".Translate(pawn.Named("PAWN"));
                return false;
            }
            // Every Mangekyou blindness hediff is mapped to the body part it sits on, and each of
            // those parts is checked in turn.
            foreach (BodyPartRecord bodyPartRecord in (from hediff in pawn.health.hediffSet.hediffs.Where(delegate(Hediff hediff)
            {
                return hediff.def == WN_DefOf.WN_MangekyouBlindness;
            })
            .ToList<Hediff>()
            select hediff.part))
            {
                // Part efficiency is recalculated from the current hediff set, so a blinded part
                // that has since been restored to above zero no longer blocks activation.
                if (PawnCapacityUtility.CalculatePartEfficiency(pawn.health.hediffSet, bodyPartRecord, false, null) <= 0f)
                {
                    failReason = "WN.PawnLostSight".Translate(pawn.Named("PAWN"));
                    return false;
                }
            }
            // An empty reason goes with a true result.
            failReason = "";
            return true;
        }

        /// <summary>
        /// Only checks overall sight; unlike the Sharingan check it ignores Mangekyou blindness on
        /// individual parts.
        /// </summary>
        public static bool ByakuganAbilityCanActivate(Pawn pawn, out string failReason)
        {
            if (pawn.health.capacities.GetLevel(PawnCapacityDefOf.Sight) <= 0f)
            {
                failReason = "WN.PawnLostSight".Translate(pawn.Named("PAWN"));
                return false;
            }
            failReason = "";
            return true;
        }

        /// <summary>
        /// Convenience overload that discards the blocking scroll.
        /// </summary>
        public static bool IsDisabled(this ResearchProjectDef project)
        {
            ThingDef thingDef;
            return project.IsDisabled(out thingDef);
        }

        /// <summary>
        /// A project counts as disabled when a scroll that unlocks it has not been read. scrollDefs
        /// is walked in order and the first scroll tied to this project decides: a read one returns
        /// false at once, an unread one returns true and is passed out. If no scroll unlocks the
        /// project, the result is false and the out value stays null.
        /// </summary>
        public static bool IsDisabled(this ResearchProjectDef project, out ThingDef scrollNotRestored)
        {
            scrollNotRestored = null;
            foreach (ThingDef thingDef in WN_Utils.scrollDefs)
            {
                // readScrolls on the game component is the shared record of which scroll defs the
                // player has read.
                if (GameComponent_Naruto.Instance.readScrolls.Contains(thingDef))
                {
                    if (thingDef.GetCompProperties<CompProperties_Scroll>().unlocksResearchProject != project)
                    {
                        // A read scroll for a different project says nothing about this one, so
                        // the scan moves on.
                        continue;
                    }
                    return false;
                }
                else
                {
                    if (thingDef.GetCompProperties<CompProperties_Scroll>().unlocksResearchProject == project)
                    {
                        scrollNotRestored = thingDef;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the animation mote, optionally attaches it to the thing, sets its position to
        /// the thing's draw position at scale 1 and spawns it on the thing's cell and map. The
        /// thing must be spawned for Map and Position to be valid.
        /// </summary>
        public static Mote_Animation SpawnAnimation(this Thing thing, AnimationDef animationDef, bool attach = false)
        {
            Mote_Animation mote_Animation = ThingMaker.MakeThing(animationDef, null) as Mote_Animation;
            // Attaching happens before spawning, so the mote follows the thing from its first
            // frame.
            if (attach)
            {
                mote_Animation.Attach(thing);
            }
            mote_Animation.exactPosition = thing.DrawPos;
            mote_Animation.Scale = 1f;
            GenSpawn.Spawn(mote_Animation, thing.Position, thing.Map, WipeMode.Vanish);
            return mote_Animation;
        }

        /// <summary>
        /// Sets each listed tier's AI worker from the current difficulty. Off clears both lists,
        /// Normal clears the hard tiers and restores the normal ones, Hard restores both. Because
        /// it restores from savedAIWorkers instead of relying on current values, it can be called
        /// again after a mode that cleared workers. Every restored tier must have had a worker at
        /// startup, since the dictionary indexer throws on a missing key.
        /// </summary>
        public static void ApplySettings()
        {
            switch (NarutoModSettings.AIMode)
            {
                case AIMode.Off:
                    foreach (AbilityTierDef abilityTierDef in WN_Utils.normalMode.Concat(WN_Utils.hardMode))
                    {
                        abilityTierDef.aiAbilityWorker = null;
                    }
                    break;
                case AIMode.Normal:
                    foreach (AbilityTierDef abilityTierDef in WN_Utils.hardMode)
                    {
                        abilityTierDef.aiAbilityWorker = null;
                    }
                    foreach (AbilityTierDef abilityTierDef in WN_Utils.normalMode)
                    {
                        abilityTierDef.aiAbilityWorker = WN_Utils.savedAIWorkers[abilityTierDef];
                    }
                    break;
                case AIMode.Hard:
                    foreach (AbilityTierDef abilityTierDef in WN_Utils.normalMode.Concat(WN_Utils.hardMode))
                    {
                        abilityTierDef.aiAbilityWorker = WN_Utils.savedAIWorkers[abilityTierDef];
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds extra damage to one landed hit from every active ability of the caster. Kagutsuchi,
        /// Add Fire and Add Wind apply to both melee and ranged hits, with some tiers limited to
        /// melee, while the block guarded by rangedAttack applies only to melee. The pawn variable
        /// is null when the victim is not a pawn; an effect given that null does nothing to the
        /// victim, while the frog sage strikes the victim thing itself.
        /// </summary>
        public static void TryGiveAdditionalDamages(Pawn caster, Thing victim, bool rangedAttack, BodyPartRecord part)
        {
            HediffAbility hediffAbility = caster.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_Kagutsuchi, false) as HediffAbility;
            if (hediffAbility != null)
            {
                // Kagutsuchi deals a flat 10 burn damage to the hit part on every hit, ranged or
                // melee.
                victim.TakeDamage(new DamageInfo(DamageDefOf.Burn, 10f, 1f, -1f, null, part, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                if (Rand.Chance(0.5f))
                {
                    // Half the time a black fire is attached to the victim. If that fails, a black
                    // fire is placed on the victim's cell instead.
                    CustomFire customFire = CustomFire.TryAttachFire(victim, WN_DefOf.WN_BlackFire, 0.1f);
                    if (customFire == null)
                    {
                        customFire = CustomFire.GetCustomFire(WN_DefOf.WN_BlackFire, victim.Position, victim.Map, 0.1f);
                    }
                    if (customFire != null)
                    {
                        // The fire is added to the ability's blackFires list so the Kagutsuchi
                        // ability keeps track of the fires it has created.
                        Ability_Kagutsuchi ability_Kagutsuchi = hediffAbility.ability as Ability_Kagutsuchi;
                        if (ability_Kagutsuchi != null)
                        {
                            ability_Kagutsuchi.blackFires.Add(customFire);
                        }
                    }
                }
            }
            Pawn pawn = victim as Pawn;
            if (!rangedAttack)
            {
                if (caster.HasActiveAbility(WN_DefOf.WN_SnakeSageMode))
                {
                    // Snake sage mode adds 3 to 6 toxic scratch damage to the hit part.
                    victim.TakeDamage(new DamageInfo(WN_DefOf.ScratchToxic, Rand.Range(3f, 6f), 1f, -1f, null, part, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                }
                var frogSageMode = caster.GetAbility(WN_DefOf.WN_FrogSageMode) as Ability_FrogSageMode;
                if (frogSageMode != null && frogSageMode.Active)
                {
                    // The facing is taken from the angle between caster and victim, and the cells
                    // used are the side of the 3x3 square around the caster that faces that way.
                    // For example, a victim to the east gives the three cells one step east of the
                    // caster, including diagonals, and the caster's own centre cell is never
                    // included.
                    Rot4 rot = Pawn_RotationTracker.RotFromAngleBiased((victim.DrawPos - caster.DrawPos).AngleFlat());
                    CellRect rect = CellRect.CenteredOn(caster.Position, 3, 3);
                    List<IntVec3> edgeCells = rect.GetEdgeCells(rot).ToList<IntVec3>();
                    // The main victim is damaged on the struck part, and other pawns on the facing
                    // edge are damaged with no part.
                    frogSageMode.DamagePawn(victim, part);
                    foreach (IntVec3 c in edgeCells)
                    {
                        // Each cell's pawns are copied into a new list and walked from the end, so
                        // damage that kills or moves a pawn does not change the collection being
                        // iterated.
                        List<Pawn> cellPawns = (from cellPawn in c.GetThingList(caster.Map).OfType<Pawn>()
                                                select cellPawn).ToList<Pawn>();
                        int i = cellPawns.Count - 1;
                        while (i >= 0)
                        {
                            Pawn edgePawn = cellPawns[i];
                            // The main victim is skipped here so a victim standing on an edge cell
                            // is not hit twice.
                            if (pawn != edgePawn)
                            {
                                frogSageMode.DamagePawn(edgePawn, null);
                            }
                            i--;
                        }
                    }
                }
                var morningPeacock = caster.GetAbility(WN_DefOf.WN_MorningPeacock) as Ability;
                if (morningPeacock != null && morningPeacock.Active)
                {
                    Mote_Animation mote_Animation = morningPeacock.MakeAnimation(WN_DefOf.WN_MorningPeacockAnimation);
                    mote_Animation.Attach(victim);
                    GenSpawn.Spawn(mote_Animation, victim.PositionHeld, victim.MapHeld, WipeMode.Vanish);
                    // Morning Peacock attaches its hit animation to the victim and adds 7 burn
                    // damage with no armour penetration.
                    morningPeacock.DoDamage(victim, new DamageInfo(DamageDefOf.Burn, 7f, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                }
                var swordOfKarasu = caster.GetAbility(WN_DefOf.WN_SwordOfKarasuAbility) as Ability;
                if (swordOfKarasu != null && swordOfKarasu.Active)
                {
                    // The Karasu sword adds a flat 18 burn damage with no armour penetration.
                    swordOfKarasu.DoDamage(victim, new DamageInfo(DamageDefOf.Burn, 18f, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                }
                var ability_ChakraLeech = caster.GetAbility(WN_DefOf.WN_ChakraLeech) as Ability_ChakraLeech;
                if (ability_ChakraLeech != null && ability_ChakraLeech.Active)
                {
                    ability_ChakraLeech.DoChakraLeech(pawn);
                }
                var ability_Kubikiribocho = caster.GetAbility(WN_DefOf.WN_Kubikiribocho) as Ability_Kubikiribocho;
                if (ability_Kubikiribocho != null && ability_Kubikiribocho.Active)
                {
                    // The heal runs only for a pawn victim. It runs either when the victim is not
                    // a mechanoid, or when both its flesh type is not mechanoid and its blood def
                    // is not machine bits.
                    bool bloodIsNotMachineBits = pawn != null && pawn.RaceProps.BloodDef != ThingDefOf.Filth_MachineBits;
                    if (pawn != null && (!pawn.RaceProps.IsMechanoid || (pawn.RaceProps.FleshType != FleshTypeDefOf.Mechanoid && bloodIsNotMachineBits)))
                    {
                        ability_Kubikiribocho.DoDurabilityHeal(caster);
                    }
                }
                var gentleFist = caster.GetAbility(WN_DefOf.WN_GentleFist) as Ability;
                if (gentleFist != null && gentleFist.Active)
                {
                    WN_Utils.DoGentleFist(caster, pawn, gentleFist);
                }
                var rasengan = caster.GetAbility(WN_DefOf.WN_Rasengan) as Ability;
                if (rasengan != null && rasengan.Active)
                {
                    // Rasengan knocks the pawn back from the ability owner's cell with a force
                    // value of 6, then deals 54 blunt damage.
                    Ability_CrashingWave.TryToKnockBack(rasengan.pawn.Position, pawn, 6f);
                    rasengan.DoDamage(pawn, new DamageInfo(DamageDefOf.Blunt, 54f, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                }
                if (caster.HasActiveAbility(WN_DefOf.WN_LightningChakraMode))
                {
                    // Lightning chakra mode sets off a small EMP burst of radius 1.5 centred on
                    // the caster, with 50 damage and the caster as instigator.
                    GenExplosion.DoExplosion(caster.Position, caster.Map, 1.5f, DamageDefOf.EMP, caster, 50, -1f, null, null, null, null, null, 0f, 1, null, false, null, 0f, 1, 0f, false, null, null, null, true, 1f, 0f, true, null, 1f);
                }
                var lightningBlade = caster.GetAbility(WN_DefOf.WN_LightningBlade) as Ability;
                if (lightningBlade != null && lightningBlade.Active)
                {
                    // Level 1 gives 14 burn and 19 cut, and higher levels give 16 burn and 21 cut.
                    int burnDamage = (lightningBlade.LevelHumanReadable == 1) ? 14 : 16;
                    int cutDamage = (lightningBlade.LevelHumanReadable == 1) ? 19 : 21;
                    if (pawn != null)
                    {
                        // The damage is aimed at the victim's torso if it still has one. Otherwise
                        // the part is null and the game picks a part.
                        BodyPartRecord torso = pawn.health.hediffSet.GetNotMissingParts(BodyPartHeight.Undefined, BodyPartDepth.Undefined, null, null).FirstOrDefault((BodyPartRecord x) => x.def == BodyPartDefOf.Torso);
                        bool isMechanoid = pawn.RaceProps.IsMechanoid;
                        if (isMechanoid)
                        {
                            // Mechanoids take triple cut damage, 57 at level 1 or 63 above it,
                            // with 3 armour penetration, and no burn. They then die outright 75%
                            // of the time if still alive.
                            lightningBlade.DoDamage(victim, new DamageInfo(DamageDefOf.Cut, cutDamage * 3, 3f, -1f, caster, torso, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                            if (Rand.Chance(0.75f) && !pawn.Dead)
                            {
                                victim.Kill(null, null);
                            }
                        }
                        else
                        {
                            lightningBlade.DoDamage(victim, new DamageInfo(DamageDefOf.Cut, cutDamage, 3f, -1f, caster, torso, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                            lightningBlade.DoDamage(victim, new DamageInfo(DamageDefOf.Burn, burnDamage, 0f, -1f, caster, torso, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                            if (pawn != null)
                            {
                                Pawn_StanceTracker stances = pawn.stances;
                                if (stances != null)
                                {
                                    // Organic pawns are stunned for 60 ticks after the cut and
                                    // burn damage.
                                    stances.stunner.StunFor(60, caster, true, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-pawn victims such as buildings take the same cut and burn damage
                        // with no part.
                        lightningBlade.DoDamage(victim, new DamageInfo(DamageDefOf.Cut, cutDamage, 3f, -1f, caster, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                        lightningBlade.DoDamage(victim, new DamageInfo(DamageDefOf.Burn, burnDamage, 0f, -1f, caster, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                    }
                    // At level 1 the caster is stunned for 180 ticks unless they have Sharingan or
                    // Byakugan active.
                    if (lightningBlade.LevelHumanReadable == 1 && !Thing_TakeDamage_Patch.HasSharinganOrByakuganActive(caster))
                    {
                        Pawn_StanceTracker casterStances = caster.stances;
                        if (casterStances != null)
                        {
                            casterStances.stunner?.StunFor(180, caster, true, true);
                        }
                    }
                }
            }
            var addFire = caster.GetAbility(WN_DefOf.WN_AddFire) as Ability;
            if (addFire != null && addFire.Active)
            {
                // Level 1 Add Fire adds burn only to melee hits, on the struck part. Higher levels
                // also apply to ranged hits, play a hit animation, and have a 10% chance to set
                // the victim on fire.
                if (addFire.LevelHumanReadable == 1)
                {
                    if (!rangedAttack)
                    {
                        addFire.DoDamage(victim, new DamageInfo(DamageDefOf.Burn, Rand.Range(1, 2), 0f, -1f, caster, part, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                    }
                }
                else
                {
                    Mote_Animation addFireAnimation = addFire.MakeAnimation(WN_DefOf.WN_FireAddHit);
                    addFireAnimation.Attach(victim);
                    GenSpawn.Spawn(addFireAnimation, victim.PositionHeld, victim.MapHeld, WipeMode.Vanish);
                    addFire.DoDamage(victim, new DamageInfo(DamageDefOf.Burn, Rand.Range(1, 3), 0f, -1f, caster, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                    if (Rand.Chance(0.1f))
                    {
                        victim.TryAttachFire(0.1f);
                    }
                }
            }
            var addWind = caster.GetAbility(WN_DefOf.WN_AddWind) as Ability;
            if (addWind != null && addWind.Active)
            {
                // Add Wind follows the same pattern with cut damage: level 1 for melee only on the
                // struck part, higher levels for any hit with no part chosen.
                if (addWind.LevelHumanReadable == 1)
                {
                    if (!rangedAttack)
                    {
                        addWind.DoDamage(victim, new DamageInfo(DamageDefOf.Cut, Rand.Range(1, 2), 0f, -1f, caster, part, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                    }
                }
                else
                {
                    addWind.DoDamage(victim, new DamageInfo(DamageDefOf.Cut, Rand.Range(2, 4), 0f, -1f, caster, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                }
            }
        }

        /// <summary>
        /// Convenience overload that discards which ability grants the invisibility.
        /// </summary>
        public static bool HasInvisibility(this Pawn pawn)
        {
            Ability ability;
            return pawn.HasInvisibility(out ability);
        }

        /// <summary>
        /// Checks Mole, then Burrow Snake, then Invisibility, and returns true for the first one
        /// that is active, passing it out. When none is active the out value still holds the last
        /// looked-up ability, which may be non-null, so callers must rely on the return value and
        /// not on whether ability is null.
        /// </summary>
        public static bool HasInvisibility(this Pawn pawn, out Ability ability)
        {
            ability = pawn.GetAbility(WN_DefOf.WN_Mole);
            bool result;
            if (ability != null && ability.Active)
            {
                result = true;
            }
            else
            {
                ability = pawn.GetAbility(WN_DefOf.WN_BurrowSnake);
                if (ability != null && ability.Active)
                {
                    result = true;
                }
                else
                {
                    ability = pawn.GetAbility(WN_DefOf.WN_Invisibility);
                    result = ability != null && ability.Active;
                }
            }
            return result;
        }

        /// <summary>
        /// Only the Invisibility ability counts here; Mole and Burrow Snake do not.
        /// </summary>
        public static bool HasTransparentBody(this Pawn pawn)
        {
            Ability ability = pawn.GetAbility(WN_DefOf.WN_Invisibility);
            return ability != null && ability.Active;
        }

        /// <summary>
        /// Returns one half-transparent copy per base material. The copy is made on the first
        /// request, stored in the materials cache and returned again on every later call, so
        /// repeated draws do not allocate new materials. The cache is never cleared.
        /// </summary>
        public static Material GetTransparentMat(this Material baseMat)
        {
            Material material;
            if (!WN_Utils.materials.TryGetValue(baseMat, out material))
            {
                // Colour channels are kept and only alpha is set to 0.5.
                WN_Utils.materials[baseMat] = (material = new Material(baseMat));
                material.color = new Color(material.color.r, material.color.g, material.color.b, 0.5f);
            }
            return material;
        }

        /// <summary>
        /// Moves the summonee to the summoner's faction and trains it, then adds a summoned hediff
        /// that ends after summonDuration ticks. Last, it spawns a summoning overlay tied to the
        /// summonee at the summoner's position. WN_Summoned must create a Hediff_Summoned with a
        /// disappear comp, otherwise the casts and comp lookup below give null.
        /// </summary>
        public static void SummonPawn(Pawn summoner, Pawn summonee, int summonDuration, float overlayScale = 1f)
        {
            WN_Utils.TameAndTrain(summoner, summonee);
            Hediff_Summoned hediff_Summoned = HediffMaker.MakeHediff(WN_DefOf.WN_Summoned, summonee, null) as Hediff_Summoned;
            hediff_Summoned.overlayScale = overlayScale;
            // The timer is set before AddHediff so the hediff starts with the requested duration.
            hediff_Summoned.TryGetComp<HediffComp_Disappears>().ticksToDisappear = summonDuration;
            summonee.health.AddHediff(hediff_Summoned, null, null, null);
            SummoningOverlay summoningOverlay = ThingMaker.MakeThing(WN_DefOf.WN_SummoningOverlay, null) as SummoningOverlay;
            summoningOverlay.pawn = summonee;
            summoningOverlay.exactPosition = summoner.DrawPos;
            summoningOverlay.Scale = overlayScale;
            // The overlay is spawned on the summoner's cell and map, and the overlayScale passed
            // in sets both its size and the hediff's overlay scale.
            GenSpawn.Spawn(summoningOverlay, summoner.Position, summoner.Map, WipeMode.Vanish);
        }

        /// <summary>
        /// The faction is changed only when it differs, with the tamer as the cause. The tamee then
        /// learns every trainable it is currently allowed, and is set to follow drafted pawns. The
        /// tamee must have training and player settings trackers, as animals do.
        /// </summary>
        public static void TameAndTrain(Pawn tamer, Pawn tamee)
        {
            if (tamee.Faction != tamer.Faction)
            {
                tamee.SetFaction(tamer.Faction, tamer);
            }
            foreach (TrainableDef trainableDef in DefDatabase<TrainableDef>.AllDefs)
            {
                bool visible;
                // The out flag from CanAssignToTrain is not used; only whether the assignment is
                // accepted matters.
                bool accepted = tamee.training.CanAssignToTrain(trainableDef, out visible).Accepted;
                if (accepted)
                {
                    // Marking the trainable wanted, and its prerequisites through the recursive
                    // call, comes before Train. Train is called with its final argument true.
                    tamee.training.SetWantedRecursive(trainableDef, true);
                    tamee.training.Train(trainableDef, tamer, true);
                }
            }
            tamee.playerSettings.followDrafted = true;
        }

        /// <summary>
        /// Makes the caster's link hediff list this target and makes the target's link hediff point
        /// back at this caster. Both hediffs are reused if already present. For example, if A links
        /// X and then B links X, X's hediff is re-pointed to B, B's targets gain X and A's targets
        /// lose X. Relinking X from A again removes nothing.
        /// </summary>
        public static void LinkTarget(Pawn caster, Pawn target, HediffDef casterHediff, HediffDef targetHediff, int duration = 0)
        {
            Hediff_LinkCaster hediff_LinkCaster = caster.health.hediffSet.GetFirstHediffOfDef(casterHediff, false) as Hediff_LinkCaster;
            if (hediff_LinkCaster == null)
            {
                hediff_LinkCaster = HediffMaker.MakeHediff(casterHediff, caster, null) as Hediff_LinkCaster;
                caster.health.AddHediff(hediff_LinkCaster, null, null, null);
            }
            Pawn previousCaster = null;
            Hediff_LinkTarget hediff_LinkTarget = target.health.hediffSet.GetFirstHediffOfDef(targetHediff, false) as Hediff_LinkTarget;
            if (hediff_LinkTarget == null)
            {
                hediff_LinkTarget = (HediffMaker.MakeHediff(targetHediff, target, null) as Hediff_LinkTarget);
                hediff_LinkTarget.caster = caster;
                target.health.AddHediff(hediff_LinkTarget, null, null, null);
            }
            else
            {
                previousCaster = hediff_LinkTarget.caster;
                hediff_LinkTarget.caster = caster;
            }
            if (duration > 0)
            {
                hediff_LinkTarget.TryGetComp<HediffComp_Disappears>().ticksToDisappear = duration;
            }
            // The indexer adds or overwrites, so linking the same target twice leaves one entry.
            hediff_LinkCaster.targets[target] = targetHediff;
            // The previous caster loses the target only if it is a different pawn, and only if it
            // still has a caster hediff of this def.
            if (previousCaster != null && previousCaster != caster)
            {
                Hediff_LinkCaster previousCasterLink = previousCaster.health.hediffSet.GetFirstHediffOfDef(casterHediff, false) as Hediff_LinkCaster;
                if (previousCasterLink != null)
                {
                    previousCasterLink.targets.Remove(target);
                }
            }
        }

        /// <summary>
        /// Costs chakra before it has any effect. A victim with a chakra ability class costs 4 to 8
        /// energy inclusive; any other victim, or no pawn at all, costs 1. If the caster has too
        /// little energy the method returns with no effect. When the victim is not a pawn the cost
        /// is still paid but nothing else happens.
        /// </summary>
        private static void DoGentleFist(Pawn caster, Pawn victimPawn, Ability gentleFist)
        {
            if (victimPawn != null && victimPawn.GetUnlockedAbilityClasses().Any((AbilityClass x) => x.def.abilityResource == WN_DefOf.WN_ChakraEnergy))
            {
                int chakraCost = Rand.RangeInclusive(4, 8);
                if (gentleFist.abilityResource.energy >= chakraCost)
                {
                    gentleFist.ConsumeEnergy(chakraCost);
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (gentleFist.abilityResource.energy >= 1f)
                {
                    gentleFist.ConsumeEnergy(1f);
                }
                else
                {
                    return;
                }
            }
            if (victimPawn != null)
            {
                Mote_Animation mote_Animation = gentleFist.MakeAnimation(WN_DefOf.WN_GentleFistHit);
                mote_Animation.Attach(victimPawn);
                GenSpawn.Spawn(mote_Animation, victimPawn.PositionHeld, victimPawn.MapHeld, WipeMode.Vanish);
                // The candidate organs are lungs, heart, liver and kidneys that are still present.
                // Looking up the kidney def by name raises an error if no such def exists. The
                // query is lazy and is evaluated again by both Any and TryRandomElement.
                IEnumerable<BodyPartRecord> source = from x in victimPawn.health.hediffSet.GetNotMissingParts(BodyPartHeight.Undefined, BodyPartDepth.Undefined, null, null)
                                                     where x.def == BodyPartDefOf.Lung || x.def == BodyPartDefOf.Heart || x.def == BodyPartDefOf.Liver || x.def == DefDatabase<BodyPartDef>.GetNamed("Kidney", true)
                                                     select x;
                // A hit on an organ happens 45% of the time when at least one candidate is
                // present, and deals 4 blunt damage to one organ chosen at random.
                if (source.Any<BodyPartRecord>() && Rand.Chance(0.45f))
                {
                    BodyPartRecord part;
                    if (source.TryRandomElement(out part))
                    {
                        gentleFist.DoDamage(victimPawn, new DamageInfo(DamageDefOf.Blunt, 4f, 0f, -1f, caster, part, null, DamageInfo.SourceCategory.ThingOrUnknown, null, true, true));
                    }
                }
            }
        }

        /// <summary>
        /// Makes a shallow copy through reflection using the object's runtime type, so fields of
        /// derived types are copied too, while referenced objects are shared with the original.
        /// Returns default when no MemberwiseClone method is found.
        /// </summary>
        public static T Clone<T>(this T obj)
        {
            MethodInfo method = obj.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            T result;
            if (method == null)
            {
                result = default(T);
            }
            else
            {
                result = (T)method.Invoke(obj, null);
            }
            return result;
        }

        /// <summary>
        /// Filled by the static constructor with every def whose thing class derives from
        /// CustomFire.
        /// </summary>
        public static List<ThingDef> customFires = new List<ThingDef>();

        /// <summary>
        /// Filled at startup with defs whose extension gives a settlement or caravan trade chance
        /// above zero.
        /// </summary>
        public static List<ThingDef> tradeableItems = new List<ThingDef>();

        private static Dictionary<Type, Dictionary<ThingWithComps, ThingComp>> cachedComps = new Dictionary<Type, Dictionary<ThingWithComps, ThingComp>>();

        public static List<AbilityTreeDef> mangekyouTrees = new List<AbilityTreeDef>
        {
            WN_DefOf.WN_MangekyouI,
            WN_DefOf.WN_MangekyouF,
            WN_DefOf.WN_MangekyouSH,
            WN_DefOf.WN_MangekyouS,
            WN_DefOf.WN_MangekyouM,
            WN_DefOf.WN_MangekyouO,
            WN_DefOf.WN_MangekyouIN
        };

        /// <summary>
        /// The AI worker type each tier had when defs loaded, so that ApplySettings can restore
        /// workers it earlier set to null.
        /// </summary>
        public static Dictionary<AbilityTierDef, Type> savedAIWorkers = new Dictionary<AbilityTierDef, Type>();

        /// <summary>
        /// Tiers whose AI workers are kept in Normal and Hard modes and cleared in Off.
        /// </summary>
        public static List<AbilityTierDef> normalMode = new List<AbilityTierDef>
        {
            WN_DefOfAbilityTiers.WN_SandDefense,
            WN_DefOfAbilityTiers.WN_SandShuriken,
            WN_DefOfAbilityTiers.WN_SharinganTomoe_Tier3,
            WN_DefOfAbilityTiers.WN_Byakugan,
            WN_DefOfAbilityTiers.WN_Kai_Tier1,
            WN_DefOfAbilityTiers.WN_Kai_Tier2,
            WN_DefOfAbilityTiers.WN_Daze_Tier1,
            WN_DefOfAbilityTiers.WN_Daze_Tier2,
            WN_DefOfAbilityTiers.WN_Hunger_Tier1,
            WN_DefOfAbilityTiers.WN_Hunger_Tier2,
            WN_DefOfAbilityTiers.WN_PhoenixFlower_Tier1,
            WN_DefOfAbilityTiers.WN_PhoenixFlower_Tier2,
            WN_DefOfAbilityTiers.WN_Fireball_Tier1,
            WN_DefOfAbilityTiers.WN_Fireball_Tier2,
            WN_DefOfAbilityTiers.WN_WindSlash_Tier1,
            WN_DefOfAbilityTiers.WN_WindSlash_Tier2,
            WN_DefOfAbilityTiers.WN_ChidoriSpear_Tier1,
            WN_DefOfAbilityTiers.WN_ChidoriSpear_Tier2,
            WN_DefOfAbilityTiers.WN_WaterBullet_Tier1,
            WN_DefOfAbilityTiers.WN_WaterBullet_Tier2,
            WN_DefOfAbilityTiers.WN_Haste_Tier1,
            WN_DefOfAbilityTiers.WN_Haste_Tier2,
            WN_DefOfAbilityTiers.WN_Haste_Tier3,
            WN_DefOfAbilityTiers.WN_Haste_Tier4,
            WN_DefOfAbilityTiers.WN_ChidoriCurrent_Tier1,
            WN_DefOfAbilityTiers.WN_ChidoriCurrent_Tier2
        };

        /// <summary>
        /// Tiers whose AI workers are kept only in Hard mode.
        /// </summary>
        public static List<AbilityTierDef> hardMode = new List<AbilityTierDef>
        {
            WN_DefOfAbilityTiers.WN_SandGourd,
            WN_DefOfAbilityTiers.WN_SharinganGenjutsu,
            WN_DefOfAbilityTiers.WN_GentleFist,
            WN_DefOfAbilityTiers.WN_SixtyFourPalms,
            WN_DefOfAbilityTiers.WN_Fear_Tier1,
            WN_DefOfAbilityTiers.WN_Fear_Tier2,
            WN_DefOfAbilityTiers.WN_Sleep_Tier1,
            WN_DefOfAbilityTiers.WN_Sleep_Tier2,
            WN_DefOfAbilityTiers.WN_Berserk,
            WN_DefOfAbilityTiers.WN_MajesticFlameDestroyer_Tier1,
            WN_DefOfAbilityTiers.WN_MajesticFlameDestroyer_Tier2,
            WN_DefOfAbilityTiers.WN_LightningBlade_Tier1,
            WN_DefOfAbilityTiers.WN_LightningBlade_Tier2,
            WN_DefOfAbilityTiers.WN_CrashingWave_Tier1,
            WN_DefOfAbilityTiers.WN_CrashingWave_Tier2,
            WN_DefOfAbilityTiers.WN_RockThrow_Tier1,
            WN_DefOfAbilityTiers.WN_RockThrow_Tier2,
            WN_DefOfAbilityTiers.WN_Quake_Tier1,
            WN_DefOfAbilityTiers.WN_Quake_Tier2,
            WN_DefOfAbilityTiers.WN_Kick_Tier1,
            WN_DefOfAbilityTiers.WN_Kick_Tier2,
            WN_DefOfAbilityTiers.WN_Combo_Tier1,
            WN_DefOfAbilityTiers.WN_Combo_Tier2,
            WN_DefOfAbilityTiers.WN_WaterPrison_Tier1,
            WN_DefOfAbilityTiers.WN_WaterPrison_Tier2
        };

        public static HashSet<AbilityTreeDef> natureTrees = new HashSet<AbilityTreeDef>
        {
            WN_DefOf.WN_NinjutsuLightning,
            WN_DefOf.WN_NinjutsuWind,
            WN_DefOf.WN_NinjutsuEarth,
            WN_DefOf.WN_NinjutsuFire,
            WN_DefOf.WN_NinjutsuWater
        };

        /// <summary>
        /// Mod abilities that the loaded defs hid while undrafted, recorded before the settings
        /// could force them visible.
        /// </summary>
        public static List<AbilityDef> abilitiesDontShowWhenNonDrafted = new List<AbilityDef>();

        /// <summary>
        /// Every thing def with a scroll comp, in DefDatabase order; that order decides which
        /// scroll IsDisabled matches first.
        /// </summary>
        public static List<ThingDef> scrollDefs = new List<ThingDef>();

        /// <summary>
        /// Maps each base material to its half-transparent copy for GetTransparentMat.
        /// </summary>
        private static Dictionary<Material, Material> materials = new Dictionary<Material, Material>();
    }
}
