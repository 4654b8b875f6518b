using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
		TcpListener pasvListener = null;
		int pasvPort = -1;
		IPEndPoint activeEndPoint = null;
		string renameFrom = null;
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
				string connString = serverSettings.ConnectionString;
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
			int space = line.IndexOf(' ');
			string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
			string arg = space < 0 ? "" : line.Substring(space + 1);
			if (serverOptions.LogFtpCommands)
				AddToLog(command == "PASS" && serverOptions.HidePasswords ? "PASS ***" : line);

			if (user == null && Array.IndexOf(new[] { "USER", "PASS", "QUIT", "NOOP", "SYST", "FEAT" }, command) < 0)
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
						ReplyLines(211, new[] { "Features:", " EPRT", " EPSV", " PASV", "End" });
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
			string connString = serverSettings.ConnectionString;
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
			FolderRights record = new FolderRightsList(folder.TrimEnd('\\', '/')).GetRecord(user.UserName);
			if (record == null) return user;
			return new UserRecord { UserName = user.UserName, CanRead = record.CanRead, CanWrite = record.CanWrite, CanList = record.CanList, CanDelete = record.CanDelete };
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
			return new NetworkStream(socket, true);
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
				name = name.IndexOf(' ') < 0 ? "" : name.Substring(name.IndexOf(' ') + 1).TrimStart();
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
					FolderRights rights = new FolderRightsList(item.FullName.TrimEnd('\\', '/')).GetRecord(user.UserName);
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
