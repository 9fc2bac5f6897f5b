/*
 * Drives a serial session with a Renesas boot program to write flash, as a state machine that each
 * reply moves forward. StartProgramming opens the port at 19200 baud and sends the bit-rate
 * adjustment zeros. Each reply is read on the serial thread, marshalled onto the UI form's thread,
 * and dispatched by CommFunctionState to a handler that sends the next command and rearms the
 * timeout. The steps are: the device, clock mode and multiplication-ratio exchanges; a switch to
 * 115200 baud; the programming/erasing transition; a blank check; and programming selection. After
 * that, programData goes out one block per acknowledgement, followed by an end packet. Callers see
 * outcomes only through ProgrammingEvent and ProgressEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace M1KPTProgrammer
{
    class clsRenesasComms
    {
        public string ComPortName
        {
            get { return comPortName; }
            set { comPortName = value; }
        }

        /// <summary>
        /// Write-only. It splits the given blocks into fixed 128-byte blocks with
        /// getFixedSizeDataBlocks (passing 255 as the second argument), matching the
        /// Programming128Byte command that sends each one. It must be set before the session
        /// reaches programming selection, because that step indexes programData.
        /// </summary>
        internal List<clsDataBlock> ProgramData
        {
            set 
            {
                clsDataBlockManager DataBlockManager = new clsDataBlockManager(value);
                programData = DataBlockManager.getFixedSizeDataBlocks(128, 255);
            }
        }

        /// <summary>
        /// Both events are raised synchronously from code running on the UI thread. Handlers may
        /// therefore touch controls directly, but the protocol waits while they run.
        /// </summary>
        public delegate void ProgrammingEventHandler(ProgrammingEvents ProgramEvent, string StatusMessage);
        public enum ProgrammingEvents { StatusMessage, ProgrammingTimout, ProgrammingError, ProgrammingComplete };
        public event ProgrammingEventHandler ProgrammingEvent;
        public delegate void ProgressEventHandler(int PercentComplete);
        public event ProgressEventHandler ProgressEvent;

        /// <summary>
        /// Default wait in ms for each reply. Only the transition to the programming/erasing state
        /// uses a longer 6000 ms wait.
        /// </summary>
        private const int CommsTimeoutTime = 3000;
        private string comPortName;
        private SerialPort SerialPort1;
        /// <summary>
        /// Tells ReceivedData how to parse incoming bytes. It is set just before each write, so the
        /// reply is read in the matching form; with NoResponse, incoming bytes are ignored.
        /// </summary>
        private ResponseTypes ExpectedResponseType;
        private enum ResponseTypes { NoResponse = 0, SingleByte, RenesasPacket }
        private enum CommFunctionStates { Idle = 0, SendBaudAdjustmentZeros,
            SendBaudAdjustmentAcknowlegement,
            SendSupportedDeviceInquiry, SendDeviceSelection,
            SendClockModeInquiry, SendClockModeSelection, SendMultiplicationRatioInquiry,
            SendNewBitRateSelection, SendNewBaudRateAck,
            SendTransitionToProgrammingErasingState, SendUserMATBlankCheck, 
            SendUserMatProgrammingSelection, 
            SendPrograammingBlock, SendProgrammingEnd };
        /// <summary>
        /// Names the command last sent, so the dispatchers use it to decide which reply is awaited.
        /// A reply that doesn't match the current state is dropped.
        /// </summary>
        private CommFunctionStates CommFunctionState;

        private enum BootProgramStates {BitRateAdjustment = 0, Inquiry_Selection, Programming_Erasing};

        /// <summary>
        /// Single-byte replies during bit-rate adjustment, as checked by ProcessSingleByteResponse.
        /// </summary>
        private enum BitRateAdjustmentResponses : byte
        {
            ComplestionOfAdjustment = 0, BootResponse = 230, Error = 255
        }

        private enum BitRateAdjustmentComands : byte
        {
            ComplestionOfAdjustmentReceived = 85
        }

        private List<clsDataBlock> programData;
        /// <summary>
        /// Index into programData of the block awaiting acknowledgement. It is reset to 0 when
        /// programming selection is acknowledged.
        /// </summary>
        private int DataBlockIndex;
        private  Stopwatch stopWatch;
        private Form UIThreadForm = new Form();
        /// <summary>
        /// A Windows Forms timer, so Tick arrives through the message loop of the thread that
        /// created it in StartProgramming. When that is the UI form's thread, ticks and receive
        /// handling run one at a time.
        /// </summary>
        private System.Windows.Forms.Timer CommsTimoutTimer;

        public clsRenesasComms()
        {

        }

        /// <summary>
        /// The form's handle must exist before replies arrive, because all receive handling goes
        /// through its BeginInvoke.
        /// </summary>
        public void SetUIForm(Form UIForm)
        {
            UIThreadForm = UIForm;
        }

         

        /// <summary>
        /// The port, its DataReceived subscription and the timer are each created only once and
        /// then reused, so repeat calls don't stack handlers. A repeat call first closes the
        /// previous session's port. If the port fails to open, only a message box appears and no
        /// ProgrammingEvent is raised.
        /// </summary>
        public void StartProgramming()
        {
            if (SerialPort1 == null)
            {
                SerialPort1 = new SerialPort();
                SerialPort1.DataReceived += new SerialDataReceivedEventHandler(SerialPort1_DataReceived);
            }
            else
                CloseSerialPort();

            // setup the timeout timer
            if (CommsTimoutTimer == null)
            {
                CommsTimoutTimer = new System.Windows.Forms.Timer();
                CommsTimoutTimer.Enabled = false;
                CommsTimoutTimer.Tick += new EventHandler(CommsTimoutTimer_Tick);
            }


            if (OpenSerialPort(19200))
            {
                // start the stop watch
                stopWatch = new Stopwatch();
                // The stopwatch runs from here to the final acknowledgement and supplies the total
                // time in the completion message.
                stopWatch.Start();

                BitRateAdjustment();
            }
        }

        /// <summary>
        /// Restarting on every command makes each timeout measure the wait for one reply, not the
        /// whole session. A value of 0 or less only stops the timer.
        /// </summary>
        private void SetCommsTimeout(int TimeOut_mS)
        {
            CommsTimoutTimer.Stop();
            if (TimeOut_mS > 0)
            {
                CommsTimoutTimer.Interval = TimeOut_mS;
                CommsTimoutTimer.Start();
            }
        }

        /// <summary>
        /// Fires when no accepted reply rearmed the timer in time. CommFunctionState and
        /// DataBlockIndex are left as they are until programming is started again.
        /// </summary>
        private void CommsTimoutTimer_Tick(object sender, EventArgs e)
        {
            CommsTimoutTimer.Stop();
            CloseSerialPort();
            SendProgrammingEvent(ProgrammingEvents.ProgrammingTimout, "Comms Timeout Error");
        }

        private void BitRateAdjustment()
        {
            // A new array is all zeros, so this writes 30 zero bytes. A 0 reply from the target
            // completes the adjustment.
            byte[] BitRateAdjustmentCommand = new byte[30];
            CommFunctionState = CommFunctionStates.SendBaudAdjustmentZeros;
            ExpectedResponseType = ResponseTypes.SingleByte;
            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Baud Rate Adjustment");
            SerialPort1.Write(BitRateAdjustmentCommand, 0, 30);
            SetCommsTimeout(CommsTimeoutTime);
        }

        /// <summary>
        /// Uses 8 data bits, no parity and one stop bit. If the port is already open, the settings
        /// apply to the open port. Any exception is shown in a message box and reported as false.
        /// </summary>
        private bool OpenSerialPort(int BaudRate)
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
                SerialPort1.RtsEnable = true;
                SerialPort1.DtrEnable = true;
                // Clearing input after opening keeps stale bytes from being parsed as the first
                // reply. A threshold of 1 raises DataReceived as soon as any byte arrives.
                SerialPort1.DiscardInBuffer();
                SerialPort1.ReceivedBytesThreshold = 1;
                
                return (true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Does nothing when the port was never created or is already closed. Pending input is
        /// dropped, and the 200 ms pause after Close delays the caller, including StartProgramming
        /// before it reopens the port.
        /// </summary>
        private void CloseSerialPort()
        {
            if (SerialPort1 != null)
            {
                if (SerialPort1.IsOpen)
                {
                    SerialPort1.DiscardInBuffer();
                    SerialPort1.Close();
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Runs on a SerialPort worker thread. It takes exactly the bytes available now and hands
        /// the copy to the UI form's thread with BeginInvoke, so all state changes happen there. A
        /// reply can arrive split across several calls, and ReceivedData reassembles it.
        /// </summary>
        private void SerialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int BytesToRead = SerialPort1.BytesToRead;
            Byte[] RxBuffer = new Byte[BytesToRead];
            SerialPort1.Read(RxBuffer, 0, BytesToRead);

            SerialPort_DataReceived_Delegate UISafe = new SerialPort_DataReceived_Delegate(SerialPort_DataReceived_UI);
            // With no form set, the bytes are read and then dropped.
            if (UIThreadForm != null)
                UIThreadForm.BeginInvoke(UISafe, RxBuffer);
        }

        /// <summary>
        /// Event handler for the UIThreadFom
        /// </summary>
        /// <param name="bytData"></param>
        private void SerialPort_DataReceived_UI(Byte[] bytData)
        {
            ReceivedData(bytData);
        }


        private delegate void SerialPort_DataReceived_Delegate(Byte[] DelChars);

        /// <summary>
        /// The partial packet built up across receive chunks. It is cleared after each processed
        /// packet and before each write made through SendData.
        /// </summary>
        private clsRenesasBootPacket RxRenesasPacket = null;
        /// <summary>
        /// Process the the incoming data
        /// </summary>
        /// <param name="ReceiveBuffer"></param>
        private void ReceivedData(byte[] ReceiveBuffer)
        {
            try
            {
                // For SingleByte, only the first byte of a chunk is used and the rest of that
                // chunk is discarded. For RenesasPacket, PacketReceived accumulates chunks and
                // reports when a full packet is in. A valid packet is then replaced by the typed
                // packet from getRenesasPacket, which the dispatchers cast to their response
                // classes.
                switch (ExpectedResponseType)
                {
                    case ResponseTypes.SingleByte:
                        if (ReceiveBuffer.Length >= 1)
                            ProcessSingleByteResponse(ReceiveBuffer[0]);
                        break;
                    case ResponseTypes.RenesasPacket:
                        if (RxRenesasPacket == null)
                            RxRenesasPacket = new clsRenesasBootPacket();
                        if (RxRenesasPacket.PacketReceived(ReceiveBuffer))
                        {
                            if (RxRenesasPacket.PacketValid())
                            {
                                RxRenesasPacket = RxRenesasPacket.getRenesasPacket();
                                ProcessReceivedPacket(RxRenesasPacket);
                                RxRenesasPacket = null;
                            }
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                // The exception is shown, but the timeout timer is not stopped, so a timer that is
                // still running ends the session with a timeout event.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A 0 reply after the zeros leads to the 85 acknowledgement. A 230 reply after that
        /// switches to packet mode with the supported device inquiry, and 255 aborts. Any other
        /// byte is ignored without rearming the timer, so the running timeout ends the attempt.
        /// </summary>
        private void ProcessSingleByteResponse(byte ReceivedByte)
        {
            switch (CommFunctionState)
            {
                case CommFunctionStates.SendBaudAdjustmentZeros:
                    if (ReceivedByte == (byte)BitRateAdjustmentResponses.ComplestionOfAdjustment)
                    {
                        CommFunctionState = CommFunctionStates.SendBaudAdjustmentAcknowlegement;
                        byte[] BitRateAdjustmentAcknowleg = new byte[] { (byte)BitRateAdjustmentComands.ComplestionOfAdjustmentReceived };
                        ExpectedResponseType = ResponseTypes.SingleByte;
                        SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Acknowledge Baud Detection");
                        SendData(BitRateAdjustmentAcknowleg);
                        SetCommsTimeout(CommsTimeoutTime);
                    }
                    break;
                case CommFunctionStates.SendBaudAdjustmentAcknowlegement:
                    if (ReceivedByte == (byte)BitRateAdjustmentResponses.BootResponse)
                    {
                        CommFunctionState = CommFunctionStates.SendSupportedDeviceInquiry;
                        SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Supported Device Inquiry");
                        SendSingleCommand(clsRenesasBootPacket.PacketCommands.SupportedDeviceInquiry);
                        SetCommsTimeout(CommsTimeoutTime);
                    }
                    else if (ReceivedByte == (byte)BitRateAdjustmentResponses.Error)
                    {
                        SetCommsTimeout(0);
                        CloseSerialPort();
                        SendProgrammingEvent(ProgrammingEvents.ProgrammingError, "Boot Error. Please reset device");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each case checks the reply against the command named by CommFunctionState. On Ack it
        /// sends the next command and rearms the timer. On that command's error code it stops the
        /// timer, closes the port and reports the packet's error text. A response code that isn't
        /// handled is ignored, and the running timer decides the outcome.
        /// </summary>
        private void ProcessReceivedPacket(clsRenesasBootPacket ReceivedPacket)
        {
            switch (CommFunctionState)
            {
                case CommFunctionStates.SendSupportedDeviceInquiry:
                    if (ReceivedPacket.CommandResponse == clsRenesasBootPacket.PacketCommandResponses.SupportedDeviceInquiry)
                    {
                        ProcessSupportedDeviceInquiryResponse((clsRenesasSupportedDevicePacket)ReceivedPacket);
                        SetCommsTimeout(CommsTimeoutTime);
                    }
                    break;
                case CommFunctionStates.SendDeviceSelection:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            CommFunctionState = CommFunctionStates.SendClockModeInquiry;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Clock Mode Inquiry");
                            SendSingleCommand(clsRenesasBootPacket.PacketCommands.ClockModeInquiry);
                            SetCommsTimeout(CommsTimeoutTime);
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.DeviceSelectionError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                case CommFunctionStates.SendClockModeInquiry:
                    if (ReceivedPacket.CommandResponse == clsRenesasBootPacket.PacketCommandResponses.ClockModeInquiry)
                    {
                        ProcessClockModeInquiryResponse((clsRenesasClockModePacket)ReceivedPacket);
                        SetCommsTimeout(CommsTimeoutTime);
                    }
                    break;
                case CommFunctionStates.SendClockModeSelection:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            CommFunctionState = CommFunctionStates.SendMultiplicationRatioInquiry;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Send Multiplication Ratio Inquiry");
                            SendSingleCommand(clsRenesasBootPacket.PacketCommands.MultiplicationRatioInquiry);
                            SetCommsTimeout(CommsTimeoutTime);
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.ClockModeSelectionError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                case CommFunctionStates.SendMultiplicationRatioInquiry:
                    if (ReceivedPacket.CommandResponse == clsRenesasBootPacket.PacketCommandResponses.MultiplicationRatioInquiry)
                    {
                        ProcessMultiplicationRatioInquiryResponse((clsRenesasMultiplicationRatioPacket)ReceivedPacket);
                    }
                    break;
                case CommFunctionStates.SendNewBitRateSelection:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            // The local port moves to 115200 before the Ack is written, so the Ack
                            // and all later traffic use the rate just agreed.
                            SerialPort1.BaudRate = 115200;
                            CommFunctionState = CommFunctionStates.SendNewBaudRateAck;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Acknowledge New Baud Rate 115200");
                            SendSingleCommand(clsRenesasBootPacket.PacketCommands.Ack);
                            SetCommsTimeout(CommsTimeoutTime);
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.NewBitRateSelectionError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                case CommFunctionStates.SendNewBaudRateAck:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            // transition to program state
                            CommFunctionState = CommFunctionStates.SendTransitionToProgrammingErasingState;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Transition To Programming Erasing State");
                            SendSingleCommand(clsRenesasBootPacket.PacketCommands.TransitionToProgrammingErasingState);
                            SetCommsTimeout(6000); // this needs time to erase the App area
                            break;
                        default:
                            break;
                    }
                    break;
                case CommFunctionStates.SendTransitionToProgrammingErasingState:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            CommFunctionState = CommFunctionStates.SendUserMATBlankCheck;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "User MAT Blank Check");
                            SendSingleCommand(clsRenesasBootPacket.PacketCommands.UserMatBlankCheck);
                            SetCommsTimeout(CommsTimeoutTime);
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.TransitionToProgrammingErasingStateError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                case CommFunctionStates.SendUserMATBlankCheck:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            CommFunctionState = CommFunctionStates.SendUserMatProgrammingSelection;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "User ROM Programming Selection");
                            SendSingleCommand(clsRenesasBootPacket.PacketCommands.UserROMProgrammingSelection);
                            SetCommsTimeout(CommsTimeoutTime);
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.TransitionToProgrammingErasingStateError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                case CommFunctionStates.SendUserMatProgrammingSelection:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            CommFunctionState = CommFunctionStates.SendPrograammingBlock;
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Start Programing");
                            // start sending the data
                            DataBlockIndex = 0;
                            // Programming starts with block 0, and each Ack in the
                            // SendPrograammingBlock state sends the next block.
                            SendProgrammingPacketCommand(clsRenesasBootPacket.PacketCommands.Programming128Byte,
                                programData[DataBlockIndex].StartAddress,
                                programData[DataBlockIndex].Data);
                            SetCommsTimeout(CommsTimeoutTime);
                            break;
                        default:
                            break;
                    }
                    break;
                case CommFunctionStates.SendPrograammingBlock:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:
                            // send the next packet
                            DataBlockIndex++;
                            if (ProgressEvent != null)
                                ProgressEvent(100 * DataBlockIndex / programData.Count);
                            if (programData.Count == DataBlockIndex)
                            {
                                CommFunctionState = CommFunctionStates.SendProgrammingEnd;
                                SendProgrammingEvent(ProgrammingEvents.StatusMessage, "End Of Programming");
                                // end of programming command, which is similar to other commands
                                SendPacketCommand(clsRenesasBootPacket.PacketCommands.Programming128Byte,
                                    new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
                                SetCommsTimeout(CommsTimeoutTime);
                            }
                            else
                            {
                                SendProgrammingPacketCommand(clsRenesasBootPacket.PacketCommands.Programming128Byte,
                                    programData[DataBlockIndex].StartAddress,
                                    programData[DataBlockIndex].Data);
                                SetCommsTimeout(CommsTimeoutTime);
                            }
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.Programming128ByteError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                case CommFunctionStates.SendProgrammingEnd:
                    switch (ReceivedPacket.CommandResponse)
                    {
                        case clsRenesasBootPacket.PacketCommandResponses.Ack:

                            // sort out all other timers
                            SetCommsTimeout(0);
                            // finished, close the port
                            CloseSerialPort();
                            // stop the clock
                            stopWatch.Stop();
                            SendProgrammingEvent(ProgrammingEvents.StatusMessage, "End Of Programming Acknowledged");
                            // Elapsed ms is shown as seconds to two decimals; for example, 41234
                            // ms gives 41.23.
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingComplete, "Total Time: " + (stopWatch.ElapsedMilliseconds / 1000.00).ToString("F2") + " seconds");
                            break;
                        case clsRenesasBootPacket.PacketCommandResponses.Programming128ByteError:
                            SetCommsTimeout(0);
                            CloseSerialPort();
                            SendProgrammingEvent(ProgrammingEvents.ProgrammingError, ReceivedPacket.getErrorText());
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the first reported device is selected, and its code is sent as ASCII bytes. A null
        /// or empty list ends the session with an error event.
        /// </summary>
        private void ProcessSupportedDeviceInquiryResponse(clsRenesasSupportedDevicePacket RenesasSupportedDeviceResponse)
        {
            List<clsSupportedDevice> ListOfDevices = RenesasSupportedDeviceResponse.ListOfSupportedDevices;
            if (ListOfDevices != null && ListOfDevices.Count > 0)
            {
                CommFunctionState = CommFunctionStates.SendDeviceSelection;
                SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Send Device Selection: " + ListOfDevices[0].DeviceCode);
                SendPacketCommand(clsRenesasBootPacket.PacketCommands.DeviceSelection, ASCIIEncoding.ASCII.GetBytes(ListOfDevices[0].DeviceCode));
                SetCommsTimeout(CommsTimeoutTime);
            }
            else
            {
                SetCommsTimeout(0);
                CloseSerialPort();
                SendProgrammingEvent(ProgrammingEvents.ProgrammingError, "No Devices Found");
            }
        }

        private void ProcessClockModeInquiryResponse(clsRenesasClockModePacket ClockModePacket)
        {
            List<byte> ClockModes = ClockModePacket.ListOfClockModes;
            // Only a null list counts as a failure. Otherwise clock mode 0 is selected whatever
            // modes were listed, even when the list is empty.
            if (ClockModes != null)
            {
                CommFunctionState = CommFunctionStates.SendClockModeSelection;
                SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Send Clock Mode Selection");
                byte[] DataBytes = new byte[] { 0 };
                SendPacketCommand(clsRenesasBootPacket.PacketCommands.ClockModeSelection,
                    DataBytes);
                SetCommsTimeout(CommsTimeoutTime);
            }
            else
            {
                SetCommsTimeout(0);
                CloseSerialPort();
                SendProgrammingEvent(ProgrammingEvents.ProgrammingError, "No Clock Modes Found");
            }
        }

        private void ProcessMultiplicationRatioInquiryResponse(clsRenesasMultiplicationRatioPacket MultiplicationRatioPacket)
        {
            List<byte> MultiplicationRatios = MultiplicationRatioPacket.ListOfMultiplicationRatio;
            if (MultiplicationRatios != null)
            {
                // These fixed bytes are sent as is. The ratio list is checked only for null, and
                // its contents are not used.
                byte[] DataBytes = new byte[] { 4, 128, 6, 64, 1, 2 };
                CommFunctionState = CommFunctionStates.SendNewBitRateSelection;
                SendProgrammingEvent(ProgrammingEvents.StatusMessage, "Set New Baud Rate 115200"); 
                SendPacketCommand(clsRenesasBootPacket.PacketCommands.NewBitRateSelection,
                    DataBytes);
                SetCommsTimeout(CommsTimeoutTime);
            }
            else
            {
                SetCommsTimeout(0);
                CloseSerialPort();
                SendProgrammingEvent(ProgrammingEvents.ProgrammingError, "No Multiplication Ratio Found");
            }
        }

        /// <summary>
        /// One-byte commands are written straight to the port rather than through SendData, so
        /// RxRenesasPacket is not cleared here. The reply is still parsed as a packet.
        /// </summary>
        private void SendSingleCommand(clsRenesasBootPacket.PacketCommands CommandByte)
        {
            byte[] CommandData = new byte[1];
            CommandData[0] = (byte)CommandByte;
            ExpectedResponseType = ResponseTypes.RenesasPacket;
            SerialPort1.Write(CommandData, 0, 1); 
        }

        /// <summary>
        /// Puts the 32-bit address in front of Data, most significant byte first; for example,
        /// 0x00012380 becomes 00 01 23 80.
        /// </summary>
        private void SendProgrammingPacketCommand(clsRenesasBootPacket.PacketCommands Command, UInt32 StartAdddress, byte[] Data)
        {
            byte[] DataBytes = new byte[Data.Length + 4 ];

            DataBytes[0] = (byte)(StartAdddress >> 24);
            DataBytes[1] = (byte)(StartAdddress >> 16);
            DataBytes[2] = (byte)(StartAdddress >> 8);
            DataBytes[3] = (byte)(StartAdddress );
            
            Data.CopyTo(DataBytes, 4);

            SendPacketCommand(Command, DataBytes);
        }

        /// <summary>
        /// The expected type is set before writing, so the reply is parsed as a packet. The framed
        /// bytes come from the packet's PacketData.
        /// </summary>
        private void SendPacketCommand(clsRenesasBootPacket.PacketCommands Command, byte[] Data)
        {
            clsRenesasBootPacket CommandPacket =
                new clsRenesasBootPacket(Command, Data);
            ExpectedResponseType = ResponseTypes.RenesasPacket;
            SendPacket(CommandPacket);

        }

        private void SendPacket(clsRenesasBootPacket PacketToSend)
        {
            SendData(PacketToSend.PacketData);
        }

        /// <summary>
        /// Clearing RxRenesasPacket drops any half-received bytes, so the reply to the new command
        /// starts a fresh packet.
        /// </summary>
        private void SendData(byte[] Data)
        {
            RxRenesasPacket = null;
            SerialPort1.Write(Data, 0, Data.Length);
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void SendProgrammingEvent(ProgrammingEvents ProgramEvent, string StatusMessage)
        {
            if (ProgrammingEvent != null)
                ProgrammingEvent(ProgramEvent, StatusMessage);
        }

        /// <summary>
        /// The finalizer closes the port if it is still open. It runs on the finalizer thread and
        /// includes the 200 ms pause.
        /// </summary>
        ~clsRenesasComms()
        {
            CloseSerialPort();
        }
    }
}
