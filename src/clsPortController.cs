/*
 * Chooses and remembers the serial port used to talk to the keypad. The port name is kept in the
 * application settings and shown on a status bar label. SetUpSerialPorts must run first, because
 * it stores the SerialPort and the label in static fields that setNewSerialPort and OpenCommPort
 * use. When no port name is saved, the first port in alphanumeric order is selected.
 * FillSerialPortMenu loads the port names into a combo box and keeps the AdjustingCommPortMenu
 * flag set while it changes the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;

namespace M1KPTProgrammer
{
    internal class clsPortController
    {
        #region "Fields"
        /// <summary>
        /// These fields are static, so every instance shares them. They stay null until
        /// SetUpSerialPorts runs, so setNewSerialPort and OpenCommPort would throw if called before
        /// it.
        /// </summary>
        static private SerialPort SerialPort1;
        static private ToolStripStatusLabel lblStatusBarComPort;
        static private bool blnAdjustingCommPortMenu = false;
        #endregion
        #region "Public Methods"

        public void SetUpSerialPorts(SerialPort SerialPort, ToolStripComboBox cboCommPorts, ToolStripStatusLabel StatusBarComPortLabel)
        {
            SerialPort1 = SerialPort;
            lblStatusBarComPort = StatusBarComPortLabel;
            string SerialPortName = this.StoredSerialPortNameSetting;
            lblStatusBarComPort.Text = SerialPortName;
            if (SerialPortName == String.Empty)
                SetFirstSerialPort();
        }
        #endregion
        #region "Properties"
        public bool AdjustingCommPortMenu
        {
            get { return blnAdjustingCommPortMenu; }
            set { blnAdjustingCommPortMenu = value; }
        }

        /// <summary>
        /// Each assignment saves the settings at once, so a new port choice survives a restart.
        /// </summary>
        public string StoredSerialPortNameSetting
        {
            get { return Properties.Settings.Default.CommPort; }
            set
            {
                Properties.Settings.Default.CommPort = value;
                Properties.Settings.Default.Save();
            }
        }
        #endregion
        #region "Local Methods"
        /// <summary>
        /// Determines if a valid serial port has been selected for use
        /// </summary>
        /// <returns>True if a valid port was found, else returns False</returns>
        public bool VerifyValidSerialPort()
        {
            string[] PortNames = SerialPort.GetPortNames();
            String SerialPortName = this.StoredSerialPortNameSetting;
            // When no ports exist at all, the message depends on whether a name was saved. The
            // method returns false and leaves the setting unchanged.
            if (PortNames.Count() == 0)
            {
                if (this.StoredSerialPortNameSetting == String.Empty)
                    MessageBox.Show("Cannot find any serial ports.", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(SerialPortName + " does not exist.", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else if (this.StoredSerialPortNameSetting == String.Empty)
            {
                // When ports exist but no name is saved, the first port in alphanumeric order is
                // saved and the method returns true. That order puts COM2 before COM10.
                Array.Sort(PortNames, new AlphanumComparatorFast());
                this.setNewSerialPort(PortNames[0]);
                return true;
            }
            else
                foreach (String PortName in PortNames)
                {
                    if (PortName == SerialPortName)
                        return true;
                }
            // Reached only when a name is saved but no current port matches it exactly.
            MessageBox.Show(SerialPortName + " does not exist.", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        private void SetFirstSerialPort()
        {
            string[] PortNames = SerialPort.GetPortNames();
            if (PortNames.Count() > 0)
            {
                Array.Sort(PortNames, new AlphanumComparatorFast());
                this.setNewSerialPort(PortNames[0]);
            }
        }
        public void FillSerialPortMenu(ToolStripComboBox cboCommPorts)
        {
            string[] PortNames = SerialPort.GetPortNames();

            // The list is cleared even when no ports are found, which leaves the combo box empty.
            cboCommPorts.ComboBox.Items.Clear();
            if (PortNames.Count() > 0)
            {
                Array.Sort(PortNames, new AlphanumComparatorFast());
                AdjustingCommPortMenu = true;
                cboCommPorts.ComboBox.Items.AddRange(PortNames);
                String SerialPortName = this.StoredSerialPortNameSetting;
                if (SerialPortName == String.Empty)
                {
                    SerialPortName = PortNames[0];
                    this.setNewSerialPort(SerialPortName);
                }
                // The combo text is set only when the saved name is among the current ports.
                // Otherwise the text is left as it was.
                if (Array.IndexOf(PortNames, SerialPortName) != -1)
                    cboCommPorts.Text = SerialPortName;
                AdjustingCommPortMenu = false;
            }
        }
        public void setNewSerialPort(string SerialPortString)
        {
            this.StoredSerialPortNameSetting = SerialPortString;
            lblStatusBarComPort.Text = SerialPortString;
        }

        /// <summary>
        /// Opens the port at 19200 baud with 8 data bits, no parity, 1 stop bit and a 4096-byte
        /// read buffer. Any exception, such as a port already in use or a bad name, makes the
        /// method return false.
        /// </summary>
        private bool OpenCommPort(string SerialPortName)
        {
            try
            {
                SerialPort1.PortName = SerialPortName;
                SerialPort1.BaudRate = 19200;
                SerialPort1.DataBits = 8;    // DataBits	8
                SerialPort1.Parity = Parity.None; // Parity	None
                SerialPort1.StopBits = StopBits.One;// StopBits	1
                SerialPort1.ReadBufferSize = 4096;
                SerialPort1.Open();
                // DTR is raised only after Open has succeeded.
                SerialPort1.DtrEnable = true;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
