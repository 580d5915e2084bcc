/*
 * Keeps a most-recent-first list of project paths in Configuration slots named "Recent File 0"
 * upward, up to _maxRecentCount slots. Loading skips empty and duplicate slots, then drops paths
 * whose files no longer exist. The _recentChanged flag decides whether the list rows need
 * rebuilding. ApplyRecentFile moves a path to the front, trims the list, rebuilds the rows if the
 * window is open and rewrites every slot. Confirm or a double-click opens the picked path through
 * GUIMain.OpenTSK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public class RecentProjectWindow : SubWindowBase
{
    [SerializeField]private UIList3 recentFileList;
    [SerializeField]private UICommonButton confirmButton;

    private List<string> _recentFiles;
    private bool _recentChanged;

    [SerializeField] private int _maxRecentCount = 10;
    
    public override void OnRegisterEvent()
    {
        confirmButton.onClick = OnClickOpenRecentFile;
        recentFileList.onDoublePick += (item) => { OnClickOpenRecentFile(); };
    }

    public override void OnLoadData()
    {
        LoadRecentData();
        CheckRecentFileExist();
        LoadRecentFileList();
    }

    public override void Open()
    {
        base.Open();

        if (_recentChanged && Application.isPlaying)
        {
            LoadRecentFileList();
        }
        // Picks the first row on every open, so the most recent file is preselected.
        recentFileList.Pick(0, SelectedState.Selected1, true);
    }

    private void LoadRecentData()
    {
        _recentFiles = new List<string>();
        for (int index = 0; index < _maxRecentCount; index++)
        {
            string key = string.Format("Recent File {0}", index);
            string recent = Configuration.GetValue(key);
            if (string.IsNullOrEmpty(recent))
                continue;
            // A path stored in two slots is kept once, at its earlier position.
            if (_recentFiles.Contains(recent))
                continue;
            _recentFiles.Add(recent);
        }
        _recentChanged = true;
    }

    private void CheckRecentFileExist()
    {
        // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
        for (int index = _recentFiles.Count-1; index >= 0; index--)
        {
            var file = _recentFiles[index];
            if (File.Exists(file))
                continue;
            _recentFiles.RemoveAt(index);
        }
    }

    private void LoadRecentFileList()
    {
        // Rebuilds only after a change, so repeated opens reuse the existing rows.
        if (!_recentChanged || recentFileList == null)
            return;
        recentFileList.Clear();

        for (int index = 0; index < _recentFiles.Count; index++)
        {
            DataListItem item = new DataListItem(1);
            item.attributes[0] = _recentFiles[index];
            recentFileList.AddItem();
            recentFileList.Bind(index, item);
        }
        recentFileList.UpdateItems();
        _recentChanged = false;
    }


    public void ApplyRecentFile(string path)
    {
        if (string.IsNullOrEmpty(path))
            return;

        // Only an existing file is moved to the front; a missing path still leads to the trim and
        // the save.
        if(File.Exists(path))
        {
            path = path.Replace("\\", "/");
            _recentFiles.Remove(path);
            _recentFiles.Insert(0, path);
        }

        if (_maxRecentCount < _recentFiles.Count)
        {
            // For example, with a maximum of 10 and 11 entries, one entry is removed starting at
            // index 10.
            _recentFiles.RemoveRange(_maxRecentCount, _recentFiles.Count - _maxRecentCount);
        }

        _recentChanged = true;
        if(IsOpened)LoadRecentFileList();
        SaveRecentData();
    }

    private void SaveRecentData()
    {
        for (int index = 0; index < _maxRecentCount; index++)
        {
            string key = string.Format("Recent File {0}", index);
            // Slots past the list length are written empty, so dropped entries do not return on
            // the next load.
            string path = index < _recentFiles.Count ? _recentFiles[index] : string.Empty;
            Configuration.SetValue(key, path);
        }
    }

    private void OnClickOpenRecentFile()
    {
        if (recentFileList.PickedItems.Count != 1)
        {
            string error = "Select one recent file";
            GUIMainBase.Log(GUIMainBase.LogType.Error, error);
            return;
        }

        string selectedFile = recentFileList.PickedItem.GetData<string>(0);
        GUIMain.OpenTSK(selectedFile);
    }
}
