/*
 * Tests for the Development Mode screen and for the bin files it writes and reads. Each screen
 * test hosts a ucGenerateOutputFiles on a shown Form and builds S-record files with TestData. It
 * then steps through what Load File does by calling the screen's private methods by reflection, in
 * the same order. The bin tests read the written files back with clsM1BinFile and compare
 * versions, block addresses and checksum bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace M1KPTProgrammer.Tests
{
    public class DevelopmentModeTests
    {
        /// <summary>
        /// Version bytes written into the test images; the bin file names and the version boxes
        /// checked below come from them.
        /// </summary>
        private static readonly byte[] BootLoaderVersion = { 1, 2, 3 };
        private static readonly byte[] ApplicationVersion = { 2, 5, 7 };

        /// <summary>
        /// What Load File does once the file dialog has given the file name
        /// </summary>
        private static clsM1KeypadMotFile LoadScreen(ucGenerateOutputFiles Screen, string MotFileName)
        {
            // The screen must hold this same instance, so its private field is set to it by
            // reflection before the file is loaded.
            clsM1KeypadMotFile M1KeypadMotFile = new clsM1KeypadMotFile();
            typeof(ucGenerateOutputFiles).GetField("m1KeypadMotFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Screen, M1KeypadMotFile);
            TestData.Call(M1KeypadMotFile, "LoadMotFile", MotFileName);
            // Clearing first and then displaying matches Load File; the version display is then
            // updated from the same loaded image.
            TestData.Call(Screen, "ClearData");
            TestData.Call(Screen, "DisplayM1KeypadMotFileData", M1KeypadMotFile);
            TestData.Call(Screen, "UpdateVersionsDisplay", M1KeypadMotFile);
            return M1KeypadMotFile;
        }

        [Fact]
        public void LoadFile_ShowsVersionsAndChecksums_AndOffersGenerateOutputFilesOnlyForDevelopmentChecksums()
        {
            using (Form Host = new Form())
            {
                ucGenerateOutputFiles Screen = new ucGenerateOutputFiles();
                Host.Controls.Add(Screen);
                Host.Show();

                // Regions built with false get development checksums. The image reports these as
                // developer mode, the screen shows them as Invalid, and Generate Output Files
                // stays offered.
                clsM1KeypadMotFile Development = LoadScreen(Screen, TestData.WriteMot(TestData.Region(0, BootLoaderVersion, false), TestData.Region(0x10000, ApplicationVersion, false)));
                Assert.True(Development.BootLoaderChecksumDeveloperMode && Development.ApplicationChecksumDeveloperMode);
                Assert.Equal("1.2.3", Screen.txtBootLoaderVersion.Text);
                Assert.Equal("2.5.7", Screen.txtApplicationVersion.Text);
                Assert.Equal("Invalid", Screen.txtApplicationChecksum.Text);
                // The editable version boxes take the application's version after a load.
                Assert.Equal(new[] { "2", "5", "7" }, new[] { Screen.txtVersionMSB.Text, Screen.txtVersionLSB.Text, Screen.txtVersionBuild.Text });
                Assert.True(Screen.btnGenerateOutputFiles.Visible);

                // Regions built with true get valid release checksums. The screen then shows the
                // application checksum as four hex digits and hides Generate Output Files.
                clsM1KeypadMotFile Release = LoadScreen(Screen, TestData.WriteMot(TestData.Region(0, BootLoaderVersion, true), TestData.Region(0x10000, ApplicationVersion, true)));
                Assert.True(Release.BootLoaderChecksumValid && Release.ApplicationChecksumValid);
                Assert.False(Release.ApplicationChecksumDeveloperMode);
                Assert.Equal(TestData.RegionChecksum(0x10000, ApplicationVersion).ToString("X4"), Screen.txtApplicationChecksum.Text);
                Assert.False(Screen.btnGenerateOutputFiles.Visible);

                // an image with only one of the two areas fills only that area's version boxes
                string[] VersionBoxes = { Screen.txtVersionMSB.Text, Screen.txtVersionLSB.Text, Screen.txtVersionBuild.Text };
                // With a boot-loader-only image, its version fills the boot loader maximum boxes,
                // and the application version boxes keep their values from the previous load.
                LoadScreen(Screen, TestData.WriteMot(TestData.Region(0, BootLoaderVersion, false)));
                Assert.Equal(new[] { "1", "2", "3" }, new[] { Screen.txtBootLoaderVersionMaximumMSB.Text, Screen.txtBootLoaderVersionMaximumLSB.Text, Screen.txtBootLoaderVersionMaximumBuild.Text });
                Assert.Equal(VersionBoxes, new[] { Screen.txtVersionMSB.Text, Screen.txtVersionLSB.Text, Screen.txtVersionBuild.Text });
                Assert.True(Screen.btnGenerateOutputFiles.Visible);

                // Setting a box to 0 first proves that the application-only load really rewrites
                // the boxes to 2.5.7.
                Screen.txtVersionMSB.Text = "0";
                LoadScreen(Screen, TestData.WriteMot(TestData.Region(0x10000, ApplicationVersion, false)));
                Assert.Equal(new[] { "2", "5", "7" }, new[] { Screen.txtVersionMSB.Text, Screen.txtVersionLSB.Text, Screen.txtVersionBuild.Text });
                Assert.True(Screen.btnGenerateOutputFiles.Visible);

                // Load Bin File clears the loaded image, and with it the offer to generate from it
                TestData.Call(Screen, "ClearData");
                Assert.False(Screen.btnGenerateOutputFiles.Visible);
            }
        }

        [Fact]
        public void GenerateOutputFiles_BinFilesCarryVersionFieldsAndImageData()
        {
            // A fresh output folder for the two bin files written below.
            string Folder = TestData.NewFolder();
            ushort ApplicationChecksum = TestData.RegionChecksum(0x10000, ApplicationVersion);
            using (Form Host = new Form())
            {
                ucGenerateOutputFiles Screen = new ucGenerateOutputFiles();
                Host.Controls.Add(Screen);
                Host.Show();
                // The values typed in after loading feed the application bin header that is
                // compared below.
                LoadScreen(Screen, TestData.WriteMot(TestData.Region(0, BootLoaderVersion, false), TestData.Region(0x10000, ApplicationVersion, false)));
                Screen.txtHardwareVersionMinimumMSB.Text = "4";
                Screen.txtHardwareVersionMaximumMSB.Text = "5";
                Screen.txtBootLoaderVersionMinimumLSB.Text = "1";

                // The checksum is inserted before the bin files are written, so the application
                // file carries it at 0x103FC.
                TestData.Call(Screen, "AddChecksum");
                TestData.Call(Screen, "WriteApplicationBinFile", Folder);
                TestData.Call(Screen, "WriteBootLoaderBinFile", Folder);

                // a version field that isn't a byte is found before Generate Output Files writes anything
                Assert.Null(TestData.Call(Screen, "getInvalidVersionTextBox"));
                // 300 does not fit in a byte, so getInvalidVersionTextBox returns this box instead
                // of null.
                Screen.txtHardwareVersionMaximumLSB.Text = "300";
                Assert.Same(Screen.txtHardwareVersionMaximumLSB, TestData.Call(Screen, "getInvalidVersionTextBox"));
            }

            // the code joins folder and file name with "\\"
            byte[] ApplicationBin = File.ReadAllBytes(Folder + "\\M1KPT_2.5.7.bin");
            // The file name is built from the loaded application version. The file's first 22
            // bytes must match a fixed expected header.
            Assert.Equal(new byte[] { 1, 1, 7, 5, 2, 0, 0, 4, 0, 0, 0, 5, 0, 0, 0, 1, 0, 0, 3, 2, 1, 0 }, ApplicationBin.Take(22).ToArray());

            clsM1BinFile Application = new clsM1BinFile();
            TestData.Call(Application, "LoadBinFile", Folder + "\\M1KPT_2.5.7.bin");
            Assert.NotNull(Application.DataBlocks);
            // Application blocks all start at or above 0x10000 and boot loader blocks all end
            // below it, so each file holds only its own area.
            Assert.True(Application.DataBlocks.All(x => x.StartAddress >= 0x10000));
            // The four bytes at 0x103FC are the checksum's high and low bytes, followed by the
            // ones' complement of each, as AddChecksum inserted them.
            Assert.Equal(new byte[] { (byte)(ApplicationChecksum >> 8), (byte)ApplicationChecksum, (byte)~(ApplicationChecksum >> 8), (byte)~ApplicationChecksum },
                new clsDataBlockManager(Application.DataBlocks).getDataBytes(0x103FC, 4));

            clsM1BinFile BootLoader = new clsM1BinFile();
            TestData.Call(BootLoader, "LoadBinFile", Folder + "\\BOOT_M1KPT_1.2.3.bin");
            Assert.Equal("1.2.3", BootLoader.SoftwareVersion.getVersionText());
            Assert.True(BootLoader.DataBlocks.All(x => x.EndAddress < 0x10000));
            // The boot loader file begins with the same first bytes as the test image region at
            // address 0.
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, new clsDataBlockManager(BootLoader.DataBlocks).getDataBytes(0, 4));
        }

        [Fact]
        public void LoadBinFile_ReadsBackVersionsAndData_AndRefusesAChangedDataByte()
        {
            string FileName = Path.Combine(TestData.NewFolder(), "M1KPT_3.1.4.bin");
            // A bin file is built and written directly with clsM1BinFile, without the screen, and
            // then read back.
            clsM1BinFile Written = new clsM1BinFile();
            Written.DeviceType = clsM1BinFile.DeviceTypes.Keypad;
            Written.ElkSystem = clsM1BinFile.ElkSystems.M1Gold;
            Written.SoftwareVersion = new clsM1SoftwareVersion(3, 1, 4);
            Written.HardwareVersionMinimum = new clsM1HardwareVersion(4, 0);
            Written.HardwareVersionMaximum = new clsM1HardwareVersion(4, 2);
            Written.BootLoaderVersionMinimum = new clsM1SoftwareVersion(1, 0, 0);
            Written.BootLoaderVersionMaximum = new clsM1SoftwareVersion(1, 2, 3);
            Written.DataBlocks = new List<clsDataBlock>
            {
                new clsDataBlock(0x10000, new byte[] { 0x00, 0x01, 0x01, 0x00 }),
                new clsDataBlock(0x103E2, new byte[] { 3, 1, 4 })
            };
            Written.WriteBinFile(FileName);

            clsM1BinFile Loaded = new clsM1BinFile();
            TestData.Call(Loaded, "LoadBinFile", FileName);
            Assert.Equal(clsM1BinFile.DeviceTypes.Keypad, Loaded.DeviceType);
            Assert.Equal("3.1.4", Loaded.SoftwareVersion.getVersionText());
            Assert.Equal("4.0", Loaded.HardwareVersionMinimum.getVersionText());
            Assert.Equal("4.2", Loaded.HardwareVersionMaximum.getVersionText());
            Assert.Equal("1.0.0", Loaded.BootLoaderVersionMinimum.getVersionText());
            Assert.Equal("1.2.3", Loaded.BootLoaderVersionMaximum.getVersionText());
            // The block start addresses come back in order, and the second block's data is read
            // back unchanged.
            Assert.Equal(new uint[] { 0x10000, 0x103E2 }, Loaded.DataBlocks.Select(x => x.StartAddress).ToArray());
            Assert.Equal(new byte[] { 3, 1, 4 }, Loaded.DataBlocks[1].Data);

            byte[] Changed = File.ReadAllBytes(FileName);
            // Flipping the low bit of one data byte must make LoadBinFile refuse the file and
            // leave DataBlocks null, so the block data is checked on load.
            Changed[26 + 6 + 1] ^= 0x01; // second byte of the first data block
            File.WriteAllBytes(FileName, Changed);
            clsM1BinFile Refused = new clsM1BinFile();
            TestData.Call(Refused, "LoadBinFile", FileName);
            Assert.Null(Refused.DataBlocks);
        }
    }
}
