/*
 * Holds one keypad comms command: its packet command, its data type, a payload and a reply
 * timeout. Responses from the keypad go through the static factory, which picks a subclass from
 * the data type. Each subclass fills in Data and decodes its own fields from it. Only replies
 * whose command is ResponseToRequestData get a typed object; every other command gives null.
 */
using System.Linq;

namespace M1KPTProgrammer
{
    /// <summary>
    /// This class is the master class to handle Keypad 
    /// comms commands
    /// </summary>
    class KeypadCommsCommand
    {
        /// <summary>
        /// Set by the constructor and left as given; subclasses always pass their own fixed data
        /// type to the base constructor.
        /// </summary>
        private clsKeypadPacket.PacketCommands packetcommand;
        private clsKeypadPacket.PacketDataTypes packetdatatype;
        /// <summary>
        /// Stays null until a subclass or caller assigns it; the base constructor does not allocate
        /// it.
        /// </summary>
        private byte[] data; //Data to be sent
        private int timeout; //Timeout in milliseconds
        

        //Constructors
        public KeypadCommsCommand(clsKeypadPacket.PacketCommands PacketCommand, clsKeypadPacket.PacketDataTypes PacketDataType)
        {
            packetcommand = PacketCommand;
            packetdatatype = PacketDataType;
            // A timeout of 1000 ms applies unless a caller changes Timeout after construction.
            timeout = 1000; //Default value
        }


        //Properities

        internal clsKeypadPacket.PacketCommands PacketCommand
        {
            get { return packetcommand; }
            set { packetcommand = value; }
        }

        internal clsKeypadPacket.PacketDataTypes DataType
        {
            get { return packetdatatype; }
            set { packetdatatype = value; }
        }

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public int Timeout {
            get { return timeout; }
            set { timeout = value; }
        }




        //Static factory method to build the inherited classes from

        public static KeypadCommsCommand getKeypadCommsCommandClass(clsKeypadPacket.PacketCommands PacketCommand, 
            clsKeypadPacket.PacketDataTypes PacketDataType, byte[] PacketData)
        {
            // Only responses are decoded into typed objects, so a request or any other command
            // yields null here.
            if (PacketCommand != clsKeypadPacket.PacketCommands.ResponseToRequestData)
                return null;

            // PacketData goes unchanged to the chosen subclass, which parses it itself.
            switch (PacketDataType)
            {
                case clsKeypadPacket.PacketDataTypes.DeviceIDAndVersion:
                    return new KeypadCommsDeviceIDAndVersionInformation(PacketCommand, PacketData);
                case clsKeypadPacket.PacketDataTypes.StructuredData:
                    return new KeypadCommsCommandStructuredData(PacketCommand, PacketData);
              case clsKeypadPacket.PacketDataTypes.Strings:
                    return new KeypadCommsCommandStrings(PacketCommand, PacketData);
            }


            // Data types with no case above also return null, so callers must check for null.
            return null;
        }


  
    }
}
