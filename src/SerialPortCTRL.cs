/*
 * Wraps one shared SerialPort in static methods. Callers set a port up with fixed framing and
 * timeouts, open it by name, write and read through it, and close it again. Every method works on
 * the single static _port, so opening a new port closes the previous one, and ClosePort leaves
 * _port null. The timeout properties and ChangeBaudrate touch _port without checking, so they need
 * a port to be set. The two drain readers lower ReadTimeout and take bytes until the line goes
 * quiet, then put DEFAULT_READ_TIMEOUT back. ReadParsing instead reads one brace-delimited reply
 * and pulls out its bracketed values.
 */
using UnityEngine;
using System.IO.Ports;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

public static class SerialPortCTRL
{
    /// <summary>
    /// Baud rate each new port starts at; ChangeBaudrate can switch it afterwards.
    /// </summary>
    public const int DEFAULT_BAUDRATE = 57600;

    /// <summary>
    /// Write and read timeouts in milliseconds. setupPort applies both, and the drain readers
    /// restore the read timeout when they finish.
    /// </summary>
    public const int DEFAULT_WRITE_TIMEOUT      = 100;
    public const int DEFAULT_READ_TIMEOUT       = 200;

    /// <summary>
    /// Holds the message of the last exception swallowed by ClosePort.
    /// </summary>
    public static string exceptionMessage;

    /// <summary>
    /// The one port every method shares; null before the first openPort and after ClosePort.
    /// </summary>
    public static SerialPort _port = null;

    public static int TIMEOUT_WRITE_STATUS_BT = 10;
    /// <summary>
    /// Read timeout in milliseconds used by ReadExisting while draining. With 1 ms, the drain stops
    /// at the first 1 ms gap with no byte.
    /// </summary>
    public static int timeoutWriteStatus = 1;    

    public static bool IsOpen
    {
        get
        {
            // False when no port object exists as well as when it is closed.
            return _port != null && _port.IsOpen;
        }
    }

    /// <summary>
    /// Passes straight through to the port, with no null check, so a port must be set first.
    /// </summary>
    public static int ReadTimeout
    {
        get
        {
            return _port.ReadTimeout;
        }
        set
        {
            _port.ReadTimeout = value;
        }
    }

    /// <summary>
    /// Passes straight through to the port, with no null check, so a port must be set first.
    /// </summary>
    public static int WriteTimeout
    {
        get
        {
            return _port.WriteTimeout;
        }
        set
        {
            _port.WriteTimeout = value;
        }
    }

    public static double getCurrentTime()
    {
        // Milliseconds, from the Stopwatch ticks and their frequency.
        return Stopwatch.GetTimestamp() * 1000.0 / Stopwatch.Frequency;
    }

    /// <summary>
    /// Builds the port without opening it: 8 data bits, no parity, one stop bit, no flow control,
    /// 4096-byte buffers, and '\r' as the NewLine used by line-based reads and writes.
    /// </summary>
    static void setupPort(string _portname)
    {
        _port = new SerialPort(_portname, DEFAULT_BAUDRATE, Parity.None, 8, StopBits.One); //C프로그램과 동일하게 맞춤
        _port.Handshake = Handshake.None;

        _port.WriteBufferSize = 4096;
        _port.ReadBufferSize = 4096;

        _port.WriteTimeout = DEFAULT_WRITE_TIMEOUT;
        _port.ReadTimeout = DEFAULT_READ_TIMEOUT;

        _port.NewLine = "\r";
    }

    /// <summary>
    /// 포트를 연다
    /// </summary>
    /// <param name="_portname">ex)COM4</param>
    /// <returns></returns>

    public static bool openPort(string _portname)
    {
        // Reopening always builds a fresh SerialPort, so settings changed on the old one, such as
        // a switched baud rate, do not carry over.
        if (_port != null)
        {
            // New 포트로 재접속을 시도할 시 이전 포트 연결을 해제하도록 함.
            _port.Close();
            _port = null;
        }

        setupPort(_portname);

        // Open can throw for a missing or busy port. That is logged and reported as false, and
        // _port keeps the unopened object, so IsOpen stays false.
        try
        {
            _port.Open();
            
            return true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogWarning(e);  // No port available.
            return false;
        }
    }

    /// <summary>
    /// 포트를 닫는다
    /// </summary>
    public static void ClosePort()
    {
        // Errors from Close, including a NullReferenceException when no port is set, go to
        // exceptionMessage instead of being thrown, and _port is cleared either way.
        try
        {
            _port.Close();
        }
        catch (System.Exception e)
        {
            exceptionMessage = e.Message;
        }
        _port = null;
    }

    /// <summary>
    /// Read data from the serial port_Zigbee
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="offset"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static int readPort(byte[] buffer, int offset, int count)
    {
        // Returns 0 without reading when no open port exists. Otherwise Read blocks up to
        // ReadTimeout and throws TimeoutException if nothing arrives.
        int bytesRead = 0;
        if (_port != null)
        {
            if (_port.IsOpen)
                bytesRead = _port.Read(buffer, offset, count);
        }
        return bytesRead;
    }

    public static byte[] ReadByteExisting()
    {
        if (_port == null) return new byte[0];

        List<byte> resultLists = new List<byte>();
        int readBytes = -2;
        // A 1 ms timeout makes ReadByte throw as soon as input pauses, which is the normal way out
        // of the loop below.
        _port.ReadTimeout = 1;
        try
        {
            while (_port != null && _port.IsOpen)
            {
                readBytes = _port.ReadByte();
                resultLists.Add((byte)readBytes);
            }
        }
        catch (TimeoutException)
        {
            _port.ReadTimeout = DEFAULT_READ_TIMEOUT;
            return resultLists.ToArray();
        }
        _port.ReadTimeout = DEFAULT_READ_TIMEOUT;
        return resultLists.ToArray();
    }

