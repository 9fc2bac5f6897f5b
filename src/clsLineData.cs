/*
 * Holds one parsed S-record data line as a data block, and writes it, or the part of it inside an
 * address range, back out as an S1, S2 or S3 record line.
 */
using System;

namespace M1KPTProgrammer
{
    internal class clsLineData : clsDataBlock
    {
        /// <summary>
        /// LineBytes holds the decoded bytes after the count field: AddressBytes big-endian address
        /// bytes, then the data, then one checksum byte that is left out. For example, 12 34 AA BB
        /// CS with 2 address bytes gives address 0x1234 and data AA BB.
        /// </summary>
        public clsLineData(int AddressBytes, byte[] LineBytes)
        {
            uint Address = 0;
            for (int b = 0; b < AddressBytes; b++)
            {
                Address <<= 8;
                Address += LineBytes[b];
            }
            byte[] newData = new byte[LineBytes.Length - AddressBytes - 1];
            Array.Copy(LineBytes, AddressBytes, newData, 0, newData.Length);
            this.setDataBlock(Address, newData);
        }

        public string getMot(uint StartAddress, uint EndAddress)
        {
            if (EndAddress < this.StartAddress) return string.Empty;
            if (StartAddress >= this.StartAddress + this.Data.Length) return string.Empty;
            byte Checksum = 0;

            long byteCount;
            uint AddressByteCount;
            uint internalStartAddress;
            if (StartAddress > this.StartAddress)
                internalStartAddress = StartAddress - this.StartAddress;
            else
                internalStartAddress = 0;
            byteCount = this.Data.Length - internalStartAddress;
            // Trims bytes past EndAddress: a 16-byte line at 0x1000 with range 0x1004..0x1007
            // starts at offset 4 with 12 bytes, loses 0x1010 - 0x1007 - 1 = 8 of them, and keeps
            // 4.
            if (EndAddress < this.StartAddress + this.Data.Length)
                byteCount -= this.StartAddress + this.Data.Length - EndAddress - 1;

            string line = "S";
            uint MotAddress = this.StartAddress + internalStartAddress;
            uint FinalMotAddress = (uint)(MotAddress + byteCount - 1);
            // The record type follows the last address emitted, so the address field is as narrow
            // as that address allows.
            if (FinalMotAddress <= 0xffff) //16bit Address
            {
                AddressByteCount = 2;
                line += "1";
                Checksum += (byte)((MotAddress >> 8) + (MotAddress & 0xff));
            }
            else if (FinalMotAddress <= 0xffffff) //24bit Address
            {
                AddressByteCount = 3;
                line += "2";
                Checksum += (byte)(((MotAddress >> 16) & 0xff) + ((MotAddress >> 8) & 0xff) + (MotAddress & 0xff));
            }
            else //32bit Address
            {
                AddressByteCount = 4;
                line += "3";
                Checksum += (byte)(((MotAddress >> 24) & 0xff) + ((MotAddress >> 16) & 0xff) + ((MotAddress >> 8) & 0xff) + (MotAddress & 0xff));
            }
            // The count covers the address bytes, the data and the checksum byte; the checksum is
            // the ones' complement of the low byte of count, address bytes and data summed.
            line += (AddressByteCount + byteCount + 1).ToString("X2");
            Checksum += (byte)(AddressByteCount + byteCount + 1);
            line += MotAddress.ToString("X" + (AddressByteCount * 2).ToString());

            for (uint i = internalStartAddress; i < byteCount + internalStartAddress; i++)
            {
                Checksum += Data[i];
                line += Data[i].ToString("X2");
            }
            line += ((byte)~Checksum).ToString("X2");
            return line;
        }
    }
}
