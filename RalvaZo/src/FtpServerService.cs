/*
 * Runs the FTP server as a Windows service. OnStart reads settings, loads options and users from
 * XML or a database, builds the FtpService around a shared port stack, then fills the stack and
 * starts listening. Each log line goes to a file and, when screen logging is on, to a local named
 * pipe or a loopback UDP port. WriteToLog works only between OnStart creating the log manager and
 * OnStop clearing it.
 */
namespace RalvaZo
{
	class FtpServerService : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Handed by reference to FtpService in OnStart and filled only afterwards by
		/// FillPortStack, so both sides see the same ports.
		/// </summary>
		System.Collections.Generic.Stack<int> portStack = new System.Collections.Generic.Stack<int>();
		string exePath = "";
		protected GalraNex.FtpServer.Ftp.FtpService ftpService = null;
		GalraNex.FtpServer.Data.LogFileManager logFileManager = null;
		GalraNex.FtpServer.Data.IServerSettings serverSettings = new GalraNex.FtpServer.Data.XmlServerSettings();
		GalraNex.FtpServer.Data.IServerOptions serverOptions;
		GalraNex.FtpServer.Data.IUsers users;

		/// <summary>
		/// Sends one datagram per message to loopback port 15501; any error, including having no
		/// listener, is swallowed.
		/// </summary>
		void UdpLog(string msg)
		{
			try
			{
				lock (udpLock)
				{
					var sock = new System.Net.Sockets.Socket(
						System.Net.Sockets.AddressFamily.InterNetwork,
						System.Net.Sockets.SocketType.Dgram,
						System.Net.Sockets.ProtocolType.Udp
					);
					try
					{
						string msgToSend = "";
						// A message longer than 512 characters becomes 509 characters plus "...",
						// exactly 512; ASCII encoding turns non-ASCII characters into '?'.
						if (msg.Length > 512) msgToSend = msg.Substring(0, 509) + "...";
						else msgToSend = msg;
						var buffer = System.Text.Encoding.ASCII.GetBytes(msgToSend);
						var remoteEP = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 15501);
						sock.SendTo(buffer, remoteEP);
					}
					finally
					{
						sock.Close();
					}
				}
			}
			catch
			{
			}
		}
		object udpLock = new object();
		object pipeLock = new object();
		void PipeLog(string msg)
		{
			lock (pipeLock)
			{
				try
				{
					string pipename = "GalraNexFtpServer";
					// Checking for the pipe first makes the call return at once when no viewer is
					// running, instead of waiting up to 200 ms in Connect.
					if (!System.IO.File.Exists(@"\\.\pipe\" + pipename))
					{
						return;
					}
					using (System.IO.Pipes.NamedPipeClientStream pipe = new System.IO.Pipes.NamedPipeClientStream(pipename))
					{
						try
						{
							pipe.Connect(200);
							string msgToSend = "";
							if (msg.Length > 512)
							{
								msgToSend = msg.Substring(0, 509) + "...";
							}
							else
							{
								msgToSend = msg;
							}
							byte[] bytes = System.Text.Encoding.UTF8.GetBytes(msgToSend);
							pipe.Write(bytes, 0, bytes.Length);
							pipe.Flush();
						}
						finally
						{
							pipe.Close();
						}
					}
				}
				catch (System.Exception err)
				{
					System.Diagnostics.Debug.WriteLine("PipeLog - " + err.Message);
				}
			}
		}

		void WriteToLog(string msg)
		{
			logFileManager.WriteToLogFile(msg);
			if (serverOptions.LogToScreen)
			{
				if (serverSettings.UsePipes) PipeLog(msg);
				else UdpLog(msg);
			}
		}

		/// <summary>
		/// Any parse failure falls back to IPAddress.Any, so an empty or malformed IpHome, such as
		/// "", makes the server listen on all interfaces.
		/// </summary>
		System.Net.IPAddress GetIpAddress(string ipString)
		{
			try
			{
				return System.Net.IPAddress.Parse(ipString);
			}
			catch { }
			return System.Net.IPAddress.Any;
		}

		protected void FillPortStack()
		{
			portStack.Clear();
			if (serverOptions.UsePortRanges)
			{
				// Because the push starts at LowPort, HighPort pops first: 5000..5002 pops 5002,
				// then 5001, then 5000. A LowPort above HighPort leaves the stack empty.
				for (int i = serverOptions.LowPort; i <= serverOptions.HighPort; i++) portStack.Push(i);
			}
		}

		protected override void OnStart(string[] args)
		{
			base.OnStart(args);
			exePath = serverSettings.ProgramPath;
			if (!exePath.EndsWith("\\")) exePath += "\\";
			string logPath = serverSettings.LogPath;
			if (!logPath.EndsWith("\\")) logPath += "\\";
			if (!System.IO.Directory.Exists(logPath)) System.IO.Directory.CreateDirectory(logPath);
			logFileManager = new GalraNex.FtpServer.Data.LogFileManager(logPath);
			// An empty connection string selects the XML-backed options and users. Otherwise the
			// database store is used, and its lockout records are reset on every start.
			if (serverSettings.ConnectionString == "")
			{
				serverOptions = new GalraNex.FtpServer.Data.XmlServerOptions();
				serverOptions.Load("");
				users = new GalraNex.FtpServer.Data.XmlUsers();
			}
			else
			{
				serverOptions = new GalraNex.FtpServer.Data.ServerOptions(serverSettings.SqLite);
				serverOptions.TryLoad(serverSettings.ConnectionString);
				users = new GalraNex.FtpServer.Data.Users(serverSettings.ConnectionString, serverSettings.SqLite);
				WriteToLog("Resetting lockout manager databases");
				GalraNex.FtpServer.Data.AutoLockout lockoutMgr = new GalraNex.FtpServer.Data.AutoLockout(serverSettings.SqLite);
				lockoutMgr.Reset(serverSettings.ConnectionString);

			}
			ftpService = new GalraNex.FtpServer.Ftp.FtpService(serverSettings, serverOptions, users, portStack);
			ftpService.IpAddress = GetIpAddress(serverOptions.IpHome);
			ftpService.WriteToLog += WriteToLog;
			FillPortStack();
			ftpService.Start();
			WriteToLog(string.Format("Service started.  Listening on {0}:{1}", ftpService.IpAddress.ToString(), serverOptions.Port));
			serverSettings.Started = System.DateTime.Now;
		}

		protected override void OnStop()
		{
			base.OnStop();
			// Stopping first and disposing the log manager last lets the final message still reach
			// the file.
			ftpService.Stop();
			WriteToLog("Service stopped...");
			logFileManager.Dispose();
			logFileManager = null;
		}

		/// <summary>
		/// Pause and continue only call the base class; ftpService keeps listening.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnContinue()
		{
			base.OnContinue();
		}

		protected override void OnShutdown()
		{
			base.OnShutdown();
		}

		public FtpServerService()
		{
			this.ServiceName = MyServiceInstaller.defaultServiceName;
			this.CanHandlePowerEvent = false;
			this.CanPauseAndContinue = true;
			this.CanShutdown = true;
			this.CanStop = true;

			// support for event log
			this.EventLog.Source = MyServiceInstaller.defaultServiceName;
			this.EventLog.Log = "";

			// AutoLog makes ServiceBase write start, stop, pause and continue entries to the event
			// log itself.
			this.AutoLog = true;
		}
	}
}
