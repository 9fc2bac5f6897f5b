/*
 * Builds and parses structured-data payloads, which start with a 4-byte big-endian header holding
 * the data type and then the item number. The item bytes follow the header. There are four
 * constructors: one takes raw bytes, one a fixed-width ASCII string, one a received packet to
 * decode, and one builds a header-only request. getDataString reads the bytes after the header
 * back as ASCII text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace M1KPTProgrammer
{
    internal class KeypadCommsCommandStructuredData : KeypadCommsCommand
    {
        ushort structuredDataType;
        ushort structuredDataItemNumber;
        /// <summary>
        /// Keeps the item bytes as given, separate from the base class's Data payload. The
        /// StructuredDataType and StructuredDataItemNumber setters change only these fields and
        /// never touch the payload bytes.
        /// </summary>
        byte[] data;

        #region Field Accessors
        public UInt16 StructuredDataType
        {
            get { return structuredDataType; }
            set { structuredDataType = value; }
        }
        public UInt16 StructuredDataItemNumber
        {
            get { return structuredDataItemNumber; }
            set { structuredDataItemNumber = value; }
        }
        #endregion
        #region Constructors
        public KeypadCommsCommandStructuredData(clsKeypadPacket.PacketCommands PacketCommand, ushort DataType, ushort DataItemNumber, byte[] Data)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.StructuredData)
        {
            this.structuredDataType = DataType;
            this.structuredDataItemNumber = DataItemNumber;
            this.data = Data;
            this.Data = new byte[Data.Length + 4];
            this.Data[0] = (byte)(DataType >> 8);
            this.Data[1] = (byte)(DataType >> 0);
            this.Data[2] = (byte)(DataItemNumber >> 8);
            this.Data[3] = (byte)(DataItemNumber >> 0);
            Data.CopyTo(this.Data, 4);
        }

        public KeypadCommsCommandStructuredData(clsKeypadPacket.PacketCommands PacketCommand, ushort DataType, ushort DataItemNumber, string Data, ushort MaximumStringLength)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.StructuredData)
        {
            this.structuredDataType = DataType;
            this.structuredDataItemNumber = DataItemNumber;
            this.data = Encoding.ASCII.GetBytes(Data);
            // The payload is always MaximumStringLength + 4 bytes long. A shorter string is
            // followed by zero bytes and a longer one is cut off. For example, "HELLO" with a
            // maximum of 8 gives 5 text bytes and then 3 zeros.
            this.Data = new byte[MaximumStringLength + 4];
            this.Data[0] = (byte)(DataType >> 8);
            this.Data[1] = (byte)(DataType >> 0);
            this.Data[2] = (byte)(DataItemNumber >> 8);
            this.Data[3] = (byte)(DataItemNumber >> 0);
            Array.Copy(this.data, 0, this.Data, 4, Math.Min(this.data.Length, MaximumStringLength));
        }
 
        /// <summary>
        /// Uses the received payload array as it is. The array needs at least 4 bytes, or decoding
        /// the header throws.
        /// </summary>
        public KeypadCommsCommandStructuredData(clsKeypadPacket.PacketCommands PacketCommand, byte[] PacketData)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.StructuredData)
        {
            this.Data = PacketData;
            // The high byte comes first, so bytes 0x01, 0x02 give 1*256 + 2 = 258.
            this.structuredDataType = (UInt16)(PacketData[0] * 256 + PacketData[1]);
            this.structuredDataItemNumber = (UInt16)(PacketData[2] * 256 + PacketData[3]);
        }

        public KeypadCommsCommandStructuredData(clsKeypadPacket.PacketCommands PacketCommand, UInt16 DataType, UInt16 DataItemNumber)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.StructuredData)
        {
            this.structuredDataType = DataType;
            this.structuredDataItemNumber = DataItemNumber;
            this.data = Data;
            this.Data = new byte[4];
            this.Data[0] = (byte)(DataType >> 8);
            this.Data[1] = (byte)(DataType >> 0);
            this.Data[2] = (byte)(DataItemNumber >> 8);
            this.Data[3] = (byte)(DataItemNumber >> 0);
        }
        #endregion
        #region Local Methods
        public string getDataString()
        {
            List<byte> List = Data.ToList();
            // The search starts at index 4, so zero bytes inside the header are ignored. IndexOf
            // returns -1 when there is no zero byte, and then every byte after the header is used.
            // For example, [0,1,0,2,'A','B',0,0] finds the zero at index 6, which gives a length
            // of 2 and the text "AB".
            int Index = List.IndexOf(0x00, 4);
            if (Index < 4)
                Index = Data.Length - 4;
            else
                Index -= 4;

            return Encoding.ASCII.GetString(Data, 4, Index);
        }
        #endregion
    }
}
