/*
 * Holds a two-byte hardware version as separate high and low bytes. It can be built from bytes in
 * either order and shown as "MSB.LSB" text.
 */
using System;

namespace M1KPTProgrammer
{
    class clsM1HardwareVersion
    {
        private byte versionMSB;
        private byte versionLSB;

        /// <summary>
        /// Combines the two bytes as MSB*256+LSB, e.g. MSB 2 and LSB 5 give 517. The setter keeps
        /// only the low 16 bits of the value.
        /// </summary>
        public int Version
        {            
            get { return versionMSB * 256 + versionLSB; }
            set 
            {
                this.versionMSB = (byte)(value >> 8);
                this.versionLSB = (byte)value;
            }
        }

        public byte VersionMSB
        {
            get { return this.versionMSB; }
            set { this.versionMSB = value; }
        }

        public byte VersionLSB
        {
            get { return this.versionLSB; }
            set { this.versionLSB = value; }
        }

        public clsM1HardwareVersion()
        {
        }

        public clsM1HardwareVersion(Byte HardwareVersionMSB, Byte HardwareVersionLSB)
        {
            this.VersionMSB = HardwareVersionMSB;
            this.VersionLSB = HardwareVersionLSB;
        }

        /// <summary>
        /// When MSBFirst is false the low byte comes first, which is the order of the bin header.
        /// </summary>
        public clsM1HardwareVersion(Byte[] Data, Int32 StartIndex, bool MSBFirst)
        {
            if (MSBFirst)
            {
                this.VersionMSB = Data[StartIndex];
                this.VersionLSB = Data[StartIndex + 1];
            }
            else
            {
                this.VersionMSB = Data[StartIndex + 1];
                this.VersionLSB = Data[StartIndex];
            }
        }

        /// <summary>
        /// E.g. MSB 2 and LSB 5 give "2.5".
        /// </summary>
        public string getVersionText()
        {
            string theString = string.Empty;

            theString = this.versionMSB.ToString() + '.' + this.versionLSB.ToString();
            return theString;
        }
    }
}
