/*
 * Finds and prepares a controller that answers in text. For one platform, OnTryFindController
 * sends a run of '#' characters and accepts the reply if its first bracketed field, up to ':', is
 * one of two model strings; it retries once with the burst at 1900 baud. For other platforms it
 * sends 'v' and parses the reply with SerialPortCTRL.ReadParsing. It then compares the name before
 * ':' with the platform and keeps the part after it as FirmwareVersion. OnTryBootloader sends '#'
 * characters and waits for a menu containing '-'.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace TaldeNex
{
    public class TaskStringCommander : TaskCommanderBase
    {
        public bool debugNow;

        private static TaskStringCommander _instance = null;
        /// <summary>
        /// Looks up the scene's instance lazily. When none exists it logs an error and returns
        /// null, and the search is tried again on the next access.
        /// </summary>
        public static TaskStringCommander Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(TaskStringCommander)) as TaskStringCommander;

                    if (_instance == null)
                    {
                        Debug.LogError("Problem during the creation of " + typeof(TaskStringCommander).ToString());
                    }
                }
                return _instance;
            }
        }

        protected override bool OnTryFindController()
        {
            string tempMessage = string.Empty;
            string[] msgList = null;

            // In the 'v' branch, the 500 ms bounds each ReadTo inside ReadParsing. In the '#'
            // branch, the drain reads reset the timeout to DEFAULT_READ_TIMEOUT.
            SerialPortCTRL.ReadTimeout = 500;
            SerialPortCTRL.ChangeBaudrate(SerialPortCTRL.DEFAULT_BAUDRATE);

            if (_downloadPlatform.Equals("CM-100"))
            {
                try
                {
                    SerialPortCTRL.Write("##########################################", 300);
                    tempMessage = SerialPortCTRL.ReadExisting();
                    // Searches back for the last newline. ix ends one past it, or at -1 when there
                    // is none or the reply is empty, and -1 skips the parse. For example,
                    // 'ab\n[x]' has its newline at index 2, so ix becomes 3.
                    int ix = tempMessage.Length - 1;

                    for (; ix >= 0; ix--)
                    {
                        if (tempMessage[ix] == '\n')
                        {
                            ix++;
                            break;
                        }
                    }
                    Debug.Log("ix : " + ix);
                    if (ix >= 0)
                    {
                        // Here the whole reply is split, so the first piece is the text before the
                        // first '[', if there is any. For example, '[AB:12]' gives 'AB:12', which
                        // the split on ':' turns into 'AB'.
                        msgList = tempMessage.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                        if (msgList.Length > 0)
                        {
                            msgList = msgList[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            if (msgList.Length > 0)
                            {
                                if ((msgList[0].Equals("CM100") || msgList[0].Equals("CM101")))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }

                try
                {
                    // Retry: the '#' burst goes out at 1900 baud, then the port returns to the
                    // default rate and sends '*' before the reply is read.
                    SerialPortCTRL.ChangeBaudrate(1900);
                    SerialPortCTRL.ClearBuffer();
                    SerialPortCTRL.Write("##########################################", 300);
                    SerialPortCTRL.ChangeBaudrate(SerialPortCTRL.DEFAULT_BAUDRATE);
                    SerialPortCTRL.Write("*", 200);
                    tempMessage = SerialPortCTRL.ReadExisting();
                    int ix = tempMessage.Length - 1;

                    for (; ix >= 0; ix--)
                    {
                        if (tempMessage[ix] == '\n')
                        {
                            ix++;
                            break;
                        }
                    }

                    Debug.Log("ix : " + ix);
                    if (ix >= 0)
                    {
                        // Unlike the first try, only the text after the last newline is parsed.
                        tempMessage = tempMessage.Substring(ix, tempMessage.Length - ix);
                        msgList = tempMessage.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                        if (msgList.Length > 0)
                        {
                            msgList = msgList[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            if (msgList.Length > 0)
                            {
                                if ((msgList[0].Equals("CM100") || msgList[0].Equals("CM101")))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (System.TimeoutException e)
                {
                    // A timeout only clears the buffers, without logging.
                    SerialPortCTRL.ClearBuffer();
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
            else
            {
                // Allows one recovery after a read timeout. The catch sends a newline, 'exit' and
                // 40 'U' characters, then the loop waits 200 ms and queries again; a second
                // timeout ends the loop.
                bool canRetry = true;

                while (true)
                {
                    try
                    {
                        SerialPortCTRL.ClearBuffer();
                        SerialPortCTRL.Write("v", 0);
                        // ReadParsing waits for a '{...}' reply. A timeout goes to the recovery
                        // catch, while a FormatException from bad brackets is logged and stops the
                        // search.
                        msgList = SerialPortCTRL.ReadParsing();

                        if (msgList == null)
                        {
                            break;
                        }

                        foreach (var s in msgList)
                        {
                            Debug.Log(s);
                        }

                        // 제어기명:제어기 펌웨어버전 파싱
                        string[] valueSet = msgList[0].Split(new char[] { ':' });
                        // Only a 'name:version' pair updates FirmwareVersion; otherwise the
                        // earlier value stays, and the name is still compared. For example,
                        // 'XY:1.2' gives '1.2' and returns true when the platform is 'XY'.
                        if (valueSet.Length == 2)
                        {
                            FirmwareVersion = valueSet[1];
                        }

                        Debug.Log("Firmware V : " + FirmwareVersion);

                        if (valueSet[0].Equals(_downloadPlatform))
                        {
                            return true;
                        }

                        // A parsed reply that names another platform ends the search without a
                        // retry.
                        break;
                    }
                    catch (TimeoutException e)
                    {
                        if (canRetry == false) break;
                        try
                        {
                            SerialPortCTRL.Write("\n", 0);
                            SerialPortCTRL.Write("exit\n", 0);
                            for (int ix = 0; ix < 40; ix++)
                            {
                                SerialPortCTRL.Write("U", 0);
                            }
                        }
                        catch
                        {
                        }
                        canRetry = false;
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                        break;
                    }
                    Thread.Sleep(200);
                }
            }

            return false;
        }

        /// <summary>
        /// Only when a port is still open: sends 'G' plus a newline, waits 250 ms, then closes the
        /// port.
        /// </summary>
        protected override void OnFailFindController()
        {
            if (SerialPortCTRL.IsOpen)
            {
                try
                {
                    SerialPortCTRL.Write("G\n", 250);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
                SerialPortCTRL.ClosePort();
            }
        }

        protected override bool OnTryBootloader()
        {
            if (_downloadPlatform.Equals("CM-100"))
            {
                // Jade는 패스하자. 이미 다운로드모드라고 판단.
                return true;
            }

            // For the other platforms, 50 '#' characters go out 10 ms apart, about half a second
            // in all. Then up to 15 newline probes look for a menu containing '-', and a match is
            // answered with 'app'.
            try
            {
                SerialPortCTRL.ClearBuffer();
                for (int ix = 0; ix < 50; ix++)
                {
                    SerialPortCTRL.Write("#", 10);
                }

                for (int ix = 0; ix < 15; ix++)
                {
                    Thread.Sleep(25);
                    SerialPortCTRL.Write("\n", 25);

                    string resultMessage = SerialPortCTRL.ReadExisting();

                    if (!string.IsNullOrEmpty(resultMessage) && resultMessage.IndexOfAny(new char[] { '-' }) >= 0)
                    {
                        // 메뉴화면 표시
                        SerialPortCTRL.Write("app\n", 25);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            return false;
        }

        /// <summary>
        /// Sends 'G' for one platform only, then clears and closes the port if it is open; the
        /// coroutine ends at once.
        /// </summary>
        protected override IEnumerator OnExitBootloader()
        {
            if (SerialPortCTRL.IsOpen)
            {
                if (_downloadPlatform.Equals("CM-100"))
                {
                    SerialPortCTRL.Write("G", 0);
                }
                SerialPortCTRL.ClearBuffer();
                SerialPortCTRL.ClosePort();
            }
            yield break;
        }
    }
}
