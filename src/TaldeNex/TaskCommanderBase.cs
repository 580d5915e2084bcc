/*
 * Holds the connection and download-preparation logic that both commanders share. It covers port
 * scanning, download addresses, firmware minimums, and coroutine wrappers that run blocking serial
 * steps off Unity's main thread. AutoSearchController copies the target platform and version from
 * TSKCommon, then starts OnTryToConnect, which reports through onSearchPort the first port that
 * opens. OnConnectToController and OnStartBootloader each start a background thread that calls the
 * subclass's OnTryFindController or OnTryBootloader, poll a flag once per frame until it finishes,
 * and pass the result back in a CoroutineBool. Every step works through the static SerialPortCTRL
 * port.
 */
using UnityEngine;
using System.Collections;
using System.IO.Ports;
using System.Linq;
using System.Globalization;

using System.Threading;
using System;
using System.Collections.Generic;

namespace TaldeNex
{
    public abstract class TaskCommanderBase : MonoBehaviour
    {
        /// <summary>
        /// Device ID the packet commander writes into its packets.
        /// </summary>
        public const int ID_Controller = 200;

        public static TaskCommanderBase Current { get; set; }

        // Cache - Editor
        private TaskEditor _guiMain;

        /// <summary>
        /// Set only while OnConnectToController runs; it is separate from the IsBusy property.
        /// </summary>
        protected bool _isBusy;

        // Download Info
        protected string _downloadPlatform;
        /// <summary>
        /// Copied from TSKCommon by AutoSearchController. The probes and CheckFirmwareVersion
        /// compare against these strings, so they must be set before either runs.
        /// </summary>
        protected string _downloadCMVersion;

        private bool _isReady;

        /// <summary>
        /// Called through SafeInvokeOnLostConnection; Initialize rebuilds it each time.
        /// </summary>
        public Action onLostConnectionAction;
        /// <summary>
        /// Receives the stored readiness value on every set of IsReady, even when it has not
        /// changed.
        /// </summary>
        public Action<bool> onReadyAction;

        /// <summary>
        /// Receives the name of the first port that opened, or an empty string when none did.
        /// </summary>
        public Action<string> onSearchPort;

        public Action onDownload;

        public TaskEditor GUIMain
        {
            get
            {
                // Looked up lazily and cached; it stays null if the GUI instance is not a
                // TaskEditor.
                if (_guiMain == null)
                    _guiMain = GUIMainBase.Instance as TaskEditor;
                return _guiMain;
            }
        }

        public int ReadErrorCount { get; protected set; }
        public TaskCommanderType ControlType { get; protected set; }
        public string ControllerName { get; protected set; }
        public string VersionName { get; protected set; }
        public string FirmwareVersion { get; protected set; }

        public bool IsBusy { get; protected set; }

        public bool IsReady
        {
            get { return _isReady && SerialPortCTRL.IsOpen; }
            protected set
            {
                // Readiness also needs an open port, so setting true while the port is closed
                // stores false. A false value clears ControllerName and VersionName; a true value
                // resets ReadErrorCount.
                value = value && SerialPortCTRL.IsOpen;
                if (value == false)
                {
                    ControllerName = string.Empty;
                    VersionName = string.Empty;
                }
                else
                {
                    ReadErrorCount = 0;
                }
                _isReady = value;
                if (onReadyAction != null)
                    onReadyAction(value);
            }
        }

        public void AutoSearchController(string[] portNames)
        {
            _downloadPlatform = TSKCommon.platform;
            _downloadCMVersion = TSKCommon.cm_version;

            StartCoroutine(OnTryToConnect(portNames));
        }

        protected IEnumerator OnTryToConnect(string[] portNames)
        {
            GUIMain.progressWindow.titleText.text = "Searching...";
            GUIMain.progressWindow.Open();

            string resultPort = string.Empty;
            for (int ix = 0; ix < portNames.Length; ix++)
            {
                // Shows the share of ports already tried: with 4 names, the third pass (ix = 2)
                // shows 50.0%.
                GUIMain.progressWindow.contentLabel.text = string.Format("{0:f1}%", (float)ix / portNames.Length * 100f);

                bool threadIsDone = false;
                bool portIsAvailable = false;

                // Port Open시 3초간 Hang
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        Debug.Log("searching " + portNames[ix]);
                        portIsAvailable = SerialPortCTRL.openPort(PlatformPluginsManager.ConvertAddressPrefix(portNames[ix]));
                    }
                    catch (Exception e)
                    {
                    }
                    threadIsDone = true;
                });

