using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

/// <summary>
/// The program itself, started as the README's start command starts it, driven by typed
/// commands.
/// </summary>
public sealed class ProgramRun : IDisposable
{
    readonly Process _process;
    readonly StringBuilder _output = new StringBuilder();

    public ProgramRun(string workingDirectory, string prefsFile, params string[] args)
    {
        string exe = Path.Combine(ControllerStandIn.FindRepository(), "bin", "Debug", "net48", "TaskEditor.exe");
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = workingDirectory,
        };
        start.EnvironmentVariables["UNITY_PREFS_FILE"] = prefsFile;
        _process = Process.Start(start);
        _process.OutputDataReceived += (sender, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.BeginOutputReadLine();
    }

    public string Output { get { lock (_output) return _output.ToString(); } }

    public void Type(string command)
    {
        _process.StandardInput.WriteLine(command);
        _process.StandardInput.Flush();
    }

    /// <summary>Waits until the output holds the text; false after the time given.</summary>
    public bool WaitFor(string text, double seconds = 30)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!Output.Contains(text))
        {
            if (clock.Elapsed.TotalSeconds > seconds || _process.HasExited) return Output.Contains(text);
            Thread.Sleep(50);
        }
        return true;
    }

    /// <summary>Asks for the screen until it shows the text; false after the time given.</summary>
    public bool WaitForScreen(string text, double seconds = 30)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds && !_process.HasExited)
        {
            Type("screen");
            if (WaitFor(text, 0.5)) return true;
        }
        return false;
    }

    /// <summary>Waits for the program to end by itself.</summary>
    public bool WaitForExit(double seconds = 15)
    {
        return _process.WaitForExit((int)(seconds * 1000));
    }

    public bool HasExited { get { return _process.HasExited; } }
    public int ExitCode { get { return _process.ExitCode; } }

    public void Dispose()
    {
        if (!_process.HasExited) _process.Kill();
        _process.WaitForExit();
    }
}
