/*
 * Runs an FTP server in the background. The constructor only stores the settings, options, users
 * and port stack. Start binds a TcpListener to IpAddress and the configured port, builds an
 * FtpListener from it and those stored objects, and runs its ProcessConnections on a new thread.
 * Stop stops the TCP listener, aborts that thread and waits for it to end, so Start must run
 * first.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using GalraNex.FtpServer.Data;

namespace GalraNex.FtpServer.Ftp
{
    public class FtpService
    {
        Thread thread;
        TcpListener tcpListener;
        FtpListener ftpListener;

        /// <summary>
        /// Ip Address from  which we accept connection
        /// </summary>
        public IPAddress IpAddress { get; set; } = IPAddress.Any;
        IServerOptions serverOptions;
        IServerSettings serverSettings;
        IUsers users;
        Stack<int> portStack;

        public void Start()
        {
            IPEndPoint ipEnd = new IPEndPoint(IpAddress, serverOptions.Port);
            tcpListener = new TcpListener(ipEnd);
            tcpListener.Start();

            //setup ftp listener
            ftpListener = new FtpListener(tcpListener, serverSettings, serverOptions, users, portStack)
            {
                WriteToLog = WriteToLog
            };
            thread = new Thread(new ThreadStart(ftpListener.ProcessConnections));
            thread.Start();
        }

        public void Stop()
        {
            tcpListener.Stop();
            thread.Abort();
            thread.Join();
        }

        public FtpService(IServerSettings serverSettings, IServerOptions serverOptions,
            IUsers users, Stack<int> portStack)
        {
            this.serverSettings = serverSettings;
            this.serverOptions = serverOptions;
            this.users = users;
            this.portStack = portStack;
        }

        /// <summary>
        /// Copied into the FtpListener when Start runs, so assign it beforehand.
        /// </summary>
        public AddToLogDelegate WriteToLog;
    }

    public delegate void AddToLogDelegate(string msg);
}
