namespace NDIAudioEmbedder
{
    partial class StreamPanel
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.label12 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rdoVideoNone = new System.Windows.Forms.RadioButton();
            this.rdoVideoNDI = new System.Windows.Forms.RadioButton();
            this.cmbNDISource = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.chkAutoStart = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.numUpDownBufferSamples = new System.Windows.Forms.NumericUpDown();
            this.txtStreamName = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.pnlReaStream = new System.Windows.Forms.Panel();
            this.pnlWasapi = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.cmbWasaPINumChannels = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbWasapiDriver = new System.Windows.Forms.ComboBox();
            this.audioBars1 = new Controls.AudioBars();
            this.pnlAsio = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbAsioInput = new System.Windows.Forms.ComboBox();
            this.btnSettings = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbRecordNumChannels = new System.Windows.Forms.ComboBox();
            this.cmbFirstChannelToRecord = new System.Windows.Forms.ComboBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.txtNdiOutName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownBufferSamples)).BeginInit();
            this.pnlReaStream.SuspendLayout();
            this.pnlWasapi.SuspendLayout();
            this.pnlAsio.SuspendLayout();
            this.SuspendLayout();
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(412, 364);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(66, 13);
            this.label12.TabIndex = 44;
            this.label12.Text = "Powered by:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rdoVideoNone);
            this.panel1.Controls.Add(this.rdoVideoNDI);
            this.panel1.Location = new System.Drawing.Point(80, 115);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(296, 26);
            this.panel1.TabIndex = 42;
            // 
            // rdoVideoNone
            // 
            this.rdoVideoNone.AutoSize = true;
            this.rdoVideoNone.Checked = true;
            this.rdoVideoNone.Location = new System.Drawing.Point(0, 3);
            this.rdoVideoNone.Name = "rdoVideoNone";
            this.rdoVideoNone.Size = new System.Drawing.Size(109, 17);
            this.rdoVideoNone.TabIndex = 21;
            this.rdoVideoNone.TabStop = true;
            this.rdoVideoNone.Text = "None - Audio only";
            this.rdoVideoNone.UseVisualStyleBackColor = true;
            this.rdoVideoNone.CheckedChanged += new System.EventHandler(this.rdoVideoNone_CheckedChanged);
            // 
            // rdoVideoNDI
            // 
            this.rdoVideoNDI.AutoSize = true;
            this.rdoVideoNDI.Location = new System.Drawing.Point(115, 3);
            this.rdoVideoNDI.Name = "rdoVideoNDI";
            this.rdoVideoNDI.Size = new System.Drawing.Size(53, 17);
            this.rdoVideoNDI.TabIndex = 22;
            this.rdoVideoNDI.Text = "NDI™";
            this.rdoVideoNDI.UseVisualStyleBackColor = true;
            this.rdoVideoNDI.CheckedChanged += new System.EventHandler(this.rdoVideoNone_CheckedChanged);
            // 
            // cmbNDISource
            // 
            this.cmbNDISource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNDISource.Enabled = false;
            this.cmbNDISource.FormattingEnabled = true;
            this.cmbNDISource.Location = new System.Drawing.Point(6, 147);
            this.cmbNDISource.Name = "cmbNDISource";
            this.cmbNDISource.Size = new System.Drawing.Size(231, 21);
            this.cmbNDISource.TabIndex = 28;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 118);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(71, 13);
            this.label11.TabIndex = 41;
            this.label11.Text = "Video Source";
            // 
            // chkAutoStart
            // 
            this.chkAutoStart.AutoSize = true;
            this.chkAutoStart.Location = new System.Drawing.Point(6, 174);
            this.chkAutoStart.Name = "chkAutoStart";
            this.chkAutoStart.Size = new System.Drawing.Size(68, 17);
            this.chkAutoStart.TabIndex = 40;
            this.chkAutoStart.Text = "Autostart";
            this.chkAutoStart.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 39);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(82, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "Buffer (samples)";
            // 
            // numUpDownBufferSamples
            // 
            this.numUpDownBufferSamples.Location = new System.Drawing.Point(8, 55);
            this.numUpDownBufferSamples.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numUpDownBufferSamples.Name = "numUpDownBufferSamples";
            this.numUpDownBufferSamples.Size = new System.Drawing.Size(86, 20);
            this.numUpDownBufferSamples.TabIndex = 10;
            this.numUpDownBufferSamples.Value = new decimal(new int[] {
            300,
            0,
            0,
            0});
            // 
            // txtStreamName
            // 
            this.txtStreamName.Location = new System.Drawing.Point(6, 16);
            this.txtStreamName.Name = "txtStreamName";
            this.txtStreamName.Size = new System.Drawing.Size(179, 20);
            this.txtStreamName.TabIndex = 9;
            this.txtStreamName.Text = "default";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(3, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(91, 13);
            this.label10.TabIndex = 8;
            this.label10.Text = "ReaStream Name";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(484, 364);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(87, 13);
            this.linkLabel1.TabIndex = 43;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "NDI.newtek.com";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // pnlReaStream
            // 
            this.pnlReaStream.Controls.Add(this.label8);
            this.pnlReaStream.Controls.Add(this.numUpDownBufferSamples);
            this.pnlReaStream.Controls.Add(this.txtStreamName);
            this.pnlReaStream.Controls.Add(this.label10);
            this.pnlReaStream.Location = new System.Drawing.Point(243, 174);
            this.pnlReaStream.Name = "pnlReaStream";
            this.pnlReaStream.Size = new System.Drawing.Size(337, 85);
            this.pnlReaStream.TabIndex = 39;
            // 
            // pnlWasapi
            // 
            this.pnlWasapi.Controls.Add(this.label9);
            this.pnlWasapi.Controls.Add(this.cmbWasaPINumChannels);
            this.pnlWasapi.Controls.Add(this.label7);
            this.pnlWasapi.Controls.Add(this.cmbWasapiDriver);
            this.pnlWasapi.Location = new System.Drawing.Point(209, 269);
            this.pnlWasapi.Name = "pnlWasapi";
            this.pnlWasapi.Size = new System.Drawing.Size(337, 83);
            this.pnlWasapi.TabIndex = 38;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 43);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(138, 13);
            this.label9.TabIndex = 11;
            this.label9.Text = "Record number of channels";
            // 
            // cmbWasaPINumChannels
            // 
            this.cmbWasaPINumChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWasaPINumChannels.FormattingEnabled = true;
            this.cmbWasaPINumChannels.Location = new System.Drawing.Point(6, 56);
            this.cmbWasaPINumChannels.Name = "cmbWasaPINumChannels";
            this.cmbWasaPINumChannels.Size = new System.Drawing.Size(52, 21);
            this.cmbWasaPINumChannels.TabIndex = 12;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 13);
            this.label7.TabIndex = 8;
            this.label7.Text = "Audio Driver";
            // 
            // cmbWasapiDriver
            // 
            this.cmbWasapiDriver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWasapiDriver.FormattingEnabled = true;
            this.cmbWasapiDriver.Location = new System.Drawing.Point(6, 16);
            this.cmbWasapiDriver.Name = "cmbWasapiDriver";
            this.cmbWasapiDriver.Size = new System.Drawing.Size(231, 21);
            this.cmbWasapiDriver.TabIndex = 9;
            this.cmbWasapiDriver.SelectedIndexChanged += new System.EventHandler(this.cmbWasapiDriver_SelectedIndexChanged);
            // 
            // audioBars1
            // 
            this.audioBars1.BackColor = System.Drawing.SystemColors.Control;
            this.audioBars1.Levels = null;
            this.audioBars1.Location = new System.Drawing.Point(215, 172);
            this.audioBars1.Margin = new System.Windows.Forms.Padding(1);
            this.audioBars1.Name = "audioBars1";
            this.audioBars1.NumChannels = 0;
            this.audioBars1.Size = new System.Drawing.Size(152, 73);
            this.audioBars1.TabIndex = 32;
            // 
            // pnlAsio
            // 
            this.pnlAsio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAsio.Controls.Add(this.label1);
            this.pnlAsio.Controls.Add(this.cmbAsioInput);
            this.pnlAsio.Controls.Add(this.btnSettings);
            this.pnlAsio.Controls.Add(this.label4);
            this.pnlAsio.Controls.Add(this.label2);
            this.pnlAsio.Controls.Add(this.cmbRecordNumChannels);
            this.pnlAsio.Controls.Add(this.cmbFirstChannelToRecord);
            this.pnlAsio.Location = new System.Drawing.Point(0, 31);
            this.pnlAsio.Name = "pnlAsio";
            this.pnlAsio.Size = new System.Drawing.Size(569, 78);
            this.pnlAsio.TabIndex = 37;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "ASIO driver";
            // 
            // cmbAsioInput
            // 
            this.cmbAsioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAsioInput.FormattingEnabled = true;
            this.cmbAsioInput.Location = new System.Drawing.Point(6, 16);
            this.cmbAsioInput.Name = "cmbAsioInput";
            this.cmbAsioInput.Size = new System.Drawing.Size(231, 21);
            this.cmbAsioInput.TabIndex = 1;
            this.cmbAsioInput.SelectedIndexChanged += new System.EventHandler(this.cmbAsioInput_SelectedIndexChanged);
            // 
            // btnSettings
            // 
            this.btnSettings.Location = new System.Drawing.Point(243, 16);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(75, 23);
            this.btnSettings.TabIndex = 7;
            this.btnSettings.Text = "Settings";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 40);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(113, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "First Channel to record";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(122, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(138, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Record number of channels";
            // 
            // cmbRecordNumChannels
            // 
            this.cmbRecordNumChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRecordNumChannels.FormattingEnabled = true;
            this.cmbRecordNumChannels.Location = new System.Drawing.Point(125, 53);
            this.cmbRecordNumChannels.Name = "cmbRecordNumChannels";
            this.cmbRecordNumChannels.Size = new System.Drawing.Size(52, 21);
            this.cmbRecordNumChannels.TabIndex = 4;
            // 
            // cmbFirstChannelToRecord
            // 
            this.cmbFirstChannelToRecord.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFirstChannelToRecord.FormattingEnabled = true;
            this.cmbFirstChannelToRecord.Location = new System.Drawing.Point(6, 53);
            this.cmbFirstChannelToRecord.Name = "cmbFirstChannelToRecord";
            this.cmbFirstChannelToRecord.Size = new System.Drawing.Size(52, 21);
            this.cmbFirstChannelToRecord.TabIndex = 6;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(216, 8);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(122, 17);
            this.radioButton3.TabIndex = 36;
            this.radioButton3.Text = "Reaper (ReaStream)";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // txtNdiOutName
            // 
            this.txtNdiOutName.Location = new System.Drawing.Point(6, 210);
            this.txtNdiOutName.Name = "txtNdiOutName";
            this.txtNdiOutName.Size = new System.Drawing.Size(194, 20);
            this.txtNdiOutName.TabIndex = 30;
            this.txtNdiOutName.Text = "NDI Embedder";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 194);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 13);
            this.label5.TabIndex = 29;
            this.label5.Text = "NDI™ Output Name";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 125);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 13);
            this.label3.TabIndex = 27;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(80, 8);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(50, 17);
            this.radioButton1.TabIndex = 33;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "ASIO";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(133, 8);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(84, 17);
            this.radioButton2.TabIndex = 35;
            this.radioButton2.Text = "DirectSound";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 10);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(71, 13);
            this.label6.TabIndex = 34;
            this.label6.Text = "Audio Source";
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(6, 236);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 31;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // StreamPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label12);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cmbNDISource);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.chkAutoStart);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.pnlReaStream);
            this.Controls.Add(this.pnlWasapi);
            this.Controls.Add(this.audioBars1);
            this.Controls.Add(this.pnlAsio);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.txtNdiOutName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btnStart);
            this.Name = "StreamPanel";
            this.Size = new System.Drawing.Size(572, 386);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownBufferSamples)).EndInit();
            this.pnlReaStream.ResumeLayout(false);
            this.pnlReaStream.PerformLayout();
            this.pnlWasapi.ResumeLayout(false);
            this.pnlWasapi.PerformLayout();
            this.pnlAsio.ResumeLayout(false);
            this.pnlAsio.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton rdoVideoNone;
        private System.Windows.Forms.RadioButton rdoVideoNDI;
        private System.Windows.Forms.ComboBox cmbNDISource;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox chkAutoStart;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown numUpDownBufferSamples;
        private System.Windows.Forms.TextBox txtStreamName;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Panel pnlReaStream;
        private System.Windows.Forms.Panel pnlWasapi;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cmbWasaPINumChannels;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cmbWasapiDriver;
        private Controls.AudioBars audioBars1;
        private System.Windows.Forms.Panel pnlAsio;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbAsioInput;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbRecordNumChannels;
        private System.Windows.Forms.ComboBox cmbFirstChannelToRecord;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.TextBox txtNdiOutName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnStart;
    }
}
