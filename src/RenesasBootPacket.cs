/*
 * Builds command packets for a serial boot protocol and rebuilds, checks and reads the packets
 * that come back. Outgoing packets come from the two-argument constructor, which lays out a
 * command, a size, the data and a trailing two's-complement checksum. Received bytes are passed to
 * PacketReceived in chunks until it reports a complete frame. PacketValid then tests the checksum,
 * and getErrorText turns error responses into text. getRenesasPacket swaps in a derived class that
 * parses device, clock mode or multiplication ratio lists from the same byte array, and
 * clsSupportedDevice holds one parsed device entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace M1KPTProgrammer
{
    class clsRenesasBootPacket
    {
        #region enums

        /// <summary>
        /// Values of the first byte of a received packet. checkSingleByteResponse and
        /// checkErrorResponse use them to decide how long a response is, and getRenesasPacket uses
        /// them to pick a parsing subclass.
        /// </summary>
        public enum PacketCommandResponses : byte
        {
            Ack = 0x06,
            SupportedDeviceInquiry = 0x30,
            ClockModeInquiry = 0x31,
            MultiplicationRatioInquiry = 0x32,
            DeviceSelectionError = 0x90,
            ClockModeSelectionError = 0x91,
            CommandError = 0x80,
            NewBitRateSelectionError = 0xBF,
            TransitionToProgrammingErasingStateError = 0xC0,
            Programming128ByteError = 0xD0,
        }

        /// <summary>
        /// Command bytes placed at position 0 of packets built by the two-argument constructor;
        /// Programming128Byte also changes the layout the constructor uses.
        /// </summary>
        public enum PacketCommands : byte
        {
            Ack = 0x06,                                 //0x06
            SupportedDeviceInquiry = 0x20,              //0x30
            DeviceSelection = 0x10,                     //0x01
            ClockModeInquiry = 0x21,                    //0x31
            ClockModeSelection = 0x11,                  //0x11
            MultiplicationRatioInquiry = 0x22,          //0x32
            OperatingClockFrequencyInquiry = 0x23,      //0x33
            UserBootROMInformationInquiry = 0x24,       //0x34
            UserROMInformationInquiry = 0x25,           //0x35
            DataFlashInformationInquiry = 0x2B,         //0x3B
            ErasedBlockInformationInquiry = 0x26,       //0x36
            ProgrammingUnitInquiry = 0x27,              //0x37
            NewBitRateSelection = 0x3F,                 //0x3F
            TransitionToProgrammingErasingState = 0x40, //0x40
            BootProgramStatusInquiry = 0x4F,            //0x4F
            UserBootROMProgrammingSelection = 0x42,     //0x42
            UserROMProgrammingSelection = 0x43,         //0x43
            Programming128Byte = 0x50,                  //0x50
            ErasingSelection = 0x48,                    //0x48
            BlockErasing = 0x58,                        //0x58
            MemoryRead = 0x52,                          //0x52
            UserBootROMSumCheck = 0x4A,                 //0x4A
            UserROMSumCheck = 0x4B,                     //0x4B
            DataFlashSumCheck = 0x61,                   //0x61
            UserBootMatBlankCheck = 0x4C,               //0x4C
            UserMatBlankCheck = 0x4D,                   //0x4D
            DataFlashBlankCheck = 0x62,                 //0x62
        }

        /// <summary>
        /// Second byte of an error response, read through PacketErrorCode; None also stands in for
        /// packets too short to carry one.
        /// </summary>
        public enum PacketErrorCodes : byte
        {
            None = 0x00,
            SumCheck = 0x11,
            DeviceCodeMismatch = 0x21,
            ClockModeMismatch = 0x22,
            BitRateSelectionNotAvailable = 0X24,
            InputFrequencyError = 0x25,
            MultiplicationRatioError = 0x26,
            OperatingFrequencyError = 0x27,
            AddressError = 0x2A,
            ErasureError = 0x51,
            ProgrammingError = 0x53,

        }
        #endregion

        #region variables
        //property variables
        private byte[] packetData;
        public byte[] PacketData { 
            get{ return packetData; }
            set{ packetData = value;}
        }

        /// <summary>
        /// Byte 1 is an error code only in two-byte error responses; in other packets it is
        /// whatever byte 1 holds, so getErrorText reads it only after CommandResponse has shown an
        /// error.
        /// </summary>
        private PacketErrorCodes PacketErrorCode
        {
            get
            {
                // A null or one-byte packet, such as an Ack, has no error byte, so None is
                // returned rather than indexing past the end.
                if (packetData != null && packetData.Length > 1)
                    return (PacketErrorCodes)packetData[(int)PacketPositions.ErrorCode];
                else
                    return PacketErrorCodes.None;
            }
        }

        //internal variables
        private List<byte> ReceivedData;
        /// <summary>
        /// Set once PacketReceived has extracted a frame. After that, later calls only append bytes
        /// and return false, so the next response needs a new object.
        /// </summary>
        private bool blnPacketComplete;
        /// <summary>
        /// True for Ack and error responses, which carry no checksum; PacketValid then skips the
        /// sum test.
        /// </summary>
        private bool blnNoChecksumResponse;

        /// <summary>
        /// Total bytes in the frame being received: 1 for an Ack, 2 for an error response,
        /// otherwise the size byte plus 3.
        /// </summary>
        private int intPacketSize;
        /// <summary>
        /// Command, size and checksum bytes that surround the data of a normal packet.
        /// </summary>
        private const int PacketOverheadsSize = 3;
        /// <summary>
        /// Programming packets have no size byte, only a command and a checksum.
        /// </summary>
        private const int PacketProgrammingOverheadsSize = 2;
        /// <summary>
        /// The response code byte plus one error code byte.
        /// </summary>
        private const int ErrorResponseSize = 2;
        #endregion

        #region Methods
        /// <summary>
        /// Byte offsets into packetData. Several names share an offset because they apply to
        /// different packet kinds; for example, byte 1 is the size in data packets and the error
        /// code in error responses.
        /// </summary>
        private enum PacketPositions : byte
        {             
            Command = 0,
            CommandResponse = 0,
            Size = 1,
            ErrorCode = 1,
            ProgrammingDataStart = 1,
            DataStart = 2,
            NumberOfClockModes = 2,
            ClockModesStart = 3,
            SupportedProductNameStart = 8

        }
        #endregion

        /// <summary>
        /// Empty packet for the receive path; PacketReceived fills packetData once a frame is
        /// complete.
        /// </summary>
        public clsRenesasBootPacket()
        {

        }

        /// <summary>
        /// Wraps a frame that is already complete. The array is kept by reference, so the derived
        /// parsing classes and the caller share it.
        /// </summary>
        public clsRenesasBootPacket(byte[] PacketData)
        {
            packetData = PacketData;

        }

        /// <summary>
        /// Builds an outgoing frame. For Programming128Byte the data follows the command directly,
        /// so n data bytes give n+2 bytes. For other commands a size byte holding the low 8 bits of
        /// n comes first, giving n+3 bytes. Example: command 0x10 with data {0x12, 0x34} gives 10
        /// 02 12 34 followed by the checksum.
        /// </summary>
        public clsRenesasBootPacket(PacketCommands Command, byte[] PacketData)
        {
            if (Command == PacketCommands.Programming128Byte)
            {
                packetData = new byte[PacketProgrammingOverheadsSize + PacketData.Length];
                packetData[(int)PacketPositions.Command] = (byte)Command;
                Array.Copy(PacketData, 0, packetData, (int)PacketPositions.ProgrammingDataStart, PacketData.Length);
            }
            else
            {
                packetData = new byte[PacketOverheadsSize + PacketData.Length];
                packetData[(int)PacketPositions.Command] = (byte)Command;
                packetData[(int)PacketPositions.Size] = (byte)PacketData.Length;
                Array.Copy(PacketData, 0, packetData, (int)PacketPositions.DataStart, PacketData.Length);
            }

            //calculate check sum
            int checkSum = 0;
            // Sums every byte except the last slot, which is still zero and will receive the
            // checksum.
            for (int index = 0; index < packetData.Length - 1; index++)
            {
                checkSum += packetData[index];
            }
            checkSum &= 0x00FF;
            // Stores the two's complement of the low byte, so all bytes sum to 0 modulo 256, which
            // is what PacketValid tests. Example: 0x10+0x02+0x12+0x34 = 0x58, so the checksum is
            // 0xA8 and 0x58+0xA8 = 0x100.
            packetData[packetData.Length - 1] = (byte)(~checkSum + 1);
        }

        #region Renesas Response Packet
        //Response packet
        public PacketCommandResponses CommandResponse
        {
            // Reads byte 0, so packetData must already be set, either by a constructor or by a
            // completed PacketReceived.
            get { return (PacketCommandResponses)packetData[(int)PacketPositions.CommandResponse]; }
        }

        /// <summary>
        /// Appends a chunk of received bytes and returns true only on the call that completes a
        /// frame, copying that frame into packetData. The first byte decides the frame length: 1
        /// for Ack, 2 for an error code, otherwise the size byte at position 1 plus 3. Bytes beyond
        /// the frame stay in the buffer unused.
        /// </summary>
        public bool PacketReceived(byte[] Data)
        {
            //check if the packet is long enough to determine if
            //a response has been received

            if (ReceivedData == null)
                ReceivedData = new List<byte>();

            // Bytes are appended even after completion, but the completion check that follows
            // returns before packetData can be overwritten.
            ReceivedData.AddRange(Data);

            if (blnPacketComplete == true)
                return false;

            // Ack is checked first because it is a whole frame in one byte. The first call must
            // supply at least one byte, since this check reads position 0.
            if(checkSingleByteResponse())
            {
                blnPacketComplete = true;
                blnNoChecksumResponse = true;
                intPacketSize = 1;
                packetData = ReceivedData.Take(1).ToArray();
                return true;
            }

            // Error responses are two bytes long; if only the code byte has arrived, the method
            // waits for the next chunk.
            if(checkErrorResponse())
            {
                if (ReceivedData.Count < ErrorResponseSize)
                    return false;

                blnPacketComplete = true;
                blnNoChecksumResponse = true;
                intPacketSize = (int)PacketPositions.Size + 1;
                packetData = ReceivedData.Take(ErrorResponseSize).ToArray();
                return true;
            }
            
            //isn't the responses that where check above then it must
            //be a variable length packet so get the length
            if (ReceivedData.Count < (int)PacketPositions.Size + 2)
              return false;

            // At least 3 bytes must be present before the size byte is trusted. Example: response
            // 0x30 with size byte 0x05 needs 5 + 3 = 8 bytes, so a 6-byte total returns false and
            // a later chunk bringing the total to 8 or more completes the frame.
            intPacketSize = ReceivedData[(int)PacketPositions.Size] + PacketOverheadsSize;
            if (ReceivedData.Count >= intPacketSize)
            {
                blnPacketComplete = true;
                packetData = ReceivedData.Take(intPacketSize).ToArray();
                return true;
            }

            //if this is reached than the packet isn't complete yet
            return false;

        }

        /// <summary>
        /// Only Ack counts as a one-byte response; any other code goes on to the error and
        /// variable-length checks.
        /// </summary>
        private bool checkSingleByteResponse()
        {
 
            //note some of the other codes 0x40 and up
            //also fall in this category but ignore those for now
            //but they could be included for completeness
            //Ack 0x06
            PacketCommandResponses ReceiveCommand = (PacketCommandResponses)ReceivedData[(int)PacketPositions.Command];
            switch (ReceiveCommand)
	        {
                case PacketCommandResponses.Ack:
                    return true;
                default:
                    return false;

            }

        }

        /// <summary>
        /// Lists the response codes that are followed by exactly one error code byte and no
        /// checksum.
        /// </summary>
        private bool checkErrorResponse()
        {
            //0x80, 0x90, 0x91, 0xBF, 0xC0, 0xD0
            PacketCommandResponses ReceiveCommand = (PacketCommandResponses)ReceivedData[(int)PacketPositions.Command];
            switch (ReceiveCommand)
	        {
                case PacketCommandResponses.CommandError:
                case PacketCommandResponses.DeviceSelectionError:
                case PacketCommandResponses.ClockModeSelectionError:
                case PacketCommandResponses.NewBitRateSelectionError:
                case PacketCommandResponses.TransitionToProgrammingErasingStateError:
                case PacketCommandResponses.Programming128ByteError:
                    return true;
                default:
                    return false;

            }

        }

        /// <summary>
        /// Ack and error responses pass without a test; every other frame must have all its bytes,
        /// checksum included, sum to zero modulo 256.
        /// </summary>
        public bool PacketValid()
        {
            if (blnNoChecksumResponse)
                return true;

            //add all the bytes
            int checksum = 0;
            for (int index = 0; index < packetData.Length; index++)
            {
                checksum += packetData[index];
                // Masking at each step keeps the running total within one byte; the result is the
                // same as masking once at the end.
                checksum &= 0xFF;
            }

            if (checksum == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Maps an error response and its error code to a message. Only the code pairs listed under
        /// each response are translated; any other pairing, and any non-error response, gives an
        /// empty string. CommandError is handled differently: its code is shown in hex, so an error
        /// byte of 0x11 gives "Command Error 0x11".
        /// </summary>
        public string getErrorText()
        {
            switch (CommandResponse)
            {
                case PacketCommandResponses.DeviceSelectionError:
                    switch (PacketErrorCode)
                    {
                        case PacketErrorCodes.SumCheck:
                        case PacketErrorCodes.DeviceCodeMismatch:
                            return ErrorText(PacketErrorCode);                          
                    }
                    return string.Empty;    

                case PacketCommandResponses.ClockModeSelectionError:
                    switch (PacketErrorCode)
                    {
                        case PacketErrorCodes.SumCheck:
                        case PacketErrorCodes.ClockModeMismatch:
                            return ErrorText(PacketErrorCode);
                    }
                    return string.Empty;    

                case PacketCommandResponses.CommandError:
                    return "Command Error 0x" + ((byte)PacketErrorCode).ToString("X2");

                case PacketCommandResponses.NewBitRateSelectionError:
                    switch (PacketErrorCode)
                    {
                        case PacketErrorCodes.SumCheck:
                        case PacketErrorCodes.BitRateSelectionNotAvailable:
                        case PacketErrorCodes.InputFrequencyError:
                        case PacketErrorCodes.MultiplicationRatioError:
                        case PacketErrorCodes.OperatingFrequencyError:
                            return ErrorText(PacketErrorCode);
                    }
                    return string.Empty;

                case PacketCommandResponses.TransitionToProgrammingErasingStateError:
                    switch (PacketErrorCode)
                    {
                        case PacketErrorCodes.ErasureError:
                            return ErrorText(PacketErrorCode);
                    }
                    return string.Empty; 

                case PacketCommandResponses.Programming128ByteError:
                    switch (PacketErrorCode)
                    {
                        case PacketErrorCodes.SumCheck:
                        case PacketErrorCodes.AddressError:
                        case PacketErrorCodes.ProgrammingError:
                            return ErrorText(PacketErrorCode);
                    }
                    return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns fixed text for each error code; codes without a case, None included, give an
        /// empty string.
        /// </summary>
        private string ErrorText(PacketErrorCodes ErrorCode)
        {
            switch (ErrorCode)
            {
                //Sum Check Error 0x11
                case PacketErrorCodes.SumCheck:
                    return "Sum Check Error";

                //Device Code Mismatch Error 0x21
                case PacketErrorCodes.DeviceCodeMismatch:
                    return "Device Code Mismatch Error";

                //Clock Mode Mismatch Error 0x22
                case PacketErrorCodes.ClockModeMismatch:
                    return "Clock Mode Mismatch Error";

                //Bit Rate Selection Not Available 0x24
                case PacketErrorCodes.BitRateSelectionNotAvailable:
                    return "Bit Rate Selection Not Available";

                //Input Frequency Error 0x25
                case PacketErrorCodes.InputFrequencyError:
                    return "Input Frequency Error";

                //Multiplication ratio Error 0x26
                case PacketErrorCodes.MultiplicationRatioError:
                    return "Multiplication Ratio Error";

                //Operating frequency error 0x27
                case PacketErrorCodes.OperatingFrequencyError:
                    return "Operating Frequency Error";

                //Address Error 0x2A
                case PacketErrorCodes.AddressError:
                    return "Address Error";

                //Erasure Error 0x51
                case PacketErrorCodes.ErasureError:
                    return "Erasure Error";

                //Programming Error 0x53
                case PacketErrorCodes.ProgrammingError:
                    return "Programming Error";

            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a parsing subclass built on the same byte array when the response carries a
        /// device, clock mode or multiplication ratio list. For any other response it returns the
        /// object itself, so callers always get a usable packet.
        /// </summary>
        public clsRenesasBootPacket getRenesasPacket()
        {
            
            //0x30 supported devices 
            //0x31 MCU clock modes
            //0x32 multiplication ratios
            switch ((PacketCommandResponses)packetData[(int)PacketPositions.Command])
            {
                case PacketCommandResponses.SupportedDeviceInquiry:
                     return new clsRenesasSupportedDevicePacket(PacketData);
                case PacketCommandResponses.ClockModeInquiry:
                    return new clsRenesasClockModePacket(PacketData);
                case PacketCommandResponses.MultiplicationRatioInquiry:
                    return new clsRenesasMultiplicationRatioPacket(PacketData);
                default:
                    break;
            }

            return this;
        }


        #endregion

    }

    /// <summary>
    /// Parses the supported device list. Byte 2 holds the device count; each entry is then a length
    /// byte, a 4-character device code and the remaining length minus 4 characters of product name.
    /// </summary>
    class clsRenesasSupportedDevicePacket : clsRenesasBootPacket
    {
        //this packet has a number of extra variables not held
        //in the base packet so this class was created to add them

        #region variables
        private enum SupportedDevicesPacketPositions
        {
            NumberOfDevices = 2,
            NumberCharactersStart = 3
        }

        private List<clsSupportedDevice> listOfSupportedDevices;
        internal List<clsSupportedDevice> ListOfSupportedDevices { get { return listOfSupportedDevices; } }

        #endregion

        public clsRenesasSupportedDevicePacket(byte[] PacketData)
            :base(PacketData)
        {
            listOfSupportedDevices = new List<clsSupportedDevice>();

            //add the list of devices
            int intNoOfDevices = PacketData[(int)SupportedDevicesPacketPositions.NumberOfDevices];
            int intNumberOfCharacters;
            int intCharacterIndex = (int)SupportedDevicesPacketPositions.NumberCharactersStart;
            clsSupportedDevice NewDevice;
            for (int index = 0; index < intNoOfDevices; index++)
            {
                // Each length byte counts the code and the name together, so it must be at least
                // 4.
                intNumberOfCharacters = PacketData[intCharacterIndex];

                NewDevice = new clsSupportedDevice();
                NewDevice.DeviceCode = System.Text.Encoding.ASCII.GetString(PacketData, intCharacterIndex + 1, 4);
                NewDevice.ProductName = System.Text.Encoding.ASCII.GetString(PacketData, intCharacterIndex + 5, intNumberOfCharacters - 4);
                // Moves past the length byte and its characters. Example: length 0x0A at index 3
                // puts the code in bytes 4-7 and a 6-character name in bytes 8-13, and the next
                // entry starts at index 14.
                intCharacterIndex += intNumberOfCharacters + 1;
                listOfSupportedDevices.Add(NewDevice);
            }

        }
    }

    /// <summary>
    /// Reads the clock mode list. Byte 1 gives the count and the modes follow one byte each from
    /// byte 2, so a count of 2 takes bytes 2 and 3.
    /// </summary>
    class clsRenesasClockModePacket : clsRenesasBootPacket
    {
        //this packet has a number of extra variables not held
        //in the base packet so this class was created to add them

        #region variables
        private enum ClockModePacketPositions
        {
            NumberOfClockModes = 1,
            ClockModesStart = 2
        }

        private List<byte> listOfClockModes;
        public List<byte> ListOfClockModes { get { return listOfClockModes; } }

        #endregion

        public clsRenesasClockModePacket(byte[] PacketData)
            :base(PacketData)
        {
            //add the list of  clock modes
            listOfClockModes = new List<byte>();
            int intNoOfClockModes = PacketData[(int)ClockModePacketPositions.NumberOfClockModes];

            int intClockModeStart = (int)ClockModePacketPositions.ClockModesStart;
            for (int index = 0; index < intNoOfClockModes; index++)
            {
                listOfClockModes.Add(PacketData[intClockModeStart + index]);
            }
        }
    }

    /// <summary>
    /// Reads the multiplication ratio list. Byte 2 gives the count and the ratios follow one byte
    /// each from byte 3; a count of 0 leaves the list empty.
    /// </summary>
    class clsRenesasMultiplicationRatioPacket : clsRenesasBootPacket
    {
        //this packet has a number of extra variables not held
        //in the base packet so this class was created to add them

        #region variables
        private enum MultiplicationRatioPacketPositions
        {
            NumberOfMultiplicationRatio = 2,
            MultiplicationRatioStart = 3
        }

        private List<byte> listOfMultiplicationRatio;
        public List<byte> ListOfMultiplicationRatio { get { return listOfMultiplicationRatio; } }

        #endregion

        public clsRenesasMultiplicationRatioPacket(byte[] PacketData)
            : base(PacketData)
        {
            //add the list of available multiplication ratio
            listOfMultiplicationRatio = new List<byte>();
            int intNoOfMultiplicationRatios = PacketData[(int)MultiplicationRatioPacketPositions.NumberOfMultiplicationRatio];

            int intMultiplicationRatioStart = (int)MultiplicationRatioPacketPositions.MultiplicationRatioStart;
            for (int index = 0; index < intNoOfMultiplicationRatios; index++)
            {
                listOfMultiplicationRatio.Add(PacketData[intMultiplicationRatioStart + index]);
            }
        }



    }

    /// <summary>
    /// Holds one entry parsed by clsRenesasSupportedDevicePacket: the 4-character device code and
    /// the product name.
    /// </summary>
    class clsSupportedDevice
    {
        private string deviceCode;
        public string DeviceCode
        {
            get { return deviceCode; }
            set { deviceCode = value; }
        }

        private string productName;
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public clsSupportedDevice()
        {

        }
    }
}
