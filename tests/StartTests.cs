/*
 * Each test starts the main scene in process and drives it with typed click and key commands. The
 * tests check the loaded configuration, the controller and firmware pickers, the port list, the
 * help windows, the settings, the language, logging and the stacking of windows. Because every
 * test calls StartMain first, the scene, its data sets and the default language are loaded fresh
 * each time. Results are read from static program fields, PlayerPrefs and Configuration, or from
 * the Screen and Logged text the engine produces.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J1, J2, J3, J13, J14, J19, J20: the main scene as the start builds it.
/// </summary>
public class StartTests : MainSceneTest
{
    /// <summary>
    /// Path prefix of the controller window's rows; a zero-based row index in brackets is appended
    /// to it.
    /// </summary>
    const string ControllerRows = "UI Root/Windows/Controller/List/Items/List Row";

    [Fact]
    public void TheStartLoadsTheConfigurationDataAndWindows()
    {
        StartMain();

        // The controller list is loaded in this order, and the row indexes clicked in the other
        // tests depend on it.
        Assert.Equal(new[] { "CM-150", "CAR_CONT", "OpenCM7.0" }, HWProperty.cm_2_0_list.Select(c => c.name));
        Assert.Equal("en", Localization.Instance.currentLanguageCode);
        // Help data is keyed as language, controller and version joined by dots, and entries for
        // both languages are loaded even though English is current.
        Assert.Contains("ko.CM-150.V01", HomeWindow.jsonDict.Keys);
        Assert.Contains("en.OpenCM7.0.V01", HomeWindow.jsonDict.Keys);
        Assert.True(Editor.homeWindow.IsOpened);
        Assert.True(Editor.homeWindow.connectionWindow.IsOpened);
        Assert.True(Editor.homeWindow.controllerWindow.IsOpened);
        Assert.Contains("UI Root/Windows/Home/New/Label  label:\"New\"", Screen);
        // The daily update check ran and stamped its time.
        Assert.False(string.IsNullOrEmpty(Configuration.GetValue("LastUpdateCheckTime")));
        // Any exception during the start would appear in the engine log tagged [Exception].
        Assert.DoesNotContain("[Exception]", Logged);
    }

    [Fact]
    public void AControllerPickIsSavedShownAndRestored()
    {
        StartMain();
        // Clicking row 1 takes effect at once: the platform, the saved preference and the preview
        // texture all change before OK is clicked.
        Type("click " + ControllerRows + "[1]");

        Assert.Equal("CAR_CONT", TSKCommon.platform);
        Assert.Equal("CAR_CONT", PlayerPrefs.GetString("controller_name"));
        Assert.Same(TextureResources.Instance.GetImage("CAR_CONT"), Editor.homeWindow.controllerWindow.preview.mainTexture);
        // Assert.Same alone would pass if both sides were null, so this line checks that the image
        // exists.
        Assert.NotNull(TextureResources.Instance.GetImage("CAR_CONT"));
        Type("click UI Root/Windows/Controller/OK");
        Assert.Equal("2.0", TSKCommon.cm_version);

        // The scene starts again in the same process: its data sets load again.
        Engine.Clear();
        StartMain();
        // After the restart, the picked row must hold the controller chosen before Engine.Clear.
        Assert.Equal("CAR_CONT", Editor.homeWindow.controllerWindow.controllerList.PickedItem.GetData<string>(0));
        Assert.DoesNotContain("[Exception]", Logged);
    }

    [Fact]
    public void Firmware10ListsItsControllersAndIsSaved()
    {
        StartMain();
        // The 1.0 button swaps the list to a single controller and saves the choice under
        // firmware_version.
        Type("click UI Root/Windows/Controller/Firmware 1.0");

        Assert.Equal(new[] { "CM-100A" }, Editor.homeWindow.controllerWindow.controllerList.GetColumns<string>(0));
        Assert.Equal("1.0", PlayerPrefs.GetString("firmware_version"));
        Assert.Equal("1.0", TSKCommon.cm_version);
    }

    [Fact]
    public void CancellingWithNoControllerReopensTheWindow()
    {
        StartMain();
        ControllerWindow controller = Editor.homeWindow.controllerWindow;
        // Clearing the platform stands for having no controller picked, so Cancel must leave the
        // controller window open.
        TSKCommon.platform = string.Empty;

        Type("click UI Root/Windows/Controller/Cancel");

        Assert.True(controller.IsOpened);
    }

    [Fact]
    public void ThePortWindowListsTheDeviceTreesPorts()
    {
        Directory.SetCurrentDirectory(tempDir);
        // An empty file named as the COM7 device path is created in the temp directory, which is
        // made the working directory; SceneTest.Dispose restores the old one.
        File.WriteAllText(Path.Combine(tempDir, @"\\.\COM7"), string.Empty);
        StartMain();

        Type("click UI Root/Windows/Connection/Port");
        PortListWindow ports = Editor.portWindow;

        Assert.True(ports.IsOpened);
        // Windows lie in the order they were opened: the controller window stays over the home page.
        Assert.True(Editor.homeWindow.controllerWindow.transform.localPosition.z < Editor.homeWindow.transform.localPosition.z);
        Assert.Contains("COM7", ports.portList.GetColumns<string>(1));
        // Column 0 holds the port description and column 1 the port name.
        Assert.Contains("USB Serial Port", ports.portList.GetColumns<string>(0));
        int row = System.Array.IndexOf(ports.portList.GetColumns<string>(1), "COM7");
        // The row is picked in code, at the index found in column 1, and then OK confirms it.
        ports.portList.Pick(row, SelectedState.Selected1);
        Type("click UI Root/Windows/Ports/OK");

        Assert.False(ports.IsOpened);
        Assert.Equal("COM7", ConnectionWindow.SelectedPortName);
        // The connection window's Port button then shows the chosen port as its label.
        Assert.Contains("UI Root/Windows/Connection/Port/Label  label:\"COM7\"", Screen);
    }

    [Fact]
    public void HelpShowsTheControllersTextAndPicture()
    {
        StartMain();
        // Row 1 picks a controller that has both a detail picture and block help.
        Type("click " + ControllerRows + "[1]");

        Type("click UI Root/Windows/Home/Help Controller");
        Assert.NotNull(TextureResources.Instance.GetImage("CAR_CONT detail"));
        Assert.Same(TextureResources.Instance.GetImage("CAR_CONT detail"), Editor.homeWindow.helpControllerWindow.preview.mainTexture);
        Type("click UI Root/Windows/Help Controller/OK");

        Type("click UI Root/Windows/Home/Help Blocks");
        // Two extra frames let the help blocks view fill in before the screen is read.
        Step(2);
        Assert.Contains("label:\"Blocks of the CAR_CONT\"", Screen);

        // A controller with no help gives an empty source view.
        TSKCommon.platform = "CM-100A";
        // The help window is closed and the Home tab clicked so that Help Blocks can be pressed
        // again, now with a platform that has no help entry.
        Type("click UI Root/Windows/Help Blocks/OK");
        Type("click UI Root/Windows/Top/Tabs/Home");
        Type("click UI Root/Windows/Home/Help Blocks");
        Step(2);
        Assert.DoesNotContain("label:\"Blocks of", Screen);
    }

    [Fact]
    public void TheHotkeysToggleIsSavedAndHidesTheShortcutLabels()
    {
        StartMain();
        Type("click UI Root/Windows/Home/Settings");

        // The first click turns the hotkeys off, saving the string False and removing the shortcut
        // labels; the second click brings the labels back.
        Type("click UI Root/Windows/Settings/Hotkeys");

        Assert.Equal("False", Configuration.GetValue("hotkeys"));
        Assert.DoesNotContain("label:\"Ctrl+O\"", Screen);
        Type("click UI Root/Windows/Settings/Hotkeys");
        Assert.Contains("label:\"Ctrl+O\"", Screen);
    }

    [Fact]
    public void TheSavedLanguagePicksTheStringsAndData()
    {
        // The language is saved before StartMain so the start reads it and loads Korean strings
        // and help data.
        Configuration.SetValue("Language", "ko");
        StartMain();
        // The platform is set in code so Help Blocks has a controller without clicking a row.
        TSKCommon.platform = "CM-150";

        Assert.Equal("ko", Localization.Instance.currentLanguageCode);
        Assert.Equal("연결되지 않았습니다.", Localization.Instance.Get("R.string.not_connected"));
        Type("click UI Root/Windows/Home/Help Blocks");
        Step(2);
        Assert.Contains("label:\"CM-150 블록\"", Screen);
    }

    [Fact]
    public void ALanguageChangeReloadsTheControllerData()
    {
        StartMain();
        Assert.Equal("CM-150", HWProperty.cm_2_0_list[0].product);

        // ChangeLanguage takes the language's name rather than its code, and it reloads the
        // controller list, so the product text of the first entry changes.
        Localization.Instance.ChangeLanguage("Korean");

        Assert.Equal("CM-150 컨트롤러", HWProperty.cm_2_0_list[0].product);
    }

    [Fact]
    public void LogShowsNoticesAndErrorsWithTheirSound()
    {
        StartMain();

        GUIMainBase.Log(GUIMainBase.LogType.Notice, "first notice");
        GUIMainBase.Log(GUIMainBase.LogType.Error, "an error");
        Step(2);

        UIList3 log = Editor.logger.list;
        // The log list can hold lines from the start, so only its last two messages are compared.
        Assert.Equal(new[] { "first notice", "an error" }, log.GetColumns<string>(2).Skip(log.ItemCount - 2));
        // Column 0 holds the log type and column 2 the message.
        Assert.Equal("Error", log.GetColumns<string>(0).Last());
        // Each type plays its own sound, seen in the engine log: notice for the notice and warning
        // for the error.
        Assert.Contains("[Audio] play notice", Logged);
        Assert.Contains("[Audio] play warning", Logged);
        Assert.Contains("label:\"an error\"", Screen);
    }

    [Fact]
    public void TheProgressConfirmAndMessageWindowsOpenAndClose()
    {
        StartMain();
        bool ok = false;
        // The text and the OK callback are set before Open, and one step draws the window before
        // the screen is read.
        Editor.confirmWindow.textViewer.Text = "Sure?";
        Editor.confirmWindow.onOK = () => ok = true;
        Editor.confirmWindow.Open();
        Step();
        Assert.Contains("UI Root/Windows/Confirm/Text/Text  label:\"Sure?\"", Screen);
        Type("click UI Root/Windows/Confirm/OK");
        Assert.True(ok);
        Assert.False(Editor.confirmWindow.IsOpened);

        // With the list focuser stopped, Return goes to the OK button of the window opened last,
        // then to the one under it, also when the last one had been opened before.
        ItemsRootFocuser.focuserStop = true;
        Editor.messageWindow.Open();
        Editor.confirmWindow.Open();
        Type("key Return");
        Type("key Return");
        ItemsRootFocuser.focuserStop = false;
        Assert.False(Editor.confirmWindow.IsOpened);
        Assert.False(Editor.messageWindow.IsOpened);
        // Once both windows have closed, the controller window opened at start is still open
        // underneath them.
        Assert.True(Editor.homeWindow.controllerWindow.IsOpened);

        // The progress window opens and closes without a frame being stepped.
        Editor.progressWindow.Open();
        Assert.True(Editor.progressWindow.IsOpened);
        Editor.progressWindow.Close();
        Assert.False(Editor.progressWindow.IsOpened);
    }

    [Fact]
    public void TheMainTabSwitchesPagesAndALinkOpensItsURL()
    {
        StartMain();
        Type("click " + ControllerRows + "[0]");
        Type("click UI Root/Windows/Home/Help Blocks");
        Step(2);
        // With a controller picked, Help Blocks switches to the workspace page and closes the home
        // page.
        Assert.True(Editor.workspaceWindow.IsOpened);
        Assert.False(Editor.homeWindow.IsOpened);

        // The link is found in the screen description by its label; cutting the line at /Text
        // label leaves the path of the object to click.
        string link = Screen.Split('\n').First(l => l.Contains("label:\"Read the manual\""));
        Type("click " + link.Substring(0, link.IndexOf("/Text  label")));
        // Application.openedURLs records each URL the program asked to open.
        Assert.Contains("http://manual.vendor.example/CM-150", Application.openedURLs);

        Type("click UI Root/Windows/Top/Tabs/Home");
        Assert.True(Editor.homeWindow.IsOpened);
        Assert.False(Editor.workspaceWindow.IsOpened);
    }
}
