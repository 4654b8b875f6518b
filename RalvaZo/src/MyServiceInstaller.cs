/*
 * Registers the FTP service with Windows through the installer framework and prepares its data.
 * The constructor creates the shared data folder, imports registry settings and builds the service
 * and process installers, choosing service dependencies from SqlInstance. After install, the
 * service gets a registry description and, depending on SqlInstance and the connection string, a
 * new SQLite or server database plus a logs folder. Before uninstall, two dialogs decide whether
 * users, settings, databases and logs are wiped.
 */
namespace RalvaZo
{
	/// <summary>
	/// RunInstaller(true) lets installation tools find and run this installer.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class MyServiceInstaller : System.Configuration.Install.Installer
	{
		public const string defaultServiceName = "GalraNexFtpServerNet";
		public const string defaultServiceDisplayName = "GalraNex FTP Server for .NET";
		public const string defaultServiceDescription = "Implements FTP Protocol";
		/// <summary>
		/// Stays null when SqlInstance was empty, so the service then has no dependencies.
		/// </summary>
		private readonly string[] servicesDependedOn = null;
		private System.ServiceProcess.ServiceInstaller serviceInstaller = null;
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller = null;

		/// <summary>
		/// Writes the Description value under the service's key in HKLM. If the key cannot be
		/// opened nothing happens, and a failed write is ignored. It needs the key that the base
		/// install creates, so it is called after base.OnAfterInstall.
		/// </summary>
		public void AddServiceDescription(string description)
		{
			Microsoft.Win32.RegistryKey reg = null;
			try
			{
				reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + defaultServiceName, true);
			}
			catch
			{
				reg = null;
			}
			if (reg != null)
			{
				try
				{
					reg.SetValue("Description", description);
				}
				catch { }
				reg.Close();
			}
		}

		protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
		{
			base.OnBeforeInstall(savedState);
		}

