/*
 * Decodes a device ID and version reply into fields for the product, firmware, boot loader,
 * hardware, manufacture date and data-structure version. Every field sits at a fixed offset, and
 * 16-bit values are big-endian. The constructor does all the parsing and keeps the raw bytes as
 * Data. The properties expose the fields and derive a combined hardware version, a company display
 * name and a model name. Setters change only the fields, not the stored bytes.
 */
using System;
using System.Text;

namespace M1KPTProgrammer
{
    internal class KeypadCommsDeviceIDAndVersionInformation : KeypadCommsCommand
    {
        #region "Local Enum"
        /// <summary>
        /// The 16-bit company codes at offsets 6-7 and 16-17 are cast to this enum. A code outside
        /// these three values still casts without error, and getCompanyName then returns an empty
        /// string for it.
        /// </summary>
        public enum Companys
        {
            Ness = 0,
            talraRen = 1,
            Elk = 2
        }
        #endregion
        #region "Fields/Properties"
        private int productID;
        private byte firmwareVersionMSB;
        private byte firmwareVersionLSB;
        private byte firmwareVersionBuild;
        private byte firmwareVersionMinor;
        private Companys firmwareCompany;
        /// <summary>
        /// Holds two ASCII characters, optionally followed by "-" and two more characters when the
        /// second pair is present.
        /// </summary>
        private string firmwareLanguageCode;

        private byte bootLoaderVersionMSB;
        private byte bootLoaderVersionLSB;
        private byte bootLoaderVersionBuild;
        private byte bootLoaderVersionMinor;
        private Companys bootLoaderCompany;
        private string bootLoaderLanguageCode;

        private byte hardwareVersionMSB;
        private byte hardwareVersionLSB;
        private byte hardwareVersionBuild;
        private byte hardwareVersionMinor;

        private DateTime manufactureDate;
        private byte dataStructureVersionMajor;
        private byte dataStructureVersionMinor;
        #endregion
        #region Field Accessors
        public int ProductID
        {
            get { return productID; }
            set { productID = value; }
        }
        public byte FirmwareVersionMSB
        {
            get { return firmwareVersionMSB; }
            set {firmwareVersionMSB = value;}
        }
        public byte FirmwareVersionLSB
        {
            get { return firmwareVersionLSB; }
            set {firmwareVersionLSB = value;}
        }
        public byte FirmwareVersionBuild
        {
            get { return firmwareVersionBuild; }
            set {firmwareVersionBuild = value;}
        }
        public byte FirmwareVersionMinor
        {
            get { return firmwareVersionMinor; }
            set { firmwareVersionMinor = value; }
        }
        public Companys FirmwareCompany
        {
            get { return firmwareCompany; }
            set { firmwareCompany = value; }
        }
        public string FirmwareLanguageCode
        {
            get { return firmwareLanguageCode; }
            set { firmwareLanguageCode = value; }
        }
        public byte DataStructureVersionMajor
        {
            get { return dataStructureVersionMajor; }
            set { dataStructureVersionMajor = value; }
        }
        public byte DataStructureVersionMinor
        {
            get { return dataStructureVersionMinor; }
            set { dataStructureVersionMinor = value; }
        }
        public byte BootLoaderVersionMSB
        {
            get { return bootLoaderVersionMSB; }
            set { bootLoaderVersionMSB = value; }
        }
        public byte BootLoaderVersionLSB
        {
            get { return bootLoaderVersionLSB; }
            set { bootLoaderVersionLSB = value; }
        }
        public byte BootLoaderVersionBuild
        {
            get { return bootLoaderVersionBuild; }
            set { bootLoaderVersionBuild = value; }
        }
        public byte BootLoaderVersionMinor
        {
            get { return bootLoaderVersionMinor; }
            set { bootLoaderVersionMinor = value; }
        }
        internal Companys BootLoaderCompany
        {
            get { return bootLoaderCompany; }
            set { bootLoaderCompany = value; }
        }
        public string BootLoaderLanguageCode
        {
            get { return bootLoaderLanguageCode; }
            set { bootLoaderLanguageCode = value; }
        }
        /// <summary>
        /// Combines the two bytes as MSB*256 + LSB, so 2 and 5 give 517. The setter splits a value
        /// back into the two bytes and drops everything above the low 16 bits.
        /// </summary>
        public int HardwareVersion
        {
            get { return (hardwareVersionMSB * 256) + hardwareVersionLSB; }
            set
            {
                hardwareVersionMSB = (byte)(value >> 8);
                hardwareVersionLSB = (byte)value;
            }
        }
        public byte HardwareVersionMSB
        {
            get { return hardwareVersionMSB; }
            set { hardwareVersionMSB = value; }
        }
        public byte HardwareVersionLSB
        {
            get { return hardwareVersionLSB; }
            set { hardwareVersionLSB = value; }
        }
        public byte HardwareVersionBuild
        {
            get { return hardwareVersionBuild; }
            set { hardwareVersionBuild = value; }
        }
        public byte HardwareVersionMinor
        {
            get { return hardwareVersionMinor; }
            set { hardwareVersionMinor = value; }
        }

