/*
 * Mechanitor variant of the sage mode. On start it links the caster to every mech in its control
 * groups with the chakra-enhanced caster and target hediffs. While the mode is active, it raises
 * each of those mechs' energy need by a tenth every 2500 ticks. Both paths gather the mechs
 * through GetAssignedMechs into one shared static list, which is rebuilt on each call.
 */
using System.Collections.Generic;
using TaranMagicFramework;
using RimWorld;
using Verse;

namespace NarutoMod
{
    public class Ability_MechanitorSageMode : Ability_SageModeBase
    {
        public override TattooDef FaceTattoo => WN_DefOf.WN_MechanitorSageModeTattoo;
        public override HediffDef SageEyes => WN_DefOf.WN_MechanitorSageEyes;

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            GetAssignedMechs();
            foreach (AssignedMech assignedMech in tmpAssignedMechs)
            {
                WN_Utils.LinkTarget(pawn, assignedMech.pawn, WN_DefOf.WN_ChakraEnhanced_Caster, WN_DefOf.WN_ChakraEnhanced_Target);
            }
        }

        public override void Tick()
        {
            base.Tick();
            // TicksGame % TicksPerHour is true once every 2500 ticks, so a mech at 50% energy reaches 60%
            // at the next such tick.
            if (Active && Find.TickManager.TicksGame % GenDate.TicksPerHour == 0)
            {
                GetAssignedMechs();
                foreach (AssignedMech assignedMech in tmpAssignedMechs)
                {
                    var need = assignedMech.pawn.needs.energy;
                    if (need != null)
                    {
                        need.CurLevelPercentage += 0.1f;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the assigned mechs of all control groups into tmpAssignedMechs. Clearing the
        /// list first stops mechs from an earlier call from piling up.
        /// </summary>
        private void GetAssignedMechs()
        {
            tmpAssignedMechs.Clear();
            for (int i = 0; i < pawn.mechanitor.controlGroups.Count; i++)
            {
                tmpAssignedMechs.AddRange(pawn.mechanitor.controlGroups[i].AssignedMechs);
            }
        }
        /// <summary>
        /// Static scratch list shared by every instance. Its contents hold only right after
        /// GetAssignedMechs runs.
        /// </summary>
        private static List<AssignedMech> tmpAssignedMechs = new List<AssignedMech>();
    }
}
