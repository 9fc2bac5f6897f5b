/*
 * Loads a .mot file, finds the boot loader and application images in it, and checks their stored
 * checksums against checksums computed over their address ranges. It shows the versions, checksums
 * and hex text, then shows either the Start button or the Insert Checksums button depending on
 * what it found. Start sends the file's data blocks plus a timestamp block to the keypad through
 * clsRenesasComms; progress and status events come back to the progress bar and status box. Insert
 * Checksums writes the computed checksums into the in-memory file and saves up to three .mot
 * files. The fields set during a load (MotHexFile, lstDataBlocks, checksums, present flags, start
 * addresses) must be filled before either button's handler runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using M1KPTProgrammer.Properties;
using System.IO;
 

namespace M1KPTProgrammer
{
    public partial class ucFactoryProgram : UserControl //Class to program bootloader and application areas of M1KPT
    {
        /// <summary>
        /// Created on the first valid Start and reused later, so its event handlers are subscribed
        /// once per instance; it is set back to null when no valid serial port is found.
        /// </summary>
        private clsRenesasComms oRenesasComms = null;
        private clsPortController PortController;

        private enum M1KeypadAddresses //Memory addresses used by M1KPT
        { 
            BootLoaderStart = 0,
            BootLoaderEnd = 65535,
            BootLoaderVersion = 0x03E2,
            BootLoaderChecksum = 0x03FC,
            ApplicationStart = 65536,
            ApplicationEnd = 524287,
            /// <summary>
            /// The application fields sit at the same offsets as the boot loader fields, one 64 KB
            /// region higher: 0x10000 + 0x03E2 = 0x103E2 and 0x10000 + 0x03FC = 0x103FC.
            /// </summary>
            ApplicationVersion = 66530, //0x103E2
            ApplicationChecksum = 66556, //0x103FC  
        };

        /// <summary>
        /// Computed in DisplayHexData over each region and reused by AddChecksum, so they always
        /// reflect the file most recently loaded.
        /// </summary>
        private ushort ApplicationChecksum = 0;
        private ushort BootLoaderChecksum = 0;
        private bool ApplicationChecksumValid = false;
        private bool BootLoaderChecksumValid = false;
        private clsMotFile MotHexFile = null;
        private uint ApplicationStartAddress = 0;
        private uint BootLoaderStartAddress = 0;
        private bool ApplicationPresent = false;
        private bool BootLoaderPresent = false;
        /// <summary>
        /// Stays null until a file is displayed; btnStart_Click uses this to tell whether a file
        /// has been loaded.
        /// </summary>
        List<clsDataBlock> lstDataBlocks = null;


        public ucFactoryProgram()
        {
            InitializeComponent();
        }

        private void ucFactoryProgram_Load(object sender, EventArgs e)
        {
            PortController = new clsPortController();
            progressBar1.Minimum = 0;
            progressBar1.Maximum = 100;
        }



        private void btnStart_Click(object sender, EventArgs e)
        {
            if (lstDataBlocks == null)
                MessageBox.Show("Load software file first", "Software not Loaded", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                StartTransfer();
        }

        private void StartTransfer()
        {
            progressBar1.Value = 0;
            txtStatus.Clear();
            // If no valid port is found, the cached comms object is dropped, so the next attempt
            // builds a new one.
            if (!PortController.VerifyValidSerialPort()) //Checks that there is a valid serial port
            {
                oRenesasComms = null;
                return;
            }
            if (oRenesasComms == null)
            {
                oRenesasComms = new clsRenesasComms(); //Class to handle Comms with M1KPT
                oRenesasComms.ProgrammingEvent += new clsRenesasComms.ProgrammingEventHandler(oRenesasComms_ProgrammingEvent);
                oRenesasComms.ProgressEvent += new clsRenesasComms.ProgressEventHandler(oRenesasComms_ProgressEvent);
            }
            // Parent form, port name and data are set again on every start, so port setting
            // changes made between runs take effect.
            oRenesasComms.SetUIForm(this.ParentForm);
            oRenesasComms.ComPortName = PortController.StoredSerialPortNameSetting;
            // The block list is fetched from the loaded file just before sending, and then the
            // timestamp block is added to it.
            lstDataBlocks = MotHexFile.getDataBlockList(); //Gets the data blocks of the loaded file
            lstDataBlocks.Add(getBoardRevisionData());
            oRenesasComms.ProgramData = lstDataBlocks;
            oRenesasComms.StartProgramming(); //Starts the flash process
        }

        /// <summary>
        /// Every event is logged to the status box; only timeout, error and completion also open a
        /// message box.
        /// </summary>
        void oRenesasComms_ProgrammingEvent(clsRenesasComms.ProgrammingEvents ProgramEvent, string StatusMessage)
        {
            txtStatus.AppendText(StatusMessage + "\n");
            switch (ProgramEvent)
            {
                case clsRenesasComms.ProgrammingEvents.ProgrammingTimout:
                    MessageBox.Show(StatusMessage, "TimeOut Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case clsRenesasComms.ProgrammingEvents.ProgrammingError:
                    MessageBox.Show(StatusMessage, "Programming Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case clsRenesasComms.ProgrammingEvents.ProgrammingComplete:
                    MessageBox.Show("Programming Complete", "Programming Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
            }
        }

        void oRenesasComms_ProgressEvent(int PercentComplete)
        {
            // ProgressBar throws if the value falls outside the 0 to 100 range set in the Load
            // handler.
            progressBar1.Value = PercentComplete;
        }


        //File load
        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            txtStatus.Clear();
            progressBar1.Value = 0;
            OpenFileDialog dlg = new OpenFileDialog();
            string DefaultPath;

            // Opens in the folder of the last loaded file, or in the user's documents folder if
            // that file no longer exists.
            if (File.Exists(Settings.Default.SoftwareFileName))
                DefaultPath = Path.GetDirectoryName(Settings.Default.SoftwareFileName);
            else
                 DefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.InitialDirectory = DefaultPath;
            dlg.Filter = "mot files (*.mot)|*.mot|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(dlg.FileName))
                {
                    txtFileName.Text = dlg.FileName;
                    LoadMotFile(dlg.FileName);
                    // The path is saved only after a successful load, so the next dialog opens in
                    // that folder.
                    Settings.Default.SoftwareFileName = dlg.FileName;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// MotHexFile is replaced before the display is rebuilt, so later saves and transfers use
        /// this file.
        /// </summary>
        private void LoadMotFile(string MotFileName)
        {
            clsMotFile hexFile = new clsMotFile();
            hexFile.readMotFile(MotFileName);
            txtHeaderText.Text = hexFile.HeaderText;
            MotHexFile = hexFile; //Stores the hex in a global variable
            DisplayHexData(hexFile);
        }

        private void DisplayHexData(clsMotFile cMotHexFile)
        {
            byte[] checksumdata;

            // lstDataBlocks is set here, which is what lets Start proceed after a load.
            lstDataBlocks = cMotHexFile.getDataBlockList();
            clsDataBlockManager oDataManager = new clsDataBlockManager(lstDataBlocks);

            //Boot Loader Address and checksum
            checksumdata = oDataManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderStart, 4); //Gets the first four bytes of the boot loader
            // A null result means the file has no data at the region start, and the region is then
            // treated as absent.
            if (checksumdata != null)
            {
                BootLoaderPresent = true;
                // The first four bytes are read as a big-endian 32-bit start address; bytes 00 01
                // 02 00 give 0x00010200.
                BootLoaderStartAddress = (uint)checksumdata[0] * 16777216 + (uint)checksumdata[1] * 65536 + (uint)checksumdata[2] * 256 + (uint)checksumdata[3];
                BootLoaderChecksum = oDataManager.getChecksum((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.BootLoaderEnd, 255); //calculates the boot loader checksum

            }
            else
                BootLoaderPresent = false;

            //Application Start address and checksum
            checksumdata = oDataManager.getDataBytes((uint)M1KeypadAddresses.ApplicationStart, 4); //Gets the first 4 bytes of the application which is the start address 
            if (checksumdata != null)
            {
                ApplicationPresent = true;
                ApplicationStartAddress = ((uint)checksumdata[0] * 16777216) + ((uint)checksumdata[1] * 65536) + ((uint)checksumdata[2] * 256) + (uint)checksumdata[3];
                ApplicationChecksum = oDataManager.getChecksum((uint)M1KeypadAddresses.ApplicationStart, (uint)M1KeypadAddresses.ApplicationEnd, 255);
            }
            else
                ApplicationPresent = false;
            

            //BootLoader version
            if (BootLoaderPresent)
            {
                txtBootLoaderVersion.Text = getVersionText(cMotHexFile, (uint)M1KeypadAddresses.BootLoaderVersion);
                // The stored checksum is four bytes at a fixed address, read from the same data
                // manager that computed the checksum.
                BootLoaderChecksumValid = ChecksumValid(BootLoaderChecksum, oDataManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderChecksum, 4));
                if (BootLoaderChecksumValid)
                {
                    txtBootLoaderChecksum.Text = BootLoaderChecksum.ToString("X4");
                }
                else
                    txtBootLoaderChecksum.Text = "Invalid";
            }
            else
            {
                // The checksum text and the valid flag are cleared so values from a previous file
                // don't carry over.
                txtBootLoaderVersion.Text = "Not Present";
                txtBootLoaderChecksum.Text = string.Empty;
                BootLoaderChecksumValid = false;
            }
            
           
            //Application Version
            if (ApplicationPresent)
            {
                txtApplicationVersion.Text = getVersionText(cMotHexFile, (uint)M1KeypadAddresses.ApplicationVersion);
                ApplicationChecksumValid = ChecksumValid(ApplicationChecksum, oDataManager.getDataBytes((uint)M1KeypadAddresses.ApplicationChecksum, 4));
                if (ApplicationChecksumValid)
                {
                    txtApplicationChecksum.Text = ApplicationChecksum.ToString("X4");
                }
                else
                    txtApplicationChecksum.Text = "Invalid";
            }
            else
            {
                txtApplicationVersion.Text = "Not Present";
                txtApplicationChecksum.Text = string.Empty;
                ApplicationChecksumValid = false;
            }
           

            //Hex data
            txtData.Clear();
            // Lets the window repaint before the hex text for a possibly large file is built.
            Application.DoEvents();
            StringBuilder oStringBuilder = new StringBuilder();
            foreach (clsDataBlock dataBlock in lstDataBlocks)
            {
                oStringBuilder.Append(dataBlock.getDataHexText());               
            }
            txtData.Text = oStringBuilder.ToString();
            // Moves the caret to the start so the view opens at the top of the data.
            txtData.Select(0, 0);
            txtData.ScrollToCaret();

            // Start shows only when every present region has a valid checksum. Insert Checksums
            // shows only when every present region has the placeholder checksum bytes. Any other
            // mix hides both buttons.
            if (BootLoaderPresent && ApplicationPresent)
            {
                if (BootLoaderChecksumValid && ApplicationChecksumValid)
                {                  
                   btnStart.Visible = true;
                   btnAddChecksum.Visible = false;
                }
                else if (ChecksumDevelopmentMode(BootLoaderChecksum, oDataManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderChecksum, 4)) &&
                    ChecksumDevelopmentMode(ApplicationChecksum, oDataManager.getDataBytes((uint)M1KeypadAddresses.ApplicationChecksum, 4)))
                {
                    btnStart.Visible = false;
                    btnAddChecksum.Visible = true;
                }
                else
                {
                    btnStart.Visible = false;
                    btnAddChecksum.Visible = false;
                }
            }
            else if (BootLoaderPresent)
            {
                if (BootLoaderChecksumValid)
                {
                    btnStart.Visible = true;
                    btnAddChecksum.Visible = false;
                }
                else if (ChecksumDevelopmentMode(BootLoaderChecksum, oDataManager.getDataBytes((uint)M1KeypadAddresses.BootLoaderChecksum, 4)))
                {
                    btnStart.Visible = false;
                    btnAddChecksum.Visible = true;
                }
                else
                {
                    btnStart.Visible = false;
                    btnAddChecksum.Visible = false;
                }                   
            }
            else if (ApplicationPresent)
            {
                if (ApplicationChecksumValid)
                {
                    btnStart.Visible = true;
                    btnAddChecksum.Visible = false;
                }
                else if (ChecksumDevelopmentMode(ApplicationChecksum, oDataManager.getDataBytes((uint)M1KeypadAddresses.ApplicationChecksum, 4)))
                {
                    btnStart.Visible = false;
                    btnAddChecksum.Visible = true;
                }
                else
                {
                    btnStart.Visible = false;
                    btnAddChecksum.Visible = false;
                }
            }

        }

        /// <summary>
        /// The stored form is the checksum word followed by its bitwise complement; 0x1234 is
        /// stored as 12 34 ED CB. The data must be consistent with itself and also match the
        /// computed checksum.
        /// </summary>
        private bool ChecksumValid(ushort Checksum, byte[] ChecksumData)
        {
            if (ChecksumData == null)
                return false;
            ushort SavedChecksum = (ushort)(ChecksumData[0] * 256 + ChecksumData[1]);
            // The int complement is negative, but the cast to ushort keeps the low 16 bits, so
            // ~0xEDCB becomes 0x1234.
            ushort Check = (ushort)~(ChecksumData[2] * 256 + ChecksumData[3]);
            if (SavedChecksum != Check)
                return false;
            if (SavedChecksum != Checksum)
                return false;
            return true;
        }

        /// <summary>
        /// Returns true only when the four stored bytes are 00 FF 00 FF, the placeholder pattern
        /// that makes Insert Checksums available.
        /// </summary>
        private bool ChecksumDevelopmentMode(ushort Checksum, byte[] ChecksumData)
        {
            if (ChecksumData == null)
                return false;
            if ((ChecksumData[0] * 256 + ChecksumData[1]) != 0xFF)
                return false;
            if ((ChecksumData[2] * 256 + ChecksumData[3]) != 0xFF)
                return false;           
            return true;
        }

        /// <summary>
        /// Reads three bytes at the version address and joins them with dots; bytes 1, 2, 3 give
        /// "1.2.3". Missing data gives an empty string.
        /// </summary>
        private string getVersionText(clsMotFile cMotHexFile, uint VersionAddress)
        {
            byte[] data;

            data = cMotHexFile.getDataBytes(VersionAddress, 3);
            if (data == null)
                return string.Empty;
            string versiontext = string.Empty;
            versiontext = data[0].ToString() + "." + data[1].ToString() + "." + data[2].ToString();            
            return versiontext;
        }

        /// <summary>
        /// Builds the extra 15-byte block sent at address 0xF00000 after the file's own blocks.
        /// </summary>
        private clsDataBlock getBoardRevisionData()
        {
            byte[] data = new byte[15];
            DateTime myDateTime;

            //Board Revision
            data[0] = 00;
            // Bytes 0 to 5 are fixed values; the board revision text box is not read here.
            data[1] = 00;
            data[2] = 04;
            data[3] = 00;
            data[4] = 00;
            data[5] = 00;

            myDateTime = DateTime.Now;
            data[6] = (byte)myDateTime.Day;
            data[7] = (byte)myDateTime.Month; 
            // The year and milliseconds are each split big-endian into a high byte and a low byte;
            // the day, month, hour, minute and second take one byte each.
            data[8] = (byte)((myDateTime.Year) >> 8);
            data[9] = (byte)myDateTime.Year;
            data[10] = (byte)myDateTime.Hour;
            data[11] = (byte)myDateTime.Minute;
            data[12] = (byte)myDateTime.Second;
            data[13] = (byte)((myDateTime.Millisecond) >> 8);
            data[14] = (byte)myDateTime.Millisecond;
            return new clsDataBlock(0xF00000, data);
        }

        /// <summary>
        /// After saving, the file name, header and hex view are cleared and the button is hidden.
        /// The loaded file and the block list stay in memory.
        /// </summary>
        private void btnAddChecksum_Click(object sender, EventArgs e)
        {
            AddChecksum();
            OutputFile();
            btnAddChecksum.Visible = false;
            txtFileName.Clear();
            txtHeaderText.Clear();
            txtData.Clear();       
        }

        private void AddChecksum()
        {
            //Adds the checksums to the data that was loaded
            byte[] data = new byte[4];
            // Writes the checksum as high byte, low byte, then both complements, the layout
            // ChecksumValid accepts on the next load.
            data[0]=(byte)(BootLoaderChecksum >> 8);
            data[1]=(byte)(BootLoaderChecksum & 0xFF);
            data[2]=(byte)~data[0];
            data[3]=(byte)~data[1];
            // Only the in-memory file changes; nothing reaches disk until OutputFile runs.
            MotHexFile.ChangeValues((uint)M1KeypadAddresses.BootLoaderChecksum, data); //Stores the data in the hex file in memory
            
            data[0] = (byte)(ApplicationChecksum >> 8);
            data[1] = (byte)(ApplicationChecksum & 0xFF);
            data[2] = (byte)~data[0];
            data[3] = (byte)~data[1];
            MotHexFile.ChangeValues((uint)M1KeypadAddresses.ApplicationChecksum, data); //Stores the data in the hex file in memory
        }


        /// <summary>
        /// Writes the modified file to a folder the user picks, and remembers that folder in the
        /// settings for next time.
        /// </summary>
        private void OutputFile()
        {
            string savedirectory;
            //Allows user to select output directory to save files

            System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowser.Description = "Select the directory for .mot output files";
            if (Settings.Default.OutputFolder == string.Empty)
                folderBrowser.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            else
                folderBrowser.SelectedPath = Settings.Default.OutputFolder;

            System.Windows.Forms.DialogResult result = folderBrowser.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                savedirectory = folderBrowser.SelectedPath;
                Settings.Default.OutputFolder = folderBrowser.SelectedPath;
                Settings.Default.Save();
            }
            else
            {
                // Cancelling the folder dialog writes no files, but the checksums already added
                // stay in memory.
                return;
            }
            
            TextWriter hexFile;
            string outputstring;

            // With both regions present, three files are written: the combined image, the
            // application alone and the boot loader alone. Files are named from the version text
            // shown in the form.
            if (ApplicationPresent && BootLoaderPresent)
            {
                //Complete Flash
                outputstring = MotHexFile.getMotOutput((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.ApplicationEnd, 
                    "M1KPT PW V" + txtApplicationVersion.Text, ApplicationStartAddress);
                // An existing file with the same name in the folder is overwritten.
                hexFile = new StreamWriter(savedirectory + "\\M1KPT PW V" + txtApplicationVersion.Text + ".mot");
                hexFile.WriteLine(outputstring);
                hexFile.Close();
                hexFile = null;
            }


            // The combined and application files both use the application start address; the boot
            // loader file uses its own start address.
            if (ApplicationPresent)
            {
                //Application
                outputstring = MotHexFile.getMotOutput((uint)M1KeypadAddresses.ApplicationStart, (uint)M1KeypadAddresses.ApplicationEnd, 
                    "M1KPT FW V" + txtApplicationVersion.Text, ApplicationStartAddress);
                hexFile = new StreamWriter(savedirectory + "\\M1KPT FW V" + txtApplicationVersion.Text + ".mot");
                hexFile.WriteLine(outputstring);
                hexFile.Close();
                hexFile = null;
            }

            if (BootLoaderPresent)
            {
                
                //BootLoader
                outputstring = MotHexFile.getMotOutput((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.BootLoaderEnd, 
                    "M1KPT BL V" + txtBootLoaderVersion.Text, BootLoaderStartAddress);
                hexFile = new StreamWriter(savedirectory + "\\M1KPT BL V" + txtBootLoaderVersion.Text + ".mot");
                hexFile.WriteLine(outputstring);
                hexFile.Close();
                hexFile = null;
            }
        }       
    }
}
