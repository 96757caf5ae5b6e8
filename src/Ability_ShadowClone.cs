/*
 * Spawns copies of the caster, up to three at a time. Each copy is a fresh pawn overwritten with
 * the caster's genes, health, looks, skills, gear kinds and ability classes. The casting ability
 * keeps the list of live clones, and the list's size sets the energy cap. Each clone finds its
 * parent ability through its shadow clone hediff, so the parent and all clones split the maximum
 * evenly. Clones are released by removing that hediff, from a gizmo or when the caster is downed
 * or killed.
 */
using MonoMod.Utils;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using TaranMagicFramework;
using Unity.Jobs;
using UnityEngine;
using Verse;
using Verse.Noise;

namespace NarutoMod
{
    public class Ability_ShadowClone : Ability
    {
        /// <summary>
        /// Clones made by this caster. Its count drives both the three-clone limit and the energy
        /// split.
        /// </summary>
        public List<Pawn> shadowClones = new List<Pawn>();
        /// <summary>
        /// Guards MaxEnergyOffset against being re-entered while it reads MaxEnergy.
        /// </summary>
        private bool recursionTrap;

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);

            // A new adult of the caster's kind, faction and gender, which MakeShadowClone then
            // overwrites.
            Pawn cloned = PawnGenerator.GeneratePawn(new PawnGenerationRequest(
                pawn.kindDef,
                pawn.Faction,
                forceGenerateNewPawn:true,
                developmentalStages:DevelopmentalStage.Adult,
                fixedGender:pawn.gender
            ));

            // Spawned on the cell the caster faces, or on the caster's own cell when that one is
            // off the map or impassable.
            IntVec3 cell = pawn.Position + pawn.Rotation.FacingCell;
            GenSpawn.Spawn(cloned, cell.Walkable(pawn.Map) ? cell : pawn.Position, pawn.Map);

            shadowClones.Add(cloned);

            // The new clone shrinks the cap through MaxEnergyOffset, so any energy above the new
            // cap is cut down to it.
            abilityResource.energy = Mathf.Min(abilityResource.MaxEnergy, abilityResource.energy); // Clamp current energy to avoid exceeding new max
            MakeShadowClone(pawn, cloned);

