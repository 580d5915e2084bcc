/*
 * Shows and drives the serial connection for the port picked in a port list window. When
 * monitoring is toggled on, a coroutine started on GUIMain polls every half second. If the port is
 * closed it tries to open it, and if it is open it checks that the device is alive and closes the
 * port when it is not. Connect and disconnect each run the blocking port call on a background
 * thread and poll a done flag every frame. Every status change goes through the State property,
 * which logs it and shows its localized text.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using TaldeNex;

public class CommunicationWindow : MainWindowBase
{
    public PortListWindow portListWindow;
    public UICommonButton portListButton;
    public UIToggleButton monitorButton;
    public UILabel connectionStatusLabel;

    private ConnectState _state;
    /// <summary>
    /// Kept so StartRoutine reuses one iterator and KillRoutine can stop that exact instance; it is
    /// null after a kill, so the next start builds a fresh iterator that repeats the initial
    /// liveness check.
    /// </summary>
    private IEnumerator _monitorRoutine;

    private ConnectState State
    {
        get{ return this._state; }
        set
        {
            UnityEngine.Debug.Log(value);
            this._state = value;
            // The enum member name is the localization key, so each ConnectState name needs a
            // matching entry; for example, Loss looks up "Loss".
            this.connectionStatusLabel.text = Localization.Instance.Get(this._state.ToString());
        }
    }

    /// <summary>
    /// Written only by _ChangePort, as the picked port name or empty; the connect thread reads it
    /// when opening the port.
    /// </summary>
    public static string SelectedPortName { get; protected set; }

    public enum ConnectState
    {
        None,
        Searching,
        Connecting,
        Connected,
        Disconnected,
        Pausing,
        Loss,
        Playing,
        Disconnecting
    }

    //override
    public override void OnLoadData()
    {
        // Applies the port list's current pick on load, so the button label and SelectedPortName
        // start in step with the list.
        _ChangePort();
    }

    public override void OnRegisterEvent()
    {
        // Closing the port list window re-reads the pick, which may start a disconnect if the port
        // changed.
        portListWindow.onClose += _ChangePort;
        portListButton.onClick += portListWindow.Open;
        monitorButton.onCheck = OnCheckMonitor;
    }

    public override void Open()
    {
        base.Open();
        // Re-applies the toggle every time the window opens, so monitoring resumes if the toggle
        // was left checked; Close stops it again.
        OnCheckMonitor(monitorButton.IsChecked);
    }

    public override void Close()
    {
        base.Close();
        KillRoutine();
    }

    public void OnCheckMonitor(bool isChecked)
    {
        if (isChecked)
        {
            Debug.LogWarning("StartMonitoring");
            StartRoutine();
        }
        else
        {
            Debug.LogWarning("  StopMonitoring");
            KillRoutine();
            // When a routine was running, KillRoutine has just queued a disconnect that sets
            // Disconnecting and then Disconnected after 0.05 s, so the label ends on Disconnected;
            // with no routine running it stays on Pausing.
            State = ConnectState.Pausing;
        }
    }

    private void StartRoutine()
    {
        if(_monitorRoutine == null) _monitorRoutine = MonitorConnection();
        GUIMain.StartCoroutine(_monitorRoutine);
    }

    private void KillRoutine()
    {
        if (_monitorRoutine != null)
        {
            // The disconnect is started only when a routine existed, so a second kill in a row
            // does nothing.
            GUIMain.StopCoroutine(_monitorRoutine);
            _monitorRoutine = null;
            GUIMain.StartCoroutine(_DisconnectPortAsync());
        }
    }

    IEnumerator MonitorConnection()
    {
        // If the port is already open and alive when monitoring starts, the state goes straight to
        // Playing without reconnecting.
        if (SerialPortCTRL.IsOpen && SerialPortCTRL.CheckAlive())
        {
            State = ConnectState.Playing;
        }

        while (true)
        {
            if (!SerialPortCTRL.IsOpen)
            {
                // Waits for the whole connect attempt. A failed attempt leaves State at
                // Disconnected, and the loop retries after the half-second wait.
                yield return GUIMain.StartCoroutine(_ConnectPortAsync());

                if (SerialPortCTRL.IsOpen && SerialPortCTRL.CheckAlive())
                {
                    State = ConnectState.Playing;
                }
            }
            else
            {
                Debug.Log("CHECK");
				// A failed liveness check moves the state through Loss, Disconnecting and
				// Disconnected; the next pass then finds the port closed and tries to reconnect.
				if(!SerialPortCTRL.CheckAlive())
				{
					State = ConnectState.Loss;
					yield return GUIMain.StartCoroutine(_DisconnectPortAsync());
				}
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void _ChangePort()
    {
        string portName;
        // Zero picks or several picks both count as no port; column 1 holds the port name that
        // PortListWindow binds there.
        if (portListWindow.portList.PickedItems.Count != 1) portName = string.Empty;
        else                                                portName = portListWindow.portList.PickedItem.GetData<string>(1);
        portListButton.label.text = string.IsNullOrEmpty(portName)? "-" : portName;

        // Compares against the old name before it is overwritten, so a disconnect starts only on a
        // real change while a port is open.
        if (SelectedPortName != portName && SerialPortCTRL.IsOpen)
        {
            GUIMain.StartCoroutine(_DisconnectPortAsync());
        }

        SelectedPortName = portName;
    }

    private IEnumerator _ConnectPortAsync()
    {
        yield return new WaitForSeconds(0.05f);

        State = ConnectState.Connecting;
        bool threadIsDone = false;
        bool connected = false;
        // The lambda writes connected and threadIsDone, which the coroutine polls each frame. An
        // exception from the open is logged and leaves connected false, and every failed open is
        // followed by ClosePort.
        Thread thread = new Thread(() =>
        {
            try
            {
                connected = SerialPortCTRL.openPort(PlatformPluginsManager.ConvertAddressPrefix(SelectedPortName));
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
            try
            {
                if (!connected)
                    SerialPortCTRL.ClosePort();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
            threadIsDone = true;
        });
        thread.IsBackground = true;
        thread.Start();
        while (!threadIsDone) yield return null;
        thread.Abort();

        if (connected)
        {
            State = ConnectState.Connected;
            SerialPortCTRL.ChangeBaudrate(SerialPortCTRL.DEFAULT_BAUDRATE);
            Debug.Log("..... CommunicationWindow : " + SerialPortCTRL._port.BaudRate);
            // On success the packet-style commander becomes the global current commander;
            // _DisconnectPortAsync clears it back to null.
            TaskCommanderBase.Current = TaskPacketCommander.Instance;
            TaskCommanderBase.Current.Initialize(TaskCommanderType.NewStyle_Packet, null);
        }
        else
        {
            State = ConnectState.Disconnected;
        }
    }

    private IEnumerator _DisconnectPortAsync()
    {
        yield return new WaitForSeconds(0.05f);

        State = ConnectState.Disconnecting;
        bool threadIsDone = false;
        Thread thread = new Thread(() =>
        {
            try
            {
                SerialPortCTRL.ClosePort();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
            threadIsDone = true;
        });
        thread.IsBackground = true;
        thread.Start();
        while (!threadIsDone) yield return null;
        thread.Abort();

        // Cleared after the port is closed, so no commander stays attached to a closed port.
        TaskCommanderBase.Current = null;
        State = ConnectState.Disconnected;
    }
}
