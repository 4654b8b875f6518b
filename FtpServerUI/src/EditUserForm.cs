/*
 * Modal dialog that adds or edits one user account through the IUsers and IGroups stores passed to
 * the constructor. On load, an empty name gives a fresh UserRecord and any other name fetches the
 * stored record and locks the name box. Most controls are bound to that record through
 * userRecordBindingSource, so edits flow into the same object that OK later hands to
 * UpdateUserRecord or InsertUserRecord. OK pushes pending edits, validates, saves, and sets
 * DialogResult.OK only if nothing threw. Choosing a group copies its rights into the check boxes
 * and locks them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalraNex.FtpServer.Data;

namespace FtpServerUI
{
	/// <summary>
	/// Summary description for EditUserForm.
	/// </summary>
	public class EditUserForm : System.Windows.Forms.Form
	{
		#region System Generated Code

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.GroupBox commandsGroupBox;
		private System.Windows.Forms.CheckBox canSiteDosCheckBox;
		private System.Windows.Forms.CheckBox canSiteCopyCheckBox;
		private System.Windows.Forms.CheckBox canSiteZipCheckBox;
		private System.Windows.Forms.GroupBox rightsGroupBox;
		private System.Windows.Forms.CheckBox canReadCheckBox;
		private System.Windows.Forms.CheckBox canDeleteCheckBox;
		private System.Windows.Forms.CheckBox canWriteCheckBox;
		private System.Windows.Forms.CheckBox canListCheckBox;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.NumericUpDown quotaNumericUpDown;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.TextBox confirmPasswordTextBox;
		private System.Windows.Forms.Label confirmPasswordLabel;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.ComboBox groupComboBox;
		private System.Windows.Forms.TextBox homeDirectoryTextBox;
		private System.Windows.Forms.Label groupLabel;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.CheckBox disabledCheckBox;
		private BindingSource userRecordBindingSource;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Only stores the arguments; the record is loaded in EditUserForm_Load. Pass "" to add a
		/// user, because the load compares against "" and sends any other value, null included, to
		/// GetUserRecord.
		/// </summary>
		public EditUserForm(string userName, IUsers users, IGroups groups)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.userName = userName;
			this.users = users;
			this.groups = groups;
		}
		#endregion

		#region OnBtnBrowseClick
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Opens the picker at the current home directory, so editing starts from the stored
			// path.
			folderBrowserDialog.SelectedPath = homeDirectoryTextBox.Text;

			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				homeDirectoryTextBox.Text = folderBrowserDialog.SelectedPath;
				// Also written to the record directly, so the path is stored even if the binding
				// has not yet pushed the new text.
				userRecord.HomeDirectory = folderBrowserDialog.SelectedPath;
			}
		}

		#endregion

		#region OnLoad
		private void EditUserForm_Load(object sender, System.EventArgs e)
		{
			// The items must exist before the binding at the end of this method, because a
			// DropDownList combo can only show a GroupName that is among its items.
			FillGroupComboBox();

			// An empty name means a new account starts from a fresh record.
			if (userName == "")
				userRecord = new UserRecord();
			else
			{
				userRecord = users.GetUserRecord(userName);
				// A disabled name box marks edit mode. okButton_Click reads it to choose between
				// updating and inserting, and it keeps the key of an existing record fixed.
				userNameTextBox.Enabled = false;
			}

			// Binding fills the controls from userRecord. From here on, control edits are written
			// back into this same object, and okButton_Click saves that object.
			userRecordBindingSource.DataSource = userRecord;
		}
		#endregion

		#region FillGroupComboBox
		private void FillGroupComboBox()
		{
			// Clearing keeps a repeated fill from duplicating entries.
			groupComboBox.Items.Clear();

			List<string> gps = groups.GetGroupNames();

			// Always the first entry, so a user with no group still has a value to show and
			// select.
			groupComboBox.Items.Add("None");

			foreach (string gp in gps)
				groupComboBox.Items.Add(gp);
		}
		#endregion

		#region OnOkClick
		private void okButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				//---- validate the records ------>>>
				bool updateRecord = !userNameTextBox.Enabled;
				// Pushes pending edits from the bound controls into userRecord, so the checks and
				// the save below see what the dialog shows. Validating the controls pushes them,
				// the rights a group set in code included; EndEdit alone does not everywhere.
				ValidateChildren();
				userRecordBindingSource.EndEdit();

				// These checks read the controls' text, not userRecord, so they catch a value even
				// if the binding left the record unchanged.
				if (userNameTextBox.Text == "")
				{
					userNameTextBox.Focus();
					throw new Exception("Please specify the user name");
				}
				if (homeDirectoryTextBox.Text == "")
				{
					homeDirectoryTextBox.Focus();
					throw new Exception("Please specify home directory");
				}
				// Checked on the machine running this dialog, at the moment OK is pressed.
				if (!Directory.Exists(homeDirectoryTextBox.Text))
				{
					homeDirectoryTextBox.Focus();
					throw new Exception("Home directory does not exist");
				}


				// An empty password skips the match check: editing keeps the old one, and adding
				// refuses it below unless the user is anonymous. A non-empty one must equal the
				// confirmation exactly.
				if (passwordTextBox.Text != "" && string.Compare(passwordTextBox.Text, confirmPasswordTextBox.Text) != 0)
				{
					passwordTextBox.Focus();
					throw new Exception("Password and confirm password do not match");
				}

				//---------- update the user name ------->>>
				if (updateRecord)
				{
					// In edit mode the name is fixed, so no duplicate check or password-required
					// check runs here.
					users.UpdateUserRecord(userRecord);
				}
				else
				{
					// Only an exact, case-sensitive "anonymous" may have an empty password, so
					// "Anonymous" still needs one.
					if (string.Compare(userNameTextBox.Text, "anonymous") != 0 && passwordTextBox.Text == "")
					{
						passwordTextBox.Focus();
						throw new Exception("Please specify a password");
					}

					// The anonymous test above is case-sensitive, while this one ignores case.
					// Adding "Bob" when "bob" is stored fails here even though both passed the
					// password rule.
					if (AlreadyExists(userNameTextBox.Text))
					{
						userNameTextBox.Focus();
						throw new Exception(string.Format("User \"{0}\" already exists", userNameTextBox.Text));
					}

					// The record is inserted only after every check above has passed.
					users.InsertUserRecord(userRecord);
				}

				// Reached only when every check passed and the store call returned. Any thrown
				// message is shown, and the dialog stays open.
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				// Exceptions thrown by the store calls land here as well, so a failed insert or
				// update shows its message and leaves the dialog open for another try.
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		#region AlreadyExists
		bool AlreadyExists(string userName)
		{
			// Fetches the full name list on each call and scans it linearly, stopping at the first
			// match.
			List<string> userNames = users.GetUserNames();

			foreach (string un in userNames)
			{
				// Case-insensitive, so "Bob" counts as a duplicate of an existing "bob".
				if (string.Compare(un, userName, true) == 0)
					return true;
			}

			return false;
		}
		#endregion

		#region OnGroupChanged
		private void groupComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string groupName = groupComboBox.Text;

			// The match ignores case, so a selected entry reading "none" or "NONE" also unlocks
			// the boxes instead of loading a group.
			if (string.Compare(groupName, "None", true) == 0)
			{
				commandsGroupBox.Enabled = true;
				rightsGroupBox.Enabled = true;
				return;
			}

			// Picking a group copies its rights into the boxes and locks them, so the user follows
			// the group. "None" unlocks them for per-user rights.
			GroupRecord gpr = groups.GetGroupRecord(groupName);

			// A null record is treated as "group not found". The boxes then keep their current
			// values and enabled state.
			if (gpr != null)
			{
				//---- update the data binding ---->>>
				userRecordBindingSource.EndEdit();

				// Setting Checked in code changes only the controls. userRecord receives these
				// rights when okButton_Click validates the children.
				canReadCheckBox.Checked = gpr.CanRead;
				canWriteCheckBox.Checked = gpr.CanWrite;
				canListCheckBox.Checked = gpr.CanList;
				canDeleteCheckBox.Checked = gpr.CanDelete;
				canSiteDosCheckBox.Checked = gpr.CanSiteDos;
				canSiteZipCheckBox.Checked = gpr.CanSiteZip;
				canSiteCopyCheckBox.Checked = gpr.CanSiteCopy;

				// Selecting "None" later re-enables the boxes but keeps the copied group values as
				// the starting per-user rights.
				commandsGroupBox.Enabled = false;
				rightsGroupBox.Enabled = false;
			}
			else
				MessageBox.Show(string.Format("Group \"{0}\" not found...", groupName), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion

		#region OnHelpClick
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			// Opens the "EditUser.htm" topic of the help file that FtpServerMainForm names.
			Help.ShowHelp(this, FtpServerMainForm.HelpFileName, HelpNavigator.Topic, "EditUser.htm");
		}
		#endregion

		#region Variables
		/// <summary>
		/// Holds the constructor argument; "" selects add mode in EditUserForm_Load.
		/// </summary>
		private string userName = "";
		/// <summary>
		/// Stays null until EditUserForm_Load runs. btnBrowse_Click and okButton_Click rely on the
		/// load having happened first.
		/// </summary>
		private UserRecord userRecord = null;
		private IUsers users = null;
		private IGroups groups = null;
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					// The container also owns userRecordBindingSource, because the designer
					// created the binding source with it.
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region system

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.commandsGroupBox = new System.Windows.Forms.GroupBox();
			this.canSiteDosCheckBox = new System.Windows.Forms.CheckBox();
			this.userRecordBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.canSiteCopyCheckBox = new System.Windows.Forms.CheckBox();
			this.canSiteZipCheckBox = new System.Windows.Forms.CheckBox();
			this.rightsGroupBox = new System.Windows.Forms.GroupBox();
			this.canReadCheckBox = new System.Windows.Forms.CheckBox();
			this.canDeleteCheckBox = new System.Windows.Forms.CheckBox();
			this.canWriteCheckBox = new System.Windows.Forms.CheckBox();
			this.canListCheckBox = new System.Windows.Forms.CheckBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.quotaNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.confirmPasswordTextBox = new System.Windows.Forms.TextBox();
			this.confirmPasswordLabel = new System.Windows.Forms.Label();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.groupComboBox = new System.Windows.Forms.ComboBox();
			this.homeDirectoryTextBox = new System.Windows.Forms.TextBox();
			this.groupLabel = new System.Windows.Forms.Label();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.disabledCheckBox = new System.Windows.Forms.CheckBox();
			System.Windows.Forms.Label quotaLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label userNameLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label passwordLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label homeDirectoryLabel = new System.Windows.Forms.Label();
			this.commandsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.userRecordBindingSource)).BeginInit();
			this.rightsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.quotaNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// quotaLabel
			// 
			quotaLabel.AutoSize = true;
			quotaLabel.Location = new System.Drawing.Point(12, 112);
			quotaLabel.Name = "quotaLabel";
			quotaLabel.Size = new System.Drawing.Size(123, 13);
			quotaLabel.TabIndex = 9;
			quotaLabel.Text = "Quota (MB, 0=unlmiited):";
			// 
			// userNameLabel
			// 
			userNameLabel.AutoSize = true;
			userNameLabel.Location = new System.Drawing.Point(12, 9);
			userNameLabel.Name = "userNameLabel";
			userNameLabel.Size = new System.Drawing.Size(63, 13);
			userNameLabel.TabIndex = 0;
			userNameLabel.Text = "User Name:";
			// 
			// passwordLabel
			// 
			passwordLabel.AutoSize = true;
			passwordLabel.Location = new System.Drawing.Point(12, 35);
			passwordLabel.Name = "passwordLabel";
			passwordLabel.Size = new System.Drawing.Size(56, 13);
			passwordLabel.TabIndex = 2;
			passwordLabel.Text = "Password:";
			// 
			// homeDirectoryLabel
			// 
			homeDirectoryLabel.AutoSize = true;
			homeDirectoryLabel.Location = new System.Drawing.Point(12, 87);
			homeDirectoryLabel.Name = "homeDirectoryLabel";
			homeDirectoryLabel.Size = new System.Drawing.Size(83, 13);
			homeDirectoryLabel.TabIndex = 6;
			homeDirectoryLabel.Text = "Home Directory:";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(150, 364);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 16;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(231, 364);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 17;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// helpButton
			// 
			this.helpButton.Location = new System.Drawing.Point(312, 364);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(75, 23);
			this.helpButton.TabIndex = 18;
			this.helpButton.Text = "Help";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// commandsGroupBox
			// 
			this.commandsGroupBox.Controls.Add(this.canSiteDosCheckBox);
			this.commandsGroupBox.Controls.Add(this.canSiteCopyCheckBox);
			this.commandsGroupBox.Controls.Add(this.canSiteZipCheckBox);
			this.commandsGroupBox.Location = new System.Drawing.Point(11, 276);
			this.commandsGroupBox.Name = "commandsGroupBox";
			this.commandsGroupBox.Size = new System.Drawing.Size(376, 82);
			this.commandsGroupBox.TabIndex = 15;
			this.commandsGroupBox.TabStop = false;
			this.commandsGroupBox.Text = "\"SITE\" Commands";
			// 
			// canSiteDosCheckBox
			// 
			this.canSiteDosCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanSiteDos", true));
			this.canSiteDosCheckBox.Location = new System.Drawing.Point(12, 19);
			this.canSiteDosCheckBox.Name = "canSiteDosCheckBox";
			this.canSiteDosCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canSiteDosCheckBox.TabIndex = 0;
			this.canSiteDosCheckBox.Text = "DOS";
			// 
			// userRecordBindingSource
			// 
			this.userRecordBindingSource.DataSource = typeof(GalraNex.FtpServer.Data.UserRecord);
			// 
			// canSiteCopyCheckBox
			// 
			this.canSiteCopyCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanSiteCopy", true));
			this.canSiteCopyCheckBox.Location = new System.Drawing.Point(12, 49);
			this.canSiteCopyCheckBox.Name = "canSiteCopyCheckBox";
			this.canSiteCopyCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canSiteCopyCheckBox.TabIndex = 2;
			this.canSiteCopyCheckBox.Text = "Copy";
			// 
			// canSiteZipCheckBox
			// 
			this.canSiteZipCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanSiteZip", true));
			this.canSiteZipCheckBox.Location = new System.Drawing.Point(178, 19);
			this.canSiteZipCheckBox.Name = "canSiteZipCheckBox";
			this.canSiteZipCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canSiteZipCheckBox.TabIndex = 1;
			this.canSiteZipCheckBox.Text = "Zip/Unzip";
			// 
			// rightsGroupBox
			// 
			this.rightsGroupBox.Controls.Add(this.canReadCheckBox);
			this.rightsGroupBox.Controls.Add(this.canDeleteCheckBox);
			this.rightsGroupBox.Controls.Add(this.canWriteCheckBox);
			this.rightsGroupBox.Controls.Add(this.canListCheckBox);
			this.rightsGroupBox.Location = new System.Drawing.Point(11, 186);
			this.rightsGroupBox.Name = "rightsGroupBox";
			this.rightsGroupBox.Size = new System.Drawing.Size(376, 84);
			this.rightsGroupBox.TabIndex = 14;
			this.rightsGroupBox.TabStop = false;
			this.rightsGroupBox.Text = "Rights";
			// 
			// canReadCheckBox
			// 
			this.canReadCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanRead", true));
			this.canReadCheckBox.Location = new System.Drawing.Point(16, 19);
			this.canReadCheckBox.Name = "canReadCheckBox";
			this.canReadCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canReadCheckBox.TabIndex = 0;
			this.canReadCheckBox.Text = "Read";
			// 
			// canDeleteCheckBox
			// 
			this.canDeleteCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanDelete", true));
			this.canDeleteCheckBox.Location = new System.Drawing.Point(178, 49);
			this.canDeleteCheckBox.Name = "canDeleteCheckBox";
			this.canDeleteCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canDeleteCheckBox.TabIndex = 3;
			this.canDeleteCheckBox.Text = "Delete";
			// 
			// canWriteCheckBox
			// 
			this.canWriteCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanWrite", true));
			this.canWriteCheckBox.Location = new System.Drawing.Point(178, 19);
			this.canWriteCheckBox.Name = "canWriteCheckBox";
			this.canWriteCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canWriteCheckBox.TabIndex = 1;
			this.canWriteCheckBox.Text = "Write";
			// 
			// canListCheckBox
			// 
			this.canListCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "CanList", true));
			this.canListCheckBox.Location = new System.Drawing.Point(16, 49);
			this.canListCheckBox.Name = "canListCheckBox";
			this.canListCheckBox.Size = new System.Drawing.Size(104, 24);
			this.canListCheckBox.TabIndex = 2;
			this.canListCheckBox.Text = "List";
			// 
			// btnBrowse
			// 
			this.btnBrowse.BackColor = System.Drawing.SystemColors.Control;
			this.btnBrowse.FlatAppearance.BorderSize = 0;
			this.btnBrowse.ImageIndex = 1;
			this.btnBrowse.Location = new System.Drawing.Point(363, 84);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnBrowse.TabIndex = 8;
			this.btnBrowse.TabStop = false;
			this.btnBrowse.Text = "...";
			this.btnBrowse.UseVisualStyleBackColor = false;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// quotaNumericUpDown
			// 
			this.quotaNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.userRecordBindingSource, "Quota", true));
			this.quotaNumericUpDown.Location = new System.Drawing.Point(149, 110);
			this.quotaNumericUpDown.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.quotaNumericUpDown.Name = "quotaNumericUpDown";
			this.quotaNumericUpDown.Size = new System.Drawing.Size(114, 20);
			this.quotaNumericUpDown.TabIndex = 10;
			this.quotaNumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// userNameTextBox
			// 
			this.userNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.userRecordBindingSource, "UserName", true));
			this.userNameTextBox.Location = new System.Drawing.Point(149, 6);
			this.userNameTextBox.MaxLength = 64;
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Size = new System.Drawing.Size(135, 20);
			this.userNameTextBox.TabIndex = 1;
			// 
			// confirmPasswordTextBox
			// 
			this.confirmPasswordTextBox.Location = new System.Drawing.Point(149, 58);
			this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
			this.confirmPasswordTextBox.PasswordChar = '*';
			this.confirmPasswordTextBox.Size = new System.Drawing.Size(114, 20);
			this.confirmPasswordTextBox.TabIndex = 5;
			this.confirmPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// confirmPasswordLabel
			// 
			this.confirmPasswordLabel.AutoSize = true;
			this.confirmPasswordLabel.Location = new System.Drawing.Point(12, 61);
			this.confirmPasswordLabel.Name = "confirmPasswordLabel";
			this.confirmPasswordLabel.Size = new System.Drawing.Size(94, 13);
			this.confirmPasswordLabel.TabIndex = 4;
			this.confirmPasswordLabel.Text = "Confirm Password:";
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.userRecordBindingSource, "Password", true));
			this.passwordTextBox.Location = new System.Drawing.Point(149, 32);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(114, 20);
			this.passwordTextBox.TabIndex = 3;
			this.passwordTextBox.UseSystemPasswordChar = true;
			// 
			// groupComboBox
			// 
			this.groupComboBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.userRecordBindingSource, "GroupName", true));
			this.groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupComboBox.FormattingEnabled = true;
			this.groupComboBox.Location = new System.Drawing.Point(149, 159);
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Size = new System.Drawing.Size(114, 21);
			this.groupComboBox.TabIndex = 13;
			this.groupComboBox.SelectedIndexChanged += new System.EventHandler(this.groupComboBox_SelectedIndexChanged);
			// 
			// homeDirectoryTextBox
			// 
			this.homeDirectoryTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.userRecordBindingSource, "HomeDirectory", true));
			this.homeDirectoryTextBox.Location = new System.Drawing.Point(149, 84);
			this.homeDirectoryTextBox.Name = "homeDirectoryTextBox";
			this.homeDirectoryTextBox.Size = new System.Drawing.Size(208, 20);
			this.homeDirectoryTextBox.TabIndex = 7;
			// 
			// groupLabel
			// 
			this.groupLabel.AutoSize = true;
			this.groupLabel.Location = new System.Drawing.Point(12, 162);
			this.groupLabel.Name = "groupLabel";
			this.groupLabel.Size = new System.Drawing.Size(39, 13);
			this.groupLabel.TabIndex = 12;
			this.groupLabel.Text = "Group:";
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "Select Home Directory";
			// 
			// disabledCheckBox
			// 
			this.disabledCheckBox.AutoSize = true;
			this.disabledCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.userRecordBindingSource, "Disabled", true));
			this.disabledCheckBox.Location = new System.Drawing.Point(15, 136);
			this.disabledCheckBox.Name = "disabledCheckBox";
			this.disabledCheckBox.Size = new System.Drawing.Size(67, 17);
			this.disabledCheckBox.TabIndex = 11;
			this.disabledCheckBox.Text = "Disabled";
			this.disabledCheckBox.UseVisualStyleBackColor = true;
			// 
			// EditUserForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(398, 397);
			this.Controls.Add(this.disabledCheckBox);
			this.Controls.Add(this.commandsGroupBox);
			this.Controls.Add(this.rightsGroupBox);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(quotaLabel);
			this.Controls.Add(this.quotaNumericUpDown);
			this.Controls.Add(this.userNameTextBox);
			this.Controls.Add(this.confirmPasswordTextBox);
			this.Controls.Add(userNameLabel);
			this.Controls.Add(this.confirmPasswordLabel);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(passwordLabel);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.homeDirectoryTextBox);
			this.Controls.Add(this.groupLabel);
			this.Controls.Add(homeDirectoryLabel);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditUserForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit User";
			this.Load += new System.EventHandler(this.EditUserForm_Load);
			this.commandsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.userRecordBindingSource)).EndInit();
			this.rightsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.quotaNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

}
