// The short example that plays the game's part: starts the stand-in game with this mod and prints what happened.
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using TaranMagicFramework;
using Verse;

public static class Program
{
    public static int Main(string[] args)
    {
        string modRoot = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        GameHost.Start(Path.GetFullPath(modRoot), args.Length > 1 ? args[1] : null);
        Console.WriteLine("Loaded mod: " + GameHost.mod.Name + " (" + GameHost.mod.PackageId + ")");
        Console.WriteLine("Defs loaded: " + GameHost.defsLoaded);
        Console.WriteLine("Patched methods: " + Harmony.GetAllPatchedMethods().Count());
        GameHost.NewGame();
        GameHost.Tick(300);
        GameHost.SaveAndLoad();
        GameHost.Tick(300);
        Console.WriteLine("Ticks: " + Find.TickManager.TicksGame);
        foreach (var pawn in Find.CurrentMap.listerThings.AllThings.OfType<Pawn>())
        {
            var classes = pawn.GetComp<CompAbilities>().abilityClasses.Values.Select(c => c.def.label + (c.Unlocked ? "" : " (locked)"));
            Console.WriteLine("Colonist " + pawn.LabelShort + " at " + pawn.Position + ": " + string.Join(", ", classes));
        }
        foreach (var line in Log.messages) Console.WriteLine("Log: " + line);
        Console.WriteLine("Errors: " + Log.errors.Count);
        return Log.errors.Count == 0 ? 0 : 1;
    }
}
