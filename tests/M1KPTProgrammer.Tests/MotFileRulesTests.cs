using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace M1KPTProgrammer.Tests
{
    public class MotFileRulesTests
    {
        private static clsMotFile Read(params string[] Lines)
        {
            string FileName = Path.Combine(TestData.NewFolder(), "rules.mot");
            File.WriteAllLines(FileName, Lines);
            clsMotFile MotFile = new clsMotFile();
            MotFile.readMotFile(FileName);
            return MotFile;
        }

        [Fact]
        public void ReadMotFile_SkipsALineWithABadSum()
        {
            string Bad = TestData.SRecord(3, 0x20, new byte[] { 5, 6 });
            // The last two hex digits are the record's checksum, so 00 makes it wrong.
            Bad = Bad.Substring(0, Bad.Length - 2) + "00";
            clsMotFile MotFile = Read(TestData.SRecord(3, 0x10, new byte[] { 1, 2 }), Bad);

            Assert.Equal(new byte[] { 1, 2 }, MotFile.getDataBytes(0x10, 2));
            // The bad line's bytes are not loaded, so address 0x20 has no data.
            Assert.Null(MotFile.getDataBytes(0x20, 1));
        }

        [Fact]
        public void S1S2AndS3Records_ReadWithTheirAddressSizes_AndAreWrittenBackSo()
        {
            string[] Records =
            {
                TestData.SRecord(1, 0x1234, new byte[] { 0xA1 }),
                TestData.SRecord(2, 0x123456, new byte[] { 0xB2 }),
                TestData.SRecord(3, 0x12345678, new byte[] { 0xC3 })
            };
            clsMotFile MotFile = Read(Records);

            Assert.Equal(new byte[] { 0xA1 }, MotFile.getDataBytes(0x1234, 1));
            Assert.Equal(new byte[] { 0xB2 }, MotFile.getDataBytes(0x123456, 1));
            Assert.Equal(new byte[] { 0xC3 }, MotFile.getDataBytes(0x12345678, 1));

            // the end record carries the start address: S9 16 bit, S8 24 bit, S7 32 bit
            string[] Lines = MotFile.getMotOutput(0, 0xFFFFFFFF, string.Empty, 0x0100).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);
            // With an empty header no S0 line is written. The S9 checksum is the complement of the
            // byte sum: ~(03 + 01 + 00) gives FB.
            Assert.Equal(Records.Concat(new[] { "S9030100FB" }), Lines);
            // The checksum is ~(04 + 01 + 01 + 00), which gives F9.
            Assert.EndsWith("S804010100F9", MotFile.getMotOutput(0, 0xFFFFFFFF, string.Empty, 0x10100));
            // The checksum is ~(05 + 01 + 01 + 01 + 00), which gives F7.
            Assert.EndsWith("S70501010100F7", MotFile.getMotOutput(0, 0xFFFFFFFF, string.Empty, 0x01010100));
        }

        [Fact]
        public void GetChecksum_FillsGapsWithTheFillByte()
        {
            clsDataBlockManager DataBlockManager = new clsDataBlockManager(new List<clsDataBlock> { new clsDataBlock(0x14, new byte[] { 1, 2 }), new clsDataBlock(0x30, new byte[] { 9 }) });

            // The range 0x10 to 0x1F is 16 bytes. Two come from the block at 0x14, the other 14
            // are filled with 0xFF, and the block at 0x30 lies outside. The sum is cut to 16 bits.
            Assert.Equal((ushort)(1 + 2 + 14 * 0xFF), DataBlockManager.getChecksum(0x10, 0x1F, 0xFF));
        }

        [Fact]
        public void GetDataBlocksRange_CutsABlockAtTheEdgeOfTheRange()
        {
            clsDataBlockManager DataBlockManager = new clsDataBlockManager(new List<clsDataBlock>
            {
                new clsDataBlock(0xFFFE, new byte[] { 1, 2, 3, 4 }),
                new clsDataBlock(0x10100, new byte[] { 5 }),
                new clsDataBlock(0x80000, new byte[] { 6 })
            });

            // The end address is inclusive. The block at 0x80000 is left out, and the block at
            // 0xFFFE keeps only its bytes from 0x10000 on.
            List<clsDataBlock> Range = DataBlockManager.getDataBlocksRange(0x10000, 0x7FFFF);

            Assert.Equal(new uint[] { 0x10000, 0x10100 }, Range.Select(x => x.StartAddress).ToArray());
            Assert.Equal(new byte[] { 3, 4 }, Range[0].Data);

            // a block that covers the whole range is cut at both ends
            clsDataBlockManager Covering = new clsDataBlockManager(new List<clsDataBlock> { new clsDataBlock(0x10, new byte[] { 1, 2, 3, 4, 5 }) });
            // The range 0x11 to 0x13 inclusive gives 3 bytes.
            Assert.Equal(new byte[] { 2, 3, 4 }, Covering.getDataBlocksRange(0x11, 0x13).Single().Data);
        }
    }
}
