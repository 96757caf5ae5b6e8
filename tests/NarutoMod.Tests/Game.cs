// Shared helpers: start the stand-in game with the mod once per run, a fresh game per test.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using RimWorld;
using TaranMagicFramework;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NarutoMod.Tests
{
    public static class Game
    {
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "narutomod-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);

        public static void Start([CallerFilePath] string source = "")
        {
            string dir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
            if (GameHost.mod == null && Directory.Exists(ConfigDir)) Directory.Delete(ConfigDir, true);
            GameHost.Start(dir, ConfigDir);
        }

        public static Map NewGame()
        {
            Start();
            Rand.Seed = 42;
            GameHost.NewGame();
            return Find.CurrentMap;
        }

        public static Pawn Spawn(IntVec3 cell, bool hostile = false, string kind = "Colonist")
        {
            var pawn = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed(kind), Find.FactionManager.AllFactions.First(f => f.IsPlayer != hostile));
            GenSpawn.Spawn(pawn, cell, Find.CurrentMap);
            return pawn;
        }

        // Unlocks the class whose trees hold the ability and learns it at the given tier index.
        public static Ability Learn(Pawn pawn, AbilityDef def, int level = 0) => pawn.GetComp<CompAbilities>().LearnInItsClass(def, level);

        // Learns the ability at the given tier index and casts it as the player does.
        public static Ability LearnAndCast(Pawn pawn, AbilityDef def, int level = 0, LocalTargetInfo? target = null)
        {
            var ability = Learn(pawn, def, level);
            Cast(pawn, def, target);
            return ability;
        }

        // A Sharingan-gene pawn with the Mangekyou learned and switched on, who has learned the given power.
        public static Ability Mangekyou(Pawn pawn, string power)
        {
            pawn.genes.AddGene(WN_DefOf.WN_Sharingan, false);
            Learn(pawn, WN_DefOf.WN_Mangekyou);
            Cast(pawn, WN_DefOf.WN_Mangekyou);
            return Learn(pawn, DefDatabase<AbilityDef>.GetNamed(power));
        }

        public static Pawn Colonist(int i = 0) => Find.CurrentMap.listerThings.AllThings.OfType<Pawn>().Where(p => p.IsColonist).ElementAt(i);

        // Casts as the player does: finds the ability's gizmo among the pawn's gizmos (drafting the pawn if it
        // shows only then), clicks it unless disabled, and picks the target (the pawn itself if none) on the map.
        public static CommandAbility Cast(Pawn pawn, AbilityDef def, LocalTargetInfo? target = null)
        {
            CommandAbility Gizmo() => pawn.GetGizmos().OfType<CommandAbility>().FirstOrDefault(c => c.Ability.def == def);
            var gizmo = Gizmo();
            if (gizmo == null && pawn.drafter != null && !pawn.Drafted)
            {
                pawn.drafter.Drafted = true;
                gizmo = Gizmo();
            }
            if (gizmo?.disabled == false) gizmo.ProcessInput(null);
            if (Find.Targeter.IsTargeting) Find.Targeter.Pick(target ?? pawn);
            return gizmo;
        }
    }
}
