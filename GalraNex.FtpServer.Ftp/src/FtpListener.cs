using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;
using GalraNex.FtpServer.Data;

namespace GalraNex.FtpServer.Ftp
{
	internal class FtpListener
	{
		private TcpListener listener;
		private readonly IServerOptions serverOptions;
		private readonly IServerSettings serverSettings;
		private IUsers users;
		private readonly Stack<int> portStack;
		public AddToLogDelegate WriteToLog;

		/// <summary>
		/// Incremented only on the accepting thread, so each connection gets its own number.
		/// </summary>
		int connectionID = 0;
		public static string GetPeer(Socket s)
		{
			IPEndPoint ep = (IPEndPoint)s.RemoteEndPoint;
			return ep.Address.ToString();
		}
		void AddToLog(string msg)
		{
			WriteToLog?.Invoke(msg);
		}
		public FtpListener(TcpListener listener, IServerSettings serverSettings, IServerOptions serverOptions, IUsers users, Stack<int> portStack)
		{
			this.listener = listener;
			this.serverSettings = serverSettings;
			this.serverOptions = serverOptions;
			this.users = users;
			this.portStack = portStack;
		}
		/// <summary>
		/// Blocks accepting clients until the listener is stopped; each client runs on its own
		/// thread.
		/// </summary>
		public void ProcessConnections()
		{
			try
			{
				while (true)
				{
					Socket s = listener.AcceptSocket();
					try
					{
						AddToLog(string.Format("[FTP {0:d6} {1}] Received connection from {2}", connectionID,
							System.DateTime.Now.ToString("dd-MM-yy HH:mm:ss"), GetPeer(s)));
						FtpProcessor ftpProc = new FtpProcessor(s, serverSettings, serverOptions, users, connectionID, portStack);
						ftpProc.WriteToLog = WriteToLog;
						// Threads are foreground threads, so open sessions keep the process alive
						// after the listener stops.
						Thread thr = new Thread(new ThreadStart(ftpProc.RunTheServer));
						thr.Start();
					}
					catch
					{
						// A failure with one client, such as reading the peer of a socket reset
						// before it was accepted, closes only that socket; the loop goes on.
						s.Close();
					}
					connectionID++;
				}
			}
			catch
			{
				//ACCEPTSOCKET RAISES AN EXCEPTION WHEN STOP IS CALLED :)
				//Just fall through
			}		
		}

	}
}
