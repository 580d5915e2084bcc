using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// J9, J10, J11, J12: editor projects, examples, task files and recent files, through the real
/// file dialogs.
/// </summary>
public class FilesTests : MainSceneTest
{
    string EditorLog { get { return Path.Combine(tempDir, "editor.log"); } }

    void StartWithController(string platform)
    {
        StartMain();
        PickController(platform);
    }

    bool EditorStartedOn(string path)
    {
        return File.Exists(EditorLog) && File.ReadAllText(EditorLog).Contains(path);
    }

    [Fact]
    public void ANewProjectIsWrittenFromTheTemplateAndOpensTheEditor()
    {
        Dialogs.InstallEditor(EditorLog);
        StartWithController("CM-150");
        string project = Path.Combine(tempDir, "robot.sb2");

        Process answer = Dialogs.Answer("Save", project);
        Type("click UI Root/Windows/Home/New Editor Project");

        Assert.True(StepUntil(() => EditorStartedOn(project), 30));
        answer.WaitForExit(60000);
        Assert.StartsWith("new project for CM-150 (en)", File.ReadAllText(project));
        Assert.Contains("Enter a name for the new project.", LoggerText);

        // Saving over it asks first.
        File.WriteAllText(project, "mine");
        answer = Dialogs.Answer("Save", project);
        Type("click UI Root/Windows/Home/New Editor Project");
        Assert.True(StepUntil(() => Editor.confirmWindow.IsOpened, 30));
        Assert.Equal("The file exists already. Overwrite it?", Editor.confirmWindow.textViewer.Text);
        // The existing file must keep its contents until OK is clicked in the confirm window, and
        // is then replaced from the template.
        Assert.Equal("mine", File.ReadAllText(project));
        Type("click UI Root/Windows/Confirm/OK");
        Assert.StartsWith("new project for CM-150", File.ReadAllText(project));
    }

    [Fact]
    public void WithNoEditorTheInstallNoticeShows()
    {
        // Removing the registry key leaves the program no editor to find.
        Dialogs.UninstallEditor();
        StartWithController("CM-150");

        Type("click UI Root/Windows/Home/New Editor Project");

        Assert.Contains("Install the block editor first.", LoggerText);
        Assert.Contains("https://scratch.mit.edu/scratch2download/", Application.openedURLs);
    }

    [Fact]
    public void AnExampleIsSavedAndOpensTheEditor()
    {
        Dialogs.InstallEditor(EditorLog);
        StartWithController("CAR_CONT");
        Type("click UI Root/Windows/Home/Controller");
        Type("click UI Root/Windows/Controller/Examples");
        Step(2);
        Assert.Equal(new[] { "1_Drive", "2_LED" }, Editor.exampleWindow.exampleList.GetColumns<string>((int)ExampleItemEnum.Name));
        string project = Path.Combine(tempDir, "led.sb2");

        Process answer = Dialogs.Answer("Save", project);
        // Row 1 is the second row, 2_LED, as the saved text shows.
        Type("dblclick UI Root/Windows/Examples/List/Items/List Row[1]");

        Assert.True(StepUntil(() => EditorStartedOn(project), 30));
        answer.WaitForExit(60000);
        Assert.Equal("example 2_LED for CAR_CONT (en): placeholder project\n", File.ReadAllText(project));
        Assert.False(Editor.exampleWindow.IsOpened);
    }

    [Fact]
    public void OpenLoadsATaskFileAndNewEmptiesTheView()
    {
        StartMain();
        string task = Path.Combine(tempDir, "drive.tsk");
        // Each line in o^txt::text form is expected to show as a label with that text on the
        // Workspace tab.
        File.WriteAllText(task, "o^txt::Drive forward\no^txt::Turn left\n");

        Process answer = Dialogs.Answer("Open", task);
        Type("click UI Root/Windows/Top/Open");

        Assert.True(StepUntil(() => Editor.topWindow.GetFileName() == task, 30));
        answer.WaitForExit(60000);
        Type("click UI Root/Windows/Top/Tabs/Workspace");
        Assert.Contains("label:\"Turn left\"", Screen);
        Assert.Equal(task, Editor.topWindow.GetFileName());
        Assert.Equal(task, Configuration.GetValue("Recent File 0"));

        Type("click UI Root/Windows/Top/Tabs/Home");
        Type("click UI Root/Windows/Home/New");
        Step(2);
        Assert.DoesNotContain("label:\"Turn left\"", Screen);
        Assert.True(Editor.workspaceWindow.IsOpened);
    }

    [Fact]
    public void ATaskFileGivenOnTheCommandLineIsOpenedAtTheStart()
    {
        string task = Path.Combine(tempDir, "start.tsk");
        File.WriteAllText(task, "o^txt::Opened at the start\n");

        // A separate run of the program with the task path quoted on its command line; the screen
        // command makes it print the screen so WaitFor can find the labels.
        using (ProgramRun program = new ProgramRun(tempDir, Path.Combine(tempDir, "run-prefs.txt"), "\"" + task + "\""))
        {
            Assert.True(program.WaitFor("DIRECT LOAD"));
            program.Type("click UI Root/Windows/Top/Tabs/Workspace");
            program.Type("screen");
            Assert.True(program.WaitFor("label:\"Opened at the start\""));
            Assert.True(program.WaitFor("UI Root/Windows/Top/Open/Label  label:\"" + task + "\""));
        }
    }

    [Fact]
    public void RecentFilesListTheExistingOnesAndOpenThePickedOne()
    {
        string task = Path.Combine(tempDir, "recent.tsk");
        File.WriteAllText(task, "o^txt::From the recent list\n");
        // Recent File 0 names a file that was never written, so the list is expected to hold only
        // the existing one.
        Configuration.SetValue("Recent File 0", Path.Combine(tempDir, "gone.tsk"));
        Configuration.SetValue("Recent File 1", task);
        StartMain();

        Type("click UI Root/Windows/Home/Recent");
        RecentFilesList list = new RecentFilesList();
        Assert.Equal(new[] { task }, list.Paths);
        Type("click UI Root/Windows/Recent Files/OK");
        Type("click UI Root/Windows/Top/Tabs/Workspace");

        Assert.Contains("label:\"From the recent list\"", Screen);

        // Engine.Clear drops the first scene before a second start with both recent entries
        // emptied; OK with nothing to pick then gives the notice.
        Engine.Clear();
        Configuration.SetValue("Recent File 0", string.Empty);
        Configuration.SetValue("Recent File 1", string.Empty);
        StartMain();
        Type("click UI Root/Windows/Home/Recent");
        Type("click UI Root/Windows/Recent Files/OK");
        Assert.Contains("Select one recent file", LoggerText);
    }

    class RecentFilesList
    {
        public string[] Paths
        {
            get
            {
                UIList3 list = Find<UIList3>("UI Root/Windows/Recent Files/List");
                return list.GetColumns<string>(0);
            }
        }
    }

    public override void Dispose()
    {
        Dialogs.UninstallEditor();
        base.Dispose();
    }
}
