using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

/// <summary>
/// Answers the program's file dialogs as a user would, by typing on the X display, and sets up
/// the block editor stand-in in Mono's registry store.
/// </summary>
public static class Dialogs
{
    const string EditorKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\edu.media.mit.Scratch2Editor";

    /// <summary>Waits for the dialog of that title, types the path and Return.</summary>
    public static Process Answer(string title, string path)
    {
        string script = string.Format(
            "w=$(timeout 30 xdotool search --sync --onlyvisible --name '^{0}' | head -1) && timeout 10 xdotool windowfocus --sync $w; sleep 0.3; timeout 20 xdotool type --delay 10 '{1}' && timeout 5 xdotool key Return",
            title, path);
        return Process.Start(new ProcessStartInfo("bash", "-c \"" + script + "\"") { UseShellExecute = false });
    }

    /// <summary>Installs the editor stand-in, recording its starts in the log given.</summary>
    public static void InstallEditor(string log)
    {
        System.Environment.SetEnvironmentVariable("EDITOR_LOG", log);
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EditorKey))
            key.SetValue("DisplayIcon", Path.Combine(ControllerStandIn.FindRepository(), "stubs", "editor", "editor"));
    }

    public static void UninstallEditor()
    {
        if (Registry.LocalMachine.OpenSubKey(EditorKey) != null)
            Registry.LocalMachine.DeleteSubKeyTree(EditorKey);
    }
}
