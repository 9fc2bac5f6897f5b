/*
 * Loads a Motorola S-record (.mot) software image that the user picks, and extracts keypad
 * firmware facts from it. LoadFile asks for the path. LoadMotFile parses the file through the
 * inherited readMotFile and getDataBlockList into dataBlocks. SetM1KeypadMotFileData then reads
 * the bootloader and application regions through a clsDataBlockManager. For each region it records
 * whether a start address could be read, the computed checksum, whether the stored checksum pair
 * matches it, whether the stored pair carries the developer-mode marker, and the version. Callers
 * read these results through the properties after a load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace M1KPTProgrammer
{
    class clsM1KeypadMotFile : clsMotFile
    {
        /// <summary>
        /// Blocks parsed from the last loaded file; SetM1KeypadMotFileData wraps them in
        /// DataBlockManager, which does every address lookup in this class.
        /// </summary>
        List<clsDataBlock> dataBlocks;
        /// <summary>
        /// Rebuilt on each load by SetM1KeypadMotFileData and null until a file has been loaded.
        /// </summary>
        clsDataBlockManager DataBlockManager;

        ushort applicationChecksum;
        ushort bootLoaderChecksum;

        /// <summary>
        /// The Valid flags need the stored word pair to be complements and the first word to equal
        /// the computed checksum. The DeveloperMode flags need both stored words to equal 0x00FF.
        /// </summary>
        bool applicationChecksumValid;
        bool bootLoaderChecksumValid;
        bool bootLoaderChecksumDeveloperMode;
        bool applicationChecksumDeveloperMode;

        uint applicationStartAddress;
        uint bootLoaderStartAddress;

        /// <summary>
        /// Presence follows whether a big-endian start address could be read. When a region is
        /// absent, its checksum, validity and version fields are not touched and keep the values
        /// from any earlier load.
        /// </summary>
        bool applicationPresent;
        bool bootLoaderPresent;

        clsM1SoftwareVersion applicationVersion;
        clsM1SoftwareVersion bootLoaderVersion;
               
        public uint ApplicationStartAddress
        {
            get { return applicationStartAddress; }
            set { applicationStartAddress = value; }
        }

        public uint BootLoaderStartAddress
        {
            get { return bootLoaderStartAddress; }
            set { bootLoaderStartAddress = value; }
        }

        public ushort ApplicationChecksum
        {
            get { return applicationChecksum; }
            set { applicationChecksum = value; }
        }

        public ushort BootLoaderChecksum
        {
            get { return bootLoaderChecksum; }
            set { bootLoaderChecksum = value; }
        }

        public bool ApplicationChecksumValid
        {
            get { return applicationChecksumValid; }
            set { applicationChecksumValid = value; }
        }

        public bool BootLoaderChecksumValid
        {
            get { return bootLoaderChecksumValid; }
            set { bootLoaderChecksumValid = value; }
        }

        public bool BootLoaderChecksumDeveloperMode
        {
            get { return bootLoaderChecksumDeveloperMode; }
            set { bootLoaderChecksumDeveloperMode = value; }
        }

        public bool ApplicationChecksumDeveloperMode
        {
            get { return applicationChecksumDeveloperMode; }
            set { applicationChecksumDeveloperMode = value; }
        }


        public bool ApplicationPresent
        {
            get { return applicationPresent; }
            set { applicationPresent = value; }
        }
        
        public bool BootLoaderPresent
        {
            get { return bootLoaderPresent; }
            set { bootLoaderPresent = value; }
        }

        internal clsM1SoftwareVersion ApplicationVersion
        {
            get { return applicationVersion; }
            set { applicationVersion = value; }
        }

        internal clsM1SoftwareVersion BootLoaderVersion
        {
            get { return bootLoaderVersion; }
            set { bootLoaderVersion = value; }
        }

        /// <summary>
        /// The setter replaces only the list; the checksum, presence and version fields are
        /// recomputed only by loading a file.
        /// </summary>
        internal List<clsDataBlock> DataBlocks
        {
            get { return dataBlocks; }
            set { dataBlocks = value; }
        }

        /// <summary>
        /// The dialog starts in the folder of the last loaded file while that file still exists,
        /// and otherwise in the user's Personal folder. A cancelled dialog changes nothing. The
        /// setting is saved only after LoadMotFile returns, so a load that throws leaves the
        /// remembered path as it was.
        /// </summary>
        public void LoadFile()
        {
            using (OpenFileDialog DialogFile = new OpenFileDialog())
            {
                string DefaultDirectory;

                // set the default directory display
                if (File.Exists(M1KPTProgrammer.Properties.Settings.Default.SoftwareFileName))
                    DefaultDirectory = Path.GetDirectoryName(M1KPTProgrammer.Properties.Settings.Default.SoftwareFileName);
                else
                    DefaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            
                // set the filter to remove non mot files
                DialogFile.InitialDirectory = DefaultDirectory;
                DialogFile.Filter = "mot files (*.mot)|*.mot|All files (*.*)|*.*";
                DialogFile.FilterIndex = 1;
                // RestoreDirectory puts the process working directory back after the dialog
                // closes.
                DialogFile.RestoreDirectory = true;

                // bring up the dialog, browse for the mot file to load
                if (DialogFile.ShowDialog() == DialogResult.OK)
                {
                    if (File.Exists(DialogFile.FileName))
                    {
                        // load the mot file
                        LoadMotFile(DialogFile.FileName);
                        M1KPTProgrammer.Properties.Settings.Default.SoftwareFileName = DialogFile.FileName;
                        M1KPTProgrammer.Properties.Settings.Default.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here: the base class must parse the file before getDataBlockList can
        /// return its blocks, and the analysis needs dataBlocks already in place.
        /// </summary>
        private void LoadMotFile(string MotFileName)
        {
            // read the mot file into data blocks
            readMotFile(MotFileName);

            // load the data blocks
            dataBlocks = getDataBlockList();

            SetM1KeypadMotFileData();
        }

        private void SetM1KeypadMotFileData()
        {
            // get the data utility
            DataBlockManager = new clsDataBlockManager(dataBlocks);

            // get the Bootloader presence, there should be an S3 record at 0x00000000
            bootLoaderPresent = DataBlockManager.getBigEndianUInt32((uint)M1KeypadAddresses.BootLoaderStart, out bootLoaderStartAddress);

            // getBigEndianUInt32 both reports presence and fills bootLoaderStartAddress through
            // the out parameter.
            if (bootLoaderPresent)  // do the analysis for the bootloader
            {
                // get the bootloader checksum
                bootLoaderChecksum = DataBlockManager.getChecksum((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.BootLoaderEnd, 0xFF);
                // validate the bootloader checksum, 4 bytes across from 1020
                bootLoaderChecksumValid = ChecksumValid(bootLoaderChecksum, DataBlockManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderChecksum, 4));
                // The same four stored bytes feed both tests. A developer-mode pair can never pass
                // ChecksumValid, because the complement of 0x00FF is 0xFF00, not 0x00FF.
                bootLoaderChecksumDeveloperMode = ChecksumDevelopmentMode(DataBlockManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderChecksum, 4));
                bootLoaderVersion = new clsM1SoftwareVersion(DataBlockManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderVersion, 4), 0, true);
            }

            // read the application start address
            applicationPresent = DataBlockManager.getBigEndianUInt32((uint)M1KeypadAddresses.ApplicationStart, out applicationStartAddress);
            
            // The application analysis mirrors the bootloader block but runs independently of it,
            // so a file can hold either region alone.
            if (applicationPresent)  // if the application isn't there then this is a waste of time
            {
                // get the application checksum
                applicationChecksum = DataBlockManager.getChecksum((uint)M1KeypadAddresses.ApplicationStart, (uint)M1KeypadAddresses.ApplicationEnd, 0xFF);
                // validate the application checksum, 4 bytes across from 66556
                applicationChecksumValid = ChecksumValid(applicationChecksum, DataBlockManager.getDataBytes((uint)M1KeypadAddresses.ApplicationChecksum, 4));
                applicationChecksumDeveloperMode = ChecksumDevelopmentMode(DataBlockManager.getDataBytes((uint)M1KeypadAddresses.ApplicationChecksum, 4));
                applicationVersion = new clsM1SoftwareVersion(DataBlockManager.getDataBytes((uint)M1KeypadAddresses.ApplicationVersion, 4), 0, true);
            }
        }
    
        /// <summary>
        /// The stored layout is two big-endian 16-bit words: the checksum, then its bitwise
        /// complement. For example, bytes 12 34 ED CB give 0x1234, and ~0xEDCB taken on an int and
        /// cast to ushort is also 0x1234. The pair agrees, and the result then depends on Checksum
        /// being 0x1234. The ushort cast is what drops the upper bits of the int complement.
        /// ChecksumData needs at least four bytes.
        /// </summary>
        private bool ChecksumValid(ushort Checksum, byte[] ChecksumData)
        {
            ushort ChecksumFileValue = (ushort)(ChecksumData[0] * 256 + ChecksumData[1]);

            // first check the two checksums are complements
            if (ChecksumFileValue != (ushort)~(ChecksumData[2] * 256 + ChecksumData[3]))
                return false;

            // then check it's correct
            if (ChecksumFileValue != Checksum)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true only when both words equal 0x00FF, that is, bytes 00 FF 00 FF. Bytes FF FF
        /// FF FF give 0xFFFF and return false.
        /// </summary>
        private bool ChecksumDevelopmentMode(byte[] ChecksumData)
        {
            if(ChecksumData[0] * 256 + ChecksumData[1] != 0xFF)
                return false;

            if(ChecksumData[2] * 256 + ChecksumData[3] != 0xFF)
                return false;
            return true;
        }
    }
}
