/*
 * Builds the payload for a 32-bit memory-mapped data command: an 8-byte big-endian header with the
 * data type, the start address and the data length, followed by the caller's data bytes.
 */
using System;
using System.Collections.Generic;

namespace M1KPTProgrammer
{
    internal class KeypadCommsCommandMemoryMappedData32Bit : KeypadCommsCommand
    {
        public KeypadCommsCommandMemoryMappedData32Bit(clsKeypadPacket.PacketCommands PacketCommand,UInt16 DataType,UInt32 StartAddress, byte[] Data)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.MemoryMappedData32Bit)
        {
            // Only the low 16 bits of the data length are written to bytes 6-7, so 300 bytes of
            // data give 0x01, 0x2C there.
            this.Data = new byte[Data.Length + 8];
            this.Data[0] = (byte)(DataType >> 8);
            this.Data[1] = (byte)DataType;
            this.Data[2] = (byte)(StartAddress >> 24);
            this.Data[3] = (byte)(StartAddress >> 16);
            this.Data[4] = (byte)(StartAddress >> 8);
            this.Data[5] = (byte)(StartAddress);
            this.Data[6] = (byte)(Data.Length >> 8);
            this.Data[7] = (byte)Data.Length;
            Data.CopyTo(this.Data, 8);
        }
    }
}
