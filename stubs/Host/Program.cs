// The short example that plays the game's part: starts the stand-in game with this mod and prints what happened.
using System;
using System.IO;
using System.Linq;
using Verse;

public static class Program
{
    public static int Main(string[] args)
    {
        string modRoot = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        GameHost.Start(Path.GetFullPath(modRoot), args.Length > 1 ? args[1] : null);
        Console.WriteLine("Loaded mod: " + GameHost.mod.Name + " (" + GameHost.mod.PackageId + ")");
        Console.WriteLine("Defs loaded: " + GameHost.defsLoaded);
        foreach (var line in Log.messages) Console.WriteLine("Log: " + line);
        Console.WriteLine("Errors: " + Log.errors.Count);
        return Log.errors.Count == 0 ? 0 : 1;
    }
}
