namespace M1KPTProgrammer
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabFactoryProgram = new System.Windows.Forms.TabPage();
            this.ucFactoryProgram1 = new M1KPTProgrammer.ucFactoryProgram();
            this.tabDevelopmentMode = new System.Windows.Forms.TabPage();
            this.ucGenerateOutputFiles1 = new M1KPTProgrammer.ucGenerateOutputFiles();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cboCommPorts = new System.Windows.Forms.ToolStripComboBox();
            this.btnKeypadInformation = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatusBarComPort = new System.Windows.Forms.ToolStripStatusLabel();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.tabControl1.SuspendLayout();
            this.tabFactoryProgram.SuspendLayout();
            this.tabDevelopmentMode.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabFactoryProgram);
            this.tabControl1.Controls.Add(this.tabDevelopmentMode);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.TabIndex = 0;
            // 
            // tabFactoryProgram
            // 
            this.tabFactoryProgram.Controls.Add(this.ucFactoryProgram1);
            this.tabFactoryProgram.Name = "tabFactoryProgram";
            this.tabFactoryProgram.Padding = new System.Windows.Forms.Padding(3);
            this.tabFactoryProgram.TabIndex = 0;
            this.tabFactoryProgram.Text = "Factory Program";
            this.tabFactoryProgram.UseVisualStyleBackColor = true;
            // 
            // ucFactoryProgram1
            // 
            this.ucFactoryProgram1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucFactoryProgram1.Location = new System.Drawing.Point(3, 3);
            this.ucFactoryProgram1.Name = "ucFactoryProgram1";
            this.ucFactoryProgram1.Size = new System.Drawing.Size(800, 640);
            this.ucFactoryProgram1.TabIndex = 0;
            // 
            // tabDevelopmentMode
            // 
            this.tabDevelopmentMode.Controls.Add(this.ucGenerateOutputFiles1);
            this.tabDevelopmentMode.Name = "tabDevelopmentMode";
            this.tabDevelopmentMode.Padding = new System.Windows.Forms.Padding(3);
            this.tabDevelopmentMode.TabIndex = 1;
            this.tabDevelopmentMode.Text = "Development Mode";
            this.tabDevelopmentMode.UseVisualStyleBackColor = true;
            // 
            // ucGenerateOutputFiles1
            // 
            this.ucGenerateOutputFiles1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucGenerateOutputFiles1.Location = new System.Drawing.Point(3, 3);
            this.ucGenerateOutputFiles1.Name = "ucGenerateOutputFiles1";
            this.ucGenerateOutputFiles1.Size = new System.Drawing.Size(800, 640);
            this.ucGenerateOutputFiles1.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cboCommPorts,
            this.btnKeypadInformation});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 1;
            // 
            // cboCommPorts
            // 
            this.cboCommPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCommPorts.Name = "cboCommPorts";
            this.cboCommPorts.Size = new System.Drawing.Size(121, 25);
            this.cboCommPorts.ToolTipText = "Serial Port";
            this.cboCommPorts.DropDown += new System.EventHandler(this.cboCommPorts_DropDown);
            this.cboCommPorts.SelectedIndexChanged += new System.EventHandler(this.cboCommPorts_SelectedIndexChanged);
            // 
            // btnKeypadInformation
            // 
            this.btnKeypadInformation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnKeypadInformation.Name = "btnKeypadInformation";
            this.btnKeypadInformation.Text = "Keypad Information";
            this.btnKeypadInformation.Click += new System.EventHandler(this.btnKeypadInformation_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatusBarComPort});
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.TabIndex = 2;
            // 
            // lblStatusBarComPort
            // 
            this.lblStatusBarComPort.Name = "lblStatusBarComPort";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 720);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "frmMain";
            this.Text = "M1KPT Programmer";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabFactoryProgram.ResumeLayout(false);
            this.tabDevelopmentMode.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.TabControl tabControl1;
        internal System.Windows.Forms.TabPage tabFactoryProgram;
        internal ucFactoryProgram ucFactoryProgram1;
        internal System.Windows.Forms.TabPage tabDevelopmentMode;
        internal ucGenerateOutputFiles ucGenerateOutputFiles1;
        internal System.Windows.Forms.ToolStrip toolStrip1;
        internal System.Windows.Forms.ToolStripComboBox cboCommPorts;
        internal System.Windows.Forms.ToolStripButton btnKeypadInformation;
        internal System.Windows.Forms.StatusStrip statusStrip1;
        internal System.Windows.Forms.ToolStripStatusLabel lblStatusBarComPort;
        private System.IO.Ports.SerialPort serialPort1;
    }
}
