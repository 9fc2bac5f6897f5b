/*
 * Builds and checks framed packets protected by a 16-bit CRC for a serial link. setPacketData lays
 * out a Type3 packet from a KeypadCommsCommand (type, big-endian total length, zero sequence
 * number, command, data type, data and CRC) and SLIP-encodes it into TransmitData. On the receive
 * side, an unframed byte array is wrapped by the one-argument constructor, checked with
 * PacketValid and then read through the properties, which use the Type3 offsets. DisplayData shows
 * whichever side is set as hex.
 */
using System;
using System.Collections.Generic;

namespace M1KPTProgrammer
{
    class clsKeypadPacket
    {
        #region enums
        public enum PacketTypes : byte
        {
            Type1 = 0x01,
            Type2 = 0x02,
            Type3 = 0x03            
        }

        public enum PacketCommands : byte
        {
            Ack = 0x00,
            Nak = 0x01,
            SendData = 0x02,
            RequestData = 0x03,
            ResponseToRequestData = 0x04    
        }

        public enum PacketDataTypes : byte
        {
            DeviceIDAndVersion = 0x00,
            MemoryMappedData16Bit = 0x01,
            MemoryMappedData32Bit = 0x02,
            StructuredData = 0x03,
            Strings = 0x04,
            ProductCommand = 0x05,
            M1Packet = 0x06
        }

        /// <summary>
        /// Offsets for the Type2 layout. Only its PacketType offset, 0, is read here, and it equals
        /// the Type3 offset.
        /// </summary>
        private enum PacketPositionType2
        {
            PacketType = 0,
            PacketLengthLSB = 1,
            PacketLengthMSB = 2,
            SequenceNumberLSB = 3,
            SequenceNumberMSB = 4,
            PacketCommand = 5,
            DataType = 6,
            DataStart = 7,
            DeviceIDData = 7,
            MemorySection = 7,
            ProductCommand = 7,
            MemorySectionItem = 8,
            ProductCommandData = 8,
            StringData = 9,
            StartAddressLSB = 8,
            StartAddressMSB = 9,
            DataLengthLSB = 10,
            DataLengthMSB = 11

        }

        /// <summary>
        /// Offsets for the Type3 layout used when building and reading packets. Byte 1 has no name,
        /// and multi-byte fields are stored most significant byte first.
        /// </summary>
        private enum PacketPositionType3
        {
            PacketType = 0,
            PacketLengthMSB = 2,
            PacketLengthLSB = 3,
            SequenceNumberMSB = 4,
            SequenceNumberLSB = 5,
            PacketCommand = 6,
            DataType = 7,
            DataStart = 8,
            DeviceIDData = 8,
            MemorySection = 8,
            ProductCommand = 8,
            MemorySectionItem = 9,
            ProductCommandData = 9,
            StringData = 10,
            StartAddressLSB = 9,
            StartAddressMSB = 10,
            DataLengthLSB = 11,
            DataLengthMSB = 12
        }
        #endregion

        #region variables
        /// <summary>
        /// PacketValid uses 9 as the minimum length. setPacketData adds one more byte, so a built
        /// packet has 10 bytes of header and CRC around its data.
        /// </summary>
        private const byte PacketOverhedSize = 9;

        private byte[] packetData;
        public byte[] Packet 
        {
            get { return packetData; }
        }

        private byte[] transmitData;
        public byte[] TransmitData
        {
            get { return transmitData; }
        }

        private int iNewDataStartPosition;

        #region properties
        /// <summary>
        /// Reads byte 6 using the Type3 layout, as PacketDataType and PacketLength also do.
        /// </summary>
        public PacketCommands PacketCommand
        {
            get{ return (PacketCommands)packetData[(int)PacketPositionType3.PacketCommand]; }
        }

        public PacketTypes PacketType
        {
            get { return (PacketTypes)packetData[(int)PacketPositionType2.PacketType]; }
        }

        public PacketDataTypes PacketDataType
        {
            get { return (PacketDataTypes)packetData[(int)PacketPositionType3.DataType]; }
        }

        /// <summary>
        /// Big-endian length taken from bytes 2 and 3; for example, 0x00, 0x0C gives 12.
        /// </summary>
        public int PacketLength
        {
            get { return packetData[(int)PacketPositionType3.PacketLengthMSB] * 0x100 + packetData[(int)PacketPositionType3.PacketLengthLSB]; }
        }

