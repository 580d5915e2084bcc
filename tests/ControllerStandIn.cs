using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// Runs the controller stand-in (stubs/serial/controller.py) on a pseudo-terminal linked as
/// \\.\COMn in a folder, and reads its log.
/// </summary>
public sealed class ControllerStandIn : IDisposable
{
    readonly Process _process;
    readonly string _log;

    /// <summary>
    /// Extra options go to the script unchanged, for example "--set", "20=305419896:4".
    /// </summary>
    public ControllerStandIn(string folder, string name = "COM7", params string[] options)
    {
        string script = Path.Combine(FindRepository(), "stubs", "serial", "controller.py");
        _log = Path.Combine(folder, name + ".log");
        _process = Process.Start(new ProcessStartInfo("python3",
            string.Format("\"{0}\" --dir \"{1}\" --name {2} --log \"{3}\" {4}", script, folder, name, _log, string.Join(" ", options)))
        {
            // No shell, so the process that Dispose kills is python itself.
            UseShellExecute = false,
        });
        string link = Path.Combine(folder, @"\\.\" + name);
        // Waits up to 100 × 50 ms = 5 s for the script to create the link, then goes on without
        // error. A link that never appears shows up later as a failed openPort.
        for (int i = 0; i < 100 && !File.Exists(link); i++)
            Thread.Sleep(50);
    }

    public static string FindRepository()
    {
        DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // Walks up from the test binaries to the folder that holds TaskEditor.csproj. With no such
        // file up to the root, dir becomes null and the loop throws.
        while (!File.Exists(Path.Combine(dir.FullName, "TaskEditor.csproj")))
            dir = dir.Parent;
        return dir.FullName;
    }

    public string Log
    {
        get
        {
            // FileShare.ReadWrite lets the file open while the script still writes to it. The file
            // is reopened on each read, so the text is always current.
            using (FileStream f = new FileStream(_log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(f))
                return reader.ReadToEnd();
        }
    }

    public void Dispose()
    {
        // The check makes a second Dispose a no-op, as when a test kills the controller itself.
        // WaitForExit ensures the process is gone before teardown goes on.
        if (!_process.HasExited)
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
