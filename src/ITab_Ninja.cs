/*
 * Draws a pawn's ability inspection tab. It shows one header per ability class in the tab
 * definition, and below it the selected class's trees, three to a row. Each tree shows its
 * background, the icons of learned abilities with tooltips, and passive-bonus icons read from the
 * pawn's stats. When the class uses levels, a corner block shows the level and XP progress; for
 * the taijutsu class it also offers a button that grants a specialist trait after confirmation.
 * The constructor, UpdateSize and every layout value read the small-interface setting to choose
 * between two size presets.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod
{
    [HotSwappable]
    [StaticConstructorOnStartup]
    public class ITab_Ninja : ITabAbility
    {
        /// <summary>
        /// The StaticConstructorOnStartup attribute makes this static texture lookup run once
        /// during game startup.
        /// </summary>
        private static readonly Texture2D CogIcon = ContentFinder<Texture2D>.Get("UI/Icons/Settings");
        
        /// <summary>
        /// One header record per ability class, in definition order; FillTab passes them to the tab
        /// drawer.
        /// </summary>
        private List<TabRecordAbilityClass> tabs;

        /// <summary>
        /// Set to the first record in the constructor and only replaced by a header click, so it is
        /// never null once the tab exists.
        /// </summary>
        private TabRecordAbilityClass curTab;
        
        public ITab_Ninja(AbilityTabDef tabDef) : base(tabDef)
        {
            tabs = new();
            // Each record selects itself by matching its def, and its active-check compares
            // against curTab, so only one header shows as selected.
            foreach (var abilityClassDef in tabDef.abilityClasses)
            {
                var tab = new TabRecordAbilityClass(abilityClassDef,
                    abilityClassDef.LabelCap,
                    delegate
                    {
                        // The lambda captures this iteration's abilityClassDef, because foreach
                        // gives each iteration a fresh variable, so every header selects its own
                        // class.
                        curTab = tabs.FirstOrDefault(x => x.def == abilityClassDef);
                    },
                    delegate { return curTab.def == abilityClassDef; });
                tabs.Add(tab);
            }
            // First throws when the definition lists no ability classes, so a tab definition needs
            // at least one.
            curTab = tabs.First();
            // Only the small preset is applied here; UpdateSize covers both presets.
            if (NarutoModSettings.smallUIMode)
            {
                size = new Vector2(575, 500);
            }
        }

        /// <summary>
        /// Always leaves GUI.color white afterwards, whatever colour was set before the call.
        /// </summary>
        public static void Label(Rect rect, string label)
        {
            GUI.color = Color.black;
            Widgets.Label(rect, label);
            GUI.color = Color.white;
        }

        public override void UpdateSize()
        {
            // 575×500 in small mode, otherwise 865×750.
            this.size = NarutoModSettings.smallUIMode ? new (575, 500) : new (865, 750);
        }

        public override void FillTab()
        {
            // Starts 35 pixels down to leave room for the header row, and is 25 pixels narrower
            // while the headers are drawn; the width is restored before the group begins.
            var rect = new Rect(0f, 35, this.size.x - 25, this.size.y);
            TabDrawer.DrawTabs(rect, tabs, 200);
            rect.width += 25;
            // Inside the group, coordinates are relative to rect; EndGroup at the end of the
            // method closes it.
            Widgets.BeginGroup(rect);
            Pawn pawn = this.PawnToShowInfoAbout;
            var iconSize = NarutoModSettings.smallUIMode ? 24 : 50;
            // The pawn is expected to carry CompAbilities, since comp is used without a null
            // check.
            var comp = pawn.GetComp<CompAbilities>();
            var tab = curTab.def;
            var abilityClass = comp.GetAbilityClass(tab);
            // The first tree row sits 10 pixels above rect.y in group coordinates.
            var treePos = new Vector2(15, rect.y - 10);
            for (int i = 0; i < tab.abilityTrees.Count; i++)
            {
                var abilityTreeDef = tab.abilityTrees[i];
                var width = NarutoModSettings.smallUIMode ? 120f : 200f;
                // Trees keep a fixed aspect ratio: a width of 120 gives a height of about 191, and
                // 200 gives 319.
                var height = width * 1.595f;
                // Wraps after every third tree. With width 200, trees 0–2 sit at x 15, 230 and
                // 445, and tree 3 returns to x 15, 349 pixels lower (height 319 plus a 30 pixel
                // gap).
                if (i % 3 == 0 && i > 0)
                {
                    treePos.y += height + 30;
                    treePos.x = 15;
                }
                var treeRect = new Rect(treePos.x, treePos.y, width, height);
                treePos.x += width + 15;
                GUI.DrawTexture(treeRect, abilityTreeDef.backgroundTexture);
                if (abilityClass != null)
                {
                    if (abilityClass.Unlocked)
                    {
                        ShowIconBuffs(comp, treeRect, abilityClass, abilityTreeDef);
                        foreach (var ability in abilityTreeDef.AllAbilities)
                        {
                            // Only abilities the class reports as learned are drawn. The tier-0
                            // fallback below is therefore used only when Learned is true but
                            // GetLearnedAbility gives null.
                            if (abilityClass.Learned(ability))
                            {
                                // Icons are placed inside the tree rect inset by 25 on each side,
                                // with uiPosition as a fraction of that area. Example: tree width
                                // 200 gives an inner width of 150; uiPosition.x 0.5 gives 75,
                                // minus half of a 50 icon, so the icon starts 50 pixels into the
                                // inner area.
                                var outerRect = treeRect.ContractedBy(25);

                                var loc = new Vector2(outerRect.width * ability.uiPosition.x - iconSize / 2,
                                                          outerRect.height * ability.uiPosition.y - iconSize / 2) +
                                          outerRect.position;
                                var learnedAbility = abilityClass.GetLearnedAbility(ability);
                                var learned = learnedAbility != null;
                                // If the learned ability is not null, we get the tier attached
                                // else we use the first tier which was not null for information purposes
                                var tier = learnedAbility != null
                                    ? abilityClass.GetAbilityTier(ability)
                                    : ability.abilityTiers[0];
                                Text.Anchor = TextAnchor.MiddleCenter;
                                // Falls back to the ability's own icon when the tier has none.
                                var icon = tier.icon ?? ability.icon;
                                var iconRect = new Rect(loc.x, loc.y, iconSize, iconSize);
                                GUI.DrawTexture(iconRect, icon);
                                Text.Anchor = TextAnchor.UpperLeft;
                                if (learned)
                                {
                                    TooltipHandler.TipRegion(iconRect, learnedAbility.GetAbilityInfo(true));
                                }
                                else
                                {
                                    TooltipHandler.TipRegion(iconRect,
                                        tier.GetTierInfo(pawn, abilityClass.def, learnedAbility, ability));
                                }
                            }
                        }

                    }
                }

                if (abilityClass != null && abilityClass.def.usesLevelSystem)
                {
                    var labelWidth = NarutoModSettings.smallUIMode ? 145f : 200f;
                    // Anchored to the group's top-right corner, 15 pixels in from the right edge
                    // and 20 above rect.y.
                    var labelRect = new Rect(rect.width - labelWidth - 15, rect.y - 20, labelWidth, 24f);
                    Widgets.Label(labelRect,
                        "TMF.Level".Translate(abilityClass.level.ToString()));
                    if (abilityClass.def.usesXPSystem)
                    {
                        var xpRect = new Rect(labelRect.x, labelRect.yMax, labelWidth, 24f);
                        Widgets.Label(xpRect,
                            "TMF.CurrentXP".Translate(abilityClass.GainedXPSinceLastLevel.ToString(),
                                abilityClass.RequiredXPForNewLevel.ToString()));
                        var levelRect = new Rect(xpRect.x, xpRect.yMax, labelWidth, 24f);
                        Widgets.Label(levelRect,
                            "TMF.ProgressToNextLevel".Translate());
                        // The bar's fill is XP gained since the last level divided by the XP
                        // required for the next level.
                        Widgets.FillableBar(
                            new Rect(levelRect.x, levelRect.yMax, labelWidth - 20f, 20f),
                            abilityClass.GainedXPSinceLastLevel / abilityClass.RequiredXPForNewLevel);
                    }

                    if (abilityClass.def == WN_DefOf.WN_Taijutsu)
                    {
                        // Below the XP label, progress label and 20 pixel bar when they are shown.
                        var specialize = new Rect(labelRect.x,
                            labelRect.yMax + (abilityClass.def.usesXPSystem ? 68f : 0f), labelWidth, 24f);
                        if (pawn.story.traits.HasTrait(WN_DefOf.WN_TaijutsuSpecialist))
                        {
                            Widgets.Label(specialize,
                                "WN.SpecializedTaijutsu".Translate());
                        }
                        else
                        {
                            TooltipHandler.TipRegion(specialize,
                                "WN.SpecializeTaijutsuTooltip".Translate());
                            // Enabled only when taijutsu is at level 5 or more while ninjutsu and
                            // genjutsu are both below 5. Taijutsu 6, ninjutsu 4, genjutsu 2
                            // enables it; ninjutsu 5 disables it. A class the pawn lacks counts
                            // as level 0.
                            var active = abilityClass.level >= 5
                                         && (comp.GetAbilityClass(WN_DefOf.WN_Ninjutsu)?.level ?? 0) < 5
                                         && (comp.GetAbilityClass(WN_DefOf.WN_Genjutsu)?.level ?? 0) < 5;

                            if (!active)
                            {
                                // Greys the disabled button; the colour is reset to white after
                                // the button so later drawing is not tinted.
                                GUI.color = Color.grey;
                            }
                            
                            if (Widgets.ButtonText(specialize,
                                    "WN.SpecializeTaijutsu".Translate(), true, true,
                                    active))
                            {
                                // The trait is granted only from the Confirm callback; GoBack
                                // closes the dialog without changes.
                                Find.WindowStack.Add(new Dialog_MessageBox(
                                    "WN.SpecializeTaijutsuConfirmation".Translate(pawn.Named("PAWN")),
                                    "Confirm".Translate(),
                                    delegate { pawn.story.traits.GainTrait(new(WN_DefOf.WN_TaijutsuSpecialist)); },
                                    "GoBack".Translate()));
                            }

                            GUI.color = Color.white;
                        }
                    }
                }

            }

            // The cog sits in the header row at the top-right, 40 pixels above rect.y.
            if (Widgets.ButtonImage(
                    new Rect(rect.width - 28, rect.y - 40, 30, 30),
                    CogIcon))
            {
                Find.WindowStack.Add(new Window_UISettings(pawn, tabDef.abilityClasses));
            }

            Widgets.EndGroup();
        }

        /// <summary>
        /// At most one of the element-tree branches applies, checked in the order written. The
        /// genjutsu and taijutsu branches test the class rather than the tree, so every tree of
        /// those classes gets their icons. Only taijutsu adds three icons. Icons are then laid out
        /// from the tree's bottom-right corner towards the left.
        /// </summary>
        public void ShowIconBuffs(CompAbilities compAbilities, Rect treeRect, AbilityClass abilityClass, AbilityTreeDef treeDef)
        {
            var icons = new List<(Texture2D, string)>();
            if (treeDef == WN_DefOf.WN_NinjutsuFire && abilityClass.TreeUnlocked(treeDef))
            {
                AddIconAndTooltip(compAbilities, icons, "FireNinjutsuDamageBoost", "WN.FireTreeBoostTooltip", WN_DefOf.WN_ChakraDamageMultiplier);
            }
            else if (treeDef == WN_DefOf.WN_NinjutsuWater && abilityClass.TreeUnlocked(treeDef))
            {
                AddIconAndTooltip(compAbilities, icons, "WaterChakraUsage", "WN.WaterTreeBoostTooltip", WN_DefOf.WN_ChakraUsageMultiplier);
            }
            else if (treeDef == WN_DefOf.WN_NinjutsuWind && abilityClass.TreeUnlocked(treeDef))
            {
                AddIconAndTooltip(compAbilities, icons, "WindCastTimeBoost", "WN.WindTreeBoostTooltip", WN_DefOf.WN_ChakraCastTimeMultiplier);
            }
            else if (treeDef == WN_DefOf.WN_NinjutsuLightning && abilityClass.TreeUnlocked(treeDef))
            {
                AddIconAndTooltip(compAbilities, icons, "LightningCooldown", "WN.LightningTreeBoostTooltip", WN_DefOf.WN_ChakraSkillCooldown);
            }
            else if (treeDef == WN_DefOf.WN_NinjutsuEarth && abilityClass.TreeUnlocked(treeDef))
            {
                AddIconAndTooltip(compAbilities, icons, "EarthDefenseBoost", "WN.EarthTreeBoostTooltip", WN_DefOf.WN_ChakraNinResistance);
            }
            else if (treeDef == WN_DefOf.WN_NinjutsuBasic && abilityClass.TreeUnlocked(treeDef))
            {
                AddIconAndTooltip(compAbilities, icons, "NinjutsuChakraIncrease", "WN.NinjutsuBoostTooltip", WN_DefOf.WN_ChakraEnergy.maxEnergyStat);
            }
            else if (abilityClass.def == WN_DefOf.WN_Genjutsu)
            {
                AddIconAndTooltip(compAbilities, icons, "GenjutsuResistance", "WN.GenjutsuBoostTooltip", WN_DefOf.WN_ChakraGenResistance);
            }
            else if (abilityClass.def == WN_DefOf.WN_Taijutsu)
            {
                AddIconAndTooltip(compAbilities, icons, "TaijutsuMeleeCooldown", "WN.TaijutsuMeleeCooldown", WN_DefOf.VEF_MeleeAttackSpeedFactor);
                AddIconAndTooltip(compAbilities, icons, "TaijutsuMeleeCooldown", "WN.TaijutsuMeleeDamage", WN_DefOf.TMF_MeleeAttackDamageOffset);
                AddIconAndTooltip(compAbilities, icons, "TaijutsuSpeedBoost", "WN.TaijutsuMoveSpeed", StatDefOf.MoveSpeed);
            }


            var iconSize = NarutoModSettings.smallUIMode ? 32 : 50;
            // The first icon is inset 15 pixels from the right edge and 5 from the bottom.
            Vector2 iconCursor = new Vector2(treeRect.xMax - iconSize - 15f, treeRect.yMax - iconSize - 5f);
            foreach(var (icon, tip) in icons)
            {
                var iconRect = new Rect(iconCursor.x, iconCursor.y, iconSize, iconSize);
                GUI.DrawTexture(iconRect, icon);
                TooltipHandler.TipRegion(iconRect, tip);
                // Each further icon moves left by its size plus 5, for example 55 pixels at size
                // 50.
                iconCursor.x -= iconSize + 5;
            }
        }

        private static void AddIconAndTooltip(CompAbilities compAbilities, List<(Texture2D, string)> icons, string texture, string tooltip, StatDef stat)
        {
            // Shows the pawn's current stat value, formatted with the stat's own style, inside the
            // translated tooltip. The texture is looked up under UI/Icons/Passives/ by the given
            // name.
            var value = compAbilities.GetStatValueForStat(stat);
            icons.Add((ContentFinder<Texture2D>.Get("UI/Icons/Passives/" + texture),
                tooltip.Translate(value.ToStringByStyle(stat.toStringStyle))));
        }


    }
}
