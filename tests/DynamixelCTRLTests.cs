using System.Collections.Generic;
using System.IO;
using TaldeNex;
using Xunit;

/// <summary>
/// Protocol 2.0 packets: the constant packets TaskPacketCommander holds are the test vectors, and
/// the controller stand-in answers the transactions.
/// </summary>
public class DynamixelCTRLTests : SceneTest
{
    [Fact]
    public void InstructionPacketsMatchTheKnownPackets()
    {
        Assert.Equal(TaskPacketCommander.ping, DynamixelCTRL.MakePacket(200, INSTRUCTION.PING, new byte[0]));
        Assert.Equal(TaskPacketCommander.reboot, DynamixelCTRL.MakePacket(200, INSTRUCTION.REBOOT, new byte[0]));
        Assert.Equal(TaskPacketCommander.rebootBroadcast, DynamixelCTRL.MakePacket(0xFE, INSTRUCTION.REBOOT, new byte[0]));
        Assert.Equal(TaskPacketCommander.playMode, DynamixelCTRL.MakePacket(200, INSTRUCTION.WRITE, new byte[] { 21, 0, 1 }));
        Assert.Equal(TaskPacketCommander.bootloader, DynamixelCTRL.MakePacket(200, INSTRUCTION.WRITE, new byte[] { 21, 0, 4 }));
    }

    [Fact]
    public void AHeaderInsideTheParametersIsStuffed()
    {
        byte[] packet = DynamixelCTRL.MakePacket(200, INSTRUCTION.WRITE, new byte[] { 10, 0, 0xFF, 0xFF, 0xFD });

        // Instruction, 5 parameters, the stuffed FD and the CRC.
        Assert.Equal(9, packet[5]);
        // Index 7 is the instruction byte (WRITE, 3), after the four header bytes, the ID and the
        // two length bytes; the FD of the FF FF FD run in the parameters comes out doubled.
        Assert.Equal(new byte[] { 3, 10, 0, 0xFF, 0xFF, 0xFD, 0xFD }, new List<byte>(packet).GetRange(7, 7).ToArray());
    }

    static List<byte> Status(byte error, params byte[] parameters)
    {
        // The length field counts the instruction, the error byte, the parameters and the two CRC
        // bytes, hence parameters + 4; the ID is fixed at 200.
        List<byte> body = new List<byte> { 0xFF, 0xFF, 0xFD, 0x00, 200, (byte)(parameters.Length + 4), 0, 0x55, error };
        body.AddRange(parameters);
        ushort crc = DynamixelCTRL.UpdateCRC(0, body.ToArray(), body.Count);
        body.Add((byte)(crc & 0xFF));
        body.Add((byte)(crc >> 8));
        return body;
    }

    [Fact]
    public void StatusPacketsAreCheckedAndTakenApart()
    {
        byte[] data;
        List<byte> good = Status(0, 0x34, 0x12);
        // The two junk bytes ahead of the header must be skipped.
        good.InsertRange(0, new byte[] { 0, 0 });
        Assert.Equal(COMM_RESULT.RX_SUCCESS, DynamixelCTRL.ParseStatus(good, 200, out data));
        Assert.Equal(new byte[] { 0x34, 0x12 }, data);

        List<byte> corrupt = Status(0, 0x34, 0x12);
        // Index 9 is the first parameter, so flipping one bit there breaks the CRC.
        corrupt[9] ^= 1;
        Assert.Equal(COMM_RESULT.RX_CORRUPT, DynamixelCTRL.ParseStatus(corrupt, 200, out data));
        // A packet from ID 200 parsed while expecting 201 counts as corrupt, not as a timeout; an
        // error byte of 1 gives RX_FAIL, and a packet cut right after its error byte gives
        // RX_WAITING.
        Assert.Equal(COMM_RESULT.RX_CORRUPT, DynamixelCTRL.ParseStatus(Status(0), 201, out data));
        Assert.Equal(COMM_RESULT.RX_FAIL, DynamixelCTRL.ParseStatus(Status(1), 200, out data));
        Assert.Equal(COMM_RESULT.RX_WAITING, DynamixelCTRL.ParseStatus(Status(0, 1, 2).GetRange(0, 9), 200, out data));
    }

    [Fact]
    public void ReadsAndWritesReachTheController()
    {
        using (ControllerStandIn controller = new ControllerStandIn(tempDir, "COM7", "--set", "20=305419896:4"))
        {
            Assert.True(SerialPortCTRL.openPort(Path.Combine(tempDir, @"\\.\COM7")));
            long value = -1;

            Assert.Equal(COMM_RESULT.RX_SUCCESS, DynamixelCTRL.readDWord(200, 20, ref value));
            Assert.Equal(0x12345678, value);
            Assert.Equal(COMM_RESULT.RX_SUCCESS, DynamixelCTRL.writeWord(200, 30, 0x0201));
            // Reading the byte at 31 after writing 0x0201 at 30 gives 2, so the word goes low byte
            // first.
            Assert.Equal(COMM_RESULT.RX_SUCCESS, DynamixelCTRL.readByte(200, 31, ref value));
            Assert.Equal(2, value);
            byte[] bytes = null;
            Assert.Equal(COMM_RESULT.RX_SUCCESS, DynamixelCTRL.read(200, 30, 2, ref bytes));
            Assert.Equal(0x0201, DynamixelCTRL.makeWord(bytes[0], bytes[1]));
            Assert.Contains("write address=30 length=2 value=513", controller.Log);

            // Nothing answers for another ID.
            Assert.Equal(COMM_RESULT.RX_TIMEOUT, DynamixelCTRL.readByte(201, 0, ref value));
        }
    }

    public override void Dispose()
    {
        SerialPortCTRL.ClosePort();
        base.Dispose();
    }
}
