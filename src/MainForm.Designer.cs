namespace Norvetor.PBox
{
    partial class MainForm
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
            this.labelPort = new System.Windows.Forms.Label();
            this.comboBoxPorts = new System.Windows.Forms.ComboBox();
            this.labelConnected = new System.Windows.Forms.Label();
            this.labelDeviceType = new System.Windows.Forms.Label();
            this.labelFirmware = new System.Windows.Forms.Label();
            this.listBoxLog = new System.Windows.Forms.ListBox();
            this.checkBoxAutoSaveLog = new System.Windows.Forms.CheckBox();
            this.buttonCopyLog = new System.Windows.Forms.Button();
            this.buttonSaveLog = new System.Windows.Forms.Button();
            this.firmwareUpdateCheckTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(12, 15);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(29, 13);
            this.labelPort.TabIndex = 0;
            this.labelPort.Text = "Port:";
            // 
            // comboBoxPorts
            // 
            this.comboBoxPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPorts.FormattingEnabled = true;
            this.comboBoxPorts.Location = new System.Drawing.Point(60, 12);
            this.comboBoxPorts.Name = "comboBoxPorts";
            this.comboBoxPorts.Size = new System.Drawing.Size(180, 21);
            this.comboBoxPorts.TabIndex = 1;
            this.comboBoxPorts.SelectedIndexChanged += new System.EventHandler(this.comboBoxPorts_SelectedIndexChanged);
            // 
            // labelConnected
            // 
            this.labelConnected.AutoSize = true;
            this.labelConnected.Location = new System.Drawing.Point(12, 45);
            this.labelConnected.Name = "labelConnected";
            this.labelConnected.Size = new System.Drawing.Size(79, 13);
            this.labelConnected.TabIndex = 2;
            this.labelConnected.Text = "Not connected";
            // 
            // labelDeviceType
            // 
            this.labelDeviceType.AutoSize = true;
            this.labelDeviceType.Location = new System.Drawing.Point(160, 45);
            this.labelDeviceType.Name = "labelDeviceType";
            this.labelDeviceType.Size = new System.Drawing.Size(75, 13);
            this.labelDeviceType.TabIndex = 3;
            this.labelDeviceType.Text = "Device: None";
            // 
            // labelFirmware
            // 
            this.labelFirmware.AutoSize = true;
            this.labelFirmware.Location = new System.Drawing.Point(300, 45);
            this.labelFirmware.Name = "labelFirmware";
            this.labelFirmware.Size = new System.Drawing.Size(55, 13);
            this.labelFirmware.TabIndex = 4;
            this.labelFirmware.Text = "Firmware:";
            // 
            // listBoxLog
            // 
            this.listBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxLog.FormattingEnabled = true;
            this.listBoxLog.HorizontalScrollbar = true;
            this.listBoxLog.Location = new System.Drawing.Point(12, 70);
            this.listBoxLog.Name = "listBoxLog";
            this.listBoxLog.Size = new System.Drawing.Size(460, 238);
            this.listBoxLog.TabIndex = 5;
            // 
            // checkBoxAutoSaveLog
            // 
            this.checkBoxAutoSaveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxAutoSaveLog.AutoSize = true;
            this.checkBoxAutoSaveLog.Location = new System.Drawing.Point(12, 321);
            this.checkBoxAutoSaveLog.Name = "checkBoxAutoSaveLog";
            this.checkBoxAutoSaveLog.Size = new System.Drawing.Size(91, 17);
            this.checkBoxAutoSaveLog.TabIndex = 6;
            this.checkBoxAutoSaveLog.Text = "Auto-save log";
            this.checkBoxAutoSaveLog.UseVisualStyleBackColor = true;
            // 
            // buttonCopyLog
            // 
            this.buttonCopyLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCopyLog.Location = new System.Drawing.Point(316, 317);
            this.buttonCopyLog.Name = "buttonCopyLog";
            this.buttonCopyLog.Size = new System.Drawing.Size(75, 23);
            this.buttonCopyLog.TabIndex = 7;
            this.buttonCopyLog.Text = "Copy log";
            this.buttonCopyLog.UseVisualStyleBackColor = true;
            this.buttonCopyLog.Click += new System.EventHandler(this.buttonCopyLog_Click);
            // 
            // buttonSaveLog
            // 
            this.buttonSaveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSaveLog.Location = new System.Drawing.Point(397, 317);
            this.buttonSaveLog.Name = "buttonSaveLog";
            this.buttonSaveLog.Size = new System.Drawing.Size(75, 23);
            this.buttonSaveLog.TabIndex = 8;
            this.buttonSaveLog.Text = "Save log";
            this.buttonSaveLog.UseVisualStyleBackColor = true;
            this.buttonSaveLog.Click += new System.EventHandler(this.buttonSaveLog_Click);
            // 
            // firmwareUpdateCheckTimer
            // 
            this.firmwareUpdateCheckTimer.Interval = 5000;
            this.firmwareUpdateCheckTimer.Tick += new System.EventHandler(this.firmwareUpdateCheckTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 352);
            this.Controls.Add(this.buttonSaveLog);
            this.Controls.Add(this.buttonCopyLog);
            this.Controls.Add(this.checkBoxAutoSaveLog);
            this.Controls.Add(this.listBoxLog);
            this.Controls.Add(this.labelFirmware);
            this.Controls.Add(this.labelDeviceType);
            this.Controls.Add(this.labelConnected);
            this.Controls.Add(this.comboBoxPorts);
            this.Controls.Add(this.labelPort);
            this.Name = "MainForm";
            this.Text = "PBox";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.ComboBox comboBoxPorts;
        private System.Windows.Forms.Label labelConnected;
        private System.Windows.Forms.Label labelDeviceType;
        private System.Windows.Forms.Label labelFirmware;
        private System.Windows.Forms.ListBox listBoxLog;
        private System.Windows.Forms.CheckBox checkBoxAutoSaveLog;
        private System.Windows.Forms.Button buttonCopyLog;
        private System.Windows.Forms.Button buttonSaveLog;
        private System.Windows.Forms.Timer firmwareUpdateCheckTimer;
    }
}
