/*
 * Main window that ties the serial port choice to keypad queries. On Load a clsPortController is
 * given the form's SerialPort, the toolbar port menu and the status label, and then fills the
 * menu. The menu events refill the menu and store a new choice. Keypad Information checks the port
 * and sends one device ID and version request through a clsKeypadComms that is kept for the
 * window's life. It shows the answer or the error when that object's event fires.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace M1KPTProgrammer
{
    public partial class frmMain : Form //Main window holding the Factory Program and Development Mode screens
    {
        /// <summary>
        /// Created in frmMain_Load rather than in the constructor, so every handler below depends
        /// on Load having run first.
        /// </summary>
        private clsPortController PortController;
        private clsKeypadComms oKeypadComms = null;

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            PortController = new clsPortController();
            // Setup is given the port, the menu and the label before the menu is filled for the
            // first time.
            PortController.SetUpSerialPorts(serialPort1, cboCommPorts, lblStatusBarComPort);
            PortController.FillSerialPortMenu(cboCommPorts);
        }

        private void cboCommPorts_DropDown(object sender, EventArgs e)
        {
            // The list is refilled each time it opens, so ports attached after start-up appear.
            PortController.FillSerialPortMenu(cboCommPorts);
        }

        private void cboCommPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While AdjustingCommPortMenu is set, a change of selection is not stored as a new
            // port.
            if (!PortController.AdjustingCommPortMenu)
                PortController.setNewSerialPort(cboCommPorts.Text);
        }

        private void btnKeypadInformation_Click(object sender, EventArgs e)
        {
            if (!PortController.VerifyValidSerialPort()) //Checks that there is a valid serial port
                return;
            // Made on first use and then kept, so the event handler is attached only once;
            // attaching it on every click would show each answer several times.
            if (oKeypadComms == null)
            {
                oKeypadComms = new clsKeypadComms(); //Class to handle Comms with a running keypad
                oKeypadComms.KeypadCommsEvent += new clsKeypadComms.KeypadCommsEventHandler(oKeypadComms_KeypadCommsEvent);
            }
            // Set on every click, so a port picked since the last query is used.
            oKeypadComms.ComPortName = PortController.StoredSerialPortNameSetting;
            List<KeypadCommsCommand> CommsCommandList = new List<KeypadCommsCommand>();
            CommsCommandList.Add(new KeypadCommsCommand(clsKeypadPacket.PacketCommands.RequestData, clsKeypadPacket.PacketDataTypes.DeviceIDAndVersion));
            oKeypadComms.StartNewCommsCommands(CommsCommandList);
        }

        void oKeypadComms_KeypadCommsEvent(clsKeypadComms.KeypadCommsEvents ProgramEvent, string StatusMessage)
        {
            switch (ProgramEvent)
            {
                case clsKeypadComms.KeypadCommsEvents.OperationComplete:
                    // Only one command is sent, so the first received item is taken as its device
                    // information.
                    KeypadCommsDeviceIDAndVersionInformation DeviceInformation = (KeypadCommsDeviceIDAndVersionInformation)oKeypadComms.ReceiveDataList[0];
                    MessageBox.Show("Model: " + DeviceInformation.ModelName + "\r\n" +
                        "Firmware Version: " + DeviceInformation.FirmwareVersionMSB + "." + DeviceInformation.FirmwareVersionLSB + "." + DeviceInformation.FirmwareVersionBuild + "\r\n" +
                        "Boot Loader Version: " + DeviceInformation.BootLoaderVersionMSB + "." + DeviceInformation.BootLoaderVersionLSB + "." + DeviceInformation.BootLoaderVersionBuild +
                        " " + DeviceInformation.BootLoaderCompanyNameText + "\r\n" +
                        "Hardware Version: " + DeviceInformation.HardwareVersionMSB + "." + DeviceInformation.HardwareVersionLSB + "\r\n" +
                        "Manufacture Date: " + DeviceInformation.ManufactureDate.ToString(),
                        "Keypad Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                // Errors and timeouts both show the message from clsKeypadComms; any other event
                // is ignored.
                case clsKeypadComms.KeypadCommsEvents.ProgrammingError:
                case clsKeypadComms.KeypadCommsEvents.ProgrammingTimout:
                    MessageBox.Show(StatusMessage, "Keypad Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }
    }
}
