namespace FtpServerUI
{
	partial class FtpServerMainForm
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
			this.usersLabel = new System.Windows.Forms.Label();
			this.usersListBox = new System.Windows.Forms.ListBox();
			this.addButton = new System.Windows.Forms.Button();
			this.editButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.optionsButton = new System.Windows.Forms.Button();
			this.importButton = new System.Windows.Forms.Button();
			this.logLabel = new System.Windows.Forms.Label();
			this.logTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// usersLabel
			// 
			this.usersLabel.AutoSize = true;
			this.usersLabel.Location = new System.Drawing.Point(12, 9);
			this.usersLabel.Name = "usersLabel";
			this.usersLabel.Text = "Users:";
			// 
			// usersListBox
			// 
			this.usersListBox.Location = new System.Drawing.Point(12, 25);
			this.usersListBox.Name = "usersListBox";
			this.usersListBox.Size = new System.Drawing.Size(400, 160);
			this.usersListBox.TabIndex = 0;
			this.usersListBox.DoubleClick += new System.EventHandler(this.editButton_Click);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(424, 25);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(90, 23);
			this.addButton.TabIndex = 1;
			this.addButton.Text = "Add User...";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// editButton
			// 
			this.editButton.Location = new System.Drawing.Point(424, 54);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(90, 23);
			this.editButton.TabIndex = 2;
			this.editButton.Text = "Edit User...";
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Location = new System.Drawing.Point(424, 83);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(90, 23);
			this.deleteButton.TabIndex = 3;
			this.deleteButton.Text = "Delete User";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// optionsButton
			// 
			this.optionsButton.Location = new System.Drawing.Point(424, 133);
			this.optionsButton.Name = "optionsButton";
			this.optionsButton.Size = new System.Drawing.Size(90, 23);
			this.optionsButton.TabIndex = 4;
			this.optionsButton.Text = "Options...";
			this.optionsButton.Click += new System.EventHandler(this.optionsButton_Click);
			// 
			// importButton
			// 
			this.importButton.Location = new System.Drawing.Point(424, 162);
			this.importButton.Name = "importButton";
			this.importButton.Size = new System.Drawing.Size(90, 23);
			this.importButton.TabIndex = 5;
			this.importButton.Text = "Import...";
			this.importButton.Click += new System.EventHandler(this.importButton_Click);
			// 
			// logLabel
			// 
			this.logLabel.AutoSize = true;
			this.logLabel.Location = new System.Drawing.Point(12, 195);
			this.logLabel.Name = "logLabel";
			this.logLabel.Text = "Log:";
			// 
			// logTextBox
			// 
			this.logTextBox.Location = new System.Drawing.Point(12, 211);
			this.logTextBox.Multiline = true;
			this.logTextBox.Name = "logTextBox";
			this.logTextBox.ReadOnly = true;
			this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.logTextBox.Size = new System.Drawing.Size(502, 200);
			this.logTextBox.TabIndex = 6;
			// 
			// FtpServerMainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(526, 423);
			this.Controls.Add(this.usersLabel);
			this.Controls.Add(this.usersListBox);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.optionsButton);
			this.Controls.Add(this.importButton);
			this.Controls.Add(this.logLabel);
			this.Controls.Add(this.logTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "FtpServerMainForm";
			this.Text = "FTP Server Manager";
			this.Load += new System.EventHandler(this.FtpServerMainForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FtpServerMainForm_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label usersLabel;
		private System.Windows.Forms.ListBox usersListBox;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button optionsButton;
		private System.Windows.Forms.Button importButton;
		private System.Windows.Forms.Label logLabel;
		private System.Windows.Forms.TextBox logTextBox;
	}
}
