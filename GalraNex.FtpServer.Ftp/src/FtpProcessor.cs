using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using GalraNex.FtpServer.Data;
using ShellObjects;

namespace GalraNex.FtpServer.Ftp
{
	/// <summary>
	/// One client's control connection, from the greeting until QUIT, the client closing, or the
	/// timeout.
	/// </summary>
	internal class FtpProcessor
	{
		public AddToLogDelegate WriteToLog;

		readonly Socket controlSocket;
		readonly IServerSettings serverSettings;
		readonly IServerOptions serverOptions;
		readonly IUsers users;
		readonly int connectionID;
		readonly Stack<int> portStack;

		Stream controlStream;
		StreamReader reader;
		string clientAddress = "";
		string userName = "";
		UserRecord user = null;
		DirectoryStack dirStack = null;
		TransferType transferType = TransferType.ASCII;
		X509Certificate2 certificate = null;
		bool protectData = false;
		TcpListener pasvListener = null;
		int pasvPort = -1;
		IPEndPoint activeEndPoint = null;
		string renameFrom = null;
		string connString = "";
		AutoLockout lockout = null;
		LockoutOptionsRecord lockoutOptions = null;

		public FtpProcessor(Socket controlSocket, IServerSettings serverSettings, IServerOptions serverOptions,
			IUsers users, int connectionID, Stack<int> portStack)
		{
			this.controlSocket = controlSocket;
			this.serverSettings = serverSettings;
			this.serverOptions = serverOptions;
			this.users = users;
			this.connectionID = connectionID;
			this.portStack = portStack;
		}

		void AddToLog(string msg)
		{
			WriteToLog?.Invoke(string.Format("[FTP {0:d6} {1}] {2}", connectionID,
				DateTime.Now.ToString("dd-MM-yy HH:mm:ss"), msg));
		}

		void Reply(string msg)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(msg + "\r\n");
			controlStream.Write(bytes, 0, bytes.Length);
			controlStream.Flush();
		}

