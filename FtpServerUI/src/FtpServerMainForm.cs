using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GalraNex.FtpServer.Data;

namespace FtpServerUI
{
	public partial class FtpServerMainForm : Form
	{
		private IServerSettings serverSettings = new XmlServerSettings();
		private IUsers users;
		private IGroups groups;
		/// <summary>
		/// Assigned on the listener thread and closed on the UI thread in FormClosed. Closing it
		/// makes the blocking Receive throw, which is what ends the UDP listener loop.
		/// </summary>
		private UdpClient udpClient = null;

		/// <summary>
		/// The help file beside the program, which the dialogs' Help buttons open.
		/// </summary>
		public static string HelpFileName
		{
			get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "FtpServer.chm"); }
		}

		public FtpServerMainForm()
		{
			InitializeComponent();
		}

		#region Event Handlers

		private void FtpServerMainForm_Load(object sender, EventArgs e)
		{
			// The store is chosen as the service and DataImporter choose it.
			if (serverSettings.ConnectionString == "")
			{
				users = new XmlUsers();
				groups = new XmlGroups();
			}
			else
			{
				users = new Users(serverSettings.ConnectionString, serverSettings.SqLite);
				groups = new Groups(serverSettings.ConnectionString, serverSettings.SqLite);
			}
			FillUsersListBox();

			// The service sends its screen log over the named pipe or as UDP datagrams.
			Thread listener = new Thread(serverSettings.UsePipes ? (ThreadStart)ListenToPipe : ListenToUdp);
			// A background thread, so a listener blocked in Receive or WaitForConnection does not
			// keep the process alive after the form closes.
			listener.IsBackground = true;
			listener.Start();
		}

		private void FtpServerMainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (udpClient != null) udpClient.Close();
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			// The empty name marks a new user; Edit passes the selected name instead.
			EditUser("");
		}

		private void editButton_Click(object sender, EventArgs e)
		{
			if (usersListBox.SelectedItem != null) EditUser(usersListBox.SelectedItem.ToString());
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			if (usersListBox.SelectedItem == null) return;
			string userName = usersListBox.SelectedItem.ToString();
			if (MessageBox.Show(string.Format("Delete user \"{0}\"?", userName), "Confirm", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes)
				users.DeleteUserRecord(userName);
			FillUsersListBox();
		}

		private void optionsButton_Click(object sender, EventArgs e)
		{
			using (OptionsForm form = new OptionsForm())
				form.ShowDialog(this);
		}

		private void importButton_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.InitialDirectory = DataImporter.GetWin32FtpServerPath();
				if (dialog.ShowDialog(this) == DialogResult.OK) ImportFile(dialog.FileName);
			}
		}

		#endregion

		private void EditUser(string userName)
		{
			using (EditUserForm form = new EditUserForm(userName, users, groups))
				form.ShowDialog(this);
			// Refilled whatever the dialog returned, since the dialog may have changed the store.
			FillUsersListBox();
		}

		private void ImportFile(string fileName)
		{
			DataImporter importer = new DataImporter();
			// The importer's messages go through AddToLog, which moves them to the UI thread if
			// needed.
			importer.OnAddToLog = (sender, msg) => AddToLog(msg);
			importer.ImportData(fileName);
			FillUsersListBox();
		}

		private void FillUsersListBox()
		{
			usersListBox.Items.Clear();
			foreach (string name in users.GetUserNames())
				usersListBox.Items.Add(name);
		}

		/// <summary>
		/// Adds a line to the log box on the UI thread, from whatever thread it comes.
		/// </summary>
		private void AddToLog(string msg)
		{
			if (InvokeRequired)
			{
				// BeginInvoke rather than Invoke, so a listener thread never blocks waiting for
				// the UI thread.
				BeginInvoke(new Action<string>(AddToLog), msg);
				return;
			}
			logTextBox.AppendText(msg + Environment.NewLine);
		}

		private void ListenToUdp()
		{
			try
			{
				// Bound to loopback, so only datagrams sent from this machine to port 15501 reach
				// the log.
				udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 15501));
				IPEndPoint remote = null;
				while (true)
					AddToLog(Encoding.ASCII.GetString(udpClient.Receive(ref remote)));
			}
			catch (Exception ex)
			{
				// Once the form is disposed, this exception is the expected result of closing the
				// socket, and BeginInvoke could no longer run.
				if (!IsDisposed) AddToLog("Screen log stopped: " + ex.Message);
			}
		}

		private void ListenToPipe()
		{
			try
			{
				while (true)
					using (NamedPipeServerStream pipe = new NamedPipeServerStream("GalraNexFtpServer", PipeDirection.In))
					{
						pipe.WaitForConnection();
						using (StreamReader reader = new StreamReader(pipe, Encoding.UTF8))
							AddToLog(reader.ReadToEnd());
					}
			}
			catch (Exception ex)
			{
				if (!IsDisposed) AddToLog("Screen log stopped: " + ex.Message);
			}
		}
	}
}
