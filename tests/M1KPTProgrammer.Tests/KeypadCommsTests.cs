/*
 * Tests for the packet and framing layers under Keypad Information. A request is built with
 * clsKeypadPacket, framed with SLIP, unframed with clsSLIPPacket and checked by its CRC. A keypad
 * answer is built by hand, framed, split into two pieces and decoded into device information. The
 * CRC test checks both CRC16 variants against the usual check string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace M1KPTProgrammer.Tests
{
    /// <summary>
    /// Keypad Information cannot reach a keypad under Mono, so these test the layers it rests on
    /// </summary>
    public class KeypadCommsTests
    {
        /// <summary>
        /// Takes the packets out of the received bytes as clsKeypadComms.ReceivedData does
        /// </summary>
        private static List<byte[]> Unframe(params byte[][] Pieces)
        {
            // One receiver is kept across all pieces, so a packet split between pieces is joined
            // before its end byte is found.
            clsSLIPPacket RxSLIPPacket = new clsSLIPPacket();
            List<byte[]> Packets = new List<byte[]>();
            foreach (byte[] Piece in Pieces)
            {
                RxSLIPPacket.SlipPacketAddData(Piece);
                // Drains every complete packet in the buffer; zero-length packets are skipped.
                while (RxSLIPPacket.SlipPacketEndFound())
                {
                    byte[] Packet = RxSLIPPacket.getPacketData();
                    if (Packet.Length > 0)
                        Packets.Add(Packet);
                }
            }
            return Packets;
        }

        [Fact]
        public void DeviceInformationRequest_IsSlipFramed_AndDecodesToAValidPacket()
        {
            clsKeypadPacket Request = new clsKeypadPacket();
            Request.setPacketData(new KeypadCommsCommand(clsKeypadPacket.PacketCommands.RequestData, clsKeypadPacket.PacketDataTypes.DeviceIDAndVersion));

            Assert.Equal(0xC0, Request.TransmitData.First());
            Assert.Equal(0xC0, Request.TransmitData.Last());
            byte[] Packet = Unframe(Request.TransmitData).Single();
            // The fourth byte is the whole packet length: 8 header bytes plus 2 CRC bytes give 10
            // for a request with no data.
            Assert.Equal(new byte[] { 3, 0, 0, 10, 0, 0, 3, 0 }, Packet.Take(8).ToArray());
            Assert.True(new clsKeypadPacket(Packet).PacketValid());
        }

        [Fact]
        public void KeypadAnswer_GivesModelVersionsAndManufactureDate_ThroughSlipEscaping_AndABadCrcIsRefused()
        {
            byte[] DeviceData =
            {
                0x00, 0x3D, 2, 5, 7, 0xC0, 0, 2, (byte)'e', (byte)'n', 0, 0,
                1, 2, 3, 0xDB, 0, 2, (byte)'e', (byte)'n', 0, 0,
                4, 1, 0, 0,
                15, 6, 0x07, 0xE9, 10, 20, 30, 0x01, 0xF4, 0, 1, 0
            };
            // Same layout as the request, with the length byte set to the data length plus 10 and
            // two zero bytes left for the CRC.
            byte[] Answer = new byte[] { 3, 0, 0, (byte)(DeviceData.Length + 10), 0, 0, 4, 0 }.Concat(DeviceData).Concat(new byte[2]).ToArray();
            // setPacketCRC fills in the trailing CRC so that PacketValid accepts the packet.
            new clsKeypadPacket().setPacketCRC(Answer);
            byte[] Framed = clsSLIPPacket.getSlipPacket(Answer);

            // The data holds 0xC0 and 0xDB, which SLIP escapes, so only the two framing bytes
            // remain 0xC0, and the bytes must come back unchanged after unframing.
            Assert.Equal(2, Framed.Count(x => x == 0xC0));
            byte[] Received = Unframe(Framed.Take(20).ToArray(), Framed.Skip(20).ToArray()).Single();
            Assert.Equal(Answer, Received);
            clsKeypadPacket Packet = new clsKeypadPacket(Received);
            Assert.True(Packet.PacketValid());

            KeypadCommsDeviceIDAndVersionInformation Information = Assert.IsType<KeypadCommsDeviceIDAndVersionInformation>(
                KeypadCommsCommand.getKeypadCommsCommandClass(Packet.PacketCommand, Packet.PacketDataType, Packet.PacketData));
            Assert.Equal("M1 Touch Screen Keypad", Information.ModelName);
            Assert.Equal(new byte[] { 2, 5, 7, 0xC0 }, new[] { Information.FirmwareVersionMSB, Information.FirmwareVersionLSB, Information.FirmwareVersionBuild, Information.FirmwareVersionMinor });
            Assert.Equal(new byte[] { 1, 2, 3, 0xDB }, new[] { Information.BootLoaderVersionMSB, Information.BootLoaderVersionLSB, Information.BootLoaderVersionBuild, Information.BootLoaderVersionMinor });
            Assert.Equal("Kestrel", Information.BootLoaderCompanyNameText);
            Assert.Equal(0x0401, Information.HardwareVersion);
            Assert.Equal(new DateTime(2025, 6, 15, 10, 20, 30, 500), Information.ManufactureDate);

            // Flipping one bit after the header must make PacketValid fail.
            Received[10] ^= 0x01;
            Assert.False(new clsKeypadPacket(Received).PacketValid());
        }

        [Fact]
        public void Crc16_GivesTheStandardCheckValues()
        {
            byte[] Data = Encoding.ASCII.GetBytes("123456789");
            // Check values for the ASCII string 123456789: polynomial 0x8005 starting from 0, and
            // polynomial 0x1021 starting from 0xFFFF.
            Assert.Equal(0xFEE8, CRC16.CalculateCRC16(Data, Data.Length));
            Assert.Equal(0x29B1, CRC16.CalculateCRC16CCITT(Data));
        }
    }
}
