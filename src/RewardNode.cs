/*
 * Each reward node gives two views of one reward: a Reward shown to the player and the QuestParts
 * that grant it. A node takes its signal names from its own inSignal or outSignalChoiceAccepted,
 * wrapped with the quest ID. It falls back to the value of the same name on the current
 * quest-generation slate when that result is null. The honor and goodwill nodes resolve their
 * faction as the first faction of the configured def. The camp-loot node has only a displayed
 * reward.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace NarutoMod
{
    /// <summary>
    /// Subclasses must supply both the displayed rewards and the quest parts that deliver them, and
    /// either sequence may be empty.
    /// </summary>
    public abstract class RewardNode
    {
        public string inSignal;

        public string outSignalChoiceAccepted;

        public abstract IEnumerable<Reward> GenerateRewards(Slate slate);

        public abstract IEnumerable<QuestPart> GenerateQuestParts(Slate slate);
    }
    public class RewardNode_GiveHonor : RewardNode
    {
        public int amount;

        public FactionDef factionDef;

        public override IEnumerable<Reward> GenerateRewards(Slate slate)
        {
            yield return new Reward_RoyalFavor
            {
                faction = Find.FactionManager.FirstFactionOfDef(factionDef),
                amount = amount
            };
        }

        public override IEnumerable<QuestPart> GenerateQuestParts(Slate slate)
        {
            QuestPart_GiveRoyalFavor questPart_GiveRoyalFavor = new QuestPart_GiveRoyalFavor();
            questPart_GiveRoyalFavor.faction = Find.FactionManager.FirstFactionOfDef(factionDef);
            questPart_GiveRoyalFavor.amount = amount;
            // Uses the slate's "inSignal" value whenever the quest-ID form of the node's own
            // signal is null.
            questPart_GiveRoyalFavor.inSignal = QuestGenUtility.HardcodedSignalWithQuestID(inSignal) ?? QuestGen.slate.Get<string>("inSignal");
            questPart_GiveRoyalFavor.giveToAccepter = true;
            yield return questPart_GiveRoyalFavor;
            // This runs after the yield, so the slate value is only set once the caller advances
            // the iterator past the quest part. A caller that stops after the first item never
            // sets it.
            slate.Set("royalFavorReward_amount", amount);
        }
    }
    public class RewardNode_GoodwillChange : RewardNode
    {
        public int amount;

        public FactionDef factionDef;

        public override IEnumerable<Reward> GenerateRewards(Slate slate)
        {
            yield return new Reward_Goodwill
            {
                amount = amount,
                faction = Find.FactionManager.FirstFactionOfDef(factionDef),
            };
        }

        public override IEnumerable<QuestPart> GenerateQuestParts(Slate slate)
        {
            QuestPart_GoodwillChangePlus questPart_GoodwillChangePlus = new QuestPart_GoodwillChangePlus();
            questPart_GoodwillChangePlus.change = amount;
            questPart_GoodwillChangePlus.faction = Find.FactionManager.FirstFactionOfDef(factionDef);
            questPart_GoodwillChangePlus.inSignal = QuestGenUtility.HardcodedSignalWithQuestID(inSignal) ?? QuestGen.slate.Get<string>("inSignal");
            // The result signal follows the same fallback, to the slate's
            // "outSignalChoiceAccepted" value.
            questPart_GoodwillChangePlus.outSignalResult = QuestGenUtility.HardcodedSignalWithQuestID(outSignalChoiceAccepted) ?? QuestGen.slate.Get<string>("outSignalChoiceAccepted");
            yield return questPart_GoodwillChangePlus;
        }
    }

    public class RewardNode_LootCamp : RewardNode
    {
        public override IEnumerable<Reward> GenerateRewards(Slate slate)
        {
            yield return new Reward_CampLoot();
        }

        /// <summary>
        /// Yields nothing, so camp loot adds no quest part and only the Reward_CampLoot shown
        /// above.
        /// </summary>
        public override IEnumerable<QuestPart> GenerateQuestParts(Slate slate)
        {
            yield break;
        }
    }
}
