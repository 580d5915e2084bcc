/*
 * Finds and prepares a controller that speaks a binary packet protocol. OnTryFindController pings
 * at the default baud rate, and for some platforms again at 1900 baud. It scans each reply for a
 * packet header whose model number matches the target platform and stores the reply's firmware
 * byte. OnTryBootloader sends the bootloader packet, returns to the default rate, and presses
 * Enter until a text menu containing '-' appears, then sends 'app'. OnExitBootloader closes the
 * port.
 */
using UnityEngine;
using System.Collections;
using System.IO.Ports;

using System;
using System.Threading;

namespace TaldeNex
{
    public class TaskPacketCommander : TaskCommanderBase
    {
        public enum DownloadType
        {
            BootLoader,
            WriteStream,
        }

        public bool debugNow;

        public DownloadType downloadType;

        private static TaskPacketCommander _instance = null;
        /// <summary>
        /// Looks up the scene's instance lazily. When none exists it logs an error and returns
        /// null, and the search is tried again on the next access.
        /// </summary>
        public static TaskPacketCommander Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(TaskPacketCommander)) as TaskPacketCommander;

                    if (_instance == null)
                    {
                        Debug.LogError("Problem during the creation of " + typeof(TaskPacketCommander).ToString());
                    }
                }
                return _instance;
            }
        }

        #region Packet Utility
        /// Ping				FF FF FD 00 C8 03 00 01 3B FA
        /// Reboot			    FF FF FD 00 C8 03 00 08 0D FA
        /// PlayMode			FF FF FD 00 C8 06 00 03 15(|0x01) 00 01 4F A7
        /// Bootloader			FF FF FD 00 C8 06 00 03 15(|0x04) 00 04 51 A7

        public static readonly byte[] ping = { 255, 255, 0xFD, 0, TaskCommanderBase.ID_Controller, 3, 0, 1, 59, 250 };
        public static readonly byte[] reboot = { 255, 255, 0xFD, 0, TaskCommanderBase.ID_Controller, 3, 0, 8, 13, 250 };
        /// <summary>
        /// Same as reboot but sent to ID 0xFE, so every device takes it; none answers.
        /// </summary>
        public static readonly byte[] rebootBroadcast = { 255, 255, 0xFD, 0, 0xFE, 3, 0, 8, 7, 66 };
        public static readonly byte[] playMode = { 255, 255, 253, 0, TaskCommanderBase.ID_Controller, 6, 0, 3, 21, 0, 1, 79, 167 };
        public static readonly byte[] bootloader = { 255, 255, 253, 0, TaskCommanderBase.ID_Controller, 6, 0, 3, 21, 0, 4, 81, 167 };
        #endregion

        protected override bool OnTryFindController()
        {
            try
            {
                // Both drain readers restore ReadTimeout to DEFAULT_READ_TIMEOUT when they finish,
                // so the 500 ms set here lasts only until the first drain. That first drain also
                // discards leftover input.
                SerialPortCTRL.ReadTimeout = 500;
                SerialPortCTRL.ChangeBaudrate(SerialPortCTRL.DEFAULT_BAUDRATE);
                SerialPortCTRL.ReadExisting();

                // Up to five pings. Each write is followed by a 200 ms wait, then whatever bytes
                // arrive before a 1 ms gap are taken.
                for (int ix = 0; ix < 5; ix++)
                {
                    SerialPortCTRL.Write(ping, 200);
                    byte[] rxPacket = SerialPortCTRL.ReadByteExisting();
                    Debug.Log("# 57600 rxPacket Length : " + rxPacket.Length);

                    // Stops 13 bytes short of the end, so a whole 14-byte reply follows each header
                    // looked at.
                    for (int jx = 0; jx < rxPacket.Length - 13; jx++)
                    {
                        // Bytes FF FF FD 00 mark a reply. Its bytes 9-10 hold the model number,
                        // low byte first, and byte 11 the firmware number. For example, bytes 0x72
                        // 0x01 give 0x72 | (0x01 << 8) = 370.
                        if (rxPacket[jx] == 0xFF && rxPacket[jx + 1] == 0xFF && rxPacket[jx + 2] == 0xFD && rxPacket[jx + 3] == 0x00)
                        {
                            byte[] pingResult = new byte[14];
                            Array.Copy(rxPacket, jx, pingResult, 0, pingResult.Length);

                            int model = pingResult[9] | (pingResult[10] << 8);
                            FirmwareVersion = pingResult[11].ToString();

                            Debug.Log("Platform : " + _downloadPlatform + "vs. Model : " + model + ", Firmware : " + FirmwareVersion);

                            // A reply whose model does not match the target is ignored and
                            // scanning goes on; a match closes the port and returns true.
                            if ((_downloadPlatform.Equals("CM-200") && model == 370)
                                || (_downloadPlatform.Equals("CM-150") && model == 380)
                                || (_downloadPlatform.Equals("CM-530") && model == 390)
                                || (_downloadPlatform.Equals("CAR_CONT") && model == 380)
                                || (_downloadPlatform.Equals("OpenCM7.0") && model == 420)
                                || (_downloadPlatform.Equals("OpenCM9.04") && model == 400))    // OpenCM9.04 = 400
                            {
                                SerialPortCTRL.ClosePort();
                                return true;
                            }
                        }
                    }
                    // Pauses, then drains anything still arriving so it is not taken for the next
                    // ping's reply.
                    Thread.Sleep(50);
                    SerialPortCTRL.ReadExisting();
                }

                // Only these three targets get a second round at 1900 baud. This list has no entry
                // for the last platform in the check above, so that model is matched only at the
                // default rate.
                if (_downloadPlatform.Equals("CM-150") || _downloadPlatform.Equals("CM-200") || _downloadPlatform.Equals("OpenCM7.0"))
                {
                    SerialPortCTRL.ChangeBaudrate(1900);
                    SerialPortCTRL.ReadExisting();
                    for (int ix = 0; ix < 5; ix++)
                    {
                        SerialPortCTRL.Write(ping, 200);
                        byte[] rxPacket = SerialPortCTRL.ReadByteExisting();
                        Debug.Log("# 1900 rxPacket Length : " + rxPacket.Length);

                        for (int jx = 0; jx < rxPacket.Length - 13; jx++)
                        {
                            if (rxPacket[jx] == 0xFF && rxPacket[jx + 1] == 0xFF && rxPacket[jx + 2] == 0xFD && rxPacket[jx + 3] == 0x00)
                            {
                                byte[] pingResult = new byte[14];
                                Array.Copy(rxPacket, jx, pingResult, 0, pingResult.Length);

                                int model = pingResult[9] | (pingResult[10] << 8);
                                FirmwareVersion = pingResult[11].ToString();

                                Debug.Log("Platform : " + _downloadPlatform + "vs. Model : " + model + ", Firmware : " + FirmwareVersion);

                                if ((_downloadPlatform.Equals("CM-200") && model == 370)
                                    || (_downloadPlatform.Equals("CM-150") && model == 380)
                                    || (_downloadPlatform.Equals("CM-530") && model == 390)
                                    || (_downloadPlatform.Equals("CAR_CONT") && model == 380)
                                    || (_downloadPlatform.Equals("OpenCM7.0") && model == 420))
                                {
                                    SerialPortCTRL.ClosePort();
                                    return true;
                                }
                            }
                        }
                        Thread.Sleep(50);
                        SerialPortCTRL.ReadExisting();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged rather than thrown; every failing path ends by closing the
                // port and returning false.
                Debug.LogWarning(e);
            }
            SerialPortCTRL.ClosePort();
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
            try
            {
                Debug.Log("Bootloader Packet");
                // The bootloader packet goes out at the current rate, and the port is then
                // switched back to the default rate before the menu probe.
                SerialPortCTRL.Write(bootloader, 100);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            SerialPortCTRL.ChangeBaudrate(SerialPortCTRL.DEFAULT_BAUDRATE);

            // Gives the controller half a second after the switch before probing begins.
            Thread.Sleep(500);

            try
            {
                SerialPortCTRL.ClearBuffer();
                // Up to 15 tries, each sleeping 25 ms, sending a newline, waiting 25 ms and
                // draining. A reply containing '-' counts as the menu, so the loop takes at most
                // about 15 × (50 ms + read time).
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
        /// Sends 'GO' for one platform only, then clears the buffers and closes the port; does
        /// nothing when no port is open. It yields nothing, so the coroutine ends on its first
        /// step.
        /// </summary>
        protected override IEnumerator OnExitBootloader()
        {
            if (SerialPortCTRL.IsOpen)
            {
                if (_downloadPlatform.Equals("CM-200"))
                {
                    SerialPortCTRL.Write("GO", 0);
                }
                SerialPortCTRL.ClearBuffer();
                SerialPortCTRL.ClosePort();
            }
            yield break;
        }
    }
}
