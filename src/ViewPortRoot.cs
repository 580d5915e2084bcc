/*
 * Collects the UI3DViewPort children of this singleton, sorts them by name and wires each one's
 * window. Opening a window closes the others, resizes its cameras and records it as opened, while
 * closing it removes it from that record. Refresh runs on Awake and again whenever refreshNow is
 * set, then opens the viewport at mainViewPortIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ViewPortRoot : SingletonBase<ViewPortRoot>
{
    public bool refreshNow;
    /// <summary>
    /// Indexes the name-sorted list, so children "B" and "A" make index 0 refer to "A"; an
    /// out-of-range index opens nothing.
    /// </summary>
    public int mainViewPortIndex;
    
    public List<UI3DViewPort> _viewPorts;
    List<UI3DViewPort> _openedViewPort = new List<UI3DViewPort>();


    protected override void OnAwake()
    {
        base.OnAwake();
        Refresh();
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (refreshNow)
        {
            refreshNow = false;
            Refresh();
        }
    }

    void LateUpdate()
    {
    }

    public void CloseAllBut(UI3DViewPort viewPort)
    {
        foreach (UI3DViewPort target in _viewPorts)
        {
            if (viewPort == target) continue;
            if (target.window.IsOpened)
            {
                target.window.Close();
            }
        }
    }

    public void Refresh()
    {
        _viewPorts = new List<UI3DViewPort>();

        for (int i = 0; i < this.transform.childCount; i++)
        {
            var viewPort = this.transform.GetChild(i).GetComponent<UI3DViewPort>();
            if (viewPort != null)
            {
                _viewPorts.Add(viewPort);
                viewPort.viewPortRoot = this;
            }
        }

        _viewPorts.Sort((UI3DViewPort vp1, UI3DViewPort vp2) => { return vp1.name.CompareTo(vp2.name); });

        for (int i = 0; i < _viewPorts.Count; i++)
        {
            // Declared inside the loop, so each handler captures its own viewport rather than the
            // last one.
            var onOpenViewPort = _viewPorts[i];

            // Clearing before adding keeps repeated refreshes from stacking handlers, but it also
            // drops any handler assigned elsewhere.
            onOpenViewPort.window.onOpen = null;
            onOpenViewPort.window.onOpen += () =>
            {
                CloseAllBut(onOpenViewPort);

                onOpenViewPort.Reset();
                if (!_openedViewPort.Contains(onOpenViewPort))
                {
                    _openedViewPort.Add(onOpenViewPort);
                }
            };

            onOpenViewPort.window.onClose = null;
            onOpenViewPort.window.onClose += () =>
            {
                if (_openedViewPort.Contains(onOpenViewPort))
                {
                    _openedViewPort.Remove(onOpenViewPort);
                }
            };
        }
        OpenMain3D();
    }

    public UI3DViewPort OpenedViewPort
    {
        get 
        {
            // Returns the earliest-added viewport still recorded as open, or null when none is.
            if (_openedViewPort.Count > 0) return _openedViewPort[0];
            return null;
        }
    }

    public void OpenMain3D()
    {
        if (mainViewPortIndex < 0 || mainViewPortIndex >= _viewPorts.Count) return;
        _viewPorts[mainViewPortIndex].window.Open();
    }
}