        /// <summary>
        /// Strips the 8-byte header and the 2-byte CRC, so a 12-byte packet gives 2 data bytes; the
        /// packet must be at least 10 bytes long.
        /// </summary>
        public byte[] PacketData
        {
            get 
            {
                byte[] Data = new byte[packetData.Length - 10];
                Array.Copy(packetData, (int)PacketPositionType3.DataStart, Data, 0, Data.Length);
                return Data;
            }
        }
        #endregion
        #endregion

        #region methods
        public clsKeypadPacket()
        {

        }

        public clsKeypadPacket(byte[] RxData)
        {
            packetData = RxData;

        }
        
        #region standard we packets

        #region check packet
        /// <summary>
        /// Accepts only a Type3 packet whose length field matches its real size and whose CRC
        /// checks out. The CRC test expects CRC16.CalculateCRC16 over the whole packet, stored CRC
        /// included, to return 0.
        /// </summary>
        public bool PacketValid()
        {
            if (packetData == null)
                return false;

            if(packetData.Length < PacketOverhedSize)
                return false;

            //check if it is a type3 packet
            if(PacketType != PacketTypes.Type3)
                return false;

            //check that then packet length equals
            if (packetData.Length != PacketLength)
                return false;

            //check CRC
            if (CRC16.CalculateCRC16(packetData, packetData.Length) != 0)
                return false;

            return true;
        }
        #endregion

        #region New Packet
        /// <summary>
        /// Example: a command with no data gives a 10-byte packet with length bytes 00 0A and the
        /// CRC in bytes 8 and 9, and TransmitData holds the SLIP frame of those 10 bytes.
        /// </summary>
        public void setPacketData(KeypadCommsCommand CommsCommand)
        {
            int intAddtionalData;
            if (CommsCommand.Data == null)
                intAddtionalData = 0;
            else
                intAddtionalData = CommsCommand.Data.Length;

            //create the packet
            packetData = new byte[intAddtionalData + PacketOverhedSize + 1];

            //add the packet data
            packetData[(int)PacketPositionType3.PacketType] = (byte)PacketTypes.Type3;
            packetData[(int)PacketPositionType3.PacketLengthMSB] = (byte)(packetData.Length >> 8);
            packetData[(int)PacketPositionType3.PacketLengthLSB] = (byte)packetData.Length;
            packetData[(int)PacketPositionType3.SequenceNumberLSB] = 0;
            packetData[(int)PacketPositionType3.SequenceNumberMSB] = 0;
            packetData[(int)PacketPositionType3.PacketCommand] = (byte)CommsCommand.PacketCommand;
            packetData[(int)PacketPositionType3.DataType] = (byte)CommsCommand.DataType;
            // Null or empty data skips the copy, leaving a packet of header and CRC only.
            if(intAddtionalData > 0)
                Array.Copy(CommsCommand.Data, 0, packetData, (int)PacketPositionType3.DataStart, CommsCommand.Data.Length);

            //calculate packet Check Sum
            setPacketCRC(packetData);

            //create the SLIP packet to send
            transmitData = clsSLIPPacket.getSlipPacket(packetData);
        }

        /// <summary>
        /// Computes the CRC over all but the last two bytes and stores it, high byte first, in
        /// those two bytes, so the array must already have its final length.
        /// </summary>
        public void setPacketCRC(byte[] Packet)
        {
            int CRC = CRC16.CalculateCRC16(Packet, Packet.Length - 2);
            Packet[Packet.Length - 2] = (byte)(CRC >> 8);
            Packet[Packet.Length - 1] = (byte)CRC;
        }
        #endregion
        #endregion

        #region Display data
        /// <summary>
        /// This method displays the packet data in 
        /// string format
        /// </summary>
        public string DisplayData()
        {
            //check if data has been sent and display it if it has
            string Data = string.Empty;
            // A built packet shows its SLIP-encoded bytes and a received one shows the raw packet;
            // with neither set, the result is an empty string.
            if (transmitData != null)
            {
                Data = "Tx: \r\n";
                Data += getStringBytes(transmitData) + "\r\n";
            }
            else if (packetData != null)
            {
                Data = "Rx \r\n";
                Data += getStringBytes(packetData) + "\r\n";
            }

            return Data;
        }

        /// <summary>
        /// Formats the bytes as space-separated hex and removes the trailing space; for example,
        /// {0x01, 0xC0} gives "01 C0".
        /// </summary>
        private string getStringBytes(byte[] Data)
        {
            string sData = string.Empty;
            foreach (byte TxByte in Data)
            {
                sData += TxByte.ToString("X2") + " ";
            }
            if(sData.Length >0)
                sData = sData.Remove(sData.Length - 1);

                return sData;
        }
        #endregion
        #endregion
    }
}
