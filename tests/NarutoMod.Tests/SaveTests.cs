/*
 * Round-trips game state through a save and reload and checks what survives: the game component's
 * read scrolls and queued reverse summons, per-pawn paper, UI-settings and trigger data with the
 * Taijutsu class level, and the favourite-colour tint on a Susano hediff. Each test starts a fresh
 * game, changes state, calls GameHost.SaveAndLoad, then reads everything back through fresh
 * lookups, because the loaded objects are new instances.
 */
using System.Linq;
using RimWorld;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Xunit;

namespace NarutoMod.Tests
{
    public class SaveTests
    {
        [Fact]
        public void J_SaveGameComp_keeps_read_scrolls_and_queued_summons()
        {
            var map = Game.NewGame();
            var colonist = Game.Colonist();
            // Despawned, as a reverse-summoned pawn is while queued, so the pawn can only come
            // back through the queue entry's reference.
            colonist.DeSpawn();
            GameComponent_Naruto.Instance.readScrolls.Add(WN_DefOf.WN_NinjutsuScroll);
            GameComponent_Naruto.Instance.reverseSummonDatas.Add(new ReverseSummonData { pawn = colonist, map = map, pos = new IntVec3(5, 0, 6), tickToAppear = 420000 });
            GameHost.SaveAndLoad();
            var comp = Current.Game.GetComponent<GameComponent_Naruto>();
            // Instance has to point at the component of the loaded game, not the one that existed
            // before the save.
            Assert.Same(comp, GameComponent_Naruto.Instance);
            Assert.Equal(new[] { WN_DefOf.WN_NinjutsuScroll }, comp.readScrolls);
            var data = Assert.Single(comp.reverseSummonDatas);
            // Names are compared because the loaded pawn is a different object from the one
            // queued.
            Assert.Equal(colonist.Name.ToStringShort, data.pawn.Name.ToStringShort);
            // The saved map reference has to resolve to the loaded current map.
            Assert.Same(Find.CurrentMap, data.map);
            Assert.Equal(new IntVec3(5, 0, 6), data.pos);
            Assert.Equal(420000, data.tickToAppear);
        }

        [Fact]
        public void J_SavePawnData_keeps_paper_ui_and_trigger_data_and_syncs_taijutsu()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.GetPaperData().readCount = 3;
            pawn.GetUISettingsData().abilityStates[WN_DefOf.WN_FlameTrick] = false;
            pawn.GetTriggersData().witnessedDeathOfCloseOnes = true;
            // Melee is 7 while the Taijutsu class is set to 2; after loading, the class reads 7,
            // so loading syncs the Taijutsu level from the Melee skill.
            pawn.skills.GetSkill(SkillDefOf.Melee).Level = 7;
            pawn.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Taijutsu).level = 2;
            GameHost.SaveAndLoad();
            // After the reload this lookup returns the loaded pawn, a new object.
            var loaded = Game.Colonist();
            Assert.NotSame(pawn, loaded);
            Assert.Equal(3, loaded.GetPaperData().readCount);
            Assert.False(loaded.GetUISettingsData().abilityStates[WN_DefOf.WN_FlameTrick]);
            Assert.True(loaded.GetTriggersData().witnessedDeathOfCloseOnes);
            Assert.Equal(7, loaded.GetComp<CompAbilities>().GetAbilityClass(WN_DefOf.WN_Taijutsu).level);
        }

        [Fact]
        public void J_SusanoShield_keeps_the_favourite_colour_tint_after_loading()
        {
            Game.NewGame();
            var pawn = Game.Colonist();
            pawn.story.favoriteColor = Color.red;
            pawn.health.AddHediff(DefDatabase<HediffDef>.GetNamed("WN_Susano"));
            GameHost.SaveAndLoad();
            var susano = Game.Colonist().health.hediffSet.GetFirstHediff<Hediff_Susano>();
            // The tint is read from the loaded hediff's drawable comp, so loading has to reapply
            // the pawn's favourite colour to it.
            Assert.Equal(Color.red, susano.TryGetComp<HediffComp_Drawable>().moteAnimation.instanceColor);
        }
    }
}
