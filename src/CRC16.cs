using System;

namespace M1KPTProgrammer
{
    /// <summary>
    /// CRC16 checks, most significant bit first with no final XOR, so the
    /// CRC of data followed by its own CRC (high byte first) is 0
    /// </summary>
    static class CRC16
    {
        #region methods
        /// <summary>
        /// The UInt16 result widens to int, so it is always 0 to 0xFFFF. Length may be less than
        /// Data.Length to leave out a trailing CRC.
        /// </summary>
        public static int CalculateCRC16(byte[] Data, int Length)
        {
            //polynomial 0x8005, start value 0x0000
            return CalculateCRC(Data, Length, 0x8005, 0x0000);
        }

        public static UInt16 CalculateCRC16CCITT(byte[] Data)
        {
            //polynomial 0x1021, start value 0xFFFF
            return CalculateCRC(Data, Data.Length, 0x1021, 0xFFFF);
        }

        private static UInt16 CalculateCRC(byte[] Data, int Length, UInt16 Polynomial, UInt16 StartValue)
        {
            UInt16 CRC = StartValue;
            for (int index = 0; index < Length; index++)
            {
                // Each byte enters the high byte and is shifted out MSB first; a set top bit means
                // the polynomial is XORed in after the shift.
                CRC ^= (UInt16)(Data[index] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((CRC & 0x8000) != 0)
                        CRC = (UInt16)((CRC << 1) ^ Polynomial);
                    else
                        CRC = (UInt16)(CRC << 1);
                }
            }
            return CRC;
        }
        #endregion
    }
}
