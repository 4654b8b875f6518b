/*
 * Copies inStream to outStream until Read returns 0 and then signals doneEvent, with the chunk
 * size fixed at construction. It follows the same pattern as StreamReceiver: any exception except
 * ThreadAbortException sets ErrorString and still signals, and both streams are closed in every
 * case.
 */
using System;
using System.IO;
using System.Threading;

namespace GalraNex.FtpServer.Ftp
{
	public class StreamSender
	{
		Stream inStream;
		Stream outStream;
		AutoResetEvent doneEvent;
		private readonly int bufSize = 32768;
		public string ErrorString { get; private set; } = "";

		public void SendStream()
		{
			int read;
			byte[] buffer = new byte[bufSize];
			try
			{
				do
				{
					read = inStream.Read(buffer, 0, bufSize);
					if (read > 0)
						outStream.Write(buffer, 0, read);
				} while (read > 0);
				doneEvent.Set();
			}
			catch (ThreadAbortException)
			{
				//Just fall through
			}
			catch (Exception ex)
			{
				ErrorString = "Error: Unable to send stream: " + ex.Message;
				if (ex.InnerException != null) ErrorString = ErrorString+ " " + ex.InnerException.Message;
				doneEvent.Set();
			}
			finally
			{
				inStream.Close();
				outStream.Close();
			}

		}
		public StreamSender(Stream inStream, Stream outStream, AutoResetEvent doneEvent, int bufSize)
		{
			this.inStream = inStream;
			this.outStream = outStream;
			this.doneEvent = doneEvent;
			this.bufSize = bufSize;
		}
	}
}
