/*
 * Manages the serial link to a controller from a toggle button. Checking the toggle starts a
 * monitoring coroutine on GUIMain that opens the selected port, then checks the link every half
 * second. It checks either through ScratchHttp while that is communicating, or by reading a byte
 * from the controller. A failed open, too many failed reads or a lost ScratchHttp link each
 * uncheck the toggle. onCheckConnection(false) kills the coroutine, closes the port asynchronously
 * and stops ScratchHttp. Blocking opens and closes run on worker threads while coroutines poll a
 * captured flag each frame, and the selected port name and type persist in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using TaldeNex;

public class ConnectionWindow : MainWindowBase
{
    public enum ConnectState
    {
        None,
        Searching,
        Connecting,
        Connected,
        Disconnected,
        Loss,
        Disconnecting
    }

    /// <summary>
    /// The monitor loop gives up only when failCount exceeds this value, so with 5 it takes six
    /// consecutive failed reads, about three seconds at the 0.5 s poll interval.
    /// </summary>
    public static int MAX_FAIL_COUNT = 5;

    public PortListWindow portListWindow;
    public UICommonButton portListButton;
    public UIToggleButton connectionButton;
    
    private ConnectState _state;

    /// <summary>
    /// Holds the running MonitorConnection enumerator; KillRoutine stops it and closes the port
    /// only while this is set.
    /// </summary>
    private IEnumerator _monitorRoutine;
    private IEnumerator _receiveRoutine;
    
    private int failCount = 0;
    

    /// <summary>
    /// Every assignment is logged, so each state transition appears in the Unity console.
    /// </summary>
    private ConnectState State
    {
        get { return _state; }
        set
        {
            Debug.Log(value);
            _state = value;
        }
    }

    /// <summary>
    /// Comes from PlayerPrefs or the port list; an empty value makes onCheckConnection refuse to
    /// connect.
    /// </summary>
    public static string SelectedPortName { get; protected set; }
    
    public override void OnLoadData()
    {
        portListWindow.RefreshEnabledPort(true);

        // A null default tells a missing key, which takes a port from the port list, apart from a
        // saved empty selection, which is shown as "-" without picking again.
        var portName = PlayerPrefs.GetString(BLOCK.PREFS.SELECTED_PORT_NAME, null);
        if(portName == null)
        {
            _ChangePort();
        }
        else
        {
            portListButton.label.text = string.IsNullOrEmpty(portName) ? "-" : portName;
            SelectedPortName = portName;
        }

        // The saved port type picks the write timeout: the Bluetooth constant for Bluetooth serial
        // ports, and 1 for anything else, including the "none" default when no type was saved.
        if(PlatformPluginsManager.DEVICE.BLUETOOTH_SERIAL_PORT.Equals(PlayerPrefs.GetString(BLOCK.PREFS.PORT_TYPE, "none")))
        {
            SerialPortCTRL.timeoutWriteStatus = SerialPortCTRL.TIMEOUT_WRITE_STATUS_BT;
        }
        else
        {
            SerialPortCTRL.timeoutWriteStatus = 1;
        }
    }

    public override void OnRegisterEvent()
    {
        // Closing the port list applies its pick. Clicking the port button both opens the list and
        // unchecks the connection toggle.
        portListWindow.onClose += _ChangePort;
        portListButton.onClick += portListWindow.Open;
        portListButton.onClick += onDisconnect;
        connectionButton.onCheck = onCheckConnection;
    }

    public override void Open()
    {
        base.Open();
        // Reapplies the toggle's current state, so opening the window with the toggle already
        // checked starts monitoring again.
        onCheckConnection(connectionButton.IsChecked);
    }

    public void onDisconnect()
    {
        connectionButton.IsChecked = false;
    }

    public void onCheckConnection(bool isChecked)
    {
        if(isChecked)
        {
            if(string.IsNullOrEmpty(SelectedPortName) == false)
            {
                Debug.LogWarning("StartMonitoring");
                // Clears any earlier socket failure before monitoring; a flag left true would make
                // the first check after connecting report a socket exception again.
                ScratchHttp.socketException = false;
                GUIMain.progressWindow.titleText.text = "Connecting...";
                GUIMain.progressWindow.Open();
                StartRoutine();
            }
            else
            {
                GUIMainBase.Log(GUIMainBase.LogType.Error, SingletonBase<Localization>.Instance.Get("R.string.port_is_not_selected"));
                connectionButton.IsChecked = false;
                GUIMain.progressWindow.Close();
            }
        }
        else
        {
            Debug.LogWarning("StopMonitoring");
            // Stopping the coroutine first keeps its loop from reopening the port while the
            // asynchronous close runs.
            KillRoutine();
            State = ConnectState.Disconnected;
            ScratchHttp.stop();
        }
    }
    
    void StartRoutine()
    {
        // A new enumerator is created only when none is held. KillRoutine nulls it, so the next
        // start runs MonitorConnection from the top and resets failCount.
        if(_monitorRoutine == null)
        {
            _monitorRoutine = MonitorConnection();
        }
        GUIMain.StartCoroutine(_monitorRoutine);
    }

    void KillRoutine()
    {
        if(_receiveRoutine != null)
        {
            GUIMain.StopCoroutine(_receiveRoutine);
            _receiveRoutine = null;
        }
        if(_monitorRoutine != null)
        {
            GUIMain.StopCoroutine(_monitorRoutine);
            _monitorRoutine = null;
            // The close runs as its own coroutine, so this method returns at once, and it runs
            // only when a monitor was active.
            GUIMain.StartCoroutine(_DisconnectPortAsync());
        }
    }
    
    void _ChangePort()
    {
        string portName;
        // Exactly one pick is needed: its column 0 is the port type and column 1 the port name.
        // Zero or several picks clear the selection to an empty string.
        if(portListWindow.portList.PickedItems.Count == 1)
        {
            portName = portListWindow.portList.PickedItem.GetData<string>(1);
            var type = portListWindow.portList.PickedItem.GetData<string>(0);

            PlayerPrefs.SetString(BLOCK.PREFS.PORT_TYPE, type);

            if(PlatformPluginsManager.DEVICE.BLUETOOTH_SERIAL_PORT.Equals(type))
            {
                SerialPortCTRL.timeoutWriteStatus = SerialPortCTRL.TIMEOUT_WRITE_STATUS_BT;
            }
            else
            {
                SerialPortCTRL.timeoutWriteStatus = 1;
            }
        }
        else
        {
            portName = string.Empty;
        }
        portListButton.label.text = string.IsNullOrEmpty(portName) ? "-" : portName;
        SelectedPortName = portName;

        // An empty name is stored as an empty string rather than removed, so OnLoadData later
        // shows "-" instead of picking from the list.
        PlayerPrefs.SetString(BLOCK.PREFS.SELECTED_PORT_NAME, SelectedPortName);
    }
    
    private IEnumerator MonitorConnection()
    {
        failCount = 0;
        
        // A port left open that still answers CheckAlive is marked Connected without being
        // reopened.
        if(SerialPortCTRL.IsOpen && SerialPortCTRL.CheckAlive())
        {
            State = ConnectState.Connected;
        }
        
        while(true)
        {
            if(SerialPortCTRL.IsOpen == false)
            {
                // Waits for the whole open attempt. If it fails, that coroutine unchecks the
                // toggle, and this loop retries after the next wait unless it is killed.
                yield return GUIMain.StartCoroutine(_ConnectPortAsync());
                if(SerialPortCTRL.IsOpen  && SerialPortCTRL.CheckAlive())
                {
                    State = ConnectState.Connected;
                }
            }
            else
            {
                // check
                if(ScratchHttp.isCommunicating())
                {
                    // While ScratchHttp reports communicating, the link is judged by its
                    // isConnected state and no read is sent to the controller.
                    if(ScratchHttp.isConnected() == false)
                    {
                        GUIMainBase.Log(GUIMainBase.LogType.Error, SingletonBase<Localization>.Instance.Get("R.string.disconnected"));
                        connectionButton.IsChecked = false;
                        break;
                    }
                }
                else
                {
                    // Reads one byte whose address depends on TSKCommon.platform; the value is
                    // discarded and only the result code matters.
                    long value = -1;
                    COMM_RESULT result = COMM_RESULT.TX_SUCCESS;
                    if(TSKCommon.platform.Equals("CAR_CONT"))
                    {
                        result = DynamixelCTRL.readByte(TaskCommanderBase.ID_Controller, 69, ref value);
                    }
                    else if(TSKCommon.platform.Equals("CM-150"))
                    {
                        result = DynamixelCTRL.readByte(TaskCommanderBase.ID_Controller, 0, ref value);
                    }
                    else if(TSKCommon.platform.Equals("OpenCM7.0"))
                    {
                        result = DynamixelCTRL.readByte(TaskCommanderBase.ID_Controller, 0, ref value);
                    }
                    else
                    {
                        result = DynamixelCTRL.readByte(TaskCommanderBase.ID_Controller, 0, ref value);
                    }

                    // Any success resets the count, so only consecutive failures move toward
                    // MAX_FAIL_COUNT.
                    if(result == COMM_RESULT.TX_SUCCESS || result == COMM_RESULT.RX_SUCCESS)
                    {
                        failCount = 0;
                    } else {
                        failCount++;
                    }

                    if(failCount > MAX_FAIL_COUNT)
                    {
                        GUIMainBase.Log(GUIMainBase.LogType.Error, SingletonBase<Localization>.Instance.Get("R.string.disconnected"));
                        connectionButton.IsChecked = false;
                        break;                        
                    }
                }
                
                // A socket failure unchecks the toggle but, unlike the two disconnect cases above,
                // does not break the loop.
                if(ScratchHttp.socketException == true)
                {
                    GUIMainBase.Log(GUIMainBase.LogType.Error, SingletonBase<Localization>.Instance.Get("R.string.socket_exception_close_scratch"));
                    connectionButton.IsChecked = false;
                }
            }

            // Sets the poll interval for both the reconnect path and the health-check path.
            yield return new WaitForSeconds(0.5f);
        }
    }
    
    private IEnumerator _ConnectPortAsync()
    {
        yield return new WaitForSeconds(0.05f);

        State = ConnectState.Connecting;

        // The worker lambda captures both locals: it writes them, and this coroutine reads them
        // once threadIsDone turns true, checking once per frame.
        var threadIsDone = false;
        var connected = false;

        // start thread
        var thread = new Thread(new ThreadStart( 
            () => {
                try
                {
                    // The stored name passes through ConvertAddressPrefix before opening; an
                    // exception is logged and leaves connected false.
                    connected = SerialPortCTRL.openPort(PlatformPluginsManager.ConvertAddressPrefix(SelectedPortName));
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }

                try
                {
                    // A failed or throwing open is followed by ClosePort, so no half-opened port
                    // is left for the next attempt.
                    if (!connected)
                    {
                        SerialPortCTRL.ClosePort();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }

                threadIsDone = true;
            }));
             
        thread.IsBackground = true;
        thread.Start();
        
        while(!threadIsDone)
        {
            yield return null;
        }
        
        // thread clear
        thread.Abort();
        
     
        if(connected)
        {
            State = ConnectState.Connected;
            // After a successful open the port is switched to DEFAULT_BAUDRATE before ScratchHttp
            // starts.
            SerialPortCTRL.ChangeBaudrate(SerialPortCTRL.DEFAULT_BAUDRATE);
            Debug.Log("..... ConnectionWindows : " + SerialPortCTRL._port.BaudRate);

            // ScratchHttp.start runs on its own background thread. If it throws, the error is
            // logged and ScratchHttp.stop is called, while the serial port stays open.
            new Thread(new ThreadStart(() => 
            {
                try
                {
                    ScratchHttp.start();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    ScratchHttp.stop();
                }
            }))
            {
                IsBackground = true, 
            }.Start();

            GUIMain.progressWindow.Close();           
            
        }
        else
        {
            // On failure the state, the progress window and the toggle are all reset, and the
            // message comes from the not_connected localization key.
            State = ConnectState.Disconnected;                
            GUIMain.progressWindow.Close();
            GUIMainBase.Log(GUIMainBase.LogType.Error, SingletonBase<Localization>.Instance.Get("R.string.not_connected"));
            connectionButton.IsChecked = false;
        }
    }

    
    private IEnumerator _DisconnectPortAsync()
    {
        yield return new WaitForSeconds(0.05f);

        State = ConnectState.Disconnecting;
        
        var threadIsDone = false;
        
        // Closes the port on a background thread in the same way as _ConnectPortAsync; a throwing
        // close is logged and the state still ends as Disconnected.
        var thread = new Thread(new ThreadStart( 
            () => {
                try
                {
                    SerialPortCTRL.ClosePort();
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }

                threadIsDone = true;
            }));
            
        thread.IsBackground = true;
        thread.Start();
        
        while(!threadIsDone)
        {
            yield return null;
        }
            
        thread.Abort();
        
        State = ConnectState.Disconnected;
    }

    /// <summary>
    /// Opens the selected port on a worker thread behind a "Downloading..." progress window and
    /// clears the window's texts afterwards. A failed open reports the port as in use and ends the
    /// coroutine.
    /// </summary>
    private IEnumerator _DownloadTaskAsync()
    {
        Debug.LogWarning("Download Task 1/4");
        GUIMain.progressWindow.titleText.text = "Downloading...";
        GUIMain.progressWindow.Open();

        var threadIsDone = false;
        var connected = false;
        var thread = new Thread(new ThreadStart(
            () => {
                try
                {
                    connected = SerialPortCTRL.openPort(PlatformPluginsManager.ConvertAddressPrefix(SelectedPortName));
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }
                threadIsDone = true;
            }));

        
        thread.IsBackground = true;
        thread.Start();
        
        while(!threadIsDone)
        {
            yield return null;
        }
                
        thread.Abort();

        GUIMain.progressWindow.Close();
        GUIMain.progressWindow.contentLabel.text = string.Empty;
        GUIMain.progressWindow.titleText.text = string.Empty;
        Debug.Log("connected : " + connected);

        if(!connected)
        {
            GUIMain.progressWindow.Close();
            GUIMainBase.Log(GUIMainBase.LogType.Error, SingletonBase<Localization>.Instance.Get("R.string.selected_port_is_using"));
            yield break;
        }
        
               
    }
    
}
