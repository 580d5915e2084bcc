using System;
using UnityEngine;

/// <summary>
/// The start: builds the main scene as the engine's scene file would, ticks the inspector
/// refresh flags of the data helpers in edit mode, then runs the engine loop, driven by the typed
/// commands on standard input.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        Engine.LoadScene(Scenes.BuildMain, () => Engine.EditModeUpdate(Scenes.EditModeParts));
        Engine.ReadCommands(Console.In);
        Engine.Run();
        Environment.Exit(0);
    }
}
