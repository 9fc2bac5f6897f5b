/*
 * Reads and writes a binary image made of a 26-byte header (device type, system, version limits,
 * total data length), a run of address-tagged data blocks, and a trailing CRC. Load lets the user
 * pick a file in a dialog, saves the choice in application settings, and passes the path to
 * LoadBinFile, which fills the fields behind the properties. WriteBinFile rebuilds the same layout
 * from those fields, so every version object and DataBlocks must be set before it is called. Both
 * directions also build a separate CRC stream that holds the same values in big-endian order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;


namespace M1KPTProgrammer
{
    class clsM1BinFile
    {
        /// <summary>
        /// The explicit values are the raw byte stored at header offset 1; LoadBinFile casts that
        /// byte straight to this enum.
        /// </summary>
        public enum ElkSystems
        {
            M1Gold = 1,
            M1Standard = 2,
            EZ8 = 3
        }

        /// <summary>
        /// The explicit values are the raw byte stored at header offset 0.
        /// </summary>
        public enum DeviceTypes
        {
            ControlPanel = 0,
            Keypad = 1,
            InputExpander = 2,
            OutputExpander = 3,
            Future = 4,
            SerialPortExpander = 5,
            XEPApplication = 6,
            XEPBootLoader = 7
        }

        private ElkSystems elkSystem;
        private DeviceTypes deviceType;
        private bool bootLoader;
        private clsM1SoftwareVersion softwareVersion;
        private clsM1HardwareVersion hardwareVersionMinimum;
        private clsM1HardwareVersion hardwareVersionMaximum;
        private clsM1SoftwareVersion bootLoaderVersionMinimum;
        private clsM1SoftwareVersion bootLoaderVersionMaximum;
        /// <summary>
        /// Set to null by LoadBinFile when the CRC check fails, so callers must test it after Load.
        /// </summary>
        private List<clsDataBlock> dataBlocks;
        /// <summary>
        /// Sum of all block data lengths, read from offsets 22 to 25; LoadBinFile reads blocks
        /// until their lengths reach this total.
        /// </summary>
        private uint totalBytes;
        /// <summary>
        /// Path of the file chosen in Load, stored before LoadBinFile runs.
        /// </summary>
        private string fileName;

        internal ElkSystems ElkSystem
        {
            get { return this.elkSystem; }
            set { this.elkSystem = value; }
        }

        internal DeviceTypes DeviceType
        {
            get { return this.deviceType; }
            set { this.deviceType = value; }
        }

        internal clsM1SoftwareVersion SoftwareVersion
        {
            get { return this.softwareVersion; }
            set { this.softwareVersion = value; }
        }

        internal clsM1HardwareVersion HardwareVersionMinimum
        {
            get { return this.hardwareVersionMinimum; }
            set { this.hardwareVersionMinimum = value; }
        }

        internal clsM1HardwareVersion HardwareVersionMaximum
        {
            get { return this.hardwareVersionMaximum; }
            set { this.hardwareVersionMaximum = value; }
        }

        internal clsM1SoftwareVersion BootLoaderVersionMinimum
        {
            get { return this.bootLoaderVersionMinimum; }
            set { this.bootLoaderVersionMinimum = value; }
        }

        internal clsM1SoftwareVersion BootLoaderVersionMaximum
        {
            get { return this.bootLoaderVersionMaximum; }
            set { this.bootLoaderVersionMaximum = value; }
        }

        internal List<clsDataBlock> DataBlocks
        {
            get { return this.dataBlocks; }
            set { this.dataBlocks = value; }
        }
        
        public clsM1BinFile()
        {
        }

        /// <summary>
        /// With an empty prefix the first filter becomes plain "*.bin".
        /// </summary>
        public void Load()
        {
            Load("");
        }

        /// <summary>
        /// The prefix narrows the first filter, e.g. prefix "KP" gives the pattern "KP*.bin"; the
        /// second filter still shows all files.
        /// </summary>
        public void Load(string FilePrefix)
        {
            string strFilePath;
            OpenFileDialog theDialog = new OpenFileDialog();

            //This should allow the filter to specify that only files containing the FilePrefix
            if (File.Exists(Properties.Settings.Default.BinFileName))
                strFilePath = Path.GetDirectoryName(Properties.Settings.Default.BinFileName);
            else
                strFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            theDialog.InitialDirectory = strFilePath;
            theDialog.Filter = "bin files (" + FilePrefix + "*.bin)|" + FilePrefix + "*.bin|All files (*.*)|*.*";
            theDialog.FilterIndex = 1;
            theDialog.RestoreDirectory = true;

            // On cancel nothing is loaded and all fields keep their earlier values.
            if (theDialog.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(theDialog.FileName))
                {
                    this.fileName = theDialog.FileName;
                    LoadBinFile(theDialog.FileName);
                    // The setting is saved only after LoadBinFile returns, so a read that throws
                    // leaves the last good path in place.
                    Properties.Settings.Default.BinFileName = theDialog.FileName;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Offsets: 0 device type, 1 system, 2 to 4 software version, 6 and 7 minimum hardware, 10
        /// and 11 maximum hardware, 14 to 16 and 18 to 20 boot loader limits, 22 to 25 total
        /// length, blocks from 26.
        /// </summary>
        private void LoadBinFile(string BinFileName)
        {
            clsDataBlock theDataBlock;
            Byte[] binData = File.ReadAllBytes(BinFileName);

            //Get the header data
            deviceType = (DeviceTypes)binData[0];
            elkSystem = (ElkSystems)binData[1];
            // MSBFirst false means the build byte comes first, then LSB, then MSB, matching the
            // order WriteBinFile uses.
            softwareVersion = new clsM1SoftwareVersion(binData, 2, false);
            hardwareVersionMinimum = new clsM1HardwareVersion(binData, 6, false);
            hardwareVersionMaximum = new clsM1HardwareVersion(binData, 10, false);
            bootLoaderVersionMinimum = new clsM1SoftwareVersion(binData, 14, false);
            bootLoaderVersionMaximum = new clsM1SoftwareVersion(binData, 18, false);

            totalBytes = getLittleEndianUInt32(binData, 22);

            //Get the application data
            dataBlocks = new List<clsDataBlock>();
            Int32 iDataCount = 0;
            Int32 iIndex = 26;
            UInt32 destAdd;
            UInt16 cntBytes;
            byte[] theData;
            List<byte> crcData = new List<byte>();

            // Only the meaningful header bytes go into the CRC stream: offsets 0 to 4, 6 and 7, 10
            // and 11, 14 to 16, and 18 to 20. The zero padding and the length field are skipped;
            // the length is added at the end instead.
            crcData.AddRange(binData.Take(5));
            crcData.AddRange(binData.Skip(6).Take(2));
            crcData.AddRange(binData.Skip(10).Take(2));
            crcData.AddRange(binData.Skip(14).Take(3));
            crcData.AddRange(binData.Skip(18).Take(3));

            // If totalBytes is 0 no block is read and the CRC is taken from offset 26.
            while (iDataCount < totalBytes)
            {
                // Each block is a 4-byte little-endian address, a 2-byte little-endian length,
                // then the data. For example, address 0x00012000 with 3 bytes is stored as 00 20
                // 01 00 03 00, so the next block starts 9 bytes later.
                destAdd = getLittleEndianUInt32(binData, iIndex);
                iIndex += 4;
                cntBytes = getLittleEndianUInt16(binData, iIndex);
                iIndex += 2;
                theData = new Byte[cntBytes];
                Array.Copy(binData, iIndex, theData, 0, theData.Length);
                theDataBlock = new clsDataBlock(destAdd, theData);
                dataBlocks.Add(theDataBlock);
                iIndex += cntBytes;
                iDataCount += cntBytes;

                // The CRC stream takes the same address and length in big-endian order, e.g. 00 01
                // 20 00 00 03 for the block above.
                crcData.Add((byte)(destAdd >> 24));
                crcData.Add((byte)(destAdd >> 16));
                crcData.Add((byte)(destAdd >> 8));
                crcData.Add((byte)(destAdd));
                crcData.Add((byte)(cntBytes >> 8));
                crcData.Add((byte)(cntBytes));
                crcData.AddRange(theData);
            }

            //Check the CRC stored after the application data
            UInt16 iCRC16 = getLittleEndianUInt16(binData, iIndex);
            crcData.Add((byte)(totalBytes >> 24));
            crcData.Add((byte)(totalBytes >> 16));
            crcData.Add((byte)(totalBytes >> 8));
            crcData.Add((byte)(totalBytes));
            // The stored CRC is appended MSB first, after the length, so the whole stream, CRC
            // included, is expected to work out to zero.
            crcData.Add((byte)(iCRC16 >> 8));
            crcData.Add((byte)(iCRC16));

            // Any nonzero result drops all blocks, but the header fields read above stay set.
            if (CRC16.CalculateCRC16CCITT(crcData.ToArray()) != 0)
                dataBlocks = null;
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, which is little-endian on x86 and x64.
        /// </summary>
        private UInt32 getLittleEndianUInt32(byte[] Data, Int32 StartIndex)
        {
            return BitConverter.ToUInt32(Data, StartIndex);
        }

        private UInt16 getLittleEndianUInt16(byte[] Data, Int32 StartIndex)
        {
            return BitConverter.ToUInt16(Data, StartIndex);
        }

        /// <summary>
        /// Builds the whole file in memory and then writes it in one go, filling the length and CRC
        /// once all blocks are known.
        /// </summary>
        public void WriteBinFile(string FileName)
        {
            uint iDataCount = 0;

            //Store the header data
            List<byte> binData = new List<byte>();
            List<byte> crcData = new List<byte>();

            binData.Add((byte)deviceType);
            binData.Add((byte)elkSystem);
            binData.Add(softwareVersion.VersionBuild);
            binData.Add(softwareVersion.VersionLSB);
            binData.Add(softwareVersion.VersionMSB);
            // Padding bytes at offsets 5, 8 and 9, 12 and 13, 17, and 21 are written as zero and
            // are left out of the CRC.
            binData.Add(0);
            binData.Add(hardwareVersionMinimum.VersionLSB);
            binData.Add(hardwareVersionMinimum.VersionMSB);
            binData.Add(0);
            binData.Add(0);
            binData.Add(hardwareVersionMaximum.VersionLSB);
            binData.Add(hardwareVersionMaximum.VersionMSB);
            binData.Add(0);
            binData.Add(0);
            binData.Add(bootLoaderVersionMinimum.VersionBuild);
            binData.Add(bootLoaderVersionMinimum.VersionLSB);
            binData.Add(bootLoaderVersionMinimum.VersionMSB);
            binData.Add(0);
            binData.Add(bootLoaderVersionMaximum.VersionBuild);
            binData.Add(bootLoaderVersionMaximum.VersionLSB);
            binData.Add(bootLoaderVersionMaximum.VersionMSB);
            binData.Add(0);
            // These four zeros fill offsets 22 to 25 and are overwritten with the total length
            // after the block loop.
            binData.Add(0);
            binData.Add(0);
            binData.Add(0);
            binData.Add(0);
            
            crcData.AddRange(binData.Take(5));
            crcData.AddRange(binData.Skip(6).Take(2));
            crcData.AddRange(binData.Skip(10).Take(2));
            crcData.AddRange(binData.Skip(14).Take(3));
            crcData.AddRange(binData.Skip(18).Take(3));

            //Store the application data
            foreach (clsDataBlock theData in dataBlocks)
            {
                // The block header is little-endian in the file, the same layout LoadBinFile
                // reads.
                binData.Add((byte)(theData.StartAddress));
                binData.Add((byte)(theData.StartAddress >> 8));
                binData.Add((byte)(theData.StartAddress >> 16));
                binData.Add((byte)(theData.StartAddress >> 24));
                binData.Add((byte)(theData.Data.Length));
                binData.Add((byte)(theData.Data.Length >> 8));
                binData.AddRange(theData.Data);
                iDataCount += (UInt32)(theData.Data.Length);

                // The CRC stream uses big-endian order here, mirroring LoadBinFile, so both sides
                // get the same CRC.
                crcData.Add((byte)(theData.StartAddress >> 24));
                crcData.Add((byte)(theData.StartAddress >> 16));
                crcData.Add((byte)(theData.StartAddress >> 8));
                crcData.Add((byte)(theData.StartAddress));
                crcData.Add((byte)(theData.Data.Length >> 8));
                crcData.Add((byte)(theData.Data.Length));
                crcData.AddRange(theData.Data);
            }

            //Add the remaining header data
            binData[22] = (byte)(iDataCount);
            binData[23] = (byte)(iDataCount >> 8);
            binData[24] = (byte)(iDataCount >> 16);
            binData[25] = (byte)(iDataCount >> 24);

            //Write the CRC at the end of the binary buffer
            crcData.Add((byte)(iDataCount >> 24));
            crcData.Add((byte)(iDataCount >> 16));
            crcData.Add((byte)(iDataCount >> 8));
            crcData.Add((byte)(iDataCount));

            UInt16 iCRC16 = CRC16.CalculateCRC16CCITT(crcData.ToArray());
            // The CRC is written LSB first and followed by two zero bytes; LoadBinFile reads only
            // the two CRC bytes.
            binData.Add((byte)(iCRC16));
            binData.Add((byte)(iCRC16 >> 8));
            binData.Add(0);
            binData.Add(0);

            // FileMode.Create overwrites any file already at this path.
            FileStream s = new FileStream(FileName, FileMode.Create);
            s.Write(binData.ToArray(), 0, binData.Count);
            s.Close();
        }
    }
}
