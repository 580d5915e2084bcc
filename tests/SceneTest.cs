using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a clean engine with its own preferences file, frames stepped in-process.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string tempDir;
    readonly string workingDir = Directory.GetCurrentDirectory();

    protected SceneTest()
    {
        tempDir = Path.Combine(Path.GetTempPath(), "taskeditor-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tempDir);
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", Path.Combine(tempDir, "prefs.txt"));
        PlayerPrefs.Reload();
        Engine.output = null;
        Engine.Clear();
    }

    protected static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    /// <summary>Runs frames at about the engine's pace until the condition holds.</summary>
    protected static bool StepUntil(System.Func<bool> condition, double seconds = 10)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Step();
            System.Threading.Thread.Sleep(5);
        }
        return true;
    }

    /// <summary>Types a command and runs the frame that takes it.</summary>
    protected static void Type(string command)
    {
        Engine.Command(command);
        Step();
    }

    protected static string Logged { get { lock (Engine.log) return string.Join("\n", Engine.log); } }

    public virtual void Dispose()
    {
        Engine.Clear();
        Directory.SetCurrentDirectory(workingDir);
        try { Directory.Delete(tempDir, true); } catch (IOException) { }
    }
}
