/*
 * Quest generation step that adds a part holding the given pawns, triggered by a quest signal.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace NarutoMod
{
    public class QuestNode_ActivateDeathAcidifiers : QuestNode
    {
        [NoTranslate]
        public SlateRef<string> inSignal;

        public SlateRef<IEnumerable<Pawn>> pawns;

        public override bool TestRunInt(Slate slate)
        {
            // Always passes the test run.
            return true;
        }
        
        public override void RunInt()
        {
            Slate slate = QuestGen.slate;
            // No part is added when the pawns value is null.
            if (pawns.GetValue(slate) != null)
            {
                QuestPart_ActivateDeathAcidifiers questPart = new QuestPart_ActivateDeathAcidifiers();
                // Uses the quest-ID-prefixed form of the node's signal; when that is null, it
                // falls back to the slate's inSignal value.
                questPart.inSignal = QuestGenUtility.HardcodedSignalWithQuestID(inSignal.GetValue(slate)) ?? QuestGen.slate.Get<string>("inSignal");
                questPart.pawns.AddRange(pawns.GetValue(slate));
                QuestGen.quest.AddPart(questPart);
            }
        }
    }
}
