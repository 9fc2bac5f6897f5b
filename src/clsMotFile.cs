/*
 * Loads a Motorola S-record file into a list of data lines kept in file order, then treats those
 * lines as a memory image. On that image it reads and patches bytes by address, dumps them as hex,
 * sums a range with a fill byte for the gaps, merges contiguous lines into blocks and writes a
 * range back out as S-record text. readMotFile has to run first, since every other method walks
 * lineDataList. getDataBytes, ChangeValues and getDataBlockList follow runs of consecutive lines,
 * so their results depend on the order of the lines in the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;

namespace M1KPTProgrammer
{
    class clsMotFile
    {
        private enum RecordTypes { S0Header, S1Data16BitAddress, S2Data24BitAddress, S3Data32BitAddress, S7End32BitAddress, S8End24BitAddress, S9End16BitAddress, Unknown };

        private List<clsLineData> lineDataList = new List<clsLineData>();

        private string headerText;
        private string fileName;
        public string HeaderText
        {
            get { return headerText; }
        }
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Returns a new list on each call, but its items are the same line objects, so changing
        /// their bytes changes the loaded data.
        /// </summary>
        internal List<clsDataBlock> MotLineDataBlocks
        {
            get { return lineDataList.Cast<clsDataBlock>().ToList(); }
        }

        /// <summary>
        /// Each call appends to any lines already loaded; headerText is replaced only when the new
        /// file has an S0 record carrying text.
        /// </summary>
        public void readMotFile(string MotFileName)
        {
            fileName = MotFileName;
            // create reader & open file, closed by the using even when a line can't be read
            using (StreamReader tr = File.OpenText(MotFileName))
            {
                // read a line of text
                string line = tr.ReadLine();
                // continue to read until you reach end of file
                while (line != null)
                {
                    //write the line to MOT
                    ProcessMotLine(line);
                    //Read the next line
                    line = tr.ReadLine();
                }
            }
        }

        /// <summary>
        /// Returns false and stores nothing for a line that does not start with S, is too short,
        /// has an unknown type, or has a bad count or checksum. readMotFile ignores the result, so
        /// such lines are skipped.
        /// </summary>
        private bool ProcessMotLine(string MotLine)
        {
            if (MotLine.StartsWith("S"))
            {
                if (MotLine.Length < 4) return false;
                RecordTypes recordType = getRecordType(MotLine);
                if (recordType == RecordTypes.Unknown) return false;
                int byteCount;
                if (!int.TryParse(MotLine.Substring(2, 2), NumberStyles.AllowHexSpecifier, System.Threading.Thread.CurrentThread.CurrentCulture, out byteCount)) return false;
                // The count field gives the number of bytes after it (address, data and checksum),
                // each written as two hex characters after the four-character prefix.
                if (MotLine.Length < (byteCount * 2) + 4) return false;

                byte[] dataBytes = new byte[byteCount];
                // The checksum byte is the ones' complement of count plus address and data bytes,
                // so adding it in makes the low byte 0xFF for a valid line.
                int sum = byteCount;
                for (int i = 0; i < byteCount; i++)
                {
                    dataBytes[i] = byte.Parse(MotLine.Substring((i * 2) + 4, 2), NumberStyles.AllowHexSpecifier);
                    sum += dataBytes[i];
                }
                if ((sum & 0xff) != 0xff) return false;
                clsLineData lineData;
                // S7, S8 and S9 end records pass validation but are not stored, so the file's
                // program start address is not kept.
                switch (recordType)
                {
                    // The text skips the two address bytes and the trailing checksum, hence count
                    // minus 3 characters.
                    case RecordTypes.S0Header:
                        if (byteCount > 3)
                            headerText = Encoding.ASCII.GetString(dataBytes, 2, byteCount - 3);
                        break;
                    case RecordTypes.S1Data16BitAddress:
                        lineData = new clsLineData(2, dataBytes);
                        lineDataList.Add(lineData);
                        break;
                    case RecordTypes.S2Data24BitAddress:
                        lineData = new clsLineData(3, dataBytes);
                        lineDataList.Add(lineData);
                        break;
                    case RecordTypes.S3Data32BitAddress:
                        lineData = new clsLineData(4, dataBytes);
                        lineDataList.Add(lineData);
                        break;
                }
                return true;
            }
            return false;
        }
        private RecordTypes getRecordType(string MotHexLine)
        {
            switch (MotHexLine.Substring(1, 1))
            {
                case "0": return RecordTypes.S0Header;
                case "1": return RecordTypes.S1Data16BitAddress;
                case "2": return RecordTypes.S2Data24BitAddress;
                case "3": return RecordTypes.S3Data32BitAddress;
                case "7": return RecordTypes.S7End32BitAddress;
                case "8": return RecordTypes.S8End24BitAddress;
                case "9": return RecordTypes.S9End16BitAddress;
                default: return RecordTypes.Unknown;
            }
        }
        /// <summary>
        /// Combines four bytes from the given index, most significant first: 01 02 03 04 gives
        /// 0x01020304.
        /// </summary>
        private uint getBigEndianValue32(byte[] DataArray, int MSBAddressIndex)
        {
            return (uint)(DataArray[MSBAddressIndex] * 0x1000000 + DataArray[MSBAddressIndex + 1] * 0x10000 + DataArray[MSBAddressIndex + 2] * 0x100 + DataArray[MSBAddressIndex + 3]);
        }

        /// <summary>
        /// Walks the lines in list order and moves on to the next line only while it continues the
        /// address run; returns null when the run ends before Length bytes are found.
        /// </summary>
        public byte[] getDataBytes(uint Address, int Length)
        {
            byte[] dataArray = new byte[Length];
            int i = 0;
            foreach (clsDataBlock line in lineDataList)
            {
                while (line.ContainsAddress(Address))
                {
                    dataArray[i] = line.getByte(Address);
                    Address++;
                    i++;
                    if (i >= Length)
                    {
                        break;
                    }
                }
                if (i >= Length)
                {
                    break;
                }
            }
            if (i >= Length)
            {
                return dataArray;
            }
            return null;
        }

        /// <summary>
        /// Rows hold up to 16 bytes and start at a line's own address rather than at a multiple of
        /// 16. A new row is forced whenever a line does not continue from where the previous one
        /// ended. Each row's hex is padded to 51 characters (16 three-character bytes plus a gap)
        /// before its ASCII text.
        /// </summary>
        public string getDataHexText()
        {
            int i, CurPos;
            uint Address;
            StringBuilder HexString = new StringBuilder();
            StringBuilder LineString = new StringBuilder();
            StringBuilder AsciiString = new StringBuilder();

            Address = 0;
            CurPos = 0;
            foreach (clsDataBlock line in lineDataList)
            {
                if (line.StartAddress != Address)
                {
                    HexString.Append(LineString.ToString().PadRight(51));
                    HexString.AppendLine(AsciiString.ToString());
                    LineString.Clear();
                    AsciiString.Clear();
                    Address = line.StartAddress;
                    CurPos = 0;
                }
                for (i = 0; i < line.Data.Length; i++)
                {
                    if (CurPos >= 16)
                    {
                        HexString.Append(LineString.ToString().PadRight(51));
                        HexString.AppendLine(AsciiString.ToString());
                        LineString.Clear();
                        AsciiString.Clear();
                        CurPos = 0;
                    }
                    if (CurPos == 0)
                    {
                        HexString.Append(Address.ToString("X8") + ":");
                    }

                    LineString.Append(" " + line.Data[i].ToString("X2"));
                    if (line.Data[i] < 32)
                        AsciiString.Append(".");
                    else
                        AsciiString.Append((char)line.Data[i]);
                    CurPos++;
                    Address++;
                }
            }
            HexString.Append(LineString.ToString().PadRight(51));
            HexString.AppendLine(AsciiString.ToString());
            return HexString.ToString();
        }

        /// <summary>
        /// Builds an image of the inclusive range filled with FillByte and overlays every line with
        /// PlaceDataInArray, so later lines win where lines overlap. It then adds all bytes into a
        /// 16-bit sum that wraps: range 0..3 with no data and fill 0xFF gives 4 × 0xFF = 0x03FC.
        /// </summary>
        public ushort getChecksum(uint StartAddress, uint EndAddress, byte FillByte)
        {
            ushort sum = 0;
            long byteAmount = EndAddress - StartAddress + 1;
            byte[] data = new byte[byteAmount];

            for (long i = 0; i < byteAmount; i++)
            {
                data[i] = FillByte;
            }
            foreach (clsLineData line in lineDataList)
            {
                line.PlaceDataInArray(StartAddress, data);
            }
            for (long i = 0; i < byteAmount; i++)
            {
                sum += data[i];
            }

            return sum;
        }
        /// <summary>
        /// Overwrites bytes in place using the same line walk as getDataBytes; writing stops when
        /// Data is used up or when the run of consecutive lines ends.
        /// </summary>
        public void ChangeValues(uint StartAddress, byte[] Data)
        {
            int byteIndex = 0;
            foreach (clsLineData line in lineDataList)
            {
                while (line.ContainsAddress(StartAddress))
                {
                    line.setByte(StartAddress, Data[byteIndex]);
                    StartAddress++;
                    byteIndex++;
                    if (byteIndex >= Data.Length)
                    {
                        break;
                    }
                }
                if (byteIndex >= Data.Length)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes an optional S0 header, then one record per stored line clipped to the range, then
        /// a termination record. Its type (S9, S8 or S7) follows the size of ProgramStartAddress,
        /// and the last line has no line break.
        /// </summary>
        public string getMotOutput(uint StartAddress, uint EndAddress, string HeaderText, uint ProgramStartAddress)
        {
            byte Checksum;
            StringBuilder MotString = new StringBuilder();
            string line = string.Empty;
            int dataLineCount = 0;

            if (HeaderText != string.Empty)
            {
                line = "S0";
                // The count is the header length plus the two zero address bytes and the checksum;
                // each character is written as its low byte.
                Checksum = (byte)(HeaderText.Length + 3);
                line += (HeaderText.Length + 3).ToString("X2");
                line += "0000";
                foreach (char letter in HeaderText)
                {
                    Checksum += (byte)letter;
                    line += ((byte)letter).ToString("X2");
                }
                line += ((byte)~Checksum).ToString("X2");
                MotString.AppendLine(line);
            }

            foreach (clsLineData lineData in lineDataList)
            {
                line = lineData.getMot(StartAddress, EndAddress);
                if (line != string.Empty)
                {
                    MotString.AppendLine(line);
                    dataLineCount++;
                }
            }
            // Nothing is produced when neither header nor data was written, or when only a header
            // was.
            if (MotString.Length == 0) return string.Empty;
            if (dataLineCount == 0 && HeaderText != string.Empty) return string.Empty;
            // Example: ProgramStartAddress 0x1234 gives S9031234 followed by ~(3 + 0x12 + 0x34) =
            // ~0x49 = B6.
            if (ProgramStartAddress <= 0xffff) //16bit Address
            {
                line = "S903" + ProgramStartAddress.ToString("X4");
                Checksum = (byte)(3 + getAddressChecksum(ProgramStartAddress, 2));
                line += ((byte)~Checksum).ToString("X2");
            }
            else if (ProgramStartAddress <= 0xffffff) //24bit Address
            {
                line = "S804" + ProgramStartAddress.ToString("X6");
                Checksum = (byte)(4 + getAddressChecksum(ProgramStartAddress, 3));
                line += ((byte)~Checksum).ToString("X2");
            }
            else //32bit Address
            {
                line = "S705" + ProgramStartAddress.ToString("X8");
                Checksum = (byte)(5 + getAddressChecksum(ProgramStartAddress, 4));
                line += ((byte)~Checksum).ToString("X2");
            }
            MotString.Append(line);
            return MotString.ToString();
        }
        /// <summary>
        /// Adds the lowest AddressBytes bytes of the address into a byte that wraps.
        /// </summary>
        private byte getAddressChecksum(uint Address, byte AddressBytes)
        {
            byte CheckSum = 0;
            while (AddressBytes != 0)
            {
                CheckSum += (byte)(Address & 0xff);
                Address >>= 8;
                AddressBytes--;
            }
            return CheckSum;
        }
        /// <summary>
        /// Joins consecutive lines whose start equals the running end address into one block and
        /// starts a new block at each gap. Lines of 16 bytes at 0x1000 and 0x1010 merge into one
        /// 32-byte block at 0x1000. An empty line list still yields one empty block at address 0.
        /// </summary>
        public List<clsDataBlock> getDataBlockList()
        {
            
            List<clsDataBlock> dataBlocks = new List<clsDataBlock>();
            List<byte> dataBytes = new List<byte>();
            uint startAddress = 0;
            uint lastEndAddress = 0;
            foreach (clsDataBlock line in lineDataList)
            {
                if (lastEndAddress != line.StartAddress && dataBytes.Count != 0)
                {
                    dataBlocks.Add(new clsDataBlock(startAddress, dataBytes.ToArray()));
                    dataBytes.Clear();
                }
                if (dataBytes.Count == 0)
                {
                    startAddress = line.StartAddress;
                    lastEndAddress = startAddress;
                }
                dataBytes.AddRange(line.Data);
                lastEndAddress += (uint)line.Data.LongLength;
            }
            // Adds the block still being built.
            dataBlocks.Add(new clsDataBlock(startAddress, dataBytes.ToArray()));
            return dataBlocks;
        }
    }
}
