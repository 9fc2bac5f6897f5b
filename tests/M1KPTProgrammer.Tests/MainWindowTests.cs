/*
 * Tests for the main window and its port menu. Each test that touches the stored CommPort setting
 * saves it first and puts it back in finally, so other runs see the original value. The port-name
 * test checks that AlphanumComparatorFast orders numbered names by their numbers.
 */
using System.Linq;
using System.Windows.Forms;
using M1KPTProgrammer.Properties;
using Xunit;

namespace M1KPTProgrammer.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void Start_HoldsBothScreens_AndShowsTheStoredPortInTheStatusBar()
        {
            string StoredPort = Settings.Default.CommPort;
            try
            {
                // Set before the window is made, so Load shows it in the status bar.
                Settings.Default.CommPort = "COM7";
                using (frmMain MainWindow = new frmMain())
                {
                    MainWindow.Show();

                    Assert.Equal("M1KPT Programmer", MainWindow.Text);
                    // The tabs are Factory Program then Development Mode, each holding a single
                    // screen control.
                    Assert.Equal(new[] { "Factory Program", "Development Mode" }, MainWindow.tabControl1.TabPages.Cast<TabPage>().Select(x => x.Text));
                    Assert.IsType<ucFactoryProgram>(MainWindow.tabFactoryProgram.Controls.Cast<Control>().Single());
                    Assert.IsType<ucGenerateOutputFiles>(MainWindow.tabDevelopmentMode.Controls.Cast<Control>().Single());
                    Assert.Equal("COM7", MainWindow.lblStatusBarComPort.Text);
                }
            }
            finally
            {
                Settings.Default.CommPort = StoredPort;
            }
        }

        [Fact]
        public void ChoosePort_StoresAndShowsIt_ButNotWhileTheMenuIsBeingFilled()
        {
            string StoredPort = Settings.Default.CommPort;
            try
            {
                using (frmMain MainWindow = new frmMain())
                {
                    MainWindow.Show();
                    // Selecting an added item raises SelectedIndexChanged, which stores the name
                    // in the setting and shows it in the status bar.
                    MainWindow.cboCommPorts.Items.Add("COM9");
                    MainWindow.cboCommPorts.SelectedItem = "COM9";

                    Assert.Equal("COM9", Settings.Default.CommPort);
                    Assert.Equal("COM9", MainWindow.lblStatusBarComPort.Text);

                    clsPortController PortController = new clsPortController();
                    PortController.AdjustingCommPortMenu = true;
                    MainWindow.cboCommPorts.Items.Add("COM10");
                    MainWindow.cboCommPorts.SelectedItem = "COM10";
                    PortController.AdjustingCommPortMenu = false;

                    Assert.Equal("COM9", Settings.Default.CommPort);
                }
            }
            finally
            {
                Settings.Default.CommPort = StoredPort;
                // Save persists the restored value.
                Settings.Default.Save();
            }
        }

        [Fact]
        public void PortNames_AreSortedWithTheirNumbersInOrder()
        {
            string[] PortNames = { "COM10", "COM2", "COM1" };
            // An ordinal sort would put COM10 before COM2; this comparator compares the digit runs
            // as numbers.
            System.Array.Sort(PortNames, new AlphanumComparatorFast());
            Assert.Equal(new[] { "COM1", "COM2", "COM10" }, PortNames);
        }
    }
}
