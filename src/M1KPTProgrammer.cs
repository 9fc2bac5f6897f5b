/*
 * Runs a programming session with a touchscreen keypad over a serial port, and reshapes firmware
 * images held as address-tagged data blocks. clsKeypadComms takes a list of commands and sends the
 * command at the head of the list as a packet. It then starts a WinForms timer with that command's
 * timeout, and removes the head only when an Ack or data response arrives, so commands go strictly
 * one at a time. Received bytes move from the port's thread to the first open form's thread, where
 * a SLIP framer assembles them and they are parsed into keypad packets; progress and status leave
 * through two events. clsDataBlockManager works over a list of clsDataBlock in list order: it
 * splits the data into aligned fixed-size blocks, merges contiguous blocks, reads bytes and sums
 * checksums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.Windows.Forms.VisualStyles;
using M1KPTProgrammer.Properties;

namespace M1KPTProgrammer
{
    /// <summary>
    /// Holds only code enums; it has no state and its constructor does nothing.
    /// </summary>
    class M1TouchscreenKeypad
    {
        public enum CommandTypes : byte
        {
            RefreshScreen = 0,
            EnableRS485OutputOnRs232 = 1,
            Eraseflash = 2,
            Reboot = 3,
            SetKeypadAddress = 4
        }

        public enum RefreshScreenTypes : byte
        {
            CurrentScreen = 0,
            InstallerInformation = 1
        }

        /// <summary>
        /// Values start at 1, so a default int of 0 matches no section.
        /// </summary>
        public enum DataTypesSection : int
        {
            FirmwareUpdateParameters = 1,
            BootLoaderUpdateParamaters = 2,
            Firmware = 3,
            BootLoader = 4,
            DataFlash = 5,
            InstallerInformation = 6
        }

        public M1TouchscreenKeypad()
        {
        }
    }
    
    /// <summary>
    /// Every handler after construction that touches the timer or the pending list runs on the UI
    /// thread: the timer tick, received data through BeginInvoke, and the public calls made from
    /// forms.
    /// </summary>
    class clsKeypadComms
    {

        /// <summary>
        /// Raised by NextOperation before each send and once at the end, with a whole percentage
        /// from 0 to 100.
        /// </summary>
        public delegate void ProgressEventHandler(int PercentComplete);
        public event ProgressEventHandler ProgressEvent;

        /// <summary>
        /// Carries status text for every packet sent or framed, plus the timeout, error and
        /// completion outcomes of a sequence.
        /// </summary>
        public delegate void KeypadCommsEventHandler(KeypadCommsEvents ProgramEvent, String StatusMessage);
        public event KeypadCommsEventHandler KeypadCommsEvent;

        public enum KeypadCommsEvents
        {
            StatusMessage = 0,
            ProgrammingTimout = 1,
            ProgrammingError = 2,
            OperationComplete = 3
        }


        /// <summary>
        /// Signature used with BeginInvoke to carry one chunk of received bytes onto the form's
        /// thread.
        /// </summary>
        private delegate void SerialPort_DataReceived_Delegate(byte[] DelegateChars);

        private string comPortName;

        /// <summary>
        /// Kept between reads so that a frame split across several DataReceived calls is still
        /// assembled; it is created on the first data received.
        /// </summary>
        private clsSLIPPacket RxSLIPPacket;
        private SerialPort SerialPort1;
        private System.Windows.Forms.Timer CommsTimeoutTimer;
        private Form ThreadForm;
        private clsKeypadPacket RxKeypadPacket;

        /// <summary>
        /// Pending commands, with the one in flight at index 0. Null means idle: completion, a
        /// timeout and a failed send each reset it to null, and a new start is refused while it is
        /// set.
        /// </summary>
        private List<KeypadCommsCommand> commsCommandList;
        /// <summary>
        /// Collects data responses in arrival order; each new start resets it to null.
        /// </summary>
        private List<KeypadCommsCommand> receiveDataList;


        /// <summary>
        /// List size at the start, kept as the denominator for progress.
        /// </summary>
        int iTotalOperations;

        internal List<KeypadCommsCommand> ReceiveDataList
        {
            get
            {
                return receiveDataList;
            }
            set
            {
                receiveDataList = value;
            }
        }

        public string ComPortName
        {
            get
            {
                return comPortName;
            }
            // Changing the name closes the port, so the next StartNewCommsCommands reopens it
            // under the new name; assigning the same name leaves an open port alone.
            set
            {
                if (comPortName != value)
                {
                    comPortName = value;
                    CloseSerialPort();
                }
            }
        }

        public clsKeypadComms()
        {
            // The first open form is the target for marshalling, so at least one form must be open
            // when this object is built or the index throws.
            ThreadForm = Application.OpenForms[0];
        }

        /// <summary>
        /// Creates the port and timer once; later calls change nothing, which lets every start call
        /// it.
        /// </summary>
        public void SetupComms()
        {
            if (SerialPort1 == null)
            {
                SerialPort1 = new SerialPort();
                SerialPort1.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            }

            if (CommsTimeoutTimer == null)
            {
                CommsTimeoutTimer = new System.Windows.Forms.Timer();
                // Stays idle until SetTimeOut arms it for a sent command.
                CommsTimeoutTimer.Enabled = false;
                CommsTimeoutTimer.Tick += new EventHandler(CommsTimoutTimer_Tick);
            }
        }

        /// <summary>
        /// Fires when no accepted reply came within the command's timeout; clearing the list lets a
        /// new start go ahead, and that start reopens the port.
        /// </summary>
        private void CommsTimoutTimer_Tick(object sender, EventArgs e)
        {
            CommsTimeoutTimer.Stop();
            CloseSerialPort();
            commsCommandList = null;
            SendCommsEvent(KeypadCommsEvents.ProgrammingTimout, "Comms Timeout Error");
        }

        /// <summary>
        /// Settings are 8 data bits, no parity and one stop bit at the given baud rate. Failures go
        /// to a message box rather than being thrown, so callers must check IsOpen afterwards.
        /// </summary>
        private void OpenSerialPort(int BaudRate)
        {
            try
            {
                SerialPort1.PortName = comPortName;
                SerialPort1.DataBits = 8;
                SerialPort1.Parity = Parity.None;
                SerialPort1.StopBits = StopBits.One;
                SerialPort1.BaudRate = BaudRate;

                if (!SerialPort1.IsOpen)
                    SerialPort1.Open();

                //Used for sending data on RS485
                SerialPort1.RtsEnable = true;
                SerialPort1.DtrEnable = true;
                // Drops bytes left from before the open so they cannot be framed as a reply.
                SerialPort1.DiscardInBuffer();
                // Raises DataReceived as soon as any byte is waiting.
                SerialPort1.ReceivedBytesThreshold = 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Comm Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The caller's list is held by reference and its head is removed on each reply, so the
        /// caller's list is emptied as the sequence runs.
        /// </summary>
        public void StartNewCommsCommands(List<KeypadCommsCommand> CommsCommandList)
        {
            SetupComms();
            
            if (commsCommandList != null)
            {
                SendCommsEvent(KeypadCommsEvents.ProgrammingError, "Last Operation is not complete");
                return;
            }

            // Opens at 115200 baud only if the port is closed; an already open port keeps its
            // settings.
            if (!SerialPort1.IsOpen)
                OpenSerialPort(115200);

            if (!SerialPort1.IsOpen)
            {
                SendCommsEvent(KeypadCommsEvents.ProgrammingError, "Serial Port Not Open");
                return;
            }

            {
                try
                {
                    commsCommandList = CommsCommandList;
                    receiveDataList = null;
                    // With an empty list the total is 0, so NextOperation reports completion at
                    // once and raises no progress event.
                    iTotalOperations = commsCommandList.Count;
                    NextOperation();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Progress counts the commands already removed: with 5 commands and 3 left, it is
        /// (5-3)*100/5 = 40. When the list is empty it reports 100, then signals completion.
        /// </summary>
        private void NextOperation()
        {
            if (ProgressEvent != null && iTotalOperations > 0)
                ProgressEvent((iTotalOperations - commsCommandList.Count) * 100 / iTotalOperations);

            if (commsCommandList.Count > 0)
                SendCommand(commsCommandList[0]);
            else
            {
                commsCommandList = null;
                SendCommsEvent(KeypadCommsEvents.OperationComplete, "Operation Complete");
            }
        }

        /// <summary>
        /// Stops the timer first, so the timeout cannot fire between this reply and the next send;
        /// it then removes the finished command and sends the next one.
        /// </summary>
        private void OperationSuccessful()
        {
            CommsTimeoutTimer.Stop();
            if (commsCommandList == null) // an answer after a timeout or a failed send
                return;
            commsCommandList.RemoveAt(0);
            NextOperation();
        }

        /// <summary>
        /// Runs on a thread-pool thread; all waiting bytes are read here, and if no form exists
        /// they are discarded.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Read the buffer fully
            int iLength = SerialPort1.BytesToRead;
            byte[] bytData = new byte[iLength];
            SerialPort1.Read(bytData, 0, iLength);

            if (ThreadForm == null)
                return;

            // Instructions cannot be performed directly on the UI. This event does not run on the UI thread so
            // therefore the Invoke Method is required.
            if (ThreadForm.InvokeRequired)
            {
                // BeginInvoke queues the work without waiting, so the serial thread is not held by
                // the UI.
                ThreadForm.BeginInvoke(new SerialPort_DataReceived_Delegate(SerialPort_DataReceived_UI), new object[] { bytData });
            }
            else
            {
                // otherwise, no invoking is required
                SerialPort_DataReceived_UI(bytData);
            }
        }


        private void SerialPort_DataReceived_UI(byte[] bytData)
        {
            ReceivedData(bytData);

        }


        /// <summary>
        /// Received bytes can end several frames at once, so the loop takes out frames while the
        /// framer reports an end marker. Exceptions are shown rather than thrown, because this runs
        /// from a posted UI call.
        /// </summary>
        private void ReceivedData(byte[] ReceivedData)
        {
            try
            {
                if (RxSLIPPacket == null)
                    RxSLIPPacket = new clsSLIPPacket();

                RxSLIPPacket.SlipPacketAddData(ReceivedData);
                while (RxSLIPPacket.SlipPacketEndFound())
                {
                    clsKeypadPacket RxKeypadPacket = new clsKeypadPacket(RxSLIPPacket.getPacketData());
                    // Each framed packet is reported as status, whether it is valid or not.
                    SendCommsEvent(KeypadCommsEvents.StatusMessage, RxKeypadPacket.DisplayData());
                    // Invalid packets do not advance the sequence; the timer keeps running, and
                    // the command times out unless a valid reply follows.
                    if (RxKeypadPacket.PacketValid())
                    {
                        ProcessReceivedPacket(RxKeypadPacket);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Only Ack and data responses count as replies; any other command is ignored and the timer
        /// keeps running.
        /// </summary>
        private void ProcessReceivedPacket(clsKeypadPacket RxKeypadPacket)
        {
            switch (RxKeypadPacket.PacketCommand)
            {
                case clsKeypadPacket.PacketCommands.Ack:
                    ProcessReceiveAck(RxKeypadPacket);
                    break;

                case clsKeypadPacket.PacketCommands.ResponseToRequestData:
                    ReceiveResponseToRequestedData(RxKeypadPacket);
                    break;
            }
        }

        private void ProcessReceiveAck(clsKeypadPacket RxKeypadPacket)
        {
            OperationSuccessful();
        }

        /// <summary>
        /// The response is wrapped as a KeypadCommsCommand and stored before the in-flight command
        /// is counted as done.
        /// </summary>
        private void ReceiveResponseToRequestedData(clsKeypadPacket RxKeypadPacket)
        {
            if (receiveDataList == null)
                receiveDataList = new List<KeypadCommsCommand>();

            KeypadCommsCommand NewCommand = KeypadCommsCommand.getKeypadCommsCommandClass(RxKeypadPacket.PacketCommand, RxKeypadPacket.PacketDataType, RxKeypadPacket.PacketData);
            receiveDataList.Add(NewCommand);
            OperationSuccessful();
        }

        private void SendCommand(KeypadCommsCommand CommsCommand)
        {
            clsKeypadPacket TxKeypadPacket = new clsKeypadPacket();
            TxKeypadPacket.setPacketData(CommsCommand);
            // Each command carries its own timeout in milliseconds.
            SendPacket(TxKeypadPacket, CommsCommand.Timeout);
        }

        private void SendPacket(clsKeypadPacket PacketToSend, int Timeout)
        {
            try
            {
                SerialPort1.Write(PacketToSend.TransmitData, 0, PacketToSend.TransmitData.Length);
                SendCommsEvent(KeypadCommsEvents.StatusMessage, PacketToSend.DisplayData());
                // The timer starts after Write returns, so the timeout is measured from the end of
                // the write.
                SetTimeOut(Timeout);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Comm Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The sequence ends here without starting the timer, and a new start is accepted.
                commsCommandList = null;
                SendCommsEvent(KeypadCommsEvents.ProgrammingError, ex.Message);
            }
        }

        private void SetTimeOut(int iTimeoutmS)
        {
            // Stopping before setting Interval restarts the countdown even if the timer was
            // already running.
            CommsTimeoutTimer.Stop();
            CommsTimeoutTimer.Interval = iTimeoutmS;
            CommsTimeoutTimer.Start();
        }

        /// <summary>
        /// Only closes the port; a timer that is running still fires and clears the pending list.
        /// </summary>
        public void StopComms()
        {
            CloseSerialPort();
        }

        private void CloseSerialPort()
        {
            if (SerialPort1 != null)
            {
                if (SerialPort1.IsOpen)
                {
                    SerialPort1.DiscardInBuffer();
                    SerialPort1.Close();
                    // Blocks the calling thread for 200 ms after each close.
                    System.Threading.Thread.Sleep(200);
                }
            }
        }

        private void SendCommsEvent(KeypadCommsEvents ProgramEvent, string StatusMessage)
        {
            // The check is needed because an event with no subscribers is null.
            if (KeypadCommsEvent != null)
                KeypadCommsEvent(ProgramEvent, StatusMessage);
        }

        /// <summary>
        /// Closes the port if the object is collected while the port is still open.
        /// </summary>
        ~clsKeypadComms()
        {
            CloseSerialPort();
        }
    }

    class clsDataBlockManager
    {

        List<clsDataBlock> dataBlocks;

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes to that list show up here.
        /// </summary>
        public clsDataBlockManager(List<clsDataBlock> DataBlocks)
        {
            dataBlocks = DataBlocks;
        }

        /// <summary>
        /// Gaps in each output block are filled with EmptyByte, and data blocks that fall in the
        /// same aligned window share one output block. Input is walked in list order, which assumes
        /// ascending, non-overlapping addresses.
        /// </summary>
        public List<clsDataBlock> getFixedSizeDataBlocks(uint BlockSize, byte EmptyByte)
        {
            // Foe example if a data block exists between 0x6789 and 0x7654 and the BlockSize is 0x1000, the resulting
            // datablocks will be at 0x6000 -> 0x6FFF, 0x7000 -> 0x7FFF
            List<clsDataBlock> newBlocks = new List<clsDataBlock>();
            byte[] TempData = null;
            uint TempAddress = 0;
            long lTempAddress = -1;
           
            foreach (clsDataBlock dataBlock in dataBlocks)
            {
                // End of the current block if the next datablock does not share a transition to the next block
                // When the next block is an exact fit to the BlockSize, TempData != null check is required
                if ((TempData != null) && ((TempAddress + (BlockSize - 1)) < dataBlock.StartAddress || lTempAddress > dataBlock.EndAddress))
                {
                    newBlocks.Add(new clsDataBlock(TempAddress, TempData));
                    TempData = null;
                }

                lTempAddress = dataBlock.StartAddress;
                while (lTempAddress <= dataBlock.EndAddress)  // over 1 blocks in a datablock
                {
                    if (TempData == null)
                    {
                        // Create a blank block to copy this datablock into, block could be greater than block size
                        TempData = new byte[BlockSize];

                        for (uint i = 0; i < BlockSize; i++)
                        {
                            TempData[i] = EmptyByte;
                        }

                        // init the block start address - This address was choosen for MX1 Keypad programming,
                        // rather than selecting the address at the start of the datablock.
                        TempAddress = (uint)(lTempAddress - (lTempAddress % BlockSize));
                    }

                    uint NewDataBlockAddress = (uint)lTempAddress % BlockSize;
                    uint OldDataBlockAddress = (uint)lTempAddress - dataBlock.StartAddress;
                    // Bytes to copy run to the end of the aligned block, cut short at the end of
                    // the data block. For 0x6789..0x7654 with BlockSize 0x1000: the first pass
                    // copies 0x877 bytes and reaches 0x7000, so block 0x6000 is emitted. The
                    // second pass copies 0x1000 minus (0x7FFF-0x7654) = 0x655 bytes, reaches
                    // 0x7655 and leaves block 0x7000 open.
                    long lNumberOfBytesRemainingInNewDataBlock = BlockSize - (lTempAddress - TempAddress);
                    if ((TempAddress + (BlockSize-1)) > dataBlock.EndAddress)
                        lNumberOfBytesRemainingInNewDataBlock -= ((TempAddress + (BlockSize-1)) - dataBlock.EndAddress);

                    Array.Copy(dataBlock.Data, OldDataBlockAddress, TempData, NewDataBlockAddress, lNumberOfBytesRemainingInNewDataBlock);
                    lTempAddress += lNumberOfBytesRemainingInNewDataBlock;
 
                    // A block is emitted here only if the data block continues past it; a partly
                    // filled block stays open for the next data block.
                    if (lTempAddress <= dataBlock.EndAddress)
                    {
                        newBlocks.Add(new clsDataBlock(TempAddress, TempData));
                        TempData = null;
                    }
                }
            }

            // Emits the last block, which is still open.
            if (TempData != null)
            {
                newBlocks.Add(new clsDataBlock(TempAddress, TempData));
                TempData = null;
            }

            return newBlocks;

        }

        /// <summary>
        /// Blocks fully inside the range are returned as the same objects, blocks that overlap it
        /// are replaced by the trimmed block from getDataBlockRange, and all others are dropped.
        /// </summary>
        public List<clsDataBlock> getDataBlocksRange(uint StartAddress, uint EndAddress)
        {
            List<clsDataBlock> RangedDataBlocks = new List<clsDataBlock>();
            foreach (clsDataBlock dataBlock in dataBlocks)
            {
                if (dataBlock.FullyInRange(StartAddress, EndAddress))
                    RangedDataBlocks.Add(dataBlock);
                else if (dataBlock.PartInRange(StartAddress, EndAddress))
                    RangedDataBlocks.Add(dataBlock.getDataBlockRange(StartAddress, EndAddress));
            }

            return RangedDataBlocks;
        }

        /// <summary>
        /// Reads continue into later blocks only while each one holds the next address, so the
        /// bytes must form one unbroken run in list order. Otherwise the method returns null.
        /// </summary>
        public byte[] getDataBytes(uint Address, int Length)
        {
            byte[] Data = new byte[Length];
            int DataCount = 0;
            foreach (clsDataBlock dataBlock in dataBlocks)
            {
                while (dataBlock.ContainsAddress(Address))
                {
                    Data[DataCount] = dataBlock.getByte(Address);
                    Address++;
                    DataCount++;
                    if (DataCount >= Length)
                    {
                        break;
                    }
                }

                if (DataCount >= Length)
                {
                    break;
                }
            }

            if (DataCount >= Length)
                return Data;

            return null;
        }

        /// <summary>
        /// Bytes 12 34 56 78 give 0x12345678; on a failed read the method returns false and sets
        /// Data to 0.
        /// </summary>
        public bool getBigEndianUInt32(uint Address, out uint Data)
        { // BIG ENDIAN format
            byte[] ByteData = getDataBytes(Address, 4);
            if (ByteData != null)
            {
                Data = (uint)ByteData[0] * 0x1000000;
                Data += (uint)ByteData[1] * 0x10000;
                Data += (uint)ByteData[2] * 0x100;
                Data += (uint)ByteData[3];
                return true;
            }

            Data = 0;
            return false;
        }

        /// <summary>
        /// Fills the inclusive range with FillByte, overlays every block's data, then adds the
        /// bytes into a 16-bit sum that wraps. For example, 4 unfilled bytes with FillByte 0xFF sum
        /// to 1020.
        /// </summary>
        public ushort getChecksum(uint StartAddress, uint EndAddress, byte FillByte)
        {
            ushort Checksum = 0;
            long lLength = EndAddress - StartAddress + 1;
            byte[] Data = new byte[lLength];
            for (long i = 0; i < lLength; i++)
            {
                Data[i] = FillByte;
            }

            foreach (clsDataBlock dataBlock in dataBlocks)
            {
                dataBlock.PlaceDataInArray(StartAddress, Data);
            }

            for (long i = 0; i < lLength; i++)
            {
                Checksum += Data[i];
            }

            return Checksum;
        }

        /// <summary>
        /// Merges blocks in which each one starts where the previous one ended. Blocks at 0x100 (16
        /// bytes) and 0x110 (8 bytes) become one 24-byte block at 0x100, and a block at 0x200
        /// starts a new one. An empty list gives a single empty block at address 0.
        /// </summary>
        public List<clsDataBlock> DefragmentDataBlocks()
        {
            List<clsDataBlock> newDataBlocks = new List<clsDataBlock>();
            List<byte> TempData = new List<byte>();
            uint TempStartAddress = 0;
            uint NextStartAddress = 0;

            foreach (clsDataBlock dataBlock in dataBlocks)
            {
                if (NextStartAddress != dataBlock.StartAddress && TempData.Count != 0)
                {
                    newDataBlocks.Add(new clsDataBlock(TempStartAddress, TempData.ToArray()));
                    TempData.Clear();
                }

                if (TempData.Count == 0)
                {
                    TempStartAddress = dataBlock.StartAddress;
                    NextStartAddress = TempStartAddress;
                }

                TempData.AddRange(dataBlock.Data);
                NextStartAddress += (uint)dataBlock.Data.LongLength;
            }

            newDataBlocks.Add(new clsDataBlock(TempStartAddress, TempData.ToArray()));
            return newDataBlocks;
        }
    }

    


    /// <summary>
    /// The bounds are inclusive: the boot loader takes the first 65536 addresses and the
    /// application follows directly. Each version and checksum address lies inside its own region.
    /// </summary>
    public enum M1KeypadAddresses : int
    {
        BootLoaderStart = 0,
        BootLoaderEnd = 65535,
        BootLoaderVersion = 994,
        BootLoaderChecksum = 1020,
        ApplicationStart = 65536,
        ApplicationEnd = 524287,
        ApplicationVersion = 66530,
        ApplicationChecksum = 66556
    }

}
