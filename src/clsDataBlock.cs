/*
 * Holds one run of bytes together with the address of its first byte, and answers questions about
 * that run in address terms. Range tests, sub-range copies, byte access and copying into a larger
 * image all turn an address into an array index by subtracting the start address, so the block
 * covers StartAddress through EndAddress inclusive. getDataHexText renders the bytes as a dump of
 * 16 bytes per row, with rows aligned to address multiples of 16.
 */
using System;
using System.Linq;
using System.Text;

namespace M1KPTProgrammer
{
    internal class clsDataBlock
    {
        private uint startAddress;
        public uint StartAddress
        {
            get { return startAddress; }
            set { startAddress = value; }
        }
        public uint EndAddress
        {
            // Inclusive last address: a block at 0x100 holding 16 bytes ends at 0x10F.
            get { return (uint)(startAddress + data.Length - 1); }
        }
        private byte[] data;

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
        public clsDataBlock() { }
        public clsDataBlock(uint StartAddress, byte[] Data)
        {
            startAddress = StartAddress;
            data = Data;
        }

        public void setDataBlock(uint StartAddress, byte[] Data)
        {
            startAddress = StartAddress;
            data = Data;
        }

        public bool FullyInRange(uint StartAddress, uint EndAddress)
        {
            if (startAddress >= StartAddress && this.EndAddress <= EndAddress) return true;
            return false;
        }

        /// <summary>
        /// True when the two inclusive ranges overlap at all: the block's start or end lies inside
        /// the range, or the block covers the whole range.
        /// </summary>
        public bool PartInRange(uint StartAddress, uint EndAddress)
        {
            if (startAddress >= StartAddress && startAddress <= EndAddress) return true;
            if (this.EndAddress >= StartAddress && this.EndAddress <= EndAddress) return true;
            if (startAddress <= StartAddress && this.EndAddress >= EndAddress) return true;

            return false;
        }
        /// <summary>
        /// Clamps both ends of the range to the block's own bounds and copies that part into a new
        /// block; for a block 0x100..0x10F and range 0x108..0x200 the result starts at 0x108 with 8
        /// bytes. The range is expected to overlap the block.
        /// </summary>
        public clsDataBlock getDataBlockRange(uint StartAddress, uint EndAddress)
        {
            byte[] newData;
            uint internalStartAddress;
            if (StartAddress > startAddress)
                internalStartAddress = StartAddress;
            else
                internalStartAddress = startAddress;
            uint internalEndAddress;
            if (EndAddress < this.EndAddress)
                internalEndAddress = EndAddress;
            else
                internalEndAddress = this.EndAddress;
            newData = new byte[internalEndAddress - internalStartAddress + 1];
            Array.Copy(data, internalStartAddress - startAddress, newData, 0, newData.Length);
            return new clsDataBlock(internalStartAddress, newData);
        }

        public string getDataHexText()
        {
            int i;
            uint Address;
            int CurPos;
            StringBuilder HexString = new StringBuilder();
            Address = 0;
            CurPos = 0;
            string AsciiString = string.Empty;
            Address = this.startAddress;
            // Column of the first byte within its 16-byte row; a block starting at 0x1003 gives 3,
            // so the row is labelled 00001000 and three blank hex and ASCII slots are padded
            // before the first byte.
            CurPos = (int)Address & 0xf; // To ensure i starts at multiple of 16
            if (CurPos != 0)
            {
                HexString.Append((Address & 0xfffffff0).ToString("X8") + ":");
                for (i = 0; i < CurPos; i++)
                {
                    HexString.Append("   ");
                    AsciiString += " ";
                }
            }
            for (i = 0; i < this.data.LongLength; i++)
            {
                // A full row is closed with its ASCII column before this byte opens a new row
                // labelled with its own address.
                if (CurPos == 16)
                {
                    HexString.Append("   ");
                    HexString.AppendLine(AsciiString);
                    AsciiString = string.Empty;
                    CurPos = 0;
                }
                if (CurPos == 0)
                {
                    HexString.Append(Address.ToString("X8") + ":");
                }
                HexString.Append(" " + data[i].ToString("X2"));
                if (data[i] < 32)
                    AsciiString += ".";
                else
                    AsciiString += (char)data[i];
                CurPos++;
                Address++;
            }
            // Pads the last, possibly partial, row to 16 slots so its ASCII column lines up with
            // the rows above.
            if (CurPos <= 16)
            {
                for (i = CurPos; i < 16; i++)
                {
                    HexString.Append("   ");
                }
                HexString.Append("   ");
                HexString.AppendLine(AsciiString);
            }
            return HexString.ToString();
        }



        /// <summary>
        /// Copies only the part of this block that overlaps the target array, whose first element
        /// stands for ArrayStartAddress, and copies nothing when they do not overlap. Example: a
        /// 16-byte block at 0x100 into a 4-byte array at 0x108 gives StartIndex 8, CopyLength 16 -
        /// 8 - 4 = 4 and destination index 0.
        /// </summary>
        public void PlaceDataInArray(uint ArrayStartAddress, byte[] ArrayData)
        {
            uint StartIndex;
            if (startAddress >= ArrayStartAddress)
            {
                StartIndex = 0;
            }
            else
            {
                StartIndex = ArrayStartAddress - startAddress;
                if (StartIndex >= this.data.Length) return;
            }
            if (startAddress >= ArrayStartAddress + ArrayData.Length) return;

            uint DestAddress;
            long CopyLength = this.Data.Length - StartIndex;
            if (startAddress + this.data.Length > ArrayStartAddress + ArrayData.Length)
            {
                CopyLength -= (startAddress + this.data.Length - (ArrayStartAddress + ArrayData.Length));
            }
            DestAddress = (uint)(startAddress + StartIndex - ArrayStartAddress);
            Array.Copy(this.data, StartIndex, ArrayData, DestAddress, CopyLength);
        }

        /// <summary>
        /// The address must lie inside the block (see ContainsAddress); the index is its offset
        /// from the start address.
        /// </summary>
        public byte getByte(uint Address)
        {
            return data[Address - startAddress];
        }
        public void setByte(uint Address, byte Data)
        {
            data[Address - startAddress] = Data;
        }
        public bool ContainsAddress(uint Address)
        {
            if (StartAddress <= Address && EndAddress >= Address) return true;
            return false;
        }
    }
}
