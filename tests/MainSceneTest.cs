using UnityEngine;

/// <summary>
/// Base of the tests that run the main scene as the start builds it.
/// </summary>
public abstract class MainSceneTest : SceneTest
{
    protected static TaskEditor Editor { get { return (TaskEditor)GUIMainBase.Instance; } }

    protected static void StartMain()
    {
        Engine.LoadScene(Scenes.BuildMain, () => Engine.EditModeUpdate(Scenes.EditModeParts));
        // The loading window closes after 0.1 s; keys are ignored until then.
        Step(10);
    }

    /// <summary>Picks the controller in the controller window and confirms it.</summary>
    protected static void PickController(string platform)
    {
        int row = System.Array.IndexOf(Editor.homeWindow.controllerWindow.controllerList.GetColumns<string>(0), platform);
        Type("click UI Root/Windows/Controller/List/Items/List Row[" + row + "]");
        Type("click UI Root/Windows/Controller/OK");
    }

    protected static T Find<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.GetComponent<T>();
    }

    protected static string Screen { get { return UnityEngine.Screen.Describe(); } }

    /// <summary>The messages in the program's logger, oldest first.</summary>
    protected static string LoggerText { get { return string.Join("\n", Editor.logger.list.GetColumns<string>(2)); } }
}
