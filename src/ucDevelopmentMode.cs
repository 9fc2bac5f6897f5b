/*
 * Loads a keypad .mot image or a .bin package, shows its boot loader and application versions,
 * checksums and hex contents, and can write release output files from a .mot image. Loading a .mot
 * file stores it in a shared field and fills the display. It shows the generate button only when
 * the file's checksum state allows it. Generating first checks thirteen version text boxes as
 * bytes, then patches checksum bytes into the stored image, asks for an output folder, and writes
 * .mot and .bin files for the sections that are present. Version boxes are read from application
 * settings when the control loads, and written back only after a combined image is produced;
 * loading a .bin file fills the version boxes and hex view but never shows the generate button.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace M1KPTProgrammer
{
    public class ucGenerateOutputFiles : UserControl
    {
        /// <summary>
        /// Read-only, fixed-width hex view filled by DisplayHexData, from either a loaded .mot file
        /// or a loaded .bin file.
        /// </summary>
        private RichTextBox txtData;
        internal TextBox textBox1;
        internal Label label1;
        internal TextBox txtBootLoaderChecksum;
        internal Label lblBootLoaderChecksum;
        internal TextBox txtApplicationChecksum;
        internal Label lblApplicationChecksum;
        internal TextBox txtBootLoaderVersion;
        internal TextBox txtApplicationVersion;
        internal Label lblBootLoaderVersion;
        internal Label lblApplicationVersion;
        internal Button btnLoadFile;
        internal Label lblFileName;
        internal TextBox txtFileName;
        internal Label lblHeaderText;
        internal TextBox txtHeaderText;
        /// <summary>
        /// Hidden at design time and by ClearData. DisplayM1KeypadMotFileData is the only place
        /// that makes it visible, so a click always acts on a .mot file loaded through
        /// btnLoadFile_Click.
        /// </summary>
        internal Button btnGenerateOutputFiles;
        private Label label2;
        /// <summary>
        /// Each of the three firmware version boxes (MSB, LSB, build) takes up to three characters.
        /// That limits length but not range, so a value such as 999 is caught only by
        /// getInvalidVersionTextBox.
        /// </summary>
        internal TextBox txtVersionMSB;
        internal TextBox txtVersionLSB;
        internal TextBox txtVersionBuild;
        /// <summary>
        /// Hardware range boxes are MSB/LSB pairs, and the boot loader range boxes below add a
        /// build byte. All of them feed the .bin headers built in WriteApplicationBinFile and
        /// WriteBootLoaderBinFile.
        /// </summary>
        internal TextBox txtHardwareVersionMinimumLSB;
        internal TextBox txtHardwareVersionMinimumMSB;
        private Label label3;
        internal TextBox txtHardwareVersionMaximumLSB;
        internal TextBox txtHardwareVersionMaximumMSB;
        private Label label4;
        internal TextBox txtBootLoaderVersionMaximumBuild;
        internal TextBox txtBootLoaderVersionMaximumLSB;
        internal TextBox txtBootLoaderVersionMaximumMSB;
        private Label label5;
        internal TextBox txtBootLoaderVersionMinimumBuild;
        internal TextBox txtBootLoaderVersionMinimumLSB;
        internal TextBox txtBootLoaderVersionMinimumMSB;
        private Label label6;
        internal Button btnLoadBinFile;

        /// <summary>
        /// Designer component container, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private clsRenesasComms oRenesasComms;
        private clsPortController PortController;
        /// <summary>
        /// The .mot image loaded by btnLoadFile_Click, replaced with a new instance on every load.
        /// AddChecksum edits it in place, and OutputFile and both bin writers read from it, so it
        /// must be loaded before generation.
        /// </summary>
        clsM1KeypadMotFile m1KeypadMotFile;

        public ucGenerateOutputFiles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the component container only when called with disposing set to true, then lets
        /// the base class release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places every control, sets the design-time defaults of the version boxes,
        /// and hooks the three button handlers and the Load event. Layout is suspended while
        /// controls are added, so it is computed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtData = new RichTextBox();
            this.textBox1 = new TextBox();
            this.label1 = new Label();
            this.txtBootLoaderChecksum = new TextBox();
            this.lblBootLoaderChecksum = new Label();
            this.txtApplicationChecksum = new TextBox();
            this.lblApplicationChecksum = new Label();
            this.txtBootLoaderVersion = new TextBox();
            this.txtApplicationVersion = new TextBox();
            this.lblBootLoaderVersion = new Label();
            this.lblApplicationVersion = new Label();
            this.btnLoadFile = new Button();
            this.lblFileName = new Label();
            this.txtFileName = new TextBox();
            this.lblHeaderText = new Label();
            this.txtHeaderText = new TextBox();
            this.btnGenerateOutputFiles = new Button();
            this.label2 = new Label();
            this.txtVersionMSB = new TextBox();
            this.txtVersionLSB = new TextBox();
            this.txtVersionBuild = new TextBox();
            this.txtHardwareVersionMinimumLSB = new TextBox();
            this.txtHardwareVersionMinimumMSB = new TextBox();
            this.label3 = new Label();
            this.txtHardwareVersionMaximumLSB = new TextBox();
            this.txtHardwareVersionMaximumMSB = new TextBox();
            this.label4 = new Label();
            this.txtBootLoaderVersionMaximumBuild = new TextBox();
            this.txtBootLoaderVersionMaximumLSB = new TextBox();
            this.txtBootLoaderVersionMaximumMSB = new TextBox();
            this.label5 = new Label();
            this.txtBootLoaderVersionMinimumBuild = new TextBox();
            this.txtBootLoaderVersionMinimumLSB = new TextBox();
            this.txtBootLoaderVersionMinimumMSB = new TextBox();
            this.label6 = new Label();
            this.btnLoadBinFile = new Button();
            this.SuspendLayout();
            // 
            // txtData
            // 
            this.txtData.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtData.Location = new Point(180, 79);
            this.txtData.Name = "txtData";
            this.txtData.ReadOnly = true;
            this.txtData.Size = new Size(600, 331);
            this.txtData.TabIndex = 50;
            this.txtData.Text = "";
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(20, 390);
            this.textBox1.MaxLength = 3;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(120, 20);
            this.textBox1.TabIndex = 49;
            this.textBox1.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 370);
            this.label1.Name = "label1";
            this.label1.Size = new Size(79, 13);
            this.label1.TabIndex = 48;
            this.label1.Text = "Board Revision";
            // 
            // txtBootLoaderChecksum
            // 
            this.txtBootLoaderChecksum.Location = new Point(20, 200);
            this.txtBootLoaderChecksum.Multiline = true;
            this.txtBootLoaderChecksum.Name = "txtBootLoaderChecksum";
            this.txtBootLoaderChecksum.ReadOnly = true;
            this.txtBootLoaderChecksum.Size = new Size(120, 20);
            this.txtBootLoaderChecksum.TabIndex = 47;
            // 
            // lblBootLoaderChecksum
            // 
            this.lblBootLoaderChecksum.AutoSize = true;
            this.lblBootLoaderChecksum.Location = new Point(20, 180);
            this.lblBootLoaderChecksum.Name = "lblBootLoaderChecksum";
            this.lblBootLoaderChecksum.Size = new Size(118, 13);
            this.lblBootLoaderChecksum.TabIndex = 46;
            this.lblBootLoaderChecksum.Text = "Boot Loader Checksum";
            // 
            // txtApplicationChecksum
            // 
            this.txtApplicationChecksum.Location = new Point(20, 300);
            this.txtApplicationChecksum.Name = "txtApplicationChecksum";
            this.txtApplicationChecksum.ReadOnly = true;
            this.txtApplicationChecksum.Size = new Size(120, 20);
            this.txtApplicationChecksum.TabIndex = 45;
            // 
            // lblApplicationChecksum
            // 
            this.lblApplicationChecksum.AutoSize = true;
            this.lblApplicationChecksum.Location = new Point(20, 280);
            this.lblApplicationChecksum.Name = "lblApplicationChecksum";
            this.lblApplicationChecksum.Size = new Size(112, 13);
            this.lblApplicationChecksum.TabIndex = 44;
            this.lblApplicationChecksum.Text = "Application Checksum";
            // 
            // txtBootLoaderVersion
            // 
            this.txtBootLoaderVersion.Location = new Point(20, 150);
            this.txtBootLoaderVersion.Multiline = true;
            this.txtBootLoaderVersion.Name = "txtBootLoaderVersion";
            this.txtBootLoaderVersion.ReadOnly = true;
            this.txtBootLoaderVersion.Size = new Size(120, 20);
            this.txtBootLoaderVersion.TabIndex = 43;
            // 
            // txtApplicationVersion
            // 
            this.txtApplicationVersion.Location = new Point(20, 250);
            this.txtApplicationVersion.Name = "txtApplicationVersion";
            this.txtApplicationVersion.ReadOnly = true;
            this.txtApplicationVersion.Size = new Size(120, 20);
            this.txtApplicationVersion.TabIndex = 42;
            // 
            // lblBootLoaderVersion
            // 
            this.lblBootLoaderVersion.AutoSize = true;
            this.lblBootLoaderVersion.Location = new Point(20, 130);
            this.lblBootLoaderVersion.Name = "lblBootLoaderVersion";
            this.lblBootLoaderVersion.Size = new Size(103, 13);
            this.lblBootLoaderVersion.TabIndex = 41;
            this.lblBootLoaderVersion.Text = "Boot Loader Version";
            // 
            // lblApplicationVersion
            // 
            this.lblApplicationVersion.AutoSize = true;
            this.lblApplicationVersion.Location = new Point(20, 230);
            this.lblApplicationVersion.Name = "lblApplicationVersion";
            this.lblApplicationVersion.Size = new Size(97, 13);
            this.lblApplicationVersion.TabIndex = 40;
            this.lblApplicationVersion.Text = "Application Version";
            // 
            // btnLoadFile
            // 
            this.btnLoadFile.Location = new Point(20, 10);
            this.btnLoadFile.Name = "btnLoadFile";
            this.btnLoadFile.Size = new Size(100, 50);
            this.btnLoadFile.TabIndex = 38;
            this.btnLoadFile.Text = "Load File";
            this.btnLoadFile.UseVisualStyleBackColor = true;
            this.btnLoadFile.Click += new EventHandler(this.btnLoadFile_Click);
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new Point(177, 13);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new Size(54, 13);
            this.lblFileName.TabIndex = 54;
            this.lblFileName.Text = "File Name";
            // 
            // txtFileName
            // 
            this.txtFileName.Location = new Point(260, 10);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.ReadOnly = true;
            this.txtFileName.Size = new Size(520, 20);
            this.txtFileName.TabIndex = 53;
            // 
            // lblHeaderText
            // 
            this.lblHeaderText.AutoSize = true;
            this.lblHeaderText.Location = new Point(177, 50);
            this.lblHeaderText.Name = "lblHeaderText";
            this.lblHeaderText.Size = new Size(66, 13);
            this.lblHeaderText.TabIndex = 56;
            this.lblHeaderText.Text = "Header Text";
            // 
            // txtHeaderText
            // 
            this.txtHeaderText.Location = new Point(260, 47);
            this.txtHeaderText.Name = "txtHeaderText";
            this.txtHeaderText.ReadOnly = true;
            this.txtHeaderText.Size = new Size(520, 20);
            this.txtHeaderText.TabIndex = 55;
            // 
            // btnGenerateOutputFiles
            // 
            this.btnGenerateOutputFiles.Location = new Point(20, 66);
            this.btnGenerateOutputFiles.Name = "btnGenerateOutputFiles";
            this.btnGenerateOutputFiles.Size = new Size(100, 50);
            this.btnGenerateOutputFiles.TabIndex = 57;
            this.btnGenerateOutputFiles.Text = "Generate Output Files";
            this.btnGenerateOutputFiles.UseVisualStyleBackColor = true;
            this.btnGenerateOutputFiles.Visible = false;
            this.btnGenerateOutputFiles.Click += new EventHandler(this.btnGenerateOutputFile_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(180, 440);
            this.label2.Name = "label2";
            this.label2.Size = new Size(42, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "Version";
            // 
            // txtVersionMSB
            // 
            this.txtVersionMSB.Location = new Point(340, 433);
            this.txtVersionMSB.MaxLength = 3;
            this.txtVersionMSB.Name = "txtVersionMSB";
            this.txtVersionMSB.Size = new Size(35, 20);
            this.txtVersionMSB.TabIndex = 59;
            this.txtVersionMSB.Text = "0";
            // 
            // txtVersionLSB
            // 
            this.txtVersionLSB.Location = new Point(381, 433);
            this.txtVersionLSB.MaxLength = 3;
            this.txtVersionLSB.Name = "txtVersionLSB";
            this.txtVersionLSB.Size = new Size(35, 20);
            this.txtVersionLSB.TabIndex = 60;
            this.txtVersionLSB.Text = "0";
            // 
            // txtVersionBuild
            // 
            this.txtVersionBuild.Location = new Point(422, 433);
            this.txtVersionBuild.MaxLength = 3;
            this.txtVersionBuild.Name = "txtVersionBuild";
            this.txtVersionBuild.Size = new Size(35, 20);
            this.txtVersionBuild.TabIndex = 61;
            this.txtVersionBuild.Text = "0";
            // 
            // txtHardwareVersionMinimumLSB
            // 
            this.txtHardwareVersionMinimumLSB.Location = new Point(381, 461);
            this.txtHardwareVersionMinimumLSB.MaxLength = 3;
            this.txtHardwareVersionMinimumLSB.Name = "txtHardwareVersionMinimumLSB";
            this.txtHardwareVersionMinimumLSB.Size = new Size(35, 20);
            this.txtHardwareVersionMinimumLSB.TabIndex = 64;
            this.txtHardwareVersionMinimumLSB.Text = "0";
            // 
            // txtHardwareVersionMinimumMSB
            // 
            this.txtHardwareVersionMinimumMSB.Location = new Point(340, 461);
            this.txtHardwareVersionMinimumMSB.MaxLength = 3;
            this.txtHardwareVersionMinimumMSB.Name = "txtHardwareVersionMinimumMSB";
            this.txtHardwareVersionMinimumMSB.Size = new Size(35, 20);
            this.txtHardwareVersionMinimumMSB.TabIndex = 63;
            this.txtHardwareVersionMinimumMSB.Text = "4";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(180, 468);
            this.label3.Name = "label3";
            this.label3.Size = new Size(135, 13);
            this.label3.TabIndex = 62;
            this.label3.Text = "Hardware Version Minimum";
            // 
            // txtHardwareVersionMaximumLSB
            // 
            this.txtHardwareVersionMaximumLSB.Location = new Point(381, 491);
            this.txtHardwareVersionMaximumLSB.MaxLength = 3;
            this.txtHardwareVersionMaximumLSB.Name = "txtHardwareVersionMaximumLSB";
            this.txtHardwareVersionMaximumLSB.Size = new Size(35, 20);
            this.txtHardwareVersionMaximumLSB.TabIndex = 68;
            this.txtHardwareVersionMaximumLSB.Text = "0";
            // 
            // txtHardwareVersionMaximumMSB
            // 
            this.txtHardwareVersionMaximumMSB.Location = new Point(340, 491);
            this.txtHardwareVersionMaximumMSB.MaxLength = 3;
            this.txtHardwareVersionMaximumMSB.Name = "txtHardwareVersionMaximumMSB";
            this.txtHardwareVersionMaximumMSB.Size = new Size(35, 20);
            this.txtHardwareVersionMaximumMSB.TabIndex = 67;
            this.txtHardwareVersionMaximumMSB.Text = "4";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(180, 498);
            this.label4.Name = "label4";
            this.label4.Size = new Size(138, 13);
            this.label4.TabIndex = 66;
            this.label4.Text = "Hardware Version Maximum";
            // 
            // txtBootLoaderVersionMaximumBuild
            // 
            this.txtBootLoaderVersionMaximumBuild.Location = new Point(422, 551);
            this.txtBootLoaderVersionMaximumBuild.MaxLength = 3;
            this.txtBootLoaderVersionMaximumBuild.Name = "txtBootLoaderVersionMaximumBuild";
            this.txtBootLoaderVersionMaximumBuild.Size = new Size(35, 20);
            this.txtBootLoaderVersionMaximumBuild.TabIndex = 77;
            this.txtBootLoaderVersionMaximumBuild.Text = "0";
            // 
            // txtBootLoaderVersionMaximumLSB
            // 
            this.txtBootLoaderVersionMaximumLSB.Location = new Point(381, 551);
            this.txtBootLoaderVersionMaximumLSB.MaxLength = 3;
            this.txtBootLoaderVersionMaximumLSB.Name = "txtBootLoaderVersionMaximumLSB";
            this.txtBootLoaderVersionMaximumLSB.Size = new Size(35, 20);
            this.txtBootLoaderVersionMaximumLSB.TabIndex = 76;
            this.txtBootLoaderVersionMaximumLSB.Text = "0";
            // 
            // txtBootLoaderVersionMaximumMSB
            // 
            this.txtBootLoaderVersionMaximumMSB.Location = new Point(340, 551);
            this.txtBootLoaderVersionMaximumMSB.MaxLength = 3;
            this.txtBootLoaderVersionMaximumMSB.Name = "txtBootLoaderVersionMaximumMSB";
            this.txtBootLoaderVersionMaximumMSB.Size = new Size(35, 20);
            this.txtBootLoaderVersionMaximumMSB.TabIndex = 75;
            this.txtBootLoaderVersionMaximumMSB.Text = "0";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(180, 558);
            this.label5.Name = "label5";
            this.label5.Size = new Size(150, 13);
            this.label5.TabIndex = 74;
            this.label5.Text = "Boot Loader Version Maximum";
            // 
            // txtBootLoaderVersionMinimumBuild
            // 
            this.txtBootLoaderVersionMinimumBuild.Location = new Point(422, 521);
            this.txtBootLoaderVersionMinimumBuild.MaxLength = 3;
            this.txtBootLoaderVersionMinimumBuild.Name = "txtBootLoaderVersionMinimumBuild";
            this.txtBootLoaderVersionMinimumBuild.Size = new Size(35, 20);
            this.txtBootLoaderVersionMinimumBuild.TabIndex = 73;
            this.txtBootLoaderVersionMinimumBuild.Text = "0";
            // 
            // txtBootLoaderVersionMinimumLSB
            // 
            this.txtBootLoaderVersionMinimumLSB.Location = new Point(381, 521);
            this.txtBootLoaderVersionMinimumLSB.MaxLength = 3;
            this.txtBootLoaderVersionMinimumLSB.Name = "txtBootLoaderVersionMinimumLSB";
            this.txtBootLoaderVersionMinimumLSB.Size = new Size(35, 20);
            this.txtBootLoaderVersionMinimumLSB.TabIndex = 72;
            this.txtBootLoaderVersionMinimumLSB.Text = "0";
            // 
            // txtBootLoaderVersionMinimumMSB
            // 
            this.txtBootLoaderVersionMinimumMSB.Location = new Point(340, 521);
            this.txtBootLoaderVersionMinimumMSB.MaxLength = 3;
            this.txtBootLoaderVersionMinimumMSB.Name = "txtBootLoaderVersionMinimumMSB";
            this.txtBootLoaderVersionMinimumMSB.Size = new Size(35, 20);
            this.txtBootLoaderVersionMinimumMSB.TabIndex = 71;
            this.txtBootLoaderVersionMinimumMSB.Text = "0";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(180, 528);
            this.label6.Name = "label6";
            this.label6.Size = new Size(147, 13);
            this.label6.TabIndex = 70;
            this.label6.Text = "Boot Loader Version Minimum";
            // 
            // btnLoadBinFile
            // 
            this.btnLoadBinFile.Location = new Point(20, 440);
            this.btnLoadBinFile.Name = "btnLoadBinFile";
            this.btnLoadBinFile.Size = new Size(100, 50);
            this.btnLoadBinFile.TabIndex = 78;
            this.btnLoadBinFile.Text = "Load Bin File";
            this.btnLoadBinFile.UseVisualStyleBackColor = true;
            this.btnLoadBinFile.Click += new EventHandler(this.btnLoadBinFile_Click);
            // 
            // ucGenerateOutputFiles
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnLoadBinFile);
            this.Controls.Add(this.txtBootLoaderVersionMaximumBuild);
            this.Controls.Add(this.txtBootLoaderVersionMaximumLSB);
            this.Controls.Add(this.txtBootLoaderVersionMaximumMSB);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtBootLoaderVersionMinimumBuild);
            this.Controls.Add(this.txtBootLoaderVersionMinimumLSB);
            this.Controls.Add(this.txtBootLoaderVersionMinimumMSB);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtHardwareVersionMaximumLSB);
            this.Controls.Add(this.txtHardwareVersionMaximumMSB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtHardwareVersionMinimumLSB);
            this.Controls.Add(this.txtHardwareVersionMinimumMSB);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtVersionBuild);
            this.Controls.Add(this.txtVersionLSB);
            this.Controls.Add(this.txtVersionMSB);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnGenerateOutputFiles);
            this.Controls.Add(this.lblHeaderText);
            this.Controls.Add(this.txtHeaderText);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.txtData);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtBootLoaderChecksum);
            this.Controls.Add(this.lblBootLoaderChecksum);
            this.Controls.Add(this.txtApplicationChecksum);
            this.Controls.Add(this.lblApplicationChecksum);
            this.Controls.Add(this.txtBootLoaderVersion);
            this.Controls.Add(this.txtApplicationVersion);
            this.Controls.Add(this.lblBootLoaderVersion);
            this.Controls.Add(this.lblApplicationVersion);
            this.Controls.Add(this.btnLoadFile);
            this.Name = "ucGenerateOutputFiles";
            this.Size = new Size(800, 640);
            this.Load += new EventHandler(this.ucDevelopmentMode_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs when the control is first loaded, so the version boxes show the last saved settings
        /// instead of the design-time defaults.
        /// </summary>
        private void ucDevelopmentMode_Load(object sender, EventArgs e)
        {
            LoadVersionData();
        }

        /// <summary>
        /// Copies each stored version byte into its box as decimal text; for example, a stored 4
        /// becomes "4".
        /// </summary>
        private void LoadVersionData()
        {
            txtVersionMSB.Text = Properties.Settings.Default.FirmwareVersionMSB.ToString();
            txtVersionLSB.Text = Properties.Settings.Default.FirmwareVersionLSB.ToString();
            txtVersionBuild.Text = Properties.Settings.Default.FirmwareVersionBuild.ToString();
            txtHardwareVersionMinimumMSB.Text = Properties.Settings.Default.HardwardVersionMinimumMSB.ToString();
            txtHardwareVersionMinimumLSB.Text = Properties.Settings.Default.HardwardVersionMinimumLSB.ToString();
            txtHardwareVersionMaximumMSB.Text = Properties.Settings.Default.HardwardVersionMaximumMSB.ToString();
            txtHardwareVersionMaximumLSB.Text = Properties.Settings.Default.HardwardVersionMaximumLSB.ToString();
            txtBootLoaderVersionMinimumMSB.Text = Properties.Settings.Default.BootLoaderVersionMinimumMSB.ToString();
            txtBootLoaderVersionMinimumLSB.Text = Properties.Settings.Default.BootLoaderVersionMinimumLSB.ToString();
            txtBootLoaderVersionMinimumBuild.Text = Properties.Settings.Default.BootLoaderVersionMinimumBuild.ToString();
            txtBootLoaderVersionMaximumMSB.Text = Properties.Settings.Default.BootLoaderVersionMaximumMSB.ToString();
            txtBootLoaderVersionMaximumLSB.Text = Properties.Settings.Default.BootLoaderVersionMaximumLSB.ToString();
            txtBootLoaderVersionMaximumBuild.Text = Properties.Settings.Default.BootLoaderVersionMaximumBuild.ToString();
        }

        /// <summary>
        /// Convert.ToByte throws on text that is not a whole number from 0 to 255: "256" overflows
        /// and "" fails to parse. Callers must therefore validate first, as
        /// btnGenerateOutputFile_Click does through getInvalidVersionTextBox. Save persists the
        /// values for the next LoadVersionData.
        /// </summary>
        private void SaveVersionData()
        {
            Properties.Settings.Default.FirmwareVersionMSB = Convert.ToByte(txtVersionMSB.Text);
            Properties.Settings.Default.FirmwareVersionLSB = Convert.ToByte(txtVersionLSB.Text);
            Properties.Settings.Default.FirmwareVersionBuild = Convert.ToByte(txtVersionBuild.Text);
            Properties.Settings.Default.HardwardVersionMinimumMSB = Convert.ToByte(txtHardwareVersionMinimumMSB.Text);
            Properties.Settings.Default.HardwardVersionMinimumLSB = Convert.ToByte(txtHardwareVersionMinimumLSB.Text);
            Properties.Settings.Default.HardwardVersionMaximumMSB = Convert.ToByte(txtHardwareVersionMaximumMSB.Text);
            Properties.Settings.Default.HardwardVersionMaximumLSB = Convert.ToByte(txtHardwareVersionMaximumLSB.Text);
            Properties.Settings.Default.BootLoaderVersionMinimumMSB = Convert.ToByte(txtBootLoaderVersionMinimumMSB.Text);
            Properties.Settings.Default.BootLoaderVersionMinimumLSB = Convert.ToByte(txtBootLoaderVersionMinimumLSB.Text);
            Properties.Settings.Default.BootLoaderVersionMinimumBuild = Convert.ToByte(txtBootLoaderVersionMinimumBuild.Text);
            Properties.Settings.Default.BootLoaderVersionMaximumMSB = Convert.ToByte(txtBootLoaderVersionMaximumMSB.Text);
            Properties.Settings.Default.BootLoaderVersionMaximumLSB = Convert.ToByte(txtBootLoaderVersionMaximumLSB.Text);
            Properties.Settings.Default.BootLoaderVersionMaximumBuild = Convert.ToByte(txtBootLoaderVersionMaximumBuild.Text);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// A fresh object drops any previously loaded image. ClearData runs after LoadFile, so
        /// results from the previous file disappear even when the new one yields nothing.
        /// </summary>
        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            m1KeypadMotFile = new clsM1KeypadMotFile();
            m1KeypadMotFile.LoadFile();
            ClearData();
            // When neither section is present, the display stays cleared and the generate button
            // stays hidden.
            if (m1KeypadMotFile.BootLoaderPresent || m1KeypadMotFile.ApplicationPresent)
            {
                DisplayM1KeypadMotFileData(m1KeypadMotFile);
                UpdateVersionsDisplay(m1KeypadMotFile);
            }
        }

        /// <summary>
        /// Only sections present in the file overwrite boxes, so an absent section leaves the
        /// values from settings in place. The application version goes into the firmware version
        /// boxes and the boot loader version into the maximum boot loader boxes; the minimum boxes
        /// are left untouched.
        /// </summary>
        private void UpdateVersionsDisplay(clsM1KeypadMotFile M1KeypadMotFile)
        {
            if (M1KeypadMotFile.ApplicationPresent)
            {
                txtVersionMSB.Text = M1KeypadMotFile.ApplicationVersion.VersionMSB.ToString();
                txtVersionLSB.Text = M1KeypadMotFile.ApplicationVersion.VersionLSB.ToString();
                txtVersionBuild.Text = M1KeypadMotFile.ApplicationVersion.VersionBuild.ToString();
            }
            if (M1KeypadMotFile.BootLoaderPresent)
            {
                txtBootLoaderVersionMaximumMSB.Text = M1KeypadMotFile.BootLoaderVersion.VersionMSB.ToString();
                txtBootLoaderVersionMaximumLSB.Text = M1KeypadMotFile.BootLoaderVersion.VersionLSB.ToString();
                txtBootLoaderVersionMaximumBuild.Text = M1KeypadMotFile.BootLoaderVersion.VersionBuild.ToString();
            }
        }

        /// <summary>
        /// Resets the per-file display and hides the generate button, but leaves every version box
        /// unchanged.
        /// </summary>
        private void ClearData()
        {
            txtBootLoaderVersion.Clear();
            txtBootLoaderChecksum.Clear();
            txtApplicationVersion.Clear();
            txtApplicationChecksum.Clear();
            txtFileName.Clear();
            txtHeaderText.Clear();
            txtData.Clear();
            btnGenerateOutputFiles.Visible = false;
        }

        /// <summary>
        /// Checksums are shown as four uppercase hex digits, so 0x1A2B appears as "1A2B". When the
        /// file reports a checksum as not valid, "Invalid" is shown instead.
        /// </summary>
        private void DisplayM1KeypadMotFileData(clsM1KeypadMotFile M1KeypadMotFile)
        {
            txtHeaderText.Text = M1KeypadMotFile.HeaderText;
            if (M1KeypadMotFile.BootLoaderPresent)
            {
                txtBootLoaderVersion.Text = M1KeypadMotFile.BootLoaderVersion.getVersionText();
                if (M1KeypadMotFile.BootLoaderChecksumValid)
                    txtBootLoaderChecksum.Text = M1KeypadMotFile.BootLoaderChecksum.ToString("X4");
                else
                    txtBootLoaderChecksum.Text = "Invalid";
            }
            else
            {
                txtBootLoaderVersion.Text = "Not Present";
                txtBootLoaderChecksum.Text = string.Empty;
            }
            if (M1KeypadMotFile.ApplicationPresent)
            {
                txtApplicationVersion.Text = M1KeypadMotFile.ApplicationVersion.getVersionText();
                if (M1KeypadMotFile.ApplicationChecksumValid)
                    txtApplicationChecksum.Text = M1KeypadMotFile.ApplicationChecksum.ToString("X4");
                else
                    txtApplicationChecksum.Text = "Invalid";
            }
            else
            {
                txtApplicationVersion.Text = "Not Present";
                txtApplicationChecksum.Text = string.Empty;
            }
            DisplayHexData(M1KeypadMotFile.DataBlocks);
            // With both sections, the button is shown only when both report developer mode and the
            // two checksums are not both valid. With one section, a valid checksum hides it,
            // developer mode shows it, and anything else hides it.
            if (M1KeypadMotFile.BootLoaderPresent && M1KeypadMotFile.ApplicationPresent)
            {
                if (M1KeypadMotFile.BootLoaderChecksumValid && M1KeypadMotFile.ApplicationChecksumValid)
                {
                    btnGenerateOutputFiles.Visible = false;
                }
                else if (M1KeypadMotFile.BootLoaderChecksumDeveloperMode && M1KeypadMotFile.ApplicationChecksumDeveloperMode)
                    btnGenerateOutputFiles.Visible = true;
                else
                    btnGenerateOutputFiles.Visible = false;
            }
            else if (M1KeypadMotFile.BootLoaderPresent)
            {
                if (M1KeypadMotFile.BootLoaderChecksumValid)
                    btnGenerateOutputFiles.Visible = false;
                else if (M1KeypadMotFile.BootLoaderChecksumDeveloperMode)
                    btnGenerateOutputFiles.Visible = true;
                else
                    btnGenerateOutputFiles.Visible = false;
            }
            else if (M1KeypadMotFile.ApplicationPresent)
            {
                if (M1KeypadMotFile.ApplicationChecksumValid)
                    btnGenerateOutputFiles.Visible = false;
                else if (M1KeypadMotFile.ApplicationChecksumDeveloperMode)
                    btnGenerateOutputFiles.Visible = true;
                else
                    btnGenerateOutputFiles.Visible = false;
            }
        }

        /// <summary>
        /// Joins each block's hex text in list order and sets Text once; an empty list leaves the
        /// view empty.
        /// </summary>
        private void DisplayHexData(List<clsDataBlock> DataBlocksList)
        {
            txtData.Clear();

            System.Text.StringBuilder sData = new System.Text.StringBuilder();
            foreach (clsDataBlock DataBlock in DataBlocksList)
            {
                sData.Append(DataBlock.getDataHexText());
            }
            txtData.Text = sData.ToString();
            // Moves the caret to the start and scrolls there, so the view opens at the first
            // block.
            txtData.Select(0, 0);
            txtData.ScrollToCaret();
        }

        private clsDataBlock getBoardRevisionData()
        {
            byte[] Data = new byte[15];
            DateTime dtCurrentDateTime = DateTime.Now;
            Data[0] = 0;
            Data[1] = 0;
            Data[2] = 4;
            Data[3] = 0;
            Data[4] = 0;
            Data[5] = 0;
            // date and time
            Data[6] = (byte)dtCurrentDateTime.Day;
            Data[7] = (byte)dtCurrentDateTime.Month;
            Data[8] = (byte)(dtCurrentDateTime.Year >> 8);
            Data[9] = (byte)dtCurrentDateTime.Year;
            Data[10] = (byte)dtCurrentDateTime.Hour;
            Data[11] = (byte)dtCurrentDateTime.Minute;
            Data[12] = (byte)dtCurrentDateTime.Second;
            Data[13] = (byte)(dtCurrentDateTime.Millisecond >> 8);
            Data[14] = (byte)dtCurrentDateTime.Millisecond;

            return new clsDataBlock(0xF00000, Data);
        }

        private void btnGenerateOutputFile_Click(object sender, EventArgs e)
        {
            // check the version fields first, so that no file is written with a field that isn't a byte
            TextBox InvalidVersionTextBox = getInvalidVersionTextBox();
            // Stops before AddChecksum, so the image is not changed and no file is written while
            // any box fails. Focus moves to the first failing box.
            if (InvalidVersionTextBox != null)
            {
                MessageBox.Show("Version numbers must be from 0 to 255", "Invalid Version Number", MessageBoxButtons.OK, MessageBoxIcon.Error);
                InvalidVersionTextBox.Focus();
                return;
            }
            // AddChecksum must run before OutputFile so the written .mot and .bin files contain
            // the patched checksum bytes. Afterwards the button is hidden and the file display
            // cleared, so generating again needs another load.
            AddChecksum();
            OutputFile();
            btnGenerateOutputFiles.Visible = false;
            txtFileName.Clear();
            txtHeaderText.Clear();
            txtData.Clear();
        }

        /// <summary>
        /// Checks the boxes in array order and returns the first one whose text byte.TryParse
        /// rejects, such as "256", "-1" or an empty box. Returns null when all thirteen hold 0 to
        /// 255.
        /// </summary>
        private TextBox getInvalidVersionTextBox()
        {
            byte Value;
            TextBox[] VersionTextBoxes = { txtVersionMSB, txtVersionLSB, txtVersionBuild,
                                           txtHardwareVersionMinimumMSB, txtHardwareVersionMinimumLSB, txtHardwareVersionMaximumMSB, txtHardwareVersionMaximumLSB,
                                           txtBootLoaderVersionMinimumMSB, txtBootLoaderVersionMinimumLSB, txtBootLoaderVersionMinimumBuild,
                                           txtBootLoaderVersionMaximumMSB, txtBootLoaderVersionMaximumLSB, txtBootLoaderVersionMaximumBuild };
            foreach (TextBox VersionTextBox in VersionTextBoxes)
            {
                if (!byte.TryParse(VersionTextBox.Text, out Value))
                    return VersionTextBox;
            }
            return null;
        }

        /// <summary>
        /// For each present section in developer mode, writes four bytes at that section's checksum
        /// address: the high byte, the low byte, then the bitwise complement of each. A checksum of
        /// 0x1234 gives 12 34 ED CB. The buffer is shared, and all four bytes are refilled before
        /// each ChangeValues call.
        /// </summary>
        private void AddChecksum()
        {
            byte[] Data = new byte[4];

            if (m1KeypadMotFile.BootLoaderPresent && m1KeypadMotFile.BootLoaderChecksumDeveloperMode)
            {
                Data[0] = (byte)(m1KeypadMotFile.BootLoaderChecksum >> 8);
                Data[1] = (byte)(m1KeypadMotFile.BootLoaderChecksum & 0xFF);
                Data[2] = (byte)~Data[0];
                Data[3] = (byte)~Data[1];
                m1KeypadMotFile.ChangeValues((uint)M1KeypadAddresses.BootLoaderChecksum, Data);
            }
            if (m1KeypadMotFile.ApplicationPresent && m1KeypadMotFile.ApplicationChecksumDeveloperMode)
            {
                Data[0] = (byte)(m1KeypadMotFile.ApplicationChecksum >> 8);
                Data[1] = (byte)(m1KeypadMotFile.ApplicationChecksum & 0xFF);
                Data[2] = (byte)~Data[0];
                Data[3] = (byte)~Data[1];
                m1KeypadMotFile.ChangeValues((uint)M1KeypadAddresses.ApplicationChecksum, Data);
            }
        }

        private void OutputFile()
        {
            string sPath;

            FolderBrowserDialog fldrBrowserDialog = new FolderBrowserDialog();
            fldrBrowserDialog.Description = "Select the directory for .mot output files";

            // Starts in the user's documents folder when no output folder has been saved, and
            // saves a chosen folder as the next default. Cancelling returns without writing any
            // file.
            if (Properties.Settings.Default.OutputFolder == string.Empty)
                fldrBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            else
                fldrBrowserDialog.SelectedPath = Properties.Settings.Default.OutputFolder;
            DialogResult result = fldrBrowserDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                sPath = fldrBrowserDialog.SelectedPath;
                Properties.Settings.Default.OutputFolder = fldrBrowserDialog.SelectedPath;
                Properties.Settings.Default.Save();
            }
            else
                return;

            TextWriter tw;
            string sOutput;
            // With both sections, a combined image from the boot loader start to the application
            // end is written first. It is named "M1KPT PW V" plus the application version text
            // plus ".mot". This is the only branch that saves the version boxes to settings.
            if (m1KeypadMotFile.ApplicationPresent && m1KeypadMotFile.BootLoaderPresent)
            {
                sOutput = m1KeypadMotFile.getMotOutput((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.ApplicationEnd, "M1KPT PW V" + txtApplicationVersion.Text, m1KeypadMotFile.ApplicationStartAddress);
                tw = new StreamWriter(sPath + "\\M1KPT PW V" + txtApplicationVersion.Text + ".mot");
                tw.WriteLine(sOutput);
                tw.Close();
                tw = null;              
                SaveVersionData();
            }
            // This block and the boot loader block run whether or not the combined one did, so a
            // file with both sections yields three .mot files and two .bin files. StreamWriter
            // overwrites any existing file of the same name.
            if (m1KeypadMotFile.ApplicationPresent)
            {
                sOutput = m1KeypadMotFile.getMotOutput((uint)M1KeypadAddresses.ApplicationStart, (uint)M1KeypadAddresses.ApplicationEnd, "M1KPT FW V" + txtApplicationVersion.Text, m1KeypadMotFile.ApplicationStartAddress);
                tw = new StreamWriter(sPath + "\\M1KPT FW V" + txtApplicationVersion.Text + ".mot");
                tw.WriteLine(sOutput);
                tw.Close();
                tw = null;
                WriteApplicationBinFile(sPath);
            }
            if (m1KeypadMotFile.BootLoaderPresent)
            {
                sOutput = m1KeypadMotFile.getMotOutput((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.BootLoaderEnd, "M1KPT BL V" + txtBootLoaderVersion.Text, m1KeypadMotFile.BootLoaderStartAddress);
                tw = new StreamWriter(sPath + "\\M1KPT BL V" + txtBootLoaderVersion.Text + ".mot");
                tw.WriteLine(sOutput);
                tw.Close();
                tw = null;
                WriteBootLoaderBinFile(sPath);
            }
        }

        /// <summary>
        /// Builds the application .bin package. The software version comes from the loaded .mot
        /// image, while the hardware and boot loader ranges come from the boxes checked in
        /// btnGenerateOutputFile_Click. The data is limited to the application address range, and
        /// the firmware version boxes are not read.
        /// </summary>
        private void WriteApplicationBinFile(string FilePath)
        {
            clsM1BinFile M1BinFile = new clsM1BinFile();
            M1BinFile.DeviceType = clsM1BinFile.DeviceTypes.Keypad;
            M1BinFile.ElkSystem = clsM1BinFile.ElkSystems.M1Gold;
            M1BinFile.SoftwareVersion = m1KeypadMotFile.ApplicationVersion;
            M1BinFile.HardwareVersionMinimum = new clsM1HardwareVersion(System.Convert.ToByte(txtHardwareVersionMinimumMSB.Text), System.Convert.ToByte(txtHardwareVersionMinimumLSB.Text));
            M1BinFile.HardwareVersionMaximum = new clsM1HardwareVersion(System.Convert.ToByte(txtHardwareVersionMaximumMSB.Text), System.Convert.ToByte(txtHardwareVersionMaximumLSB.Text));
            M1BinFile.BootLoaderVersionMinimum = new clsM1SoftwareVersion(System.Convert.ToByte(txtBootLoaderVersionMinimumMSB.Text), System.Convert.ToByte(txtBootLoaderVersionMinimumLSB.Text),
                                                                          System.Convert.ToByte(txtBootLoaderVersionMinimumBuild.Text));
            M1BinFile.BootLoaderVersionMaximum = new clsM1SoftwareVersion(System.Convert.ToByte(txtBootLoaderVersionMaximumMSB.Text), System.Convert.ToByte(txtBootLoaderVersionMaximumLSB.Text),
                                                                          System.Convert.ToByte(txtBootLoaderVersionMaximumBuild.Text));
            clsDataBlockManager DataBlockManager = new clsDataBlockManager(m1KeypadMotFile.MotLineDataBlocks);
            M1BinFile.DataBlocks = DataBlockManager.getDataBlocksRange((uint)M1KeypadAddresses.ApplicationStart, (uint)M1KeypadAddresses.ApplicationEnd);
            // Writes M1KPT_ plus the version text plus .bin into the chosen folder.
            M1BinFile.WriteBinFile(FilePath+"\\M1KPT_" + M1BinFile.SoftwareVersion.getVersionText() + ".bin");
        }

        /// <summary>
        /// Works like WriteApplicationBinFile, but uses the boot loader's version and address range
        /// and prefixes the file name with BOOT_.
        /// </summary>
        private void WriteBootLoaderBinFile(string FilePath)
        {
            clsM1BinFile M1BinFile = new clsM1BinFile();
            M1BinFile.DeviceType = clsM1BinFile.DeviceTypes.Keypad;
            M1BinFile.ElkSystem = clsM1BinFile.ElkSystems.M1Gold;
            M1BinFile.SoftwareVersion = m1KeypadMotFile.BootLoaderVersion;
            M1BinFile.HardwareVersionMinimum = new clsM1HardwareVersion(System.Convert.ToByte(txtHardwareVersionMinimumMSB.Text), System.Convert.ToByte(txtHardwareVersionMinimumLSB.Text));
            M1BinFile.HardwareVersionMaximum = new clsM1HardwareVersion(System.Convert.ToByte(txtHardwareVersionMaximumMSB.Text), System.Convert.ToByte(txtHardwareVersionMaximumLSB.Text));
            M1BinFile.BootLoaderVersionMinimum = new clsM1SoftwareVersion(System.Convert.ToByte(txtBootLoaderVersionMinimumMSB.Text), System.Convert.ToByte(txtBootLoaderVersionMinimumLSB.Text),
                                                                          System.Convert.ToByte(txtBootLoaderVersionMinimumBuild.Text));
            M1BinFile.BootLoaderVersionMaximum = new clsM1SoftwareVersion(System.Convert.ToByte(txtBootLoaderVersionMaximumMSB.Text), System.Convert.ToByte(txtBootLoaderVersionMaximumLSB.Text),
                                                                          System.Convert.ToByte(txtBootLoaderVersionMaximumBuild.Text));
            clsDataBlockManager DataBlockManager = new clsDataBlockManager(m1KeypadMotFile.MotLineDataBlocks);
            M1BinFile.DataBlocks = DataBlockManager.getDataBlocksRange((uint)M1KeypadAddresses.BootLoaderStart, (uint)M1KeypadAddresses.BootLoaderEnd);
            M1BinFile.WriteBinFile(FilePath+"\\BOOT_M1KPT_" + M1BinFile.SoftwareVersion.getVersionText() + ".bin");
        }

        /// <summary>
        /// Loads a .bin package for viewing only. It leaves the .mot image field as it was, and
        /// ClearData keeps the generate button hidden.
        /// </summary>
        private void btnLoadBinFile_Click(object sender, EventArgs e)
        {
            clsM1BinFile m1BinFile = new clsM1BinFile();
            m1BinFile.Load();

            ClearData();

            // A null block list is taken as nothing loaded, which leaves the display cleared and
            // the version boxes unchanged.
            if (m1BinFile.DataBlocks == null)
                return;

            txtVersionMSB.Text = m1BinFile.SoftwareVersion.VersionMSB.ToString();
            txtVersionLSB.Text = m1BinFile.SoftwareVersion.VersionLSB.ToString();
            txtVersionBuild.Text = m1BinFile.SoftwareVersion.VersionBuild.ToString();
            txtHardwareVersionMinimumMSB.Text = m1BinFile.HardwareVersionMinimum.VersionMSB.ToString();
            txtHardwareVersionMinimumLSB.Text = m1BinFile.HardwareVersionMinimum.VersionLSB.ToString();
            txtHardwareVersionMaximumMSB.Text = m1BinFile.HardwareVersionMaximum.VersionMSB.ToString();
            txtHardwareVersionMaximumLSB.Text = m1BinFile.HardwareVersionMaximum.VersionLSB.ToString();
            txtBootLoaderVersionMinimumMSB.Text = m1BinFile.BootLoaderVersionMinimum.VersionMSB.ToString();
            txtBootLoaderVersionMinimumLSB.Text = m1BinFile.BootLoaderVersionMinimum.VersionLSB.ToString();
            txtBootLoaderVersionMinimumBuild.Text = m1BinFile.BootLoaderVersionMinimum.VersionBuild.ToString();
            txtBootLoaderVersionMaximumMSB.Text = m1BinFile.BootLoaderVersionMaximum.VersionMSB.ToString();
            txtBootLoaderVersionMaximumLSB.Text = m1BinFile.BootLoaderVersionMaximum.VersionLSB.ToString();
            txtBootLoaderVersionMaximumBuild.Text = m1BinFile.BootLoaderVersionMaximum.VersionBuild.ToString();

            // Shows the blocks returned by DefragmentDataBlocks rather than the list stored in the
            // file.
            clsDataBlockManager DataManager = new clsDataBlockManager(m1BinFile.DataBlocks);
            List<clsDataBlock> DataBlocks = DataManager.DefragmentDataBlocks();
            DisplayHexData(DataBlocks);
        }
    }
}