                // Opening a port runs on a background thread so a slow Open does not freeze the
                // frame. The coroutine yields each frame until the thread sets threadIsDone.
                thread.IsBackground = true;
                thread.Start();

                while (threadIsDone == false)
                {
                    yield return null;
                }
                thread.Abort();

                // A port that failed to open is skipped, and the first one that opens ends the
                // search.
                if (!portIsAvailable) continue;

                resultPort = portNames[ix];
                break;
            }
            Debug.Log("Check Done");
            GUIMain.progressWindow.Close();
            GUIMain.progressWindow.contentLabel.text = string.Empty;
            GUIMain.progressWindow.titleText.text = string.Empty;
            // The port was opened only as a probe, so it is closed before onSearchPort gets its
            // name.
            SerialPortCTRL.ClosePort();

            if (onSearchPort != null)
                onSearchPort(resultPort);
        }

        /// <summary>
        /// Not read anywhere; the probes set their baud rates themselves.
        /// </summary>
        public static int[] BAUD_RATES = new int[] { 1000000, 57600 };

        /// <summary>
        /// Maps an exact, case-sensitive controller name to its download start address. Two names
        /// share 0x0001A000, any unknown name throws KeyNotFoundException, and a null name throws
        /// NullReferenceException on Equals.
        /// </summary>
        public static int GetDownloadAddress(string controllerName)
        {
            int downloadAddress = 0x0000E000;
            if (controllerName.Equals("CM-200"))
            {
                downloadAddress = 0x0800C000;
            }
            else if (controllerName.Equals("CM-5"))
            {
                downloadAddress = 0x0000C000;
            }
            else if (controllerName.Equals("CM-510"))
            {
                downloadAddress = 0x0001A000;
            }
            else if (controllerName.Equals("CM-530"))
            {
                downloadAddress = 0x08023000;
            }
            else if (controllerName.Equals("CM-700"))
            {
                downloadAddress = 0x0001A000;
            }
            else if (controllerName.Equals("OpenCM9.04"))
            {
                downloadAddress = 0x0800D800;
            }
            else
            {
                throw new KeyNotFoundException("해당 제어기의 다운로드 어드레스를 찾을 수 없습니다. " + controllerName);
            }
            Debug.Log("Download Address : " + controllerName + ":" + string.Format("{0:x}", downloadAddress));
            return downloadAddress;
        }

        /// <summary>
        /// Replaces any earlier lost-connection handlers: the list is cleared, then the given
        /// action and an error log are chained in that order.
        /// </summary>
        public virtual void Initialize(TaskCommanderType controlType, System.Action disconnectAction)
        {
            ControlType = controlType;
            onLostConnectionAction = null;
            onLostConnectionAction += disconnectAction;
            onLostConnectionAction += () =>
             {
                GUIMainBase.Log(GUIMainBase.LogType.Error, "Lost connection.");
             };
        }

        public virtual void Terminate()
        {
            // Setting IsReady to false also clears ControllerName and VersionName and notifies
            // onReadyAction.
            IsReady = false;
            ControlType = TaskCommanderType.Unknown;
        }

        const int ACKNOWLEDGE_COUNT = 20;
        /// <summary>
        /// Gathers port output for up to 20 rounds of 250 ms, about 5 s plus read time, and returns
        /// true once the text gathered so far contains message. The text is kept across rounds, so
        /// a message split between two reads still matches. It blocks the calling thread the whole
        /// time.
        /// </summary>
        public bool CheckMessage(string message)
        {
            string resultMessage = string.Empty;
            for (int ix = 0; ix < ACKNOWLEDGE_COUNT; ix++)
            {
                resultMessage += SerialPortCTRL.ReadExisting();
                Thread.Sleep(250);
                Debug.Log(resultMessage);
                if (resultMessage.Contains(message))
                {
                    Debug.Log(message + " 응답 O");
                    return true;
                }
            }
            Debug.Log(resultMessage);
            return false;
        }

        /// <summary>
        /// Returns whether any handler was attached; with none attached, only the warning is
        /// logged.
        /// </summary>
        public bool SafeInvokeOnLostConnection(System.Object log)
        {
            Debug.LogWarning(("SafeInvokeOnLostConnection : " + log));
            var result = onLostConnectionAction != null;
            if (result) onLostConnectionAction();
            return result;
        }

        protected IEnumerator OnConnectToController(CoroutineBool succeed)
        {
            Debug.LogWarning("Download Task 2/4 - v1.0");

            bool threadIsDone = false;

            // _isBusy covers only the find step, not the bootloader step.
            _isBusy = true;

            // The subclass probe blocks on sleeps and timeouts, so it runs off the main thread. On
            // failure, OnFailFindController runs on that same thread before the flag is set, so
            // its cleanup finishes before the coroutine resumes.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                succeed.data = OnTryFindController();

                if (!succeed.data)
                    OnFailFindController();

                threadIsDone = true;
            });
            thread.IsBackground = true;
            thread.Start();

            while (threadIsDone == false)
            {
                yield return null;
            }
            thread.Abort();

            _isBusy = false;
        }

        protected IEnumerator OnStartBootloader(CoroutineBool succeed)
        {
            Debug.LogWarning("Download Task 3/4");

            bool threadIsDone = false;

            // Same pattern as the find step: OnFailBootloader runs on the worker thread before
            // threadIsDone is set.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                succeed.data = OnTryBootloader();

                if (!succeed.data)
                    OnFailBootloader();

                threadIsDone = true;
            });
            thread.IsBackground = true;
            thread.Start();

            while (threadIsDone == false)
            {
                yield return null;
            }
            thread.Abort();
        }

        /// <summary>
        /// Only when a port is still open: sends 'app' plus a newline, waits 250 ms, then closes
        /// the port.
        /// </summary>
        protected void OnFailBootloader()
        {
            if (SerialPortCTRL.IsOpen)
            {
                try
                {
                    SerialPortCTRL.Write("app\n", 250);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
                SerialPortCTRL.ClosePort();
            }
        }

        /// <summary>
        /// Parses FirmwareVersion with the invariant culture, so '.' is always the decimal mark; a
        /// value that is not a number throws FormatException. The minimum depends on the target
        /// version and platform, and unlisted platforms get 0. Only a strictly lower version fails,
        /// so version '61' against a minimum of 61 returns true.
        /// </summary>
        protected bool CheckFirmwareVersion()
        {
            double version = double.Parse(this.FirmwareVersion, CultureInfo.InvariantCulture); // eg. 1.01
            double minVersion = 0;

            if (_downloadCMVersion.Equals("1.0"))
            {
                if (_downloadPlatform.Equals("CM-5"))
                {
                    minVersion = 1.1968;
                }
                else if (_downloadPlatform.Equals("CM-510"))
                {
                    minVersion = 1.1968;
                }
                else if (_downloadPlatform.Equals("CM-530"))
                {
                    minVersion = 1.1968;
                }
                else if (_downloadPlatform.Equals("CM-700"))
                {
                    minVersion = 1.1968;
                }
            }
            else
            {
                if (_downloadPlatform.Equals("CM-150"))
                {
                    minVersion = 16;
                }
                else if (_downloadPlatform.Equals("CM-200"))
                {
                    minVersion = 61;
                }
                else if (_downloadPlatform.Equals("OpenCM9.04"))
                {
                    minVersion = 3;
                }
            }

            return !(version < minVersion);
        }



        /// <summary>
        /// The find and bootloader steps run on background threads, not Unity's main thread, and
        /// report success as a bool. OnExitBootloader is run as a coroutine.
        /// </summary>
        protected abstract bool OnTryFindController();
        protected abstract void OnFailFindController();
        protected abstract bool OnTryBootloader();
        protected abstract IEnumerator OnExitBootloader();
    }
}
