using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene as the engine's scene file would (the main scene, or the example
/// scene that SCENE names), ticks the inspector refresh flags of its data helpers in edit mode,
/// then runs the engine loop, driven by the typed commands on standard input.
/// </summary>
public static class Program
{
    /// <summary>
    /// The scenes in build order.
    /// </summary>
    static readonly Action[] _scenes = { Scenes.BuildMain, Scenes.BuildGUIExample, Scenes.BuildGUIExample20131112, Scenes.BuildGraphSample, Scenes.BuildUIList3Example };

    public static void Load(Action build)
    {
        Engine.LoadScene(build, () => Engine.EditModeUpdate(Scenes.EditModeParts));
    }

    [STAThread]
    public static void Main(string[] args)
    {
        foreach (Action scene in _scenes)
        {
            Action build = scene;
            Application.AddLevel(() => Load(build));
        }

        string name = Environment.GetEnvironmentVariable("SCENE");
        Action first = Array.Find(_scenes, s => s.Method.Name == "Build" + name) ?? Scenes.BuildMain;
        Load(first);
        Engine.ReadCommands(Console.In);
        Engine.Run();
        Environment.Exit(0);
    }
}
