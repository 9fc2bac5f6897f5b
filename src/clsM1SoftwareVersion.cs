/*
 * Holds a three-part software version made of a major byte, a minor byte and a build byte. It can
 * be built from a three-byte run in either order and shown as dotted text.
 */
using System;

namespace M1KPTProgrammer
{
    class clsM1SoftwareVersion
    {
        private byte versionMSB;
        private byte versionLSB;
        private byte versionBuild;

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

        public byte VersionBuild
        {
            get { return this.versionBuild; }
            set { this.versionBuild = value; }
        }

        public clsM1SoftwareVersion()
        {
        }

        public clsM1SoftwareVersion(Byte SoftwareVersionMSB, Byte SoftwareVersionLSB, Byte SoftwareVersionBuild)
        {
            this.VersionMSB = SoftwareVersionMSB;
            this.VersionLSB = SoftwareVersionLSB;
            this.VersionBuild = SoftwareVersionBuild;
        }

        /// <summary>
        /// When MSBFirst is false the order is reversed, so the bytes 07 03 01 give build 7, LSB 3
        /// and MSB 1. This is the order used in the bin header.
        /// </summary>
        public clsM1SoftwareVersion(Byte[] Data, Int32 StartIndex, bool MSBFirst)
        {
            if (MSBFirst)
            {
                this.VersionMSB = Data[StartIndex];
                this.VersionLSB = Data[StartIndex + 1];
                this.VersionBuild = Data[StartIndex + 2];
            }
            else
            {
                this.VersionMSB = Data[StartIndex + 2];
                this.VersionLSB = Data[StartIndex + 1];
                this.VersionBuild = Data[StartIndex];
            }
        }

        /// <summary>
        /// Prints as MSB.LSB.Build, so the example above gives "1.3.7".
        /// </summary>
        public string getVersionText()
        {
            string theString = string.Empty;

            theString = this.versionMSB.ToString() + '.' + this.versionLSB.ToString() + '.' + this.versionBuild.ToString();
            return theString;
        }
    }
}