            WN_Utils.SpawnAnimation(cloned, WN_DefOf.WN_DesummoningOverlay, false);
        }

        public override float MaxEnergyOffset
        {
            get
            {
                // Splits the maximum evenly between the parent and its clones. A clone reads the
                // parent's list, so every member gets the same share. For example, a maximum of 90
                // with two clones gives 90 / 3 - 90 = -60, leaving 30 once the offset is applied
                // to that maximum.
                Ability_ShadowClone parentAbility;
                Hediff_ShadowClone hediff;

                // Check if the pawn has the Hediff_ShadowClone and get the parent ability
                if (pawn.IsShadowClone(out hediff))
                {
                    parentAbility = hediff.ability as Ability_ShadowClone;
                }
                else
                {
                    parentAbility = this;
                }

                // If recursion trap is active or no shadow clones exist, return base offset
                if (recursionTrap || !parentAbility.shadowClones.Any())
                {
                    // Reached while the trap is set or while no clones exist, so the cap stays at
                    // its base value.
                    return base.MaxEnergyOffset;
                }

                // Prevent recursion loops
                recursionTrap = true;

                // Calculate offset by dividing the total energy across clones and parent
                float totalEnergy = abilityResource.MaxEnergy;
                // While the trap was set, any nested read of this offset returned the base value,
                // so totalEnergy is the undivided maximum.
                recursionTrap = false; // Resets recursion guard after calculation

                int divisions = parentAbility.shadowClones.Count + 1; // Include parent
                return totalEnergy / divisions - totalEnergy;
            }
        }

        /// <summary>
        /// Overwrites dest in place with copies of source's state. It takes source's genes,
        /// hediffs, age, looks, name, backstory, traits, skills, settings, policies, gear kinds and
        /// abilities. Its memories, relations, inventory and ideo are cleared.
        /// </summary>
        public void MakeShadowClone(Pawn source, Pawn dest)
        {
            dest.gender = source.gender;
            // Clear existing genes from dest
            foreach (var gene in dest.genes.GenesListForReading.ToList())
            {
                // Remove genes from dest
                if (gene != null)
                {
                    // The gene list was copied with ToList first, because RemoveGene changes it
                    // during the loop.
                    dest.genes.RemoveGene(gene);
                }
            }

            // Copy genes from source
            foreach (var gene in source.genes.GenesListForReading)
            {
                // Each gene is re-added as a xenogene if source holds it among its xenogenes,
                // otherwise as an endogene.
                dest.genes.AddGene(gene.def, source.genes.Xenogenes.Contains(gene));
            }

            // Create a fresh copy of the health state for dest (instead of sharing references)
            dest.health.hediffSet.hediffs.Clear();

            foreach (var hediff in source.health.hediffSet.hediffs)
            {
                var copiedHediff = hediff.Clone(); // Clone each hediff (no shared references)
                // Each hediff copy gets a new load ID and dest as its owner, so saving and health
                // effects do not tie it back to source.
                copiedHediff.loadID = Find.UniqueIDsManager.GetNextHediffID();
                copiedHediff.pawn = dest; // Assign dest as the new pawn
                dest.health.hediffSet.hediffs.Add(copiedHediff); // Add to dest's health set
            }

            // DestroyAllShadowClones finds clones by this hediff's def. It is given a 20000-tick
            // duration.
            AddHediff(new HediffProps { durationTicks = 20000, hediff = WN_DefOf.WN_ShadowClone }, dest);

            dest.ageTracker = source.ageTracker.Clone();
            // The cloned age tracker must be re-pointed at dest, or it would keep referring to
            // source.
            dest.ageTracker.pawn = dest;

            dest.genes.xenotype = source.genes.xenotype;
            dest.genes.xenotypeName = source.genes.xenotypeName;

            // Copy appearance data
            dest.story.skinColorOverride = source.story.skinColorOverride;
            dest.story.skinColorBase = source.story.skinColorBase;
            dest.story.hairColor = source.story.hairColor;
            dest.story.bodyType = source.story.bodyType;
            dest.story.hairDef = source.story.hairDef;
            dest.style.beardDef = source.style.beardDef;
            dest.story.headType = source.story.headType;

            // Copy name and backstory
            NameTriple sourceName = source.Name as NameTriple;
            // Source must carry a NameTriple, because the as-cast gives null otherwise and this
            // line dereferences it.
            dest.Name = new NameTriple(sourceName.First, sourceName.Nick, sourceName.Last);
            dest.story.childhood = source.story.childhood;
            dest.story.adulthood = source.story.adulthood;
            dest.story.favoriteColor = source.story.favoriteColor;

            // Reinitialize playerSettings
            dest.playerSettings = new Pawn_PlayerSettings(dest);
            // Dest gets a fresh settings object. Only area restriction, medical care and self-tend
            // are carried over, and hostility response is set to attack.
            dest.playerSettings.hostilityResponse = HostilityResponseMode.Attack;
            dest.playerSettings.AreaRestriction = source.playerSettings.AreaRestriction;
            dest.playerSettings.medCare = source.playerSettings.medCare;
            dest.playerSettings.selfTend = source.playerSettings.selfTend;

            // Reinitialize foodRestriction if null
            if(dest.foodRestriction == null)
            {
                dest.foodRestriction = new Pawn_FoodRestrictionTracker();
            }

            // Each policy is copied only when source has one. Otherwise dest keeps whatever it was
            // generated with.
            if(source.foodRestriction?.CurrentFoodRestriction != null)
            {
                dest.foodRestriction.CurrentFoodRestriction = source.foodRestriction?.CurrentFoodRestriction;
            }

            // Reinitialize outfits if null and copy current outfit
            if(dest.outfits == null)
            {
                dest.outfits = new Pawn_OutfitTracker();
            }

            if(source.outfits?.CurrentOutfit != null)
            {
                dest.outfits.CurrentOutfit = source.outfits?.CurrentOutfit;
            }

            // Reinitialize drugs if null and copy current drug policy
            if(dest.drugs == null)
            {
                dest.drugs =  new Pawn_DrugPolicyTracker(); 
            }

            if(source.drugs?.CurrentPolicy != null)
            {
                dest.drugs.CurrentPolicy = source.drugs?.CurrentPolicy;
            }

            // Reinitialize timetable if null and copy times
            if (dest.timetable == null)
            {
                dest.timetable = new Pawn_TimetableTracker(dest);
            }

            if(source.timetable?.times != null)
            {
                dest.timetable.times = source.timetable?.times.ToList();
            }

            // Set faction to match if different
            if (dest.Faction != source.Faction)
            {
                dest.SetFaction(source.Faction);
            }

            // Clear all memories
            if (dest.needs?.mood?.thoughts?.memories?.Memories != null)
            {
                // Memories are removed from the end, so indexes stay valid while the list shrinks.
                for (int i = dest.needs.mood.thoughts.memories.Memories.Count - 1; i >= 0; i--)
                {
                    dest.needs.mood.thoughts.memories.RemoveMemory(dest.needs.mood.thoughts.memories.Memories[i]);
                }
            }

            // Clear traits and gain traits from source
            dest.story.traits.allTraits.Clear();
            var traits = source.story?.traits?.allTraits;
            if (traits != null)
            {
                foreach (var trait in traits)
                {
                    dest.story.traits.GainTrait(new Trait(trait.def, trait.Degree, trait.ScenForced), suppressConflicts: false);
                }
            }

            // Reset relationships
            dest.relations.ClearAllRelations();

            // Copy skills from source
            var skills = source.skills.skills;
            dest.skills.skills.Clear();
            if (skills != null)
            {
                foreach (var skill in skills)
                {
                    // Each skill is rebuilt as a record owned by dest, with the same passion,
                    // level and XP.
                    var skillCopy = new SkillRecord(dest, skill.def);
                    skillCopy.passion = skill.passion;
                    skillCopy.levelInt = skill.levelInt;
                    skillCopy.xpSinceLastLevel = skill.xpSinceLastLevel;
                    skillCopy.xpSinceMidnight = skill.xpSinceMidnight;
                    dest.skills.skills.Add(skillCopy);
                }
            }

            // Clone apparel, except belts
            var apparels = (source.apparel?.WornApparel?.Where(x => !x.def.apparel.layers.Any(a => a == ApparelLayerDefOf.Belt)) ?? new List<Apparel>()).ToList();

            // Apparel copies are new things of the same def and stuff, with belts left out. No
            // other state of the originals is carried over.
            dest.apparel.DestroyAll();
            for (int i = apparels.Count - 1; i >= 0; i--)
            {
                var originalApparel = apparels[i];

                // Make a new apparel of the same def and stuff
                var clonedApparel = (Apparel)ThingMaker.MakeThing(originalApparel.def, originalApparel.Stuff);

                dest.apparel.Wear(clonedApparel, true, false);
            }

            // Clone equipment
            var equipments = source.equipment?.AllEquipmentListForReading ?? new List<ThingWithComps>();
            dest.equipment.DestroyAllEquipment();
            // Equipment is handled the same way: dest's own is destroyed, then each of source's
            // items is remade by def and stuff.
            for (int i = equipments.Count - 1; i >= 0; i--)
            {
                var originalEquipment = equipments[i];

                // Make a new equipment of the same def and stuff
                var clonedEquipment = (ThingWithComps)ThingMaker.MakeThing(originalEquipment.def, originalEquipment.Stuff);

                dest.equipment.AddEquipment(clonedEquipment);
            }           

            // Clear inventory
            dest.inventory.DestroyAll();
            dest.apparel.LockAll();

            // Reinitialize ideo
            dest.ideo = null;

            // Clone abilities
            var comp = dest.GetComp<CompAbilities>();
            // Rebuilds each of the caster's ability classes on dest, replacing any class dest
            // already had. Level, XP, spent points, unlocked trees and learned abilities are
            // copied at their levels.
            foreach (var abilityClass in this.compAbilities.abilityClasses)
            {
                var cloneClass = comp.abilityClasses[abilityClass.Key] = comp.CreateAbilityClass(abilityClass.Key, abilityClass.Value.Unlocked);
                cloneClass.Unlocked = abilityClass.Value.Unlocked;
                cloneClass.level = abilityClass.Value.level;
                cloneClass.xpPoints = abilityClass.Value.xpPoints;
                cloneClass.xpSinceLastLevel = abilityClass.Value.xpSinceLastLevel;
                cloneClass.curSpentSkillPoints = abilityClass.Value.curSpentSkillPoints;
                // Every class's energy is set from this ability's own resource, read after the
                // clamp in Start.
                cloneClass.abilityResource.energy = abilityResource.energy;
                foreach (var tree in abilityClass.Value.UnlockedTrees)
                {
                    cloneClass.UnlockedTrees.Add(tree);
                }
                foreach (var learnedAbility in abilityClass.Value.LearnedAbilities)
                {
                    cloneClass.LearnAbility(learnedAbility.def, false, learnedAbility.level);
                }
            }
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            // order ends as the Order of the last base gizmo, so the release command sorts beside
            // it. It stays 0 if base yields no gizmos.
            float order = 0;
            foreach (Gizmo gizmo in base.GetGizmos())
            {
                order = gizmo.Order;
                yield return gizmo;
            }

            // The release command appears only while at least one clone exists.
            if (ShouldShowGizmos && shadowClones.Any())
            {
                Command_Action releaseCommand = new Command_Action();
                releaseCommand.defaultLabel = "WN.ReleaseShadowClones".Translate();
                releaseCommand.defaultDesc = "WN.ReleaseShadowClonesDesc".Translate();
                releaseCommand.icon = ContentFinder<Texture2D>.Get("UI/Icons/ReleaseShadowClones");
                releaseCommand.action = delegate ()
                {
                    DestroyAllShadowClones();
                };
                releaseCommand.Order = order;
                yield return releaseCommand;
            }
        }

        public override void Notify_CasterDowned()
        {
            base.Notify_CasterDowned();
            DestroyAllShadowClones();
        }

        public override void Notify_CasterKilled()
        {
            base.Notify_CasterKilled();
            DestroyAllShadowClones();
        }

        private void DestroyAllShadowClones()
        {
            // Iterates a snapshot and removes only the shadow clone hediff, skipping clones that
            // no longer have it. The list is then emptied, which restores the full cap through
            // MaxEnergyOffset.
            foreach (var shadowClone in shadowClones.ToList())
            {
                var hediff = shadowClone.health.hediffSet.GetFirstHediffOfDef(WN_DefOf.WN_ShadowClone);
                if (hediff != null)
                {
                    shadowClone.health.RemoveHediff(hediff);
                }
            }
            shadowClones.Clear();
        }

        public override Func<string> CanBeActivatedValidator()
        {
            // At three live clones the validator returns the limit message. It is re-evaluated on
            // each call.
            return () => shadowClones.Count >= 3 ? (string)"WN.ExceededShadowCloneMaximumCount".Translate() : "";
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref shadowClones, "shadowClones", LookMode.Reference);
            // A save without this list loads as null, so it is replaced with an empty list to keep
            // the Any and Count calls working.
            if (Scribe.mode == LoadSaveMode.PostLoadInit && shadowClones == null)
            {
                shadowClones = new List<Pawn>();
            }
        }
    }
}
