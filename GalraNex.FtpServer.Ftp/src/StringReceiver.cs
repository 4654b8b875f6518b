/*
 * Reads one line on a separate thread and signals lineReceivedEvent whether the read succeeds or
 * fails. Failures are reported only through the "Error:" prefix in ResultString, and end of stream
 * leaves it null.
 */
using System;
using System.IO;
using System.Threading;

namespace GalraNex.FtpServer.Ftp
{
	public class StringReceiver
	{
		public string ResultString { get; private set; }
		AutoResetEvent lineReceivedEvent;
		public StreamReader Reader { get; set; }
		public void WaitForString()
		{
			try
			{
				ResultString = Reader.ReadLine();
				lineReceivedEvent.Set();
			}
			catch (Exception ex)
			{
				ResultString = "Error: Unable to read the network stream: " + ex.Message;
				lineReceivedEvent.Set();
			}
		}
		public StringReceiver(StreamReader reader, AutoResetEvent lineReceivedEvent)
		{
			Reader = reader;
			this.lineReceivedEvent = lineReceivedEvent;
			ResultString = "";
		}
	}
}