        public DateTime ManufactureDate
        {
            get { return manufactureDate; }
            set { manufactureDate = value; }
        }

        /// <summary>
        /// Only the boot loader company has a display-name property. An unrecognised code gives an
        /// empty string.
        /// </summary>
        public string BootLoaderCompanyNameText
        {
            get { return getCompanyName(bootLoaderCompany); }
        }
        public string ModelName
        {
            get { return getModelName(); }
        }
        #endregion
        #region "Local Methods"

        /// <summary>
        /// The default case covers any integer cast into the enum that matches none of the named
        /// values.
        /// </summary>
        private string getCompanyName(Companys Company)
        {
            switch (Company)
            {
                case Companys.Ness:
                    return "Brightline";
                case Companys.talraRen:
                    return "talraRen";
                case Companys.Elk:
                    return "Kestrel";
                default:
                    return "";
            }
        }
        private string getModelName()
        {
            // Only two product IDs have names, and every other ID gives "Unknown".
            switch (productID)
            {
                case 0x3A:
                    return "D8x/D16x Navigator";
                case 0x3d:
                    return "M1 Touch Screen Keypad";
                default:
                    return "Unknown";
            }
        }
        #endregion
        #region "Constructors"
        /// <summary>
        /// Reads bytes up to index 37, so any shorter array throws IndexOutOfRangeException. Byte
        /// 35 is never read.
        /// </summary>
        public KeypadCommsDeviceIDAndVersionInformation(clsKeypadPacket.PacketCommands PacketCommand, byte[] DeviceIDDataBytes)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.DeviceIDAndVersion)
        {
            this.Data = DeviceIDDataBytes;
            // The product ID is big-endian, so bytes 0x00, 0x3D give 61.
            productID = (DeviceIDDataBytes[0] * 256) + DeviceIDDataBytes[1];
            firmwareVersionMSB = DeviceIDDataBytes[2];
            firmwareVersionLSB = DeviceIDDataBytes[3];
            firmwareVersionBuild = DeviceIDDataBytes[4];
            firmwareVersionMinor = DeviceIDDataBytes[5];
            firmwareCompany = (Companys)((DeviceIDDataBytes[6] * 256) + DeviceIDDataBytes[7]);
            firmwareLanguageCode = Encoding.ASCII.GetString(DeviceIDDataBytes, 8, 2);
            // The suffix is added only when both bytes are non-zero. For example, bytes 8-11 of
            // 'e','n','U','S' give "en-US". If either byte 10 or byte 11 is zero, the code stays
            // "en".
            if (DeviceIDDataBytes[10] != 0 && DeviceIDDataBytes[11] != 0)
            {
                firmwareLanguageCode += "-";
                firmwareLanguageCode += Encoding.ASCII.GetString(DeviceIDDataBytes, 10, 2);
            }
            bootLoaderVersionMSB = DeviceIDDataBytes[12];
            bootLoaderVersionLSB = DeviceIDDataBytes[13];
            bootLoaderVersionBuild = DeviceIDDataBytes[14];
            bootLoaderVersionMinor = DeviceIDDataBytes[15];
            bootLoaderCompany = (Companys)((DeviceIDDataBytes[16] * 256) + DeviceIDDataBytes[17]);
            bootLoaderLanguageCode = Encoding.ASCII.GetString(DeviceIDDataBytes, 18, 2);
            if (DeviceIDDataBytes[20] != 0 && DeviceIDDataBytes[21] != 0)
            {
                bootLoaderLanguageCode += "-";
                bootLoaderLanguageCode += Encoding.ASCII.GetString(DeviceIDDataBytes, 20, 2);
            }
            hardwareVersionMSB = DeviceIDDataBytes[22];
            hardwareVersionLSB = DeviceIDDataBytes[23];
            hardwareVersionBuild = DeviceIDDataBytes[24];
            hardwareVersionMinor = DeviceIDDataBytes[25];

            try
            {
                // The date layout is day at 26, month at 27, big-endian year at 28-29, hour,
                // minute and second at 30-32, and big-endian milliseconds at 33-34. An impossible
                // value throws and is ignored, which leaves manufactureDate at default(DateTime),
                // i.e. DateTime.MinValue. Examples are a month of 0 or milliseconds above 999.
                manufactureDate = new DateTime((DeviceIDDataBytes[28] * 256) + DeviceIDDataBytes[29],
                    DeviceIDDataBytes[27],
                    DeviceIDDataBytes[26],
                    DeviceIDDataBytes[30],
                    DeviceIDDataBytes[31],
                    DeviceIDDataBytes[32],
                    (DeviceIDDataBytes[33] * 256) + DeviceIDDataBytes[34]);
            }
            catch (Exception)
            { }
            // These bytes are still read when the date fails, because the exception is caught
            // above.
            dataStructureVersionMajor = DeviceIDDataBytes[36];
            dataStructureVersionMinor = DeviceIDDataBytes[37];
        }
        #endregion
    }
}
