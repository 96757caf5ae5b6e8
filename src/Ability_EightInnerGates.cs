/*
 * A staged toggle ability. When it is inactive, the gizmos offer one toggle per tier whose acquire
 * requirement is met; pressing a toggle switches to that tier if needed and then casts it.
 * Starting at level 3 tends every tendable hediff on the pawn. Ending at levels 4 to 6 adds a
 * strain hediff chosen by the ability class level. While the ability is active, only the base
 * gizmos show.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;

namespace NarutoMod;

public class Ability_EightInnerGates : Ability_Toggleable
{
    public override void Start(bool consumeEnergy = true)
    {
        base.Start(consumeEnergy);
        if (LevelHumanReadable != 3)
        {
            return;
        }

        // Each tendable hediff with a tend duration comp gets a fixed 0.75-quality tend applied
        // directly to the comp.
        foreach (var item in pawn.health.hediffSet.GetHediffsTendable().ToList())
        {
            if (item.TryGetComp<HediffComp_TendDuration>() is not { } hediffComp_TendDuration)
            {
                continue;
            }

            hediffComp_TendDuration.tendQuality = 0.75f;
            // The total accumulates, so every level 3 start adds another 0.75.
            hediffComp_TendDuration.totalTendQuality += hediffComp_TendDuration.tendQuality;
            // Permanent tends are set to 1 tick left. Other tends extend from the remaining time,
            // with negatives clamped to zero: -50 left plus a full duration D gives D.
            if (hediffComp_TendDuration.TProps.TendIsPermanent)
            {
                hediffComp_TendDuration.tendTicksLeft = 1;
            }
            else
            {
                hediffComp_TendDuration.tendTicksLeft = Mathf.Max(0, hediffComp_TendDuration.tendTicksLeft) + hediffComp_TendDuration.TProps.TendTicksFull;
            }

            if (hediffComp_TendDuration.Pawn.Spawned)
            {
                var text = (string)("TextMote_Tended".Translate(hediffComp_TendDuration.parent.Label).CapitalizeFirst() + "\n" + "Quality".Translate() + " " + hediffComp_TendDuration.tendQuality.ToStringPercent());
                MoteMaker.ThrowText(hediffComp_TendDuration.Pawn.DrawPos, hediffComp_TendDuration.Pawn.Map, text, Color.white);
            }

            hediffComp_TendDuration.Pawn.health.Notify_HediffChanged(hediffComp_TendDuration.parent);
        }
    }

    public override void End()
    {
        base.End();
        // 60000 ticks is one in-game day. Level 4 adds strain only while the class level is below
        // 15, and level 5 only while it is below 16.
        if (LevelHumanReadable == 4 && abilityClass.level < 15)
        {
            AddHediff(new HediffProps
            {
                hediff = WN_DefOf.WN_GatesStrain,
                durationTicks = GenDate.TicksPerDay
            }, pawn);
        }

        if (LevelHumanReadable == 5 && abilityClass.level < 16)
        {
            AddHediff(new HediffProps
            {
                hediff = WN_DefOf.WN_GatesStrain,
                durationTicks = GenDate.TicksPerDay
            }, pawn);
        }

        if (LevelHumanReadable != 6)
        {
            return;
        }

        // At level 6, a class level above 18 gets the normal strain. Class level 18 or below gets
        // the extreme strain for 300000 ticks, five times as long.
        if (abilityClass.level > 18)
        {
            AddHediff(new HediffProps
            {
                hediff = WN_DefOf.WN_GatesStrain,
                durationTicks = GenDate.TicksPerDay
            }, pawn);
        }
        else
        {
            AddHediff(new HediffProps
            {
                hediff = WN_DefOf.WN_ExtremeGatesStrain,
                durationTicks = 300000
            }, pawn);
        }
    }

    public override IEnumerable<Gizmo> GetGizmos()
    {
        if (Active)
        {
            foreach (var gizmo in base.GetGizmos())
            {
                yield return gizmo;
            }

            yield break;
        }

        for (var i = 0; i < def.abilityTiers.Count; i++)
        {
            var tier = def.abilityTiers[i];
            // Tiers not yet unlocked are skipped, so the number of toggles grows with progress.
            if (!tier.acquireRequirement.RequirementSatisfied(abilityClass))
            {
                continue;
            }

            var tierToggle = new Command_ToggleAbility(this)
            {
                defaultLabel = tier.label,
                defaultDesc = def.description,
                icon = tier.icon
            };
            tierToggle.toggleAction = delegate
            {
                // The level changes before the activation check, so the cost and validator apply
                // to the chosen tier. The change stays even if activation is then refused.
                if (AbilityTier != tier)
                {
                    ChangeLevel(def.abilityTiers.IndexOf(tier));
                }

                if (!CanBeActivated(EnergyCost, out var reason, true, CanBeActivatedValidator()))
                {
                    Messages.Message(reason, MessageTypeDefOf.RejectInput, true);
                }
                else
                {
                    DoCast((Thing)null);
                }
            };
            tierToggle.isActive = () => Active && AbilityTier == tier;
            yield return tierToggle;
        }
    }
}
