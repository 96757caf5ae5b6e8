/*
 * Comp that sets a pawn's skill levels from the configured skillGains map on first spawn. Reloads
 * are skipped so that saved levels stay as they are.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class CompProperties_Skills : CompProperties
    {
        public Dictionary<SkillDef, int> skillGains = new();

        public CompProperties_Skills()
        {
            this.compClass = typeof(CompSkills);
        }
    }

    public class CompSkills : ThingComp
    {
        public new CompProperties_Skills Props => props as CompProperties_Skills;
        public override void PostSpawnSetup(bool respawningAfterLoad)
        {
            base.PostSpawnSetup(respawningAfterLoad);
            if (!respawningAfterLoad)
            {
                var pawn = this.parent as Pawn;
                foreach (var kvp in Props.skillGains)
                {
                    // Levels are assigned, not added. A value of 8 turns both level 3 and level 12
                    // into 8.
                    pawn.skills.GetSkill(kvp.Key).Level = kvp.Value;
                }
            }
        }
    }
}
