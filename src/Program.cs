using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene as the engine's scene file would, then runs the engine loop,
/// driven by the typed commands on standard input.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        Engine.LoadScene(Scenes.BuildMain);
        Engine.ReadCommands(Console.In);
        Engine.Run();
        Environment.Exit(0);
    }
}