		/// <summary>
		/// A reply of several lines: "code-" before each line but the last, "code " before that.
		/// </summary>
		void ReplyLines(int code, IList<string> lines)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < lines.Count; i++)
				sb.Append(code).Append(i < lines.Count - 1 ? "-" : " ").Append(lines[i]).Append(i < lines.Count - 1 ? "\r\n" : "");
			Reply(sb.ToString());
		}

		public void RunTheServer()
		{
			try
			{
				clientAddress = FtpListener.GetPeer(controlSocket);
				controlStream = new NetworkStream(controlSocket, true);
				reader = new StreamReader(controlStream, Encoding.UTF8);
				connString = serverSettings.ConnectionString;
				if (connString != "")
				{
					lockoutOptions = new LockoutOptionsRecord(serverSettings.SqLite);
					lockoutOptions.Load(connString);
					if (lockoutOptions.Enabled)
					{
						lockout = new AutoLockout(serverSettings.SqLite);
						lockout.CleanUpLockedOut(connString);
						if (lockout.IsLockedOut(connString, clientAddress))
						{
							AddToLog(string.Format("{0} is locked out", clientAddress));
							Reply("421 Your address is locked out, closing the connection.");
							return;
						}
					}
				}

				string greeting = serverOptions.Greeting.Replace("\r\n", "\n").Trim('\n');
				if (greeting == "") Reply("220 FTP server ready.");
				else ReplyLines(220, greeting.Split('\n'));

				AutoResetEvent lineReceived = new AutoResetEvent(false);
				StringReceiver receiver = new StringReceiver(reader, lineReceived);
				while (true)
				{
					receiver.Reader = reader;
					Thread readThread = new Thread(receiver.WaitForString) { IsBackground = true };
					readThread.Start();
					if (!lineReceived.WaitOne(TimeSpan.FromMinutes(serverOptions.FtpTimeout)))
					{
						AddToLog("Timeout, closing the connection");
						Reply("421 Timeout, closing the connection.");
						break;
					}
					string line = receiver.ResultString;
					if (line == null || line.StartsWith("Error:")) break;
					if (!ProcessCommand(line)) break;
				}
			}
			catch (ThreadAbortException)
			{
				//Just fall through
			}
			catch (Exception ex)
			{
				AddToLog("Error: " + ex.Message);
			}
			finally
			{
				ReleasePasv();
				try { controlStream?.Close(); } catch { }
				controlSocket.Close();
				AddToLog("Connection closed");
			}
		}

		/// <summary>
		/// Answers one command line; false ends the session.
		/// </summary>
		bool ProcessCommand(string line)
		{
			string arg;
			string command = SplitAtSpace(line, out arg).ToUpperInvariant();
			if (serverOptions.LogFtpCommands)
				AddToLog(command == "PASS" && serverOptions.HidePasswords ? "PASS ***" : line);

			if (user == null && Array.IndexOf(new[] { "USER", "PASS", "QUIT", "NOOP", "SYST", "FEAT", "AUTH", "PBSZ", "PROT" }, command) < 0)
			{
				Reply("530 Please login with USER and PASS.");
				return true;
			}
			try
			{
				switch (command)
				{
					case "USER":
						userName = arg;
						user = null;
						Reply(string.Format("331 Password required for {0}.", arg));
						break;
					case "PASS":
						return Login(arg);
					case "QUIT":
						Reply("221 Goodbye.");
						return false;
					case "NOOP":
						Reply("200 NOOP command successful.");
						break;
					case "SYST":
						Reply(serverOptions.SystemType == 1 ? "215 Windows_NT" : "215 UNIX Type: L8");
						break;
					case "FEAT":
						List<string> features = new List<string> { "Features:", " EPRT", " EPSV", " PASV", " SITE" };
						if (serverOptions.AllowTls) features.AddRange(new[] { " AUTH TLS", " PBSZ", " PROT" });
						features.Add("End");
						ReplyLines(211, features);
						break;
					case "TYPE":
						string type = arg.Trim().ToUpperInvariant();
						if (type.StartsWith("A")) transferType = TransferType.ASCII;
						else if (type.StartsWith("I")) transferType = TransferType.Binary;
						else
						{
							Reply("504 Type not supported.");
							break;
						}
						Reply("200 Type set to " + type.Substring(0, 1) + ".");
						break;
					case "PWD":
					case "XPWD":
						Reply(string.Format("257 \"{0}\" is current directory.", dirStack.GetCurrentServerPath()));
						break;
					case "CWD":
					case "XCWD":
						ChangeDirectory(arg);
						break;
					case "CDUP":
					case "XCUP":
						ChangeDirectory("..");
						break;
					case "PASV":
					case "EPSV":
						Passive(command == "EPSV");
						break;
					case "PORT":
						string[] parts = arg.Split(',');
						activeEndPoint = new IPEndPoint(IPAddress.Parse(string.Join(".", parts, 0, 4)),
							int.Parse(parts[4]) * 256 + int.Parse(parts[5]));
						ReleasePasv();
						Reply("200 PORT command successful.");
						break;
					case "EPRT":
						string[] fields = arg.Split(arg[0]);
						activeEndPoint = new IPEndPoint(IPAddress.Parse(fields[2]), int.Parse(fields[3]));
						ReleasePasv();
						Reply("200 EPRT command successful.");
						break;
					case "LIST":
					case "NLST":
						List(arg, command == "NLST");
						break;
					case "RETR":
						Retrieve(arg);
						break;
					case "STOR":
					case "APPE":
						Store(arg, command == "APPE");
						break;
					case "AUTH":
						return StartTls(arg);
					case "PBSZ":
						Reply(certificate == null ? "503 AUTH first." : "200 PBSZ=0");
						break;
					case "PROT":
						string level = arg.Trim().ToUpperInvariant();
						if (certificate == null) Reply("503 AUTH first.");
						else if (level != "P" && level != "C") Reply("504 Protection level not supported.");
						else
						{
							protectData = level == "P";
							Reply("200 Protection level set to " + level + ".");
						}
						break;
					case "SITE":
						Site(arg);
						break;
					case "DELE":
						string file = dirStack.MakeFileName(arg);
						if (!Rights(Path.GetDirectoryName(file)).CanDelete) Refuse();
						else if (!File.Exists(file)) Reply("550 File not found.");
						else
						{
							File.Delete(file);
							Reply("250 File deleted.");
						}
						break;
					case "MKD":
					case "XMKD":
						string newDir = dirStack.MakeDirectoryName(arg);
						if (!Rights(ParentOf(newDir)).CanWrite) Refuse();
						else
						{
							Directory.CreateDirectory(newDir);
							Reply(string.Format("257 \"{0}\" directory created.", arg));
						}
						break;
					case "RMD":
					case "XRMD":
						string oldDir = dirStack.MakeDirectoryName(arg);
						if (!Rights(ParentOf(oldDir)).CanDelete) Refuse();
						else
						{
							Directory.Delete(oldDir);
							Reply("250 Directory removed.");
						}
						break;
					case "RNFR":
						string from = dirStack.MakeFileName(arg);
						if (!File.Exists(from)) from = dirStack.MakeDirectoryName(arg).TrimEnd('\\', '/');
						if (!Rights(Path.GetDirectoryName(from)).CanWrite) Refuse();
						else if (!File.Exists(from) && !Directory.Exists(from)) Reply("550 File not found.");
						else
						{
							renameFrom = from;
							Reply("350 Ready for RNTO.");
						}
						break;
					case "RNTO":
						string to = dirStack.MakeFileName(arg);
						if (renameFrom == null) Reply("503 RNFR required first.");
						else if (!Rights(Path.GetDirectoryName(to)).CanWrite) Refuse();
						else
						{
							if (Directory.Exists(renameFrom)) Directory.Move(renameFrom, to);
							else File.Move(renameFrom, to);
							Reply("250 Rename successful.");
						}
						renameFrom = null;
						break;
					default:
						Reply("502 Command not implemented.");
						break;
				}
			}
			catch (SocketException ex)
			{
				Reply("425 Can't open data connection: " + ex.Message);
			}
			catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException || ex is FormatException)
			{
				Reply("550 " + ex.Message);
			}
			return true;
		}

		bool Login(string password)
		{
			if (userName != "" && users.PasswordOK(userName, password))
			{
				UserRecord rec = users.GetUserRecord(userName);
				if (rec != null && !rec.Disabled)
				{
					user = rec;
					dirStack = new DirectoryStack(rec.HomeDirectory);
					AddToLog(string.Format("User {0} logged in", userName));
					Reply(string.Format("230 User {0} logged in.", userName));
					return true;
				}
			}
			AddToLog(string.Format("Login refused for {0}", userName));
			if (lockout != null)
			{
				int errors = 0;
				if (lockout.RegisterIp(connString, clientAddress, lockoutOptions.ErrorsCount, lockoutOptions.GracePeriod,
					lockoutOptions.LockoutPeriod, ref errors))
				{
					AddToLog(string.Format("{0} locked out after {1} failed logins", clientAddress, errors));
					Reply("421 Too many failed logins, your address is locked out.");
					return false;
				}
			}
			Reply("530 Login incorrect.");
			return true;
		}

		SslProtocols TlsProtocols()
		{
			SslProtocols protocols = SslProtocols.None;
			if (serverOptions.UseTls10) protocols |= SslProtocols.Tls;
			if (serverOptions.UseTls11) protocols |= SslProtocols.Tls11;
			if (serverOptions.UseTls12) protocols |= SslProtocols.Tls12;
			return protocols;
		}

		/// <summary>
		/// The PKCS#12 file CertFileName, or with no file name the local machine's certificate
		/// whose serial number is CertSerialNumber; null when there is none.
		/// </summary>
		X509Certificate2 LoadCertificate()
		{
			try
			{
				if (serverOptions.CertFileName != "")
					return new X509Certificate2(serverOptions.CertFileName, serverOptions.CertFilePassword);
				X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
				store.Open(OpenFlags.ReadOnly);
				try
				{
					X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindBySerialNumber, serverOptions.CertSerialNumber, false);
					return found.Count > 0 ? found[0] : null;
				}
				finally
				{
					store.Close();
				}
			}
			catch (Exception ex)
			{
				AddToLog("Certificate not loaded: " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// AUTH TLS: the control connection becomes an SslStream; false when the handshake fails.
		/// </summary>
		bool StartTls(string mechanism)
		{
			string name = mechanism.Trim().ToUpperInvariant();
			if (!serverOptions.AllowTls || (name != "TLS" && name != "SSL"))
			{
				Reply("502 AUTH " + mechanism + " not supported.");
				return true;
			}
			X509Certificate2 cert = LoadCertificate();
			if (cert == null)
			{
				Reply("534 No server certificate.");
				return true;
			}
			Reply("234 AUTH " + name + " successful.");
			StateObject state = new StateObject(new SslStream(controlStream, false));
			ManualResetEvent done = new ManualResetEvent(false);
			state.sslStream.BeginAuthenticateAsServer(cert, false, TlsProtocols(), false, ar =>
			{
				StateObject st = (StateObject)ar.AsyncState;
				try { st.sslStream.EndAuthenticateAsServer(ar); }
				catch (Exception ex) { st.ex = ex; }
				done.Set();
			}, state);
			if (!done.WaitOne(TimeSpan.FromMinutes(1))) state.ex = new TimeoutException("TLS handshake timed out");
			if (state.ex != null)
			{
				AddToLog("TLS handshake failed: " + state.ex.Message);
				return false;
			}
			certificate = cert;
			controlStream = state.sslStream;
			reader = new StreamReader(controlStream, Encoding.UTF8);
			AddToLog("TLS session established: " + state.sslStream.SslProtocol);
			return true;
		}

		/// <summary>
		/// SITE DOS, ZIP, UNZIP and COPY, each behind its right.
		/// </summary>
		void Site(string arg)
		{
			string rest, second;
			string command = SplitAtSpace(arg, out rest).ToUpperInvariant();
			rest = rest.Trim();
			string first = SplitAtSpace(rest, out second);
			second = second.Trim();
			string folder = dirStack.GetCurrentPhysicalPath();
			bool allowed = command == "DOS" ? user.CanSiteDos : command == "COPY" ? user.CanSiteCopy : user.CanSiteZip;
			if (Array.IndexOf(new[] { "DOS", "ZIP", "UNZIP", "COPY" }, command) < 0)
			{
				Reply("502 SITE " + command + " not implemented.");
				return;
			}
			if (!allowed)
			{
				Refuse();
				return;
			}
			try
			{
				switch (command)
				{
					case "DOS":
						System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c " + rest)
						{
							WorkingDirectory = Path.GetFullPath(folder),
							UseShellExecute = false,
							RedirectStandardOutput = true,
							RedirectStandardError = true
						};
						using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(psi))
						{
							string error = process.StandardError.ReadToEndAsync().Result;
							string output = process.StandardOutput.ReadToEnd() + error;
							process.WaitForExit();
							List<string> lines = new List<string>(output.Replace("\r\n", "\n").TrimEnd('\n').Split('\n'));
							lines.Add("SITE DOS command done.");
							ReplyLines(200, lines);
						}
						break;
					case "ZIP":
						string archive = dirStack.MakeFileName(first);
						string source = dirStack.MakeFileName(second);
						if (Directory.Exists(source)) ZipFile.CreateFromDirectory(source, archive);
						else
							using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
								zip.CreateEntryFromFile(source, Path.GetFileName(source));
						Reply("200 " + first + " created.");
						break;
					case "UNZIP":
						ZipFile.ExtractToDirectory(dirStack.MakeFileName(first), folder);
						Reply("200 " + first + " extracted.");
						break;
					case "COPY":
						File.Copy(dirStack.MakeFileName(first), dirStack.MakeFileName(second));
						Reply("200 " + first + " copied to " + second + ".");
						break;
				}
			}
			catch (Exception ex)
			{
				Reply("550 " + ex.Message);
			}
		}

		/// <summary>
		/// The text up to its first space; the rest after that space goes to tail ("" with none).
		/// </summary>
		static string SplitAtSpace(string text, out string tail)
		{
			int space = text.IndexOf(' ');
			tail = space < 0 ? "" : text.Substring(space + 1);
			return space < 0 ? text : text.Substring(0, space);
		}

		void Refuse()
		{
			Reply("550 Permission denied.");
		}

		static string ParentOf(string directory)
		{
			return Path.GetDirectoryName(directory.TrimEnd('\\', '/'));
		}

		/// <summary>
		/// The user's rights in a folder: a record for the user in the folder's _userRights.xml
		/// stands instead of the user's own.
		/// </summary>
		UserRecord Rights(string folder)
		{
			FolderRights record = FolderRecord(folder);
			if (record == null) return user;
			return new UserRecord { UserName = user.UserName, CanRead = record.CanRead, CanWrite = record.CanWrite, CanList = record.CanList, CanDelete = record.CanDelete };
		}

		/// <summary>
		/// The user's record in the folder's _userRights.xml; null when there is none.
		/// </summary>
		FolderRights FolderRecord(string folder)
		{
			return new FolderRightsList(folder.TrimEnd('\\', '/')).GetRecord(user.UserName);
		}

		void ChangeDirectory(string directory)
		{
			DirItem[] saved = dirStack.ToArray();
			try
			{
				dirStack.ChangeDirectory(directory);
				Reply("250 CWD command successful.");
			}
			catch (Exception ex) when (ex is IOException || ex is ArgumentException)
			{
				dirStack.Clear();
				for (int i = saved.Length - 1; i >= 0; i--) dirStack.Push(saved[i]);
				Reply("550 " + ex.Message);
			}
		}

		void Passive(bool extended)
		{
			ReleasePasv();
			activeEndPoint = null;
			IPAddress local = ((IPEndPoint)controlSocket.LocalEndPoint).Address;
			int port = 0;
			if (serverOptions.UsePortRanges)
			{
				lock (portStack)
				{
					if (portStack.Count == 0)
					{
						Reply("425 No free data port.");
						return;
					}
					port = portStack.Pop();
				}
				pasvPort = port;
			}
			pasvListener = new TcpListener(local, port);
			pasvListener.Start();
			port = ((IPEndPoint)pasvListener.LocalEndpoint).Port;
			if (extended)
			{
				Reply(string.Format("229 Entering Extended Passive Mode (|||{0}|)", port));
				return;
			}
			IPAddress address = local.IsIPv4MappedToIPv6 ? local.MapToIPv4() : local;
			if (serverOptions.UsePortRanges && serverOptions.RouterAddress != "")
				address = IPAddress.Parse(serverOptions.RouterAddress);
			Reply(string.Format("227 Entering Passive Mode ({0},{1},{2})", address.ToString().Replace('.', ','), port / 256, port % 256));
		}

		/// <summary>
		/// Stops the passive listener and gives its port back to the shared stack.
		/// </summary>
		void ReleasePasv()
		{
			if (pasvListener != null) pasvListener.Stop();
			pasvListener = null;
			if (pasvPort >= 0)
				lock (portStack) portStack.Push(pasvPort);
			pasvPort = -1;
		}

		/// <summary>
		/// The data connection that PASV, EPSV, PORT or EPRT prepared.
		/// </summary>
		Stream OpenDataStream()
		{
			Socket socket;
			if (pasvListener != null)
			{
				if (!pasvListener.Server.Poll(60000000, SelectMode.SelectRead))
					throw new SocketException((int)SocketError.TimedOut);
				socket = pasvListener.AcceptSocket();
				ReleasePasv();
			}
			else if (activeEndPoint != null)
			{
				socket = new Socket(activeEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				socket.Connect(activeEndPoint);
			}
			else throw new SocketException((int)SocketError.NotConnected);
			Stream stream = new NetworkStream(socket, true);
			if (!protectData) return stream;
			SslStream ssl = new SslStream(stream, false);
			ssl.AuthenticateAsServer(certificate, false, TlsProtocols(), false);
			return ssl;
		}

		/// <summary>
		/// Sends 150 and opens the data connection for a file's transfer; the file is closed if that fails.
		/// </summary>
		Stream OpenTransfer(Stream fileStream, string name)
		{
			Reply("150 Opening data connection for " + name + ".");
			try { return OpenDataStream(); }
			catch { fileStream.Close(); throw; }
		}

		void List(string arg, bool namesOnly)
		{
			string name = arg.Trim();
			// Options such as "-la" are passed over.
			while (name.StartsWith("-"))
			{
				SplitAtSpace(name, out name);
				name = name.TrimStart();
			}
			string folder = name == "" ? dirStack.GetCurrentPhysicalPath() : dirStack.MakeDirectoryName(name);
			if (!Directory.Exists(folder))
			{
				Reply("550 Directory not found.");
				return;
			}
			if (!Rights(folder).CanList)
			{
				Refuse();
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (FileSystemInfo entry in new DirectoryInfo(folder).GetFileSystemInfos())
			{
				FileSystemInfo item = entry;
				if (string.Compare(item.Name, FolderRightsList.defaultFileName.TrimStart('\\'), true) == 0) continue;
				// A shortcut is listed as its target, under the target's name.
				if (item.Extension.ToLowerInvariant() == ".lnk")
				{
					string target = new ShellShortcut(item.FullName).Path;
					if (Directory.Exists(target)) item = new DirectoryInfo(target);
					else if (File.Exists(target)) item = new FileInfo(target);
				}
				bool isDir = item is DirectoryInfo;
				if (isDir)
				{
					FolderRights rights = FolderRecord(item.FullName);
					if (rights != null && rights.Hidden) continue;
				}
				if (namesOnly) sb.Append(item.Name);
				else if (serverOptions.SystemType == 1)
					sb.Append(item.LastWriteTime.ToString("MM-dd-yy  hh:mmtt", CultureInfo.InvariantCulture))
						.Append(isDir ? "       <DIR>         " : string.Format(" {0,20}", ((FileInfo)item).Length)).Append(' ').Append(item.Name);
				else
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0} 1 owner group {1,15} {2} {3}", isDir ? "drwxr-xr-x" : "-rw-r--r--",
						isDir ? 0 : ((FileInfo)item).Length, item.LastWriteTime.ToString("MMM dd HH:mm", CultureInfo.InvariantCulture), item.Name);
				sb.Append("\r\n");
			}
			Reply("150 Opening data connection for directory list.");
			using (Stream data = OpenDataStream())
			{
				byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
				data.Write(bytes, 0, bytes.Length);
			}
			Reply("226 Transfer complete.");
		}

		void Retrieve(string arg)
		{
			string file = dirStack.MakeFileName(arg);
			if (!Rights(Path.GetDirectoryName(file)).CanRead) Refuse();
			else if (!File.Exists(file)) Reply("550 File not found.");
			else
			{
				Stream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
				StreamSender sender = new StreamSender(fileStream, OpenTransfer(fileStream, arg), new AutoResetEvent(false), serverOptions.BufSize * 1024);
				sender.SendStream();
				Reply(sender.ErrorString == "" ? "226 Transfer complete." : "426 " + sender.ErrorString);
			}
		}

		void Store(string arg, bool append)
		{
			string file = dirStack.MakeFileName(arg);
			if (!Rights(Path.GetDirectoryName(file)).CanWrite)
			{
				Refuse();
				return;
			}
			if (user.Quota > 0)
			{
				long used = 0;
				foreach (string f in Directory.GetFiles(dirStack.RootDirectory, "*", SearchOption.AllDirectories))
					used += new FileInfo(f).Length;
				if (used >= user.Quota * 1024L * 1024L)
				{
					Reply("552 Quota exceeded.");
					return;
				}
			}
			Stream fileStream = new FileStream(file, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
			StreamReceiver receiver = new StreamReceiver(OpenTransfer(fileStream, arg), fileStream, new AutoResetEvent(false), serverOptions.BufSize * 1024);
			receiver.ReceiveStream();
			Reply(receiver.ErrorString == "" ? "226 Transfer complete." : "426 " + receiver.ErrorString);
		}
	}
}
