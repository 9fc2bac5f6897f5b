/*
 * Tests for the Factory Program screen's file loading and checksum insertion. Each test writes an
 * S-record file with TestData and loads it into a ucFactoryProgram hosted on a shown Form, through
 * the screen's private LoadMotFile. It then checks the version and checksum boxes and which of
 * Start and Add Checksum is visible. The last test inserts checksums, writes a release file from
 * the screen's image and loads that file again.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace M1KPTProgrammer.Tests
{
    public class FactoryProgramTests
    {
        private static readonly byte[] BootLoaderVersion = { 1, 2, 3 };
        private static readonly byte[] ApplicationVersion = { 2, 5, 7 };

        private static ucFactoryProgram LoadScreen(Form Host, string MotFileName)
        {
            ucFactoryProgram Screen = new ucFactoryProgram();
            Host.Controls.Add(Screen);
            Host.Show();
            TestData.Call(Screen, "LoadMotFile", MotFileName);
            return Screen;
        }

        [Fact]
        public void LoadFile_ValidChecksums_ShowsVersionsAndChecksumsAndOffersStartProgram()
        {
            // Both regions carry valid checksums. The boxes show each region's checksum as four
            // hex digits, the data view starts at address 0, and only Start is offered.
            string MotFileName = TestData.WriteMot(TestData.Region(0, BootLoaderVersion, true), TestData.Region(0x10000, ApplicationVersion, true));
            using (Form Host = new Form())
            {
                ucFactoryProgram Screen = LoadScreen(Host, MotFileName);

                // The header box shows the header text of the file TestData writes.
                Assert.Equal("M1KPT TEST", Screen.txtHeaderText.Text);
                Assert.Equal("1.2.3", Screen.txtBootLoaderVersion.Text);
                Assert.Equal("2.5.7", Screen.txtApplicationVersion.Text);
                Assert.Equal(TestData.RegionChecksum(0, BootLoaderVersion).ToString("X4"), Screen.txtBootLoaderChecksum.Text);
                Assert.Equal(TestData.RegionChecksum(0x10000, ApplicationVersion).ToString("X4"), Screen.txtApplicationChecksum.Text);
                Assert.StartsWith("00000000: 00 00 01 00", ((RichTextBox)TestData.GetField(Screen, "txtData")).Text);
                Assert.True(Screen.btnStart.Visible);
                Assert.False(Screen.btnAddChecksum.Visible);
            }
        }

        [Fact]
        public void LoadFile_DevelopmentChecksums_ShowsInvalidAndOffersInsertChecksums()
        {
            // Development checksums read as Invalid, and Add Checksum is offered instead of Start.
            string MotFileName = TestData.WriteMot(TestData.Region(0, BootLoaderVersion, false), TestData.Region(0x10000, ApplicationVersion, false));
            using (Form Host = new Form())
            {
                ucFactoryProgram Screen = LoadScreen(Host, MotFileName);

                Assert.Equal("Invalid", Screen.txtBootLoaderChecksum.Text);
                Assert.Equal("Invalid", Screen.txtApplicationChecksum.Text);
                Assert.False(Screen.btnStart.Visible);
                Assert.True(Screen.btnAddChecksum.Visible);
            }
        }

        [Fact]
        public void LoadFile_BootLoaderOnly_ShowsApplicationNotPresent()
        {
            // A missing application shows Not Present with an empty checksum, and Start is still
            // offered for the boot loader alone.
            string MotFileName = TestData.WriteMot(TestData.Region(0, BootLoaderVersion, true));
            using (Form Host = new Form())
            {
                ucFactoryProgram Screen = LoadScreen(Host, MotFileName);

                Assert.Equal("Not Present", Screen.txtApplicationVersion.Text);
                Assert.Equal(string.Empty, Screen.txtApplicationChecksum.Text);
                Assert.Equal("1.2.3", Screen.txtBootLoaderVersion.Text);
                Assert.True(Screen.btnStart.Visible);
            }
        }

        [Fact]
        public void LoadFile_WrongChecksums_OffersNeitherButton()
        {
            string[] Application = TestData.Region(0x10000, ApplicationVersion, false);
            // Replaces the region's third record with an S3 record at 0x103FC that holds 0x1234
            // followed by its complement 0xEDCB. The screen must still show Invalid and offer
            // neither button.
            Application[2] = TestData.SRecord(3, 0x103FC, new byte[] { 0x12, 0x34, 0xED, 0xCB });
            string MotFileName = TestData.WriteMot(Application);
            using (Form Host = new Form())
            {
                ucFactoryProgram Screen = LoadScreen(Host, MotFileName);

                // With no boot loader region, the boot loader version reads Not Present.
                Assert.Equal("Not Present", Screen.txtBootLoaderVersion.Text);
                Assert.Equal("Invalid", Screen.txtApplicationChecksum.Text);
                Assert.False(Screen.btnStart.Visible);
                Assert.False(Screen.btnAddChecksum.Visible);
            }
        }

        [Fact]
        public void InsertChecksums_WritesSumAndComplement_AndReleaseFileReadsBackValid()
        {
            string MotFileName = TestData.WriteMot(TestData.Region(0, BootLoaderVersion, false), TestData.Region(0x10000, ApplicationVersion, false));
            string ReleaseFileName = Path.Combine(TestData.NewFolder(), "M1KPT PW V2.5.7.mot");
            ushort ApplicationChecksum = TestData.RegionChecksum(0x10000, ApplicationVersion);
            using (Form Host = new Form())
            {
                ucFactoryProgram Screen = LoadScreen(Host, MotFileName);
                // AddChecksum changes the screen's image, so its MotHexFile field is read to check
                // the bytes at 0x103FC.
                TestData.Call(Screen, "AddChecksum");

                clsMotFile MotHexFile = (clsMotFile)TestData.GetField(Screen, "MotHexFile");
                Assert.Equal(new byte[] { (byte)(ApplicationChecksum >> 8), (byte)ApplicationChecksum, (byte)~(ApplicationChecksum >> 8), (byte)~ApplicationChecksum },
                    MotHexFile.getDataBytes(0x103FC, 4));
                // The output is built with a new header text and must begin with an S0 record
                // holding that text.
                string Output = MotHexFile.getMotOutput(0, 0x7FFFF, "M1KPT PW V2.5.7", 0x10100);
                Assert.StartsWith(TestData.SRecord(0, 0, System.Text.Encoding.ASCII.GetBytes("M1KPT PW V2.5.7")), Output);
                File.WriteAllText(ReleaseFileName, Output);
            }
            using (Form Host = new Form())
            {
                // A fresh screen loads the written file. It must show the new header and both
                // checksums as valid, and offer Start.
                ucFactoryProgram Screen = LoadScreen(Host, ReleaseFileName);

                Assert.Equal("M1KPT PW V2.5.7", Screen.txtHeaderText.Text);
                Assert.Equal(ApplicationChecksum.ToString("X4"), Screen.txtApplicationChecksum.Text);
                Assert.Equal(TestData.RegionChecksum(0, BootLoaderVersion).ToString("X4"), Screen.txtBootLoaderChecksum.Text);
                Assert.True(Screen.btnStart.Visible);
            }
        }
    }
}
