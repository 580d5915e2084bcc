/*
 * Runs queued UI actions on a dedicated background thread that polls every Task in taskList every
 * 50 ms. A caller marks a Task with OpenDialog, and the polling loop later calls its onOpenDialog
 * once and clears the request. Kill stops the loop, aborts the thread on non-mobile platforms, and
 * then ends the whole process.
 */
using UnityEngine;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public class WinformThread
{
    public Dictionary<string, Task> taskList = new Dictionary<string, Task>();

    /// <summary>
    /// Loop flag: set before the worker starts and cleared by Kill.
    /// </summary>
    private bool _isPlayingOpenThread;
    private Thread _dialogThread;

    public WinformThread()
    {

    }

    public void StartDialogThread()
    {
        ThreadStart work = delegate ()
        {
            Debug.Log(Clipboard.GetText());
            Debug.Log(taskList.Count);
            try
            {
                // Loop ends once Kill clears the flag; an exception from a task is logged and the
                // loop goes on.
                while (_isPlayingOpenThread)
                {
                    foreach (var task in taskList.Values)
                    {
                        try
                        {
                            task.Process();
                        }
                        catch (Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                    }
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {

            }
        };
        _dialogThread = new Thread(work);
        _dialogThread.IsBackground = true;
        // WinForms dialogs and the clipboard need a single-threaded apartment.
        _dialogThread.SetApartmentState(ApartmentState.STA);

        // The flag is set before Start, so the worker's first loop check sees true.
        _isPlayingOpenThread = true;
        _dialogThread.Start();
    }

    public void Kill()
    {
        
        Debug.Log("Call Kill");
        _isPlayingOpenThread = false;
        if (!PlatformPluginsManager.IsMobile)
        {
            if (_dialogThread != null)
            {
                if (_dialogThread.IsAlive)
                    _dialogThread.Abort();
                
                _dialogThread = null;
            }
        }
        // Ends the running process outright after stopping the worker, so no code after this call
        // runs.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    public class KeyExtensionPair
    {
        public string openKey;
        public string openScratchKey;   // 스크래치 모드로 열기
        public string saveKey;
        public string[] extensions;
    }

    /// <summary>
    /// A one-shot request flag. Each OpenDialog call arms it, and Process on the worker clears it
    /// before calling onOpenDialog, so several calls between two polls lead to a single call.
    /// </summary>
    public class Task
    {
        bool _doOpen;  // tsk 불러오기

        public Action onOpenDialog;

        public void OpenDialog()
        {
            _doOpen = true;
        }

        public void Process()
        {
            if (_doOpen)
            {
                _doOpen = false;
                if (onOpenDialog != null)
                    onOpenDialog();
            }
        }
    }
}
