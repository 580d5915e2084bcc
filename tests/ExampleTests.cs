/*
 * Loads each example scene through Start, which runs its builder and then five frames, and checks
 * the visible result through the objects the scene made and through Screen.Describe. The dialog
 * test starts Dialogs.Answer before loading, so the typing script is already waiting for the Open
 * window when the scene shows it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J21 to J24: the example programs, each a scene of its own.
/// </summary>
public class ExampleTests : SceneTest
{
    static void Start(System.Action build)
    {
        Program.Load(build);
        Step(5);
    }

    [Fact]
    public void GUIExampleListsAHundredRowsAndShowsThePickedOne()
    {
        Start(Scenes.BuildGUIExample);
        GUIExample example = Object.FindObjectOfType<GUIExample>();

        Assert.Equal(100, example.list1.ItemCount);
        Assert.Equal(Enumerable.Range(1, 100).ToArray(), example.list1.GetColumns<int>(0));
        string row = Screen.Describe().Split('\n').First(l => l.EndsWith("label:\"3\""));
        // The row path is cut just before /Column 0, so the click goes to the row holding the
        // label 3 rather than to its cell.
        Type("click " + row.Substring(0, row.IndexOf("/Column 0")));

        Assert.Equal("3  :  테스트", example.textViewer1.Text);
        Assert.Contains("UI Root/Windows/Page/Viewer/Text  label:\"3  :  테스트\"", Screen.Describe());
    }

    [Fact]
    public void GUIExample20131112OpensTheDialogAndLogsTheChoice()
    {
        string file = Path.Combine(tempDir, "notes.txt");
        File.WriteAllText(file, "notes");
        System.Diagnostics.Process answer = Dialogs.Answer("Open", file);

        Start(Scenes.BuildGUIExample20131112);

        Assert.True(StepUntil(() => Logged.Contains("DIALOG TEST"), 30));
        answer.WaitForExit(60000);
        Assert.Contains("DIALOG TEST - notes : " + tempDir + " : " + file, Logged);
    }

    [Fact]
    public void GraphSamplePlotsItsSamplesAndShiftsInNewValues()
    {
        Start(Scenes.BuildGraphSample);
        Graph graph = Object.FindObjectOfType<GraphSample>().graphs[0];
        Assert.Equal(100, graph.Data.Count);

        // One frame runs first so there are points to compare; the two frames after it must move
        // the first point right and put a new value at the end of the data.
        Step();
        float firstX = graph.Points[0].x;
        float lastValue = graph.Data[graph.Data.Count - 1];
        Step(2);

        Assert.Equal(100, graph.Points.Count);
        Assert.True(graph.Points[0].x > firstX);
        Assert.Equal(graph.xStep, graph.Points[1].x - graph.Points[0].x);
        Assert.Equal(graph.Data[graph.Data.Count - 1] * graph.yStep, graph.Points[graph.Points.Count - 1].y);
        Assert.NotEqual(lastValue, graph.Data[graph.Data.Count - 1]);
        Assert.Contains(string.Format("UI Root/GraphSample/Graph 0  line:100 points ({0:F1}, ", graph.Points[0].x), Screen.Describe());
    }

    [Fact]
    public void UIList3ExampleFillsItsListsOverSeveralFramesAndLogs()
    {
        Start(Scenes.BuildUIList3Example);
        UIList3Example example = Object.FindObjectOfType<UIList3Example>();

        // Filling spans several frames, so the test waits for every list to reach 50 items rather
        // than stepping a fixed count.
        Assert.True(StepUntil(() => example.lists.All(l => l.ItemCount == 50)));
        Step(2);

        Assert.Equal(Enumerable.Range(0, 50).ToArray(), example.lists[2].GetColumns<int>(0));
        UIList3 log = GUIMainBase.Instance.logger.list;
        Assert.Equal(3, log.GetColumns<string>(2).Count(m => m.StartsWith("다음 리스트의 아이템 로드를 완료하였습니다.")));
    }
}
