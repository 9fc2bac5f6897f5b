/*
 * Builds and parses keypad string payloads laid out as a memory section byte, a memory item byte,
 * the text bytes from code page 28591 and a closing zero byte. One constructor encodes a string to
 * send, one decodes a received packet, and a third builds a two-byte request holding only section
 * and item. Each form fixes the data type to Strings and exposes the three values as read-only
 * properties.
 */
using System;
using System.Text;

namespace M1KPTProgrammer
{
    class KeypadCommsCommandStrings : KeypadCommsCommand
    {

        #region Fields
        private byte memorySection;
        private byte memoryItem;
        private string stringdata;
        #endregion

        #region Constructors
        public KeypadCommsCommandStrings(clsKeypadPacket.PacketCommands PacketCommand, 
            byte MemorySection, byte MemoryItem, string StringData) :
            base(PacketCommand, clsKeypadPacket.PacketDataTypes.Strings)
        {
            memorySection = MemorySection;
            memoryItem = MemoryItem;
            stringdata = StringData;

            // The size is the character count plus two header bytes plus the terminator; "AB"
            // gives 5 bytes: section, item, 'A', 'B', 0.
            Data = new byte[StringData.Length + 3];

            Data[0] = MemorySection;
            Data[1] = MemoryItem;
            // Copies StringData.Length bytes into Data from index 2, just after the section and
            // item bytes.
            System.Array.Copy(System.Text.Encoding.GetEncoding(28591).GetBytes(StringData), 0, Data, 2, StringData.Length);
            Data[Data.Length - 1] = 0; //Null required to terminate the string
            return;
        }

        public KeypadCommsCommandStrings(clsKeypadPacket.PacketCommands PacketCommand,
            byte[] PacketData) :
            base(PacketCommand, clsKeypadPacket.PacketDataTypes.Strings)
        {
            // Data keeps the received array itself, so the properties and Data describe the same
            // bytes.
            Data = PacketData;
            memorySection = PacketData[0];
            memoryItem = PacketData[1];
            // Skips the two header bytes and leaves off the last byte; a 5-byte packet yields 2
            // characters. A packet shorter than 3 bytes throws here or on the index reads above.
            stringdata = System.Text.Encoding.GetEncoding(28591).GetString(PacketData, 2, PacketData.Length-3);
            return;
        }

        public KeypadCommsCommandStrings(clsKeypadPacket.PacketCommands PacketCommand,
            byte MemorySection, byte MemoryItem) :
            base(PacketCommand, clsKeypadPacket.PacketDataTypes.Strings)
        {
            memorySection = MemorySection;
            memoryItem = MemoryItem;
            // The request form carries only the address bytes, so StringData stays null for
            // objects built this way.
            Data = new byte[2];
            Data[0] = MemorySection;
            Data[1] = MemoryItem;           
            return;
        }


        #endregion

        #region Properties
        public byte MemorySection
        {
            get
            {
                return memorySection;
            }
        }

        public byte MemoryItem
        {
            get
            {
                return memoryItem;
            }
        }

        public string StringData
        {
            get
            {
                return stringdata;
            }
        }
        #endregion
    }
}
