using System;
using System.Collections.Generic;

/// <summary>
/// Reads and writes a controller's control table with protocol 2.0 packets on SerialPortCTRL's
/// port. A packet is laid out as PKT_INDEX says: header FF FF FD 00, ID, length (low, high),
/// instruction, parameters and a CRC-16 (polynomial 0x8005) over all of it. Inside the
/// instruction and parameters, every FF FF FD is sent as FF FF FD FD. One transaction runs at a
/// time, since the bridge thread and the monitor both call here.
/// </summary>
public static class DynamixelCTRL
{
    static readonly object _transaction = new object();
    static readonly ushort[] _crcTable = _MakeCrcTable();

    /// <summary>
    /// How long a status packet may take to come back, in milliseconds.
    /// </summary>
    public static int statusTimeout = SerialPortCTRL.DEFAULT_READ_TIMEOUT;

    #region Packets
    static ushort[] _MakeCrcTable()
    {
        ushort[] table = new ushort[256];
        for (int i = 0; i < 256; i++)
        {
            ushort crc = (ushort)(i << 8);
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x8005) : (ushort)(crc << 1);
            table[i] = crc;
        }
        return table;
    }

    public static ushort UpdateCRC(ushort crc, byte[] data, int length)
    {
        for (int i = 0; i < length; i++)
            crc = (ushort)((crc << 8) ^ _crcTable[((crc >> 8) ^ data[i]) & 0xFF]);
        return crc;
    }

    public static int makeWord(byte lo, byte hi)
    {
        return lo | (hi << 8);
    }

    /// <summary>
    /// The instruction packet for id, with its parameters stuffed and its CRC added.
    /// </summary>
    public static byte[] MakePacket(int id, INSTRUCTION instruction, byte[] parameters)
    {
        List<byte> body = new List<byte>();
        body.Add((byte)instruction);
        body.AddRange(parameters);
        body = _Stuff(body);

        int length = body.Count + 2;
        List<byte> packet = new List<byte> { 0xFF, 0xFF, 0xFD, 0x00, (byte)id, (byte)(length & 0xFF), (byte)(length >> 8) };
        packet.AddRange(body);

        byte[] bytes = packet.ToArray();
        ushort crc = UpdateCRC(0, bytes, bytes.Length);
        packet.Add((byte)(crc & 0xFF));
        packet.Add((byte)(crc >> 8));
        return packet.ToArray();
    }

    static List<byte> _Stuff(List<byte> body)
    {
        List<byte> stuffed = new List<byte>();
        for (int i = 0; i < body.Count; i++)
        {
            stuffed.Add(body[i]);
            if (i >= 2 && body[i] == 0xFD && body[i - 1] == 0xFF && body[i - 2] == 0xFF)
                stuffed.Add(0xFD);
        }
        return stuffed;
    }

    static List<byte> _Unstuff(List<byte> body)
    {
        List<byte> plain = new List<byte>();
        for (int i = 0; i < body.Count; i++)
        {
            plain.Add(body[i]);
            if (i >= 2 && body[i] == 0xFD && body[i - 1] == 0xFF && body[i - 2] == 0xFF && i + 1 < body.Count && body[i + 1] == 0xFD)
                i++;
        }
        return plain;
    }

    /// <summary>
    /// Takes a status packet for id apart: its parameters go to data. The bytes before the header
    /// are skipped; a packet that is cut short is RX_WAITING.
    /// </summary>
    public static COMM_RESULT ParseStatus(List<byte> received, int id, out byte[] data)
    {
        data = null;
        int start = -1;
        for (int i = 0; i + 3 < received.Count; i++)
        {
            if (received[i] == 0xFF && received[i + 1] == 0xFF && received[i + 2] == 0xFD && received[i + 3] == 0x00)
            {
                start = i;
                break;
            }
        }
        if (start < 0 || received.Count < start + (int)PKT_INDEX.INSTRUCTION)
            return COMM_RESULT.RX_WAITING;

        int length = received[start + (int)PKT_INDEX.LENGTH_L] | (received[start + (int)PKT_INDEX.LENGTH_H] << 8);
        int total = (int)PKT_INDEX.INSTRUCTION + length;
        if (received.Count < start + total)
            return COMM_RESULT.RX_WAITING;

        byte[] packet = received.GetRange(start, total).ToArray();
        ushort crc = UpdateCRC(0, packet, total - 2);
        if (length < 4 || packet[total - 2] != (crc & 0xFF) || packet[total - 1] != (crc >> 8))
            return COMM_RESULT.RX_CORRUPT;
        if (packet[(int)PKT_INDEX.ID] != id || packet[(int)PKT_INDEX.INSTRUCTION] != (byte)INSTRUCTION.STATUS)
            return COMM_RESULT.RX_CORRUPT;

        // After the instruction come the error byte and the parameters.
        List<byte> body = _Unstuff(new List<byte>(packet).GetRange((int)PKT_INDEX.INSTRUCTION, length - 2));
        if (body[1] != 0)
            return COMM_RESULT.RX_FAIL;

        data = body.GetRange(2, body.Count - 2).ToArray();
        return COMM_RESULT.RX_SUCCESS;
    }
    #endregion

    #region Transactions
    /// <summary>
    /// Sends one instruction and waits for its status packet.
    /// </summary>
    static COMM_RESULT _Transaction(int id, INSTRUCTION instruction, byte[] parameters, out byte[] data)
    {
        data = null;
        lock (_transaction)
        {
            if (!SerialPortCTRL.IsOpen)
                return COMM_RESULT.TX_FAIL;

            try
            {
                SerialPortCTRL.ClearBuffer();
            }
            catch (Exception)
            {
                return COMM_RESULT.TX_ERROR;
            }

            if (!SerialPortCTRL.Write(MakePacket(id, instruction, parameters)))
                return COMM_RESULT.TX_FAIL;

            List<byte> received = new List<byte>();
            byte[] buffer = new byte[256];
            DateTime deadline = DateTime.Now.AddMilliseconds(statusTimeout);
            while (true)
            {
                COMM_RESULT result = ParseStatus(received, id, out data);
                if (result != COMM_RESULT.RX_WAITING)
                    return result;
                if (DateTime.Now >= deadline)
                    return COMM_RESULT.RX_TIMEOUT;

                try
                {
                    int count = SerialPortCTRL.readPort(buffer, 0, buffer.Length);
                    if (count <= 0 && !SerialPortCTRL.IsOpen)
                        return COMM_RESULT.RX_FAIL;
                    for (int i = 0; i < count; i++)
                        received.Add(buffer[i]);
                }
                catch (TimeoutException)
                {
                }
                catch (Exception)
                {
                    return COMM_RESULT.RX_FAIL;
                }
            }
        }
    }

    public static COMM_RESULT read(int id, int address, int length, ref byte[] data)
    {
        byte[] parameters = { (byte)(address & 0xFF), (byte)(address >> 8), (byte)(length & 0xFF), (byte)(length >> 8) };
        byte[] received;
        COMM_RESULT result = _Transaction(id, INSTRUCTION.READ, parameters, out received);
        if (result != COMM_RESULT.RX_SUCCESS)
            return result;
        if (received.Length < length)
            return COMM_RESULT.RX_CORRUPT;

        if (data == null || data.Length < length)
            data = new byte[length];
        Array.Copy(received, data, length);
        return result;
    }

    static COMM_RESULT _Read(int id, int address, int length, ref long value)
    {
        byte[] data = new byte[length];
        COMM_RESULT result = read(id, address, length, ref data);
        if (result == COMM_RESULT.RX_SUCCESS)
        {
            long read = 0;
            for (int i = length - 1; i >= 0; i--)
                read = (read << 8) | data[i];
            value = read;
        }
        return result;
    }

    public static COMM_RESULT readByte(int id, int address, ref long value)
    {
        return _Read(id, address, 1, ref value);
    }

    public static COMM_RESULT readWord(int id, int address, ref long value)
    {
        return _Read(id, address, 2, ref value);
    }

    public static COMM_RESULT readDWord(int id, int address, ref long value)
    {
        return _Read(id, address, 4, ref value);
    }

    /// <summary>
    /// Writes the low length bytes of value, lowest first.
    /// </summary>
    static COMM_RESULT _Write(int id, int address, int length, long value)
    {
        byte[] parameters = new byte[2 + length];
        parameters[0] = (byte)(address & 0xFF);
        parameters[1] = (byte)(address >> 8);
        for (int i = 0; i < length; i++)
            parameters[2 + i] = (byte)((value >> (8 * i)) & 0xFF);

        byte[] received;
        return _Transaction(id, INSTRUCTION.WRITE, parameters, out received);
    }

    public static COMM_RESULT writeByte(int id, int address, long value)
    {
        return _Write(id, address, 1, value);
    }

    public static COMM_RESULT writeWord(int id, int address, long value)
    {
        return _Write(id, address, 2, value);
    }

    public static COMM_RESULT writeDWord(int id, int address, long value)
    {
        return _Write(id, address, 4, value);
    }
    #endregion
}
