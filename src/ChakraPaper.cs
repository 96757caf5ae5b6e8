/*
 * Chakra paper: read through the WN_ReadChakraPaper job, it reveals the reader's chakra nature. A
 * reader whose ninjutsu class is unlocked gets one random nature tree it lacks, and the paper is
 * used up. Otherwise nothing happens and the paper stays.
 */
using System.Collections.Generic;
using System.Linq;
using TaranMagicFramework;
using Verse;
using Verse.AI;

namespace NarutoMod
{
    public class ChakraPaper : ThingWithComps
    {
        public override IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn)
        {
            foreach (var option in base.GetFloatMenuOptions(selPawn))
            {
                yield return option;
            }
            yield return new FloatMenuOption("WN.ReadScroll".Translate(LabelShort), delegate
            {
                selPawn.jobs.TryTakeOrderedJob(JobMaker.MakeJob(WN_DefOf.WN_ReadChakraPaper, this));
            });
        }

        public bool TryUnlockTree(Pawn pawn)
        {
            var ninjutsu = pawn.GetComp<CompAbilities>()?.GetAbilityClass(WN_DefOf.WN_Ninjutsu);
            var trees = WN_Utils.natureTrees.Where(tree => ninjutsu != null && !ninjutsu.TreeUnlocked(tree)).ToList();
            if (ninjutsu == null || !ninjutsu.Unlocked || trees.Count == 0)
            {
                return false;
            }
            ninjutsu.UnlockedTrees.Add(trees.RandomElement());
            Destroy();
            return true;
        }
    }
}
