/*
 * Drives the task editor's main screen. On awake it caps the frame rate, initializes HWProperty
 * and publishes the workspace's task source as the static Source, then registers window events and
 * a dialog thread whose key names are later passed to _OpenWinform. Task files are loaded from
 * disk or from a TextAsset into TSKCommon's source tree, after which the workspace window rebuilds
 * and the top window's title is updated. The remaining buttons find an external editor through a
 * Windows uninstall registry entry, write a template or example file and launch that editor on it,
 * or open a help folder in Explorer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using UnityEngine;
using static WinformThread;

public class TaskEditor : GUIMainBase
{
    //--------------------------------------------------------------------------
    #region Properties
    public UITabButtonGroup mainTab;

    public HomeWindow homeWindow;
    public TopFrameWindow topWindow;
    public PortListWindow portWindow;
    public ExampleListWindow exampleWindow;
    public Camera printCamera;

    public WorkspaceWindow workspaceWindow;
    #endregion

    //--------------------------------------------------------------------------
    #region Static Accessibility

    public static UITaskSource Source { get; private set; }
    #endregion

    //--------------------------------------------------------------------------
    #region Unity Methods

    protected override void OnAwakeData()
    {
        Application.targetFrameRate = 60;
        base.OnAwakeData();

        HWProperty.initialize();

        //--------------------------------------
        Source = workspaceWindow.source;

        Source.Initialize();

        printImages = new List<Texture2D>();
        imageStream = new List<byte[]>();

    }

    protected override IEnumerator OnLoadUIAsync()
    {
        // The update check is skipped on mobile; the coroutine yields nothing and ends as soon as
        // it starts.
        if (!PlatformPluginsManager.IsMobile)
        {
            AutoCheckForUpdates();
        }
        yield break;
    }

    protected override void OnAwakeEvent()
    {
        // Each window is optional, and an unassigned one is skipped. exampleWindow only registers
        // events here; OnLoadUI never calls its OnLoadData.
        if (homeWindow != null)
            homeWindow.OnRegisterEvent();
        if (topWindow != null)
            topWindow.OnRegisterEvent();
        if (portWindow != null)
            portWindow.OnRegisterEvent();
        if (exampleWindow != null)
            exampleWindow.OnRegisterEvent();

        // These key strings are the ones later passed to _OpenWinform: "Open" in OnClickOpen,
        // "OpenScratch" in OnClickOpen(string) and "Save" in both save-as handlers. All of them
        // use the sb2 extension.
        _InitializeDialogThread(new[]
        {
            new KeyExtensionPair()
            {
                openKey = "Open",
                openScratchKey = "OpenScratch",
                saveKey = "Save",
                extensions = new[] { "sb2" }
            }
        });
    }

    protected override void OnLoadUI()
    {
        // The help view loads a task of its own first, which clears the file path.
        string directPath = _fileFullPath;
        if (homeWindow != null)
            homeWindow.OnLoadData();
        if (topWindow != null)
            topWindow.OnLoadData();
        if (portWindow != null)
            portWindow.OnLoadData();

        // The captured path is reopened only when _directlyLoading is set, and only after the
        // windows have loaded their own data.
        if (_directlyLoading)
            OpenTSK(directPath);
    }



    protected override void OnQuitUI()
    {
        base.OnQuitUI();
        UnityEngine.Debug.Log("SerialPortCTRL.ClosePort();");
        SerialPortCTRL.ClosePort();

    }
    #endregion

    //--------------------------------------------------------------------------
    #region Private Methods
    private void _InitializeData()
    {
        // Clears the platform and format version held by TSKCommon along with the three file-path
        // fields, so the next load or new file starts with no file.
        TSKCommon.platform = string.Empty;
        TSKCommon.cm_version = "2.0";

        _fileName = string.Empty;
        _fileDirectory = string.Empty;
        _fileFullPath = string.Empty;
    }

    #endregion

    //--------------------------------------------------------------------------
    #region Button-Callbacks
    public void OnClickHomeTab()
    {
        // Tab 0 is the home view; OnClickNewFile switches to tab 1.
        mainTab.Tab(0);
    }

    public void OnClickNewFile()
    {
        // The fields and the shared tree and list are cleared before the workspace reloads, so the
        // workspace rebuilds from empty source. Because _fileName is now empty, _UpdateFileName
        // leaves the title blank.
        _InitializeData();
        TSKCommon.srcTree.clear();
        TSKCommon.srcList.Clear();
        workspaceWindow.LoadTaskSource();

        mainTab.Tab(1);
        _UpdateFileName(string.Empty);
    }

    public void OnClickOpen()
    {
        // The dim overlay stays open until the dialog callback runs. That callback loads whatever
        // _fileFullPath holds at that moment.
        dimWindow.Open();

        _OpenWinform("Open", () =>
        {
            _LoadProcess(_fileFullPath);
            dimWindow.Close();
        }, null
            );
    }

    private static bool isScratchRunning()
    {
        // Reading ProcessName can throw for a process that has exited or denies access. Each
        // process is therefore checked in its own try and skipped on failure, and the scan stops
        // at the first exact name match.
        bool ret = false;

        Process[] processes = Process.GetProcesses();
        for (int i = 0; i < processes.Length; i++)
        {
            try
            {
                if ("Scratch 2".Equals(processes[i].ProcessName))
                {
                    ret = true;
                    break;
                }
            }
            catch (Exception)
            {
            }
        }
        return ret;
    }

    public void OnClickNewScratch()
    {
        try
        {
            _fileName = "noname";

            bool result = false;

            if (result)
            {
                Log(LogType.Notice, Localization.Instance.Get("R.string.close_current_scratch2offline_application"));
            }
            else
            {
                // The external editor's executable path comes from the DisplayIcon value of its
                // uninstall entry. If the key is absent, OpenSubKey returns null and GetValue
                // throws; the catch below then shows the same install notice and download page as
                // for a missing value.
                string registry_key = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\edu.media.mit.Scratch2Editor";
                RegistryKey key = Registry.LocalMachine.OpenSubKey(registry_key);
                object DisplayIconValue = key.GetValue("DisplayIcon");
                key.Close();

                if (DisplayIconValue == null)
                {
                    Log(LogType.Notice, Localization.Instance.Get("R.string.install_scratch2offline_application"));
                    Application.OpenURL("https://scratch.mit.edu/scratch2download/");
                }
                else
                {
                    Log(LogType.Notice, Localization.Instance.Get("R.string.input_new_scratch_name"));
                    // The DisplayIcon string becomes the program that is launched once the user
                    // picks where to save.
                    OnClickSaveAs(DisplayIconValue.ToString());
                }
            }
        }
        catch (Exception)
        {
            Log(LogType.Notice, Localization.Instance.Get("R.string.install_scratch2offline_application"));
            Application.OpenURL("https://scratch.mit.edu/scratch2download/");
        }
    }

    public void OnClickExampleScratch(string exampleName, TextAsset asset)
    {
        try
        {
            // This follows the same flow as OnClickNewScratch, except that the given example asset
            // is written instead of the built-in template, and the example name becomes _fileName.
            _fileName = exampleName;

            bool result = false;

            if (result)
            {
                Log(LogType.Notice, Localization.Instance.Get("R.string.close_current_scratch2offline_application"));
            }
            else
            {
                string registry_key = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\edu.media.mit.Scratch2Editor";
                RegistryKey key = Registry.LocalMachine.OpenSubKey(registry_key);
                object DisplayIconValue = key.GetValue("DisplayIcon");
                key.Close();

                if (DisplayIconValue == null)
                {
                    Log(LogType.Notice, Localization.Instance.Get("R.string.install_scratch2offline_application"));
                    Application.OpenURL("https://scratch.mit.edu/scratch2download/");
                }
                else
                {
                    Log(LogType.Notice, Localization.Instance.Get("R.string.input_new_scratch_name"));
                    OnClickExampleSaveAs(DisplayIconValue.ToString(), asset);
                }
            }
        }
        catch (Exception)
        {
            Log(LogType.Notice, Localization.Instance.Get("R.string.install_scratch2offline_application"));
            Application.OpenURL("https://scratch.mit.edu/scratch2download/");
        }
    }

    public void OnClickOpenScratch()
    {
    }

    public void OnClickViewHelp()
    {
        runFileBrowser();
    }

    public void OnClickSaveAs(string displayIcon)
    {
        dimWindow.Open();

        // On completion the template is written to the chosen path and the program at displayIcon
        // is launched on it. The overlay closes only after that call returns.
        _OpenWinform("Save", () =>
            {
                _NewScratchProcess(_fileFullPath, displayIcon);
                dimWindow.Close();
            }, null
            );
    }

    public void OnClickExampleSaveAs(string displayIcon, TextAsset asset)
    {
        dimWindow.Open();

        _OpenWinform("Save", () =>
        {
            _ExampleScratchProcess(_fileFullPath, displayIcon, asset);
            dimWindow.Close();
        }, null
            );
    }

    public void OnClickOpen(string displayIcon)
    {
        // Builds DataPath/R+Scratch/Resources/BuiltInExample/<language>/<platform>, using "en"
        // when no language code is set. For example, language "de" and platform "p" give
        // .../BuiltInExample/de/p.
        string filePath = string.Format("{0}/{1}/{2}",
               "R+Scratch/Resources/BuiltInExample",
               SingletonBase<Localization>.Instance.currentLanguageCode == string.Empty ? "en" : SingletonBase<Localization>.Instance.currentLanguageCode,
               TSKCommon.platform);

        _openScratchPath = Path.Combine(SybeVelPath.DataPath, filePath);
        // Every forward slash, including those from the format string, becomes a backslash, so the
        // whole path uses the Windows separator.
        _openScratchPath = _openScratchPath.Replace("/", "\\");

        _OpenWinform("OpenScratch", () =>
        {
            // doCopy is false, so nothing is copied; the editor is launched with the example
            // folder path itself as its argument.
            copyFileAndRunScratch(_openScratchPath, displayIcon, false, _openScratchPath);
            dimWindow.Close();
        }, null
            );
    }
    #endregion

    //--------------------------------------------------------------------------
    #region Open File
    public void OpenTSK(TextAsset asset)
    {
        // The file fields are reset first, so a TextAsset load leaves them empty and the title
        // shows the asset name.
        _InitializeData();
        _LoadProcess(asset);
    }

    public void OpenTSK(string filePath)
    {
        _InitializeData();
        // _LoadProcess sets the title to the full path before the name fields are filled. These
        // three fields are assigned even when the file does not exist, because in that case
        // _LoadProcess simply returns without loading.
        _LoadProcess(filePath);
        _fileName = Path.GetFileNameWithoutExtension(filePath);
        _fileDirectory = Path.GetDirectoryName(filePath);
        _fileFullPath = Path.GetFullPath(filePath);
    }

    private void _LoadProcess(string filePath)
    {
        // When the file is missing the method returns quietly: nothing is loaded, the title is
        // unchanged and no recent-file entry is added.
        if (!File.Exists(filePath))
            return;

        UnityEngine.Debug.Log("Open Task File :" + filePath);
        // FileMode.Open only opens a file that already exists; its content is read as UTF-8.
        FileStream stream = new FileStream(filePath, FileMode.Open);
        StreamReader sReader = new StreamReader(stream, System.Text.UTF8Encoding.UTF8);


        try
        {
            _LoadSource(sReader);
        }
        finally
        {
            // The reader is closed after the stream it wraps; both are released even when
            // _LoadSource throws.
            stream.Close(); sReader.Close();
        }

        _UpdateFileName(filePath);
        // Only a load that finished without throwing reaches this line, so a file that failed to
        // parse is not added to the recent list.
        homeWindow.recentProjectWindow.ApplyRecentFile(filePath);
    }

    private void _LoadProcess(TextAsset asset)
    {
        // A null asset still triggers a rebuild: a null reader goes to TSKCommon.makeSrcTree and
        // the title is cleared.
        if (asset == null)
        {
            _LoadSource(null);
            _UpdateFileName(string.Empty);
        }
        else
        {
            StringReader sReader = new StringReader(asset.text);
            _LoadSource(sReader);

            sReader.Close();

            _UpdateFileName(asset.name);

        }
    }

    private void _LoadSource(TextReader tReader)
    {
        // The shared tree is built first so that the workspace reload that follows sees the new
        // source.
        TSKCommon.makeSrcTree(tReader);

        workspaceWindow.LoadTaskSource();
    }
    #endregion

    //--------------------------------------------------------------------------
    #region Save File

    private void _NewScratchProcess(string filePath, string displayIcon)
    {
        try
        {
            // Picks the template resource NewScratch/<language>/<platform>, using "en" when no
            // language code is set. Resources.Load returns null when no such resource exists, and
            // writing its bytes then fails into the catch below.
            string fileName = string.Format("{0}/{1}/{2}",
                    "NewScratch", 
                    SingletonBase<Localization>.Instance.currentLanguageCode == string.Empty ? "en" : SingletonBase<Localization>.Instance.currentLanguageCode,
                    TSKCommon.platform);

            TextAsset asset = Resources.Load<TextAsset>(fileName);

            // When the target already exists, the write is deferred to the confirm window's OK
            // callback, which runs later and outside this try block. Cancel does nothing.
            if (File.Exists(filePath))
            {
                confirmWindow.textViewer.Text = Localization.Instance.Get("R.string.file_exists_overwrite");
                confirmWindow.onCancel = null;
                confirmWindow.onOK = () =>
                {
                    copyExampleAndRunScratch(asset, displayIcon, true, filePath);
                };
                confirmWindow.Open();
            }
            else
            {
                copyExampleAndRunScratch(asset, displayIcon, true, filePath);
            }
            
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            Log(LogType.Error, Localization.Instance.Get("R.string.failed_to_save_file"));
        }
    }

    private void _ExampleScratchProcess(string filePath, string displayIcon, TextAsset asset)
    {
        try
        {
            if (File.Exists(filePath))
            {
                confirmWindow.textViewer.Text = Localization.Instance.Get("R.string.file_exists_overwrite");
                confirmWindow.onCancel = null;
                confirmWindow.onOK = () =>
                {
                    copyExampleAndRunScratch(asset, displayIcon, true, filePath);
                };
                confirmWindow.Open();
            }
            else
            {
                copyExampleAndRunScratch(asset, displayIcon, true, filePath);
            }

        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            Log(LogType.Error, Localization.Instance.Get("R.string.failed_to_save_file"));
        }
    }

    private void copyFileAndRunScratch(string file, string displayIcon, bool doCopy, string fileFullPath)
    {
        // With overwrite set to true, File.Copy replaces an existing target.
        if (doCopy)
            File.Copy(file, fileFullPath, true);
        
        Process process = new Process();
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.WindowStyle = ProcessWindowStyle.Normal;
        startInfo.CreateNoWindow = true;
        startInfo.UseShellExecute = true;
        // The file path is quoted so a path containing spaces reaches the editor as one token.
        startInfo.FileName = displayIcon;
        startInfo.Arguments = "\"" + fileFullPath + "\"";

        process.StartInfo = startInfo;
        process.EnableRaisingEvents = true;
        // The Process object is disposed right after starting, which releases this side's handle;
        // the launched program keeps running.
        process.Start();
        process.Dispose();
    }

    private void copyExampleAndRunScratch(TextAsset asset, string displayIcon, bool doCopy, string fileFullPath)
    {
        if (doCopy)
            File.WriteAllBytes(fileFullPath, asset.bytes);

        Process process = new Process();
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.WindowStyle = ProcessWindowStyle.Normal;
        startInfo.CreateNoWindow = true;
        startInfo.UseShellExecute = true;
        startInfo.FileName = displayIcon;
        startInfo.Arguments = "\"" + fileFullPath + "\"";

        process.StartInfo = startInfo;
        process.EnableRaisingEvents = true;
        process.Start();
        process.Dispose();
    }

    private void runFileBrowser()
    {
        // Example: DataPath + "/R+Scratch/Resources/Help/en" when no language code is set.
        string filePath = string.Format("{0}/{1}",
                "R+Scratch/Resources/Help",
                SingletonBase<Localization>.Instance.currentLanguageCode == string.Empty ? "en" : SingletonBase<Localization>.Instance.currentLanguageCode);

        filePath = Path.Combine(SybeVelPath.DataPath, filePath);

        // explorer.exe receives the folder as its argument and opens it in a window.
        System.Diagnostics.Process.Start("explorer.exe", filePath);

    }

    #endregion

    //--------------------------------------------------------------------------
    #region File Message
    private void _UpdateFileName(string name = "")
    {
        // An empty name combined with a known _fileName gives the base name plus
        // _selectedExtension; for example, "robot" and "sb2" give "robot.sb2". Any other name is
        // used as given, so a loaded file shows its full path.
        string fileName = string.Empty;

        if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(_fileName))
        {
            fileName = string.Format("{0}.{1}", _fileName, _selectedExtension);
        }
        else
        {
            fileName = name;
        }

        // A null result reaches the top window as an empty string.
        if (!string.IsNullOrEmpty(fileName))
        {
            topWindow.SetFileName(fileName);
        }
        else
        {
            topWindow.SetFileName(string.Empty);
        }
        // Every title update records the current full path as the previous one.
        _prevFileFullPath = _fileFullPath;
    }
    #endregion
}
