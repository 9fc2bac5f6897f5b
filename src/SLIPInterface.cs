/*
 * Frames byte streams with SLIP. The static getSlipPacket escapes End and Escape bytes and wraps
 * the data between two End bytes, and the instance methods undo this on the receive side. Received
 * chunks go to SlipPacketAddData, and SlipPacketEndFound records where the first End byte is. Only
 * after that does getPacketData decode the bytes before that End and remove them, together with
 * the End, from the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace M1KPTProgrammer
{
    class clsSLIPPacket
    {
        #region enums
        public enum PacketStatus
        {
            PacketIncomplete,
            PacketError,
            PacketComplete
        }

        public enum SLIP : byte
        {
            End = 0xC0,
            Escape = 0xDB,
            EscapeEnd = 0xDC,
            EscapeEscape = 0xDD
        }
        #endregion

        #region variables
        private List<byte> lstRxBuffer;
        /// <summary>
        /// Set by SlipPacketEndFound, with -1 meaning no End byte was found. getPacketData does not
        /// reset it, so SlipPacketEndFound must run again before each further read.
        /// </summary>
        private int SLIPEndIndex = -1;
        #endregion

        #region methods
        public void SlipPacketAddData(byte[] Data)
        {
            if (lstRxBuffer == null)
                lstRxBuffer = new List<byte>();

            lstRxBuffer.AddRange(Data);
        }

        public bool SlipPacketEndFound()
        {
            if (lstRxBuffer == null)
                lstRxBuffer = new List<byte>();

            SLIPEndIndex = lstRxBuffer.IndexOf((byte)clsSLIPPacket.SLIP.End);

            if (SLIPEndIndex >= 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns null until an End byte has been found. Frames are sent with a leading End, so a
        /// buffer that starts with End yields an empty array and removes just that byte. Example:
        /// DB DC 41 C0 decodes to C0 41.
        /// </summary>
        public byte[] getPacketData()
        {
            if (SLIPEndIndex < 0)
                return null;

            List<byte> lstPacketData = new List<byte>();

            //start of new packet
            //check for any escaped characters
            bool blnEscapeFound = false;

            foreach (byte rxByte in lstRxBuffer)
            {
                if (rxByte == (byte)SLIP.End)
                    break;

                if (rxByte == (byte)SLIP.Escape)
                {
                    blnEscapeFound = true;
                    continue;
                }

                byte toAdd = rxByte;
                // An Escape followed by any byte other than EscapeEnd or EscapeEscape adds that
                // byte unchanged.
                if (blnEscapeFound)
                {
                    blnEscapeFound = false;

                    switch (rxByte)
                    {
                        case (byte)SLIP.EscapeEnd:
                            toAdd = (byte)SLIP.End;
                            break;
                        case (byte)SLIP.EscapeEscape:
                            toAdd = (byte)SLIP.Escape;
                            break;
                    }
                }
                lstPacketData.Add(toAdd);

            }

            // Drops the decoded bytes and the End that closed them, so any later frame stays at
            // the front of the buffer.
            lstRxBuffer.RemoveRange(0, SLIPEndIndex + 1);

            return lstPacketData.ToArray();
        }

        /// <summary>
        /// Example: {0x01, 0xC0} becomes C0 01 DB DC C0.
        /// </summary>
        public static byte[] getSlipPacket(byte[] Data)
        {
            List<byte> lstPacket = new List<byte>();

            //add the frame end
            lstPacket.Add((byte)SLIP.End);

            //check if any values need to be escaped
            foreach (byte TxByte in Data)
            {
                switch (TxByte)
                {
                    case (byte)clsSLIPPacket.SLIP.End:
                        lstPacket.Add((byte)clsSLIPPacket.SLIP.Escape);
                        lstPacket.Add((byte)clsSLIPPacket.SLIP.EscapeEnd);
                        break;
                    case (byte)clsSLIPPacket.SLIP.Escape:
                        lstPacket.Add((byte)clsSLIPPacket.SLIP.Escape);
                        lstPacket.Add((byte)clsSLIPPacket.SLIP.EscapeEscape);
                        break;
                    default:
                        lstPacket.Add(TxByte);
                        break;

                }
            }

            //signal that the packet has ended
            lstPacket.Add((byte)SLIP.End);

            return lstPacket.ToArray();
        }
        #endregion

    }
}
