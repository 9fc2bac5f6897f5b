namespace M1KPTProgrammer
{
    partial class ucFactoryProgram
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucFactoryProgram));
            this.txtData = new System.Windows.Forms.RichTextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtBootLoaderChecksum = new System.Windows.Forms.TextBox();
            this.lblBootLoaderChecksum = new System.Windows.Forms.Label();
            this.txtApplicationChecksum = new System.Windows.Forms.TextBox();
            this.lblApplicationChecksum = new System.Windows.Forms.Label();
            this.txtBootLoaderVersion = new System.Windows.Forms.TextBox();
            this.txtApplicationVersion = new System.Windows.Forms.TextBox();
            this.lblBootLoaderVersion = new System.Windows.Forms.Label();
            this.lblApplicationVersion = new System.Windows.Forms.Label();
            this.btnLoadFile = new System.Windows.Forms.Button();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblFileName = new System.Windows.Forms.Label();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.lblHeaderText = new System.Windows.Forms.Label();
            this.txtHeaderText = new System.Windows.Forms.TextBox();
            this.btnAddChecksum = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtData
            // 
            this.txtData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtData.Location = new System.Drawing.Point(180, 79);
            this.txtData.Name = "txtData";
            this.txtData.ReadOnly = true;
            this.txtData.Size = new System.Drawing.Size(600, 331);
            this.txtData.TabIndex = 17;
            this.txtData.Text = "";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(20, 390);
            this.textBox1.MaxLength = 3;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(120, 20);
            this.textBox1.TabIndex = 11;
            this.textBox1.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 370);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Board Revision";
            // 
            // txtBootLoaderChecksum
            // 
            this.txtBootLoaderChecksum.Location = new System.Drawing.Point(20, 200);
            this.txtBootLoaderChecksum.Multiline = true;
            this.txtBootLoaderChecksum.Name = "txtBootLoaderChecksum";
            this.txtBootLoaderChecksum.ReadOnly = true;
            this.txtBootLoaderChecksum.Size = new System.Drawing.Size(120, 20);
            this.txtBootLoaderChecksum.TabIndex = 5;
            // 
            // lblBootLoaderChecksum
            // 
            this.lblBootLoaderChecksum.AutoSize = true;
            this.lblBootLoaderChecksum.Location = new System.Drawing.Point(20, 180);
            this.lblBootLoaderChecksum.Name = "lblBootLoaderChecksum";
            this.lblBootLoaderChecksum.Size = new System.Drawing.Size(118, 13);
            this.lblBootLoaderChecksum.TabIndex = 4;
            this.lblBootLoaderChecksum.Text = "Boot Loader Checksum";
            // 
            // txtApplicationChecksum
            // 
            this.txtApplicationChecksum.Location = new System.Drawing.Point(20, 300);
            this.txtApplicationChecksum.Name = "txtApplicationChecksum";
            this.txtApplicationChecksum.ReadOnly = true;
            this.txtApplicationChecksum.Size = new System.Drawing.Size(120, 20);
            this.txtApplicationChecksum.TabIndex = 9;
            // 
            // lblApplicationChecksum
            // 
            this.lblApplicationChecksum.AutoSize = true;
            this.lblApplicationChecksum.Location = new System.Drawing.Point(20, 280);
            this.lblApplicationChecksum.Name = "lblApplicationChecksum";
            this.lblApplicationChecksum.Size = new System.Drawing.Size(112, 13);
            this.lblApplicationChecksum.TabIndex = 8;
            this.lblApplicationChecksum.Text = "Application Checksum";
            // 
            // txtBootLoaderVersion
            // 
            this.txtBootLoaderVersion.Location = new System.Drawing.Point(20, 150);
            this.txtBootLoaderVersion.Multiline = true;
            this.txtBootLoaderVersion.Name = "txtBootLoaderVersion";
            this.txtBootLoaderVersion.ReadOnly = true;
            this.txtBootLoaderVersion.Size = new System.Drawing.Size(120, 20);
            this.txtBootLoaderVersion.TabIndex = 3;
            // 
            // txtApplicationVersion
            // 
            this.txtApplicationVersion.Location = new System.Drawing.Point(20, 250);
            this.txtApplicationVersion.Name = "txtApplicationVersion";
            this.txtApplicationVersion.ReadOnly = true;
            this.txtApplicationVersion.Size = new System.Drawing.Size(120, 20);
            this.txtApplicationVersion.TabIndex = 7;
            // 
            // lblBootLoaderVersion
            // 
            this.lblBootLoaderVersion.AutoSize = true;
            this.lblBootLoaderVersion.Location = new System.Drawing.Point(20, 130);
            this.lblBootLoaderVersion.Name = "lblBootLoaderVersion";
            this.lblBootLoaderVersion.Size = new System.Drawing.Size(103, 13);
            this.lblBootLoaderVersion.TabIndex = 2;
            this.lblBootLoaderVersion.Text = "Boot Loader Version";
            // 
            // lblApplicationVersion
            // 
            this.lblApplicationVersion.AutoSize = true;
            this.lblApplicationVersion.Location = new System.Drawing.Point(20, 230);
            this.lblApplicationVersion.Name = "lblApplicationVersion";
            this.lblApplicationVersion.Size = new System.Drawing.Size(97, 13);
            this.lblApplicationVersion.TabIndex = 6;
            this.lblApplicationVersion.Text = "Application Version";
            // 
            // btnLoadFile
            // 
            this.btnLoadFile.Image = ((System.Drawing.Image)(resources.GetObject("btnLoadFile.Image")));
            this.btnLoadFile.Location = new System.Drawing.Point(20, 10);
            this.btnLoadFile.Name = "btnLoadFile";
            this.btnLoadFile.Size = new System.Drawing.Size(100, 50);
            this.btnLoadFile.TabIndex = 0;
            this.btnLoadFile.Text = "Load\r\nFile";
            this.btnLoadFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLoadFile.UseVisualStyleBackColor = true;
            this.btnLoadFile.Click += new System.EventHandler(this.btnLoadFile_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.BackColor = System.Drawing.Color.White;
            this.txtStatus.Location = new System.Drawing.Point(180, 430);
            this.txtStatus.Multiline = true;
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtStatus.Size = new System.Drawing.Size(601, 142);
            this.txtStatus.TabIndex = 18;
            // 
            // btnStart
            // 
            this.btnStart.Image = ((System.Drawing.Image)(resources.GetObject("btnStart.Image")));
            this.btnStart.Location = new System.Drawing.Point(20, 64);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(100, 50);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Start\r\nProgram";
            this.btnStart.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Visible = false;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(180, 590);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(600, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 19;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(177, 13);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(54, 13);
            this.lblFileName.TabIndex = 13;
            this.lblFileName.Text = "File Name";
            // 
            // txtFileName
            // 
            this.txtFileName.Location = new System.Drawing.Point(260, 10);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.ReadOnly = true;
            this.txtFileName.Size = new System.Drawing.Size(520, 20);
            this.txtFileName.TabIndex = 14;
            // 
            // lblHeaderText
            // 
            this.lblHeaderText.AutoSize = true;
            this.lblHeaderText.Location = new System.Drawing.Point(177, 50);
            this.lblHeaderText.Name = "lblHeaderText";
            this.lblHeaderText.Size = new System.Drawing.Size(66, 13);
            this.lblHeaderText.TabIndex = 15;
            this.lblHeaderText.Text = "Header Text";
            // 
            // txtHeaderText
            // 
            this.txtHeaderText.Location = new System.Drawing.Point(260, 47);
            this.txtHeaderText.Name = "txtHeaderText";
            this.txtHeaderText.ReadOnly = true;
            this.txtHeaderText.Size = new System.Drawing.Size(520, 20);
            this.txtHeaderText.TabIndex = 16;
            // 
            // btnAddChecksum
            // 
            this.btnAddChecksum.Location = new System.Drawing.Point(20, 430);
            this.btnAddChecksum.Name = "btnAddChecksum";
            this.btnAddChecksum.Size = new System.Drawing.Size(100, 50);
            this.btnAddChecksum.TabIndex = 12;
            this.btnAddChecksum.Text = "Insert Checksums\r\nand Save";
            this.btnAddChecksum.UseVisualStyleBackColor = true;
            this.btnAddChecksum.Visible = false;
            this.btnAddChecksum.Click += new System.EventHandler(this.btnAddChecksum_Click);
            // 
            // ucFactoryProgram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnAddChecksum);
            this.Controls.Add(this.lblHeaderText);
            this.Controls.Add(this.txtHeaderText);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.progressBar1);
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
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.btnStart);
            this.Name = "ucFactoryProgram";
            this.Size = new System.Drawing.Size(800, 640);
            this.Load += new System.EventHandler(this.ucFactoryProgram_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox txtData;
        internal System.Windows.Forms.TextBox textBox1;
        internal System.Windows.Forms.Label label1;
        internal System.Windows.Forms.TextBox txtBootLoaderChecksum;
        internal System.Windows.Forms.Label lblBootLoaderChecksum;
        internal System.Windows.Forms.TextBox txtApplicationChecksum;
        internal System.Windows.Forms.Label lblApplicationChecksum;
        internal System.Windows.Forms.TextBox txtBootLoaderVersion;
        internal System.Windows.Forms.TextBox txtApplicationVersion;
        internal System.Windows.Forms.Label lblBootLoaderVersion;
        internal System.Windows.Forms.Label lblApplicationVersion;
        internal System.Windows.Forms.Button btnLoadFile;
        internal System.Windows.Forms.TextBox txtStatus;
        internal System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar progressBar1;
        internal System.Windows.Forms.Label lblFileName;
        internal System.Windows.Forms.TextBox txtFileName;
        internal System.Windows.Forms.Label lblHeaderText;
        internal System.Windows.Forms.TextBox txtHeaderText;
        internal System.Windows.Forms.Button btnAddChecksum;
    }
}
