/*
 * Exercises the Renesas boot-mode packet layer and the data splitting behind programming, without
 * a keypad. WithSum builds expected byte strings with the trailing sum, and Receive feeds bytes to
 * a fresh packet in pieces, checking when it reports completion. The tests cover how outgoing
 * commands are laid out, how answers are reassembled and parsed into typed packets, and how error
 * codes become text. They also check how the comms object reacts to an error answer, and how image
 * data is cut into fixed 128-byte blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace M1KPTProgrammer.Tests
{
    /// <summary>
    /// Start Program cannot reach a keypad under Mono, so these test the layers it rests on
    /// </summary>
    public class RenesasProgrammingTests
    {
        /// <summary>
        /// Appends the byte that makes all bytes add to zero modulo 256, e.g. 0x31,2,0,1 sums to
        /// 0x34, so 0xCC is added; larger sums go negative and the byte cast keeps only the low
        /// eight bits, which is still right.
        /// </summary>
        private static byte[] WithSum(params byte[] Data)
        {
            return Data.Concat(new byte[] { (byte)(0x100 - Data.Sum(x => x)) }).ToArray();
        }

        private static clsRenesasBootPacket Receive(params byte[][] Pieces)
        {
            clsRenesasBootPacket Packet = new clsRenesasBootPacket();
            // PacketReceived must answer false for every piece but the last and true for the last,
            // so this also tests that the packet knows its own length.
            for (int Index = 0; Index < Pieces.Length; Index++)
            {
                Assert.Equal(Index == Pieces.Length - 1, Packet.PacketReceived(Pieces[Index]));
            }
            return Packet;
        }

        [Fact]
        public void CommandPacket_HasSizeAndSum_ProgrammingBlockHasAddressAndNoSize()
        {
            // Ordinary commands are command byte, data size, data, then the sum.
            clsRenesasBootPacket Selection = new clsRenesasBootPacket(clsRenesasBootPacket.PacketCommands.DeviceSelection, Encoding.ASCII.GetBytes("R5F6"));
            Assert.Equal(WithSum(0x10, 4, (byte)'R', (byte)'5', (byte)'F', (byte)'6'), Selection.PacketData);

            // The first four bytes are the address and the other 128 the data; the expected packet
            // is 0x50, these 132 bytes and the sum, with no size byte.
            byte[] Block = new byte[132];
            Block[1] = 0x01;
            Block[2] = 0x03;
            Block[3] = 0x80;
            for (int Index = 4; Index < Block.Length; Index++)
            {
                Block[Index] = (byte)Index;
            }
            clsRenesasBootPacket Programming = new clsRenesasBootPacket(clsRenesasBootPacket.PacketCommands.Programming128Byte, Block);
            Assert.Equal(WithSum(new byte[] { 0x50 }.Concat(Block).ToArray()), Programming.PacketData);
        }

        [Fact]
        public void Response_ArrivingInPieces_IsAssembledAndGivesTheSupportedDevice()
        {
            // Size 10 counts the device count byte, the length byte and eight characters; the
            // answer arrives as 1, 5 and then the remaining bytes.
            byte[] Response = WithSum(new byte[] { 0x30, 10, 1, 8 }.Concat(Encoding.ASCII.GetBytes("R5F6RX62")).ToArray());
            clsRenesasBootPacket Packet = Receive(Response.Take(1).ToArray(), Response.Skip(1).Take(5).ToArray(), Response.Skip(6).ToArray());

            Assert.True(Packet.PacketValid());
            clsRenesasSupportedDevicePacket Device = Assert.IsType<clsRenesasSupportedDevicePacket>(Packet.getRenesasPacket());
            // The first four characters of each entry are the device code and the rest of its
            // length is the product name.
            Assert.Equal("R5F6", Device.ListOfSupportedDevices.Single().DeviceCode);
            Assert.Equal("RX62", Device.ListOfSupportedDevices.Single().ProductName);

            // each further device is read from its own place in the answer
            byte[] TwoDevices = WithSum(new byte[] { 0x30, 17, 2, 8 }.Concat(Encoding.ASCII.GetBytes("R5F6RX62")).Concat(new byte[] { 6 }).Concat(Encoding.ASCII.GetBytes("R5F7AB")).ToArray());
            // Size 17 is 1 + (1 + 8) + (1 + 6), and the 6-character entry splits into "R5F7" and
            // "AB".
            List<clsSupportedDevice> Devices = ((clsRenesasSupportedDevicePacket)Receive(TwoDevices).getRenesasPacket()).ListOfSupportedDevices;
            Assert.Equal(new[] { "R5F6 RX62", "R5F7 AB" }, Devices.Select(x => x.DeviceCode + " " + x.ProductName));
        }

        [Fact]
        public void Response_ClockModesAndMultiplicationRatios()
        {
            // Clock modes are the two bytes after the size.
            clsRenesasBootPacket ClockModes = Receive(WithSum(0x31, 2, 0, 1));
            Assert.Equal(new byte[] { 0, 1 }, Assert.IsType<clsRenesasClockModePacket>(ClockModes.getRenesasPacket()).ListOfClockModes);

            // Here the 2 after the size is not in the list, which holds only 4 and 8.
            clsRenesasBootPacket Ratios = Receive(WithSum(0x32, 3, 2, 4, 8));
            Assert.Equal(new byte[] { 4, 8 }, Assert.IsType<clsRenesasMultiplicationRatioPacket>(Ratios.getRenesasPacket()).ListOfMultiplicationRatio);
        }

        [Fact]
        public void Response_WithBadSum_IsNotValid()
        {
            byte[] Response = WithSum(0x31, 2, 0, 1);
            // Raising the last byte by one leaves the total at 1 instead of 0.
            Response[Response.Length - 1]++;
            Assert.False(Receive(Response).PacketValid());
        }

        [Fact]
        public void ErrorResponse_IsTwoBytesWithoutSum_AndGivesItsText()
        {
            // An error answer is two bytes with no sum, so the first byte alone is not complete.
            clsRenesasBootPacket Error = Receive(new byte[] { 0x90 }, new byte[] { 0x21 });
            Assert.True(Error.PacketValid());
            Assert.Equal("Device Code Mismatch Error", Error.getErrorText());

            clsRenesasBootPacket ClockModeError = Receive(new byte[] { 0x91, 0x22 });
            Assert.True(ClockModeError.PacketValid());
            Assert.Equal("Clock Mode Mismatch Error", ClockModeError.getErrorText());

            clsRenesasBootPacket ProgrammingError = Receive(new byte[] { 0xD0, 0x11 });
            Assert.True(ProgrammingError.PacketValid());
            Assert.Equal("Sum Check Error", ProgrammingError.getErrorText());

            // A code with no known text is shown in hex after "Command Error".
            Assert.Equal("Command Error 0x43", Receive(new byte[] { 0x80, 0x43 }).getErrorText());

            // A lone 0x06 is a complete packet.
            clsRenesasBootPacket Ack = Receive(new byte[] { 0x06 });
            Assert.Equal(clsRenesasBootPacket.PacketCommandResponses.Ack, Ack.CommandResponse);
        }

        [Fact]
        public void NewBitRateSelection_ErrorAnswer_EndsProgrammingWithItsText()
        {
            clsRenesasComms Comms = new clsRenesasComms();
            BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            // The private state and timer are set by reflection so the received-packet step can be
            // driven on its own.
            FieldInfo State = typeof(clsRenesasComms).GetField("CommFunctionState", Private);
            State.SetValue(Comms, Enum.Parse(State.FieldType, "SendNewBitRateSelection"));
            typeof(clsRenesasComms).GetField("CommsTimoutTimer", Private).SetValue(Comms, new System.Windows.Forms.Timer());
            List<string> Events = new List<string>();
            Comms.ProgrammingEvent += (ProgramEvent, StatusMessage) => Events.Add(ProgramEvent + ": " + StatusMessage);

            // 0xBF 0x24 must raise exactly one event, a ProgrammingError carrying the text for
            // code 0x24.
            TestData.Call(Comms, "ProcessReceivedPacket", Receive(new byte[] { 0xBF, 0x24 }));
            Assert.Equal(new[] { "ProgrammingError: Bit Rate Selection Not Available" }, Events);
        }

        [Fact]
        public void ProgramData_IsCutInto128ByteBlocksOnBlockBoundaries_PaddedWithFF()
        {
            byte[] First = Enumerable.Repeat((byte)0x11, 0x10).ToArray();
            byte[] Second = Enumerable.Repeat((byte)0x22, 0x60).ToArray();
            // The data covers 0x10010 to 0x1001F and 0x10040 to 0x1009F, so the second piece
            // crosses the 0x10080 boundary and is split between two blocks.
            clsDataBlockManager DataBlockManager = new clsDataBlockManager(new List<clsDataBlock> { new clsDataBlock(0x10010, First), new clsDataBlock(0x10040, Second) });

            // 255 is the byte used to fill the gaps.
            List<clsDataBlock> Blocks = DataBlockManager.getFixedSizeDataBlocks(128, 255);

            Assert.Equal(new uint[] { 0x10000, 0x10080 }, Blocks.Select(x => x.StartAddress).ToArray());
            Assert.True(Blocks.All(x => x.Data.Length == 128));
            // The expected image holds the 256 bytes from 0x10000, with each piece placed at its
            // offset from that address.
            byte[] Expected = Enumerable.Repeat((byte)0xFF, 256).ToArray();
            First.CopyTo(Expected, 0x10);
            Second.CopyTo(Expected, 0x40);
            Assert.Equal(Expected, Blocks[0].Data.Concat(Blocks[1].Data).ToArray());
        }
    }
}
