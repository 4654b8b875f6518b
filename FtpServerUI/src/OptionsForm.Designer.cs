namespace FtpServerUI
{
	partial class OptionsForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.generalGroupBox = new System.Windows.Forms.GroupBox();
			this.bufSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.serverOptionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.bufSizeLabel = new System.Windows.Forms.Label();
			this.greetingTextBox = new System.Windows.Forms.TextBox();
			this.greetingLabel = new System.Windows.Forms.Label();
			this.ftpConnectionTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.ftpConnectionTimeoutLabel = new System.Windows.Forms.Label();
			this.hidePasswordsCheckBox = new System.Windows.Forms.CheckBox();
			this.ipHomesComboBox = new System.Windows.Forms.ComboBox();
			this.ipHomeLabel = new System.Windows.Forms.Label();
			this.logToScreenCheckBox = new System.Windows.Forms.CheckBox();
			this.logFtpCommandsCheckBox = new System.Windows.Forms.CheckBox();
			this.portNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.portLabel = new System.Windows.Forms.Label();
			this.systemTypeDropDownList = new System.Windows.Forms.ComboBox();
			this.systemTypeLabel = new System.Windows.Forms.Label();
			this.portRangesGroupBox = new System.Windows.Forms.GroupBox();
			this.routerAddressTextBox = new System.Windows.Forms.TextBox();
			this.routerAddressLabel = new System.Windows.Forms.Label();
			this.highPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.lowPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.highLabel = new System.Windows.Forms.Label();
			this.lowLabel = new System.Windows.Forms.Label();
			this.usePortRangesCheckBox = new System.Windows.Forms.CheckBox();
			this.restartNoteLabel = new System.Windows.Forms.Label();
			this.allowTlsCheckBox = new System.Windows.Forms.CheckBox();
			this.noCertLabel = new System.Windows.Forms.Label();
			this.generalGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bufSizeNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.serverOptionsBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ftpConnectionTimeoutNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.portNumericUpDown)).BeginInit();
			this.portRangesGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.highPortNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lowPortNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(150, 484);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(233, 484);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// helpButton
			// 
			this.helpButton.Location = new System.Drawing.Point(314, 484);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(75, 23);
			this.helpButton.TabIndex = 5;
			this.helpButton.Text = "Help";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// generalGroupBox
			// 
			this.generalGroupBox.Controls.Add(this.noCertLabel);
			this.generalGroupBox.Controls.Add(this.allowTlsCheckBox);
			this.generalGroupBox.Controls.Add(this.bufSizeNumericUpDown);
			this.generalGroupBox.Controls.Add(this.bufSizeLabel);
			this.generalGroupBox.Controls.Add(this.greetingTextBox);
			this.generalGroupBox.Controls.Add(this.greetingLabel);
			this.generalGroupBox.Controls.Add(this.ftpConnectionTimeoutNumericUpDown);
			this.generalGroupBox.Controls.Add(this.ftpConnectionTimeoutLabel);
			this.generalGroupBox.Controls.Add(this.hidePasswordsCheckBox);
			this.generalGroupBox.Controls.Add(this.ipHomesComboBox);
			this.generalGroupBox.Controls.Add(this.ipHomeLabel);
			this.generalGroupBox.Controls.Add(this.logToScreenCheckBox);
			this.generalGroupBox.Controls.Add(this.logFtpCommandsCheckBox);
			this.generalGroupBox.Controls.Add(this.portNumericUpDown);
			this.generalGroupBox.Controls.Add(this.portLabel);
			this.generalGroupBox.Controls.Add(this.systemTypeDropDownList);
			this.generalGroupBox.Controls.Add(this.systemTypeLabel);
			this.generalGroupBox.Location = new System.Drawing.Point(12, 12);
			this.generalGroupBox.Name = "generalGroupBox";
			this.generalGroupBox.Size = new System.Drawing.Size(377, 327);
			this.generalGroupBox.TabIndex = 0;
			this.generalGroupBox.TabStop = false;
			this.generalGroupBox.Text = "General";
			// 
			// bufSizeNumericUpDown
			// 
			this.bufSizeNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.serverOptionsBindingSource, "BufSize", true));
			this.bufSizeNumericUpDown.Location = new System.Drawing.Point(183, 210);
			this.bufSizeNumericUpDown.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.bufSizeNumericUpDown.Name = "bufSizeNumericUpDown";
			this.bufSizeNumericUpDown.Size = new System.Drawing.Size(75, 20);
			this.bufSizeNumericUpDown.TabIndex = 13;
			this.bufSizeNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.bufSizeNumericUpDown.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// serverOptionsBindingSource
			// 
			this.serverOptionsBindingSource.DataSource = typeof(GalraNex.FtpServer.Data.IServerOptions);
			// 
			// bufSizeLabel
			// 
			this.bufSizeLabel.AutoSize = true;
			this.bufSizeLabel.Location = new System.Drawing.Point(6, 212);
			this.bufSizeLabel.Name = "bufSizeLabel";
			this.bufSizeLabel.Size = new System.Drawing.Size(126, 13);
			this.bufSizeLabel.TabIndex = 12;
			this.bufSizeLabel.Text = "Transfer Buffer Size (KB):";
			// 
			// greetingTextBox
			// 
			this.greetingTextBox.AcceptsReturn = true;
			this.greetingTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.serverOptionsBindingSource, "Greeting", true));
			this.greetingTextBox.Location = new System.Drawing.Point(86, 236);
			this.greetingTextBox.MaxLength = 512;
			this.greetingTextBox.Multiline = true;
			this.greetingTextBox.Name = "greetingTextBox";
			this.greetingTextBox.Size = new System.Drawing.Size(254, 75);
			this.greetingTextBox.TabIndex = 15;
			this.greetingTextBox.WordWrap = false;
			// 
			// greetingLabel
			// 
			this.greetingLabel.AutoSize = true;
			this.greetingLabel.Location = new System.Drawing.Point(6, 239);
			this.greetingLabel.Name = "greetingLabel";
			this.greetingLabel.Size = new System.Drawing.Size(50, 13);
			this.greetingLabel.TabIndex = 14;
			this.greetingLabel.Text = "Greeting:";
			// 
			// ftpConnectionTimeoutNumericUpDown
			// 
			this.ftpConnectionTimeoutNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.serverOptionsBindingSource, "FtpTimeout", true));
			this.ftpConnectionTimeoutNumericUpDown.Location = new System.Drawing.Point(183, 184);
			this.ftpConnectionTimeoutNumericUpDown.Maximum = new decimal(new int[] {
			32767,
			0,
			0,
			0});
			this.ftpConnectionTimeoutNumericUpDown.Name = "ftpConnectionTimeoutNumericUpDown";
			this.ftpConnectionTimeoutNumericUpDown.Size = new System.Drawing.Size(75, 20);
			this.ftpConnectionTimeoutNumericUpDown.TabIndex = 11;
			this.ftpConnectionTimeoutNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// ftpConnectionTimeoutLabel
			// 
			this.ftpConnectionTimeoutLabel.AutoSize = true;
			this.ftpConnectionTimeoutLabel.Location = new System.Drawing.Point(6, 186);
			this.ftpConnectionTimeoutLabel.Name = "ftpConnectionTimeoutLabel";
			this.ftpConnectionTimeoutLabel.Size = new System.Drawing.Size(153, 13);
			this.ftpConnectionTimeoutLabel.TabIndex = 10;
			this.ftpConnectionTimeoutLabel.Text = "FTP Connection Timeout (min):";
			// 
			// hidePasswordsCheckBox
			// 
			this.hidePasswordsCheckBox.AutoSize = true;
			this.hidePasswordsCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.serverOptionsBindingSource, "HidePasswords", true));
			this.hidePasswordsCheckBox.Location = new System.Drawing.Point(10, 139);
			this.hidePasswordsCheckBox.Name = "hidePasswordsCheckBox";
			this.hidePasswordsCheckBox.Size = new System.Drawing.Size(139, 17);
			this.hidePasswordsCheckBox.TabIndex = 7;
			this.hidePasswordsCheckBox.Text = "Hide Passwords in Logs";
			this.hidePasswordsCheckBox.UseVisualStyleBackColor = true;
			// 
			// ipHomesComboBox
			// 
			this.ipHomesComboBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.serverOptionsBindingSource, "IPHome", true));
			this.ipHomesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ipHomesComboBox.FormattingEnabled = true;
			this.ipHomesComboBox.Location = new System.Drawing.Point(183, 157);
			this.ipHomesComboBox.Name = "ipHomesComboBox";
			this.ipHomesComboBox.Size = new System.Drawing.Size(158, 21);
			this.ipHomesComboBox.TabIndex = 9;
			// 
			// ipHomeLabel
			// 
			this.ipHomeLabel.AutoSize = true;
			this.ipHomeLabel.Location = new System.Drawing.Point(6, 160);
			this.ipHomeLabel.Name = "ipHomeLabel";
			this.ipHomeLabel.Size = new System.Drawing.Size(175, 13);
			this.ipHomeLabel.TabIndex = 8;
			this.ipHomeLabel.Text = "Listen on Following IP Address(es)*:";
			// 
			// logToScreenCheckBox
			// 
			this.logToScreenCheckBox.AutoSize = true;
			this.logToScreenCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.serverOptionsBindingSource, "LogToScreen", true));
			this.logToScreenCheckBox.Location = new System.Drawing.Point(9, 116);
			this.logToScreenCheckBox.Name = "logToScreenCheckBox";
			this.logToScreenCheckBox.Size = new System.Drawing.Size(93, 17);
			this.logToScreenCheckBox.TabIndex = 6;
			this.logToScreenCheckBox.Text = "Log to Screen";
			this.logToScreenCheckBox.UseVisualStyleBackColor = true;
			// 
			// logFtpCommandsCheckBox
			// 
			this.logFtpCommandsCheckBox.AutoSize = true;
			this.logFtpCommandsCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.serverOptionsBindingSource, "LogFtpCommands", true));
			this.logFtpCommandsCheckBox.Location = new System.Drawing.Point(9, 93);
			this.logFtpCommandsCheckBox.Name = "logFtpCommandsCheckBox";
			this.logFtpCommandsCheckBox.Size = new System.Drawing.Size(122, 17);
			this.logFtpCommandsCheckBox.TabIndex = 5;
			this.logFtpCommandsCheckBox.Text = "Log FTP Commands";
			this.logFtpCommandsCheckBox.UseVisualStyleBackColor = true;
			// 
			// portNumericUpDown
			// 
			this.portNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.serverOptionsBindingSource, "Port", true));
			this.portNumericUpDown.Location = new System.Drawing.Point(183, 40);
			this.portNumericUpDown.Maximum = new decimal(new int[] {
			65534,
			0,
			0,
			0});
			this.portNumericUpDown.Name = "portNumericUpDown";
			this.portNumericUpDown.Size = new System.Drawing.Size(75, 20);
			this.portNumericUpDown.TabIndex = 3;
			this.portNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// portLabel
			// 
			this.portLabel.AutoSize = true;
			this.portLabel.Location = new System.Drawing.Point(6, 42);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new System.Drawing.Size(33, 13);
			this.portLabel.TabIndex = 2;
			this.portLabel.Text = "Port*:";
			// 
			// systemTypeDropDownList
			// 
			this.systemTypeDropDownList.DataBindings.Add(new System.Windows.Forms.Binding("SelectedIndex", this.serverOptionsBindingSource, "SystemType", true));
			this.systemTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.systemTypeDropDownList.FormattingEnabled = true;
			this.systemTypeDropDownList.Items.AddRange(new object[] {
			"Unix",
			"DOS"});
			this.systemTypeDropDownList.Location = new System.Drawing.Point(183, 13);
			this.systemTypeDropDownList.Name = "systemTypeDropDownList";
			this.systemTypeDropDownList.Size = new System.Drawing.Size(75, 21);
			this.systemTypeDropDownList.TabIndex = 1;
			// 
			// systemTypeLabel
			// 
			this.systemTypeLabel.AutoSize = true;
			this.systemTypeLabel.Location = new System.Drawing.Point(6, 16);
			this.systemTypeLabel.Name = "systemTypeLabel";
			this.systemTypeLabel.Size = new System.Drawing.Size(71, 13);
			this.systemTypeLabel.TabIndex = 0;
			this.systemTypeLabel.Text = "System Type:";
			// 
			// portRangesGroupBox
			// 
			this.portRangesGroupBox.Controls.Add(this.routerAddressTextBox);
			this.portRangesGroupBox.Controls.Add(this.routerAddressLabel);
			this.portRangesGroupBox.Controls.Add(this.highPortNumericUpDown);
			this.portRangesGroupBox.Controls.Add(this.lowPortNumericUpDown);
			this.portRangesGroupBox.Controls.Add(this.highLabel);
			this.portRangesGroupBox.Controls.Add(this.lowLabel);
			this.portRangesGroupBox.Controls.Add(this.usePortRangesCheckBox);
			this.portRangesGroupBox.Location = new System.Drawing.Point(12, 345);
			this.portRangesGroupBox.Name = "portRangesGroupBox";
			this.portRangesGroupBox.Size = new System.Drawing.Size(376, 116);
			this.portRangesGroupBox.TabIndex = 1;
			this.portRangesGroupBox.TabStop = false;
			this.portRangesGroupBox.Text = "Port Ranges";
			// 
			// routerAddressTextBox
			// 
			this.routerAddressTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.serverOptionsBindingSource, "RouterAddress", true));
			this.routerAddressTextBox.Location = new System.Drawing.Point(182, 90);
			this.routerAddressTextBox.Name = "routerAddressTextBox";
			this.routerAddressTextBox.Size = new System.Drawing.Size(158, 20);
			this.routerAddressTextBox.TabIndex = 6;
			// 
			// routerAddressLabel
			// 
			this.routerAddressLabel.AutoSize = true;
			this.routerAddressLabel.Location = new System.Drawing.Point(6, 93);
			this.routerAddressLabel.Name = "routerAddressLabel";
			this.routerAddressLabel.Size = new System.Drawing.Size(83, 13);
			this.routerAddressLabel.TabIndex = 5;
			this.routerAddressLabel.Text = "Router Address:";
			// 
			// highPortNumericUpDown
			// 
			this.highPortNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.serverOptionsBindingSource, "HighPort", true));
			this.highPortNumericUpDown.Location = new System.Drawing.Point(182, 64);
			this.highPortNumericUpDown.Maximum = new decimal(new int[] {
			65534,
			0,
			0,
			0});
			this.highPortNumericUpDown.Name = "highPortNumericUpDown";
			this.highPortNumericUpDown.Size = new System.Drawing.Size(75, 20);
			this.highPortNumericUpDown.TabIndex = 4;
			this.highPortNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// lowPortNumericUpDown
			// 
			this.lowPortNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.serverOptionsBindingSource, "LowPort", true));
			this.lowPortNumericUpDown.Location = new System.Drawing.Point(182, 38);
			this.lowPortNumericUpDown.Maximum = new decimal(new int[] {
			65534,
			0,
			0,
			0});
			this.lowPortNumericUpDown.Name = "lowPortNumericUpDown";
			this.lowPortNumericUpDown.Size = new System.Drawing.Size(75, 20);
			this.lowPortNumericUpDown.TabIndex = 2;
			this.lowPortNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// highLabel
			// 
			this.highLabel.AutoSize = true;
			this.highLabel.Location = new System.Drawing.Point(6, 66);
			this.highLabel.Name = "highLabel";
			this.highLabel.Size = new System.Drawing.Size(32, 13);
			this.highLabel.TabIndex = 3;
			this.highLabel.Text = "High:";
			// 
			// lowLabel
			// 
			this.lowLabel.AutoSize = true;
			this.lowLabel.Location = new System.Drawing.Point(6, 40);
			this.lowLabel.Name = "lowLabel";
			this.lowLabel.Size = new System.Drawing.Size(30, 13);
			this.lowLabel.TabIndex = 1;
			this.lowLabel.Text = "Low:";
			// 
			// usePortRangesCheckBox
			// 
			this.usePortRangesCheckBox.AutoSize = true;
			this.usePortRangesCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.serverOptionsBindingSource, "UsePortRanges", true));
			this.usePortRangesCheckBox.Location = new System.Drawing.Point(8, 20);
			this.usePortRangesCheckBox.Name = "usePortRangesCheckBox";
			this.usePortRangesCheckBox.Size = new System.Drawing.Size(107, 17);
			this.usePortRangesCheckBox.TabIndex = 0;
			this.usePortRangesCheckBox.Text = "Use Port Ranges";
			this.usePortRangesCheckBox.UseVisualStyleBackColor = true;
			this.usePortRangesCheckBox.CheckedChanged += new System.EventHandler(this.usePortRangesCheckBox_CheckedChanged);
			// 
			// restartNoteLabel
			// 
			this.restartNoteLabel.AutoSize = true;
			this.restartNoteLabel.Location = new System.Drawing.Point(12, 489);
			this.restartNoteLabel.Name = "restartNoteLabel";
			this.restartNoteLabel.Size = new System.Drawing.Size(89, 13);
			this.restartNoteLabel.TabIndex = 2;
			this.restartNoteLabel.Text = "* - requires restart";
			// 
			// allowTlsCheckBox
			// 
			this.allowTlsCheckBox.AutoSize = true;
			this.allowTlsCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.serverOptionsBindingSource, "AllowTls", true));
			this.allowTlsCheckBox.Location = new System.Drawing.Point(10, 70);
			this.allowTlsCheckBox.Name = "allowTlsCheckBox";
			this.allowTlsCheckBox.Size = new System.Drawing.Size(71, 17);
			this.allowTlsCheckBox.TabIndex = 4;
			this.allowTlsCheckBox.Text = "AllowTLS";
			this.allowTlsCheckBox.UseVisualStyleBackColor = true;
			// 
			// noCertLabel
			// 
			this.noCertLabel.AutoSize = true;
			this.noCertLabel.ForeColor = System.Drawing.Color.Red;
			this.noCertLabel.Location = new System.Drawing.Point(83, 72);
			this.noCertLabel.Name = "noCertLabel";
			this.noCertLabel.Size = new System.Drawing.Size(249, 13);
			this.noCertLabel.TabIndex = 16;
			this.noCertLabel.Text = "Disabled, because server certificate is not specified";
			this.noCertLabel.Visible = false;
			// 
			// OptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(401, 515);
			this.Controls.Add(this.restartNoteLabel);
			this.Controls.Add(this.portRangesGroupBox);
			this.Controls.Add(this.generalGroupBox);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "OptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Load += new System.EventHandler(this.OptionsForm_Load);
			this.generalGroupBox.ResumeLayout(false);
			this.generalGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bufSizeNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.serverOptionsBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ftpConnectionTimeoutNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.portNumericUpDown)).EndInit();
			this.portRangesGroupBox.ResumeLayout(false);
			this.portRangesGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.highPortNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lowPortNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.BindingSource serverOptionsBindingSource;
		private System.Windows.Forms.GroupBox generalGroupBox;
		private System.Windows.Forms.ComboBox ipHomesComboBox;
		private System.Windows.Forms.Label ipHomeLabel;
		private System.Windows.Forms.CheckBox logToScreenCheckBox;
		private System.Windows.Forms.CheckBox logFtpCommandsCheckBox;
		private System.Windows.Forms.NumericUpDown portNumericUpDown;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.ComboBox systemTypeDropDownList;
		private System.Windows.Forms.Label systemTypeLabel;
		private System.Windows.Forms.GroupBox portRangesGroupBox;
		private System.Windows.Forms.NumericUpDown highPortNumericUpDown;
		private System.Windows.Forms.NumericUpDown lowPortNumericUpDown;
		private System.Windows.Forms.Label highLabel;
		private System.Windows.Forms.Label lowLabel;
		private System.Windows.Forms.CheckBox usePortRangesCheckBox;
		private System.Windows.Forms.TextBox routerAddressTextBox;
		private System.Windows.Forms.Label routerAddressLabel;
		private System.Windows.Forms.Label restartNoteLabel;
		private System.Windows.Forms.NumericUpDown ftpConnectionTimeoutNumericUpDown;
		private System.Windows.Forms.Label ftpConnectionTimeoutLabel;
		private System.Windows.Forms.CheckBox hidePasswordsCheckBox;
		private System.Windows.Forms.TextBox greetingTextBox;
		private System.Windows.Forms.Label greetingLabel;
		private System.Windows.Forms.NumericUpDown bufSizeNumericUpDown;
		private System.Windows.Forms.Label bufSizeLabel;
		private System.Windows.Forms.CheckBox allowTlsCheckBox;
		private System.Windows.Forms.Label noCertLabel;
	}
}
