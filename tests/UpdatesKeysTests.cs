/*
 * These tests cover the update check, quitting, links, the help folder and keyboard handling. Some
 * run in process, and some run in a separate program started through ProgramRun. The constructor
 * points the updater and explorer logs into the test's temp directory and puts the repository's
 * stubs/host directory first on PATH, so the processes the program starts write what they were
 * given to those logs. Run sets UPDATER_STATE to the updater answer a test expects before starting
 * the program, and Dispose clears it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J15, J16, J17, J18: updates, quitting, links and the help folder, keys.
/// </summary>
public class UpdatesKeysTests : MainSceneTest
{
    /// <summary>
    /// The tests read this file to see how the updater was called.
    /// </summary>
    string UpdaterLog { get { return Path.Combine(tempDir, "updater.log"); } }

    public UpdatesKeysTests()
    {
        Environment.SetEnvironmentVariable("UPDATER_LOG", UpdaterLog);
        Environment.SetEnvironmentVariable("EXPLORER_LOG", Path.Combine(tempDir, "explorer.log"));
        string hosts = Path.Combine(ControllerStandIn.FindRepository(), "stubs", "host");
        // PATH is checked first so the host directory is not added again for each test instance in
        // the same process; ':' is the Unix separator.
        if (!Environment.GetEnvironmentVariable("PATH").Contains(hosts))
            Environment.SetEnvironmentVariable("PATH", hosts + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    ProgramRun Run(string state)
    {
        // The variable is set in this process before the start, and the new process inherits it.
        Environment.SetEnvironmentVariable("UPDATER_STATE", state);
        // Every run uses the same preferences file in the temp directory, so a later run sees what
        // an earlier one saved.
        return new ProgramRun(tempDir, Path.Combine(tempDir, "run-prefs.txt"));
    }

    [Fact]
    public void TheManualCheckReportsEachAnswer()
    {
        // The last check time is stored as now, URL-escaped, so no daily check runs at start and
        // each question comes only from the manual click.
        File.WriteAllText(Path.Combine(tempDir, "run-prefs.txt"), "R%2BScratchLastUpdateCheckTime\t" + Uri.EscapeDataString(DateTime.Now.ToString()) + "\n");
        foreach (string[] answer in new[]
        {
            new[] { "none", "label:\"You already have the latest version.\"" },
            new[] { "error", "label:\"Failed to check for updates.\"" },
            new[] { "available", "is available. Would you like to update?" },
        })
            using (ProgramRun program = Run(answer[0]))
            {
                // One program is started per answer, and the using block ends it before the next
                // one starts.
                program.Type("click UI Root/Windows/Home/Check Updates");
                // WaitForScreen keeps asking for the screen until the expected text shows, for up
                // to 30 seconds.
                Assert.True(program.WaitForScreen(answer[1]));
            }

        // In the test host no updater stands beside the program.
        StartMain();
        Type("click UI Root/Windows/Home/Check Updates");
        // In process the check fails, and the message window shows the failure text.
        Assert.Equal("Failed to check for updates.", Editor.messageWindow.textViewer.Text);
    }

    [Fact]
    public void TheDailyCheckRunsOnceADayAndAsksToUpdate()
    {
        // The first run has no saved check time, so the daily check runs and asks to update; the
        // second run finds the time saved by the first.
        using (ProgramRun program = Run("available"))
            Assert.True(program.WaitForScreen("label:\"A newer version of Task Editor is available. Would you like to update?\""));
        using (ProgramRun program = Run("available"))
        {
            Assert.True(program.WaitForScreen("UI Root/Windows/Home/New/Label"));
            // One second with no question after the home page has shown counts as the check being
            // skipped.
            Assert.False(program.WaitFor("Would you like to update?", 1));
        }
        // Over both runs the updater log must hold exactly one daily-check call.
        Assert.Equal(1, File.ReadAllLines(UpdaterLog).Count(l => l == "/quickcheck /justcheck /noerr"));
    }

    [Fact]
    public void OkOnTheUpdateQuestionStartsTheUpdateAndEndsTheProgram()
    {
        using (ProgramRun program = Run("available"))
        {
            Assert.True(program.WaitForScreen("Would you like to update?"));
            program.Type("click UI Root/Windows/Confirm/OK");
            // OK starts the update, and the program must then end by itself within the default 15
            // seconds.
            Assert.True(program.WaitForExit());
        }
        Assert.Contains("", File.ReadAllLines(UpdaterLog));
    }

    [Fact]
    public void QuittingAsksFirstAndOkSavesAndEnds()
    {
        string prefs = Path.Combine(tempDir, "run-prefs.txt");
        using (ProgramRun program = new ProgramRun(tempDir, prefs))
        {
            program.Type("quit");
            Assert.True(program.WaitForScreen("label:\"Quit Task Editor ?\""));
            // Cancel keeps the program running, and the link click afterward shows that it still
            // takes input.
            program.Type("click UI Root/Windows/Confirm/Cancel");
            program.Type("click UI Root/Windows/Home/Homepage");
            Assert.True(program.WaitFor("[OpenURL] http://www.vendor.example"));
            Assert.False(program.HasExited);

            program.Type("quit");
            program.Type("click UI Root/Windows/Confirm/OK");
            Assert.True(program.WaitForExit());
        }
        // Quitting with OK saves the preferences, which then hold the selected port name.
        Assert.Contains("selected_port_name", File.ReadAllText(prefs));
    }

    [Fact]
    public void LinksOpenTheirAddressesAndViewHelpTheHelpFolder()
    {
        StartMain();

        Type("click UI Root/Windows/Home/Homepage");
        Type("click UI Root/Windows/Home/Support");
        Type("click UI Root/Windows/Home/View Help");

        Assert.Contains("http://www.vendor.example", Application.openedURLs);
        Assert.Contains("http://support.vendor.example", Application.openedURLs);
        string explorerLog = Path.Combine(tempDir, "explorer.log");
        // The explorer runs as a separate process, so the test polls for its log for up to five
        // seconds.
        for (int i = 0; i < 50 && !File.Exists(explorerLog); i++) System.Threading.Thread.Sleep(100);
        // The help folder is the English one under R+Scratch/Resources/Help, matching the default
        // language.
        Assert.Equal(Path.Combine(Application.dataPath, "R+Scratch/Resources/Help/en"), File.ReadAllText(explorerLog).Trim());
    }

    void StartWithPorts()
    {
        // Two port files give the port list two rows, COM7 and then COM8; OK first closes the
        // controller window opened at start, and then the port window is opened.
        Directory.SetCurrentDirectory(tempDir);
        File.WriteAllText(Path.Combine(tempDir, @"\\.\COM7"), string.Empty);
        File.WriteAllText(Path.Combine(tempDir, @"\\.\COM8"), string.Empty);
        StartMain();
        Type("click UI Root/Windows/Controller/OK");
        Type("click UI Root/Windows/Connection/Port");
    }

    [Fact]
    public void ReturnActsOnThePickedRowAndEscapeCancels()
    {
        StartWithPorts();
        UIList3 ports = Editor.portWindow.portList;

        // Trace with two rows: Down moves the pick to COM8, Up back to COM7, PageDown to the last
        // row and PageUp to the first, and Return then confirms COM7 and closes the window.
        Type("key DownArrow");
        Assert.Equal("COM8", ports.PickedItem.GetData<string>(1));
        Type("key UpArrow");
        Assert.Equal("COM7", ports.PickedItem.GetData<string>(1));
        Type("key PageDown");
        Assert.Equal("COM8", ports.PickedItem.GetData<string>(1));
        Type("key PageUp");
        Type("key Return");
        Assert.False(Editor.portWindow.IsOpened);
        Assert.Equal("COM7", ConnectionWindow.SelectedPortName);

        Type("click UI Root/Windows/Home/Settings");
        Assert.True(Editor.homeWindow.settingWindow.IsOpened);
        // Escape closes the settings window; after that, Return on the confirm window runs its OK
        // callback.
        Type("key Escape");
        Assert.False(Editor.homeWindow.settingWindow.IsOpened);

        bool ok = false;
        Editor.confirmWindow.onOK = () => ok = true;
        Editor.confirmWindow.Open();
        Type("key Return");
        Assert.True(ok);
    }

    [Fact]
    public void TabMovesTheKeyFocusToAnotherControl()
    {
        StartWithPorts();
        Type("click UI Root/Windows/Home/Recent");
        // After Recent is clicked, the key focus is set to the port list by hand so Tab starts
        // from a known control; it must move to another control, not to none.
        ItemsRootFocuser.keyFocused.Current = Editor.portWindow.portList;

        Type("key Tab");

        Assert.NotSame(Editor.portWindow.portList, GUIMainBase.FindCurrentKeyFocus());
        Assert.NotNull(GUIMainBase.FindCurrentKeyFocus());
    }

    [Fact]
    public void CtrlKeysSelectCopyPasteUndoAndRedoOnTheFocusedList()
    {
        StartWithPorts();
        UIList3 ports = Editor.portWindow.portList;
        ports.useMultiPicker = true;
        ports.useCopyPaste = true;

        // Ctrl+A picks both rows, and Ctrl+C copies them as the format line followed by one
        // tab-separated line per port.
        Type("key ctrl+A");
        Assert.Equal(2, ports.PickedItems.Count);
        Type("key ctrl+C");
        Assert.Equal(UIItemsRootControl.CopyFormat + "\nUSB Serial Port\tCOM7\nUSB Serial Port\tCOM8", ClipboardHelper.GetText());

        // Row 0 is emptied by binding blank data, picked, and pushed to the undo buffer twice;
        // Ctrl+V then pastes the copied rows so the names read COM7, COM8 again.
        ports.Bind(0, new DataListItem(2));
        ports.Pick(0, SelectedState.Selected1);
        ports.PushUndoBuffer();
        ports.PushUndoBuffer();
        Type("key ctrl+V");
        Assert.Equal(new[] { "COM7", "COM8" }, ports.GetColumns<string>(1));
        Type("key ctrl+Z");
        // The undo buffer is a private field of UIItemsRootBase, so reflection reads it: after
        // Ctrl+Z a redo is possible, and Ctrl+Shift+Z uses it up.
        Assert.True(ports.ToString() != null && ((UndoRedoBuffer)typeof(UIItemsRootBase).GetField("_undoRedoBuffer",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ports)).CanRedo);
        Type("key ctrl+shift+Z");
        Assert.False(((UndoRedoBuffer)typeof(UIItemsRootBase).GetField("_undoRedoBuffer",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ports)).CanRedo);
    }

    [Fact]
    public void ShortcutUnitsRunTheirFunctions()
    {
        // The updater answer is set before the start so the daily check does not ask to update
        // during the shortcut keys.
        Environment.SetEnvironmentVariable("UPDATER_STATE", "none");
        StartMain();

        // Ctrl+N opens the workspace page, and Ctrl+U opens the message window.
        Type("key ctrl+N");
        Assert.True(Editor.workspaceWindow.IsOpened);
        Type("key ctrl+U");
        Assert.True(Editor.messageWindow.IsOpened);
    }

    public override void Dispose()
    {
        // UPDATER_STATE is cleared before the base cleanup so later tests do not inherit it.
        Environment.SetEnvironmentVariable("UPDATER_STATE", null);
        base.Dispose();
    }
}