    public static string ReadExisting()
    {
        if (_port == null) return string.Empty;

        List<char> resultLists = new List<char>();
        int readBytes = -2;

        // Each byte is cast straight to a char, so byte values 0-255 map to the same char codes
        // without any text decoding.
        _port.ReadTimeout = timeoutWriteStatus;
        try
        {
            while (_port != null && _port.IsOpen)
            {
                readBytes = _port.ReadByte();
                resultLists.Add((char)readBytes);
            }
        }
        catch (TimeoutException)
        {
            _port.ReadTimeout = DEFAULT_READ_TIMEOUT;
            return new string(resultLists.ToArray());
        }
        _port.ReadTimeout = DEFAULT_READ_TIMEOUT;
        // Only reached if the port closes mid-read; whatever was read so far is returned.
        return new string(resultLists.ToArray());
    }

    /// <summary>
    /// BT, TX2
    /// </summary>
    /// <returns></returns>
    public static string[] ReadParsing()
    {
        string lineCM;
        string lineParam;
        List<string> resultList = new List<string>();
        // Everything before the first '{' is thrown away, then the body is read up to '}'. ReadTo
        // throws TimeoutException if a brace does not arrive within ReadTimeout.
        try
        {
            //"{"가 올 때까지 버퍼를 비운다			
            lineCM = _port.ReadTo("{");

            //"}"가 올 때까지 읽기
            lineCM = _port.ReadTo("}");


            // Each pass takes the first [..] group from the body and drops any text before it. For
            // the body 'a[x(1)y][z]', the first pass yields 'xy' and the second 'z', and the third
            // pass finds no bracket and returns both. A ']' before '[' or a lone bracket throws
            // FormatException.
            while (true)
            {
                // Param List
                if (lineCM.Contains("[") && lineCM.Contains("]"))
                {
                    if (lineCM.IndexOf("[") < lineCM.IndexOf("]"))
                    {
                        lineParam = lineCM.Substring(lineCM.IndexOf("[") + 1, lineCM.IndexOf("]") - lineCM.IndexOf("[") - 1);
                        lineCM = lineCM.Remove(0, lineCM.IndexOf("]") + 1);
                    }
                    else
                    {
                        throw new FormatException();
                    }
                }
                else if (lineCM.Contains("[") || lineCM.Contains("]"))
                {
                    throw new FormatException();
                }
                else
                {
                    return resultList.ToArray();
                }


                // Removes every (..) group from the value, one per pass. A lone or reversed
                // parenthesis throws FormatException.
                while (true)
                {
                    if (lineParam.Contains("(") && lineParam.Contains(")"))
                    {
                        if (lineParam.IndexOf("(") < lineParam.IndexOf(")"))
                        {
                            lineParam = lineParam.Remove(lineParam.IndexOf("("), lineParam.IndexOf(")") - lineParam.IndexOf("(") + 1);
                        }
                        else
                            throw new FormatException();
                    }
                    else if (lineParam.Contains("(") || lineParam.Contains(")"))
                    {
                        throw new FormatException();
                    }
                    else break;
                }
                resultList.Add(lineParam);
            }
        }
        catch (ArgumentException ex1)
        {
            // Each catch rethrows the original exception, with its type and message.
            throw;
        }
        catch (TimeoutException ex2)
        {
            throw;
        }
        catch (Exception ex3)
        {
            throw;
        }
    }

    /// <summary>
    /// Write data to port
    /// </summary>
    /// <param name="data">Data to be written</param>
    /// <returns>Write success</returns>

    public static bool Write(string data, int postDelay = 0)
    {
        // Any write error, including a write timeout or no port, is turned into false instead of
        // an exception. postDelay in milliseconds then blocks the calling thread before returning.
        try
        {
            _port.Write(data);
            if (postDelay > 0)
                Thread.Sleep(postDelay);
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    public static bool Write(byte[] data, int postDelay = 0)
    {
        try
        {
            _port.Write(data, 0, data.Length);
            if (postDelay > 0)
                Thread.Sleep(postDelay);
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    public static bool Write(byte data, int postDelay = 0)
    {
        try
        {
            // Wraps the byte in a one-element array so the array overload does the write and the
            // delay.
            byte[] b = { data };

            return Write(b, postDelay);
        }
        catch (Exception e)
        {
            return false;
        }
    }

    public static void ClearBuffer()
    {
        // Discards both buffers only while the port is open; otherwise does nothing.
        if (_port != null)
        {
            if (_port.IsOpen)
            {
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
            }
        }
    }

    /// <summary>
    /// Writes one zero byte; false when the write fails.
    /// </summary>
    public static bool CheckAlive()
    {
        try
        {
            return Write((byte)0);
        }
        catch (System.Exception e)
        {
            return false;
        }
    }

    public static void ChangeBaudrate(int baudrate)
    {
        // Needs a port to be set. When the rate already matches nothing happens; otherwise the
        // port is closed, switched to the new rate and opened again.
        if (_port.BaudRate != baudrate)
        {
            // 보레이트가 다를 때만 포트를 다시 연다.
            _port.Close();
            _port.BaudRate = baudrate;
            _port.Open();
        }
    }

};