		protected override void OnAfterInstall(System.Collections.IDictionary savedState)
		{
			try
			{
				base.OnAfterInstall(savedState);
				AddServiceDescription(defaultServiceDescription);
				string path = this.Context.Parameters["INSTALLDIR"];
				string dataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\GalraNex\\FtpServer.Net\\";
				GalraNex.FtpServer.Data.IServerSettings serverSettings = new GalraNex.FtpServer.Data.XmlServerSettings();
				// SLT with no connection string creates a SQLite database and stores its
				// connection string. A connection string with any instance other than SLT creates
				// the database on that server. Every other combination, such as XML with no
				// connection string, skips database setup.
				if (serverSettings.SqlInstance == "SLT" && serverSettings.ConnectionString == "")
				{
					string connStr;
					GalraNex.FtpServer.Data.DbUtils.CreateFtpServerSQLiteDb(out connStr, path, dataFolder);
					serverSettings.ConnectionString = connStr;
					serverSettings.SqLite = true;
				}
				else if (serverSettings.ConnectionString != "" && serverSettings.SqlInstance != "SLT")
				{
					GalraNex.FtpServer.Data.DbUtils.CreateFtpServerDataDb(serverSettings.ConnectionString, path, dataFolder);
				}
				string directory = dataFolder + "_logs\\";
				if (!System.IO.Directory.Exists(directory)) System.IO.Directory.CreateDirectory(directory);
			}
			catch (System.Exception err)
			{
				// Errors are shown but not rethrown, so the install itself still completes.
				System.Windows.Forms.MessageBox.Show(err.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
			}
		}

		protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
		{
			base.OnBeforeUninstall(savedState);
			string str = "Do you want to keep user accounts and server settings?\r\nPlease select YES if you are upgrading to new version!!!";
			string caption = "Confirm";
			// Answering No to keeping data only leads to a second warning. Data is wiped only when
			// that warning is answered Yes, so every other path keeps everything.
			if (System.Windows.Forms.MessageBox.Show(str, caption, System.Windows.Forms.MessageBoxButtons.YesNo,
				System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly) == System.Windows.Forms.DialogResult.No)
			{
				str = "You are just about to wipe out all your ftp server settings,\r\nincluding your licensing information.  Are you sure you want to proceed?";
				caption = "Warning";
				if (System.Windows.Forms.MessageBox.Show(str, caption, System.Windows.Forms.MessageBoxButtons.YesNo,
					System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly) == System.Windows.Forms.DialogResult.Yes)
					this.WipeUsersAndSettings();
			}
		}

		public static void WipeDirectory(string directory)
		{
			var di = new System.IO.DirectoryInfo(directory);
			// Deletes recursively; a missing directory is left alone.
			if (di.Exists) di.Delete(true);
		}

		private void WipeUsersAndSettings()
		{
			try
			{
				string dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\GalraNex\\FtpServer.Net\\";
				GalraNex.FtpServer.Data.IServerSettings serverSettings = new GalraNex.FtpServer.Data.XmlServerSettings();
				try
				{
					// Database mode removes the SQLite file or drops the server database. XML mode
					// deletes the XML stores from both the program folder and the data folder.
					if (serverSettings.ConnectionString != "")
					{
						if (serverSettings.SqLite) System.IO.File.Delete(dataPath + "\\FtpServerData.db");
						else GalraNex.FtpServer.Data.DbUtils.DropFtpServerDataDb(serverSettings.ConnectionString);
					}
					else
					{
						if (System.IO.File.Exists(serverSettings.ProgramPath + "\\Users.xml")) System.IO.File.Delete(serverSettings.ProgramPath + "\\Users.xml");
						if (System.IO.File.Exists(serverSettings.ProgramPath + "\\Groups.xml")) System.IO.File.Delete(serverSettings.ProgramPath + "\\Groups.xml");
						if (System.IO.File.Exists(serverSettings.ProgramPath + "\\ServerOptions.xml")) System.IO.File.Delete(serverSettings.ProgramPath + "\\ServerOptions.xml");
						if (System.IO.File.Exists(dataPath + "\\Users.xml")) System.IO.File.Delete(dataPath + "\\Users.xml");
						if (System.IO.File.Exists(dataPath + "\\Groups.xml")) System.IO.File.Delete(dataPath + "\\Groups.xml");
						if (System.IO.File.Exists(dataPath + "\\ServerOptions.xml")) System.IO.File.Delete(dataPath + "\\ServerOptions.xml");
					}
				}
				catch (System.Exception err)
				{
					// This inner catch lets the log folders and settings still be wiped after a
					// data deletion fails.
					System.Windows.Forms.MessageBox.Show(err.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
				}
				string directory = serverSettings.ProgramPath + "\\_logs\\";
				WipeDirectory(directory);
				directory = dataPath + "_logs\\";
				WipeDirectory(directory);
				// Runs last because the steps above read ConnectionString, SqLite and ProgramPath
				// from these settings.
				serverSettings.Wipe();
			}
			catch (System.Exception err)
			{
				System.Windows.Forms.MessageBox.Show(err.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
			}
		}

		protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
		{
			base.OnAfterUninstall(savedState);
		}

		public void CreateDataDirectory()
		{
			string dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\GalraNex\\FtpServer.Net\\";
			if (!System.IO.Directory.Exists(dataPath)) System.IO.Directory.CreateDirectory(dataPath);
			GalraNex.FtpServer.Data.XmlServerSettings.ImportRegistrySettings();
		}

		public MyServiceInstaller()
		{
			try
			{
				// Done before XmlServerSettings is read, so the data folder exists and registry
				// settings are already imported.
				this.CreateDataDirectory();
				GalraNex.FtpServer.Data.IServerSettings serverSettings = new GalraNex.FtpServer.Data.XmlServerSettings();
				// An empty SqlInstance is set to SLT. XML and SLT depend only on the event log.
				// Any other value is taken as the name of a service that must start before this
				// one.
				if (serverSettings.SqlInstance == "")
				{
					serverSettings.SqlInstance = "SLT";
				}
				else
				{
					if (serverSettings.SqlInstance == "XML" || serverSettings.SqlInstance == "SLT")
						servicesDependedOn = new string[] { "Eventlog" };
					else
					{
						servicesDependedOn = new string[] { "Eventlog", serverSettings.SqlInstance };
					}
				}
				serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
				// Under LocalSystem the empty username and password are not used.
				serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
				serviceProcessInstaller.Username = "";
				serviceProcessInstaller.Password = "";
				serviceInstaller = new System.ServiceProcess.ServiceInstaller();
				serviceInstaller.ServiceName = defaultServiceName;
				serviceInstaller.DisplayName = defaultServiceDisplayName;
				serviceInstaller.ServicesDependedOn = servicesDependedOn;
				serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
				Installers.Add(serviceProcessInstaller);
				Installers.Add(serviceInstaller);
			}
			catch (System.Exception err)
			{
				System.Windows.Forms.MessageBox.Show(err.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
				// Rethrowing after the dialog aborts installation, because the installers were not
				// all added.
				throw;
			}
		}
	}
}
