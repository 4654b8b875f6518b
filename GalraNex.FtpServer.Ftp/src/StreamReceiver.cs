/*
 * Copies inStream to outStream in BufSize chunks until Read returns 0, then signals doneEvent. It
 * is meant to run on its own thread while the caller waits on that event. On a failure it fills
 * ErrorString before signalling, so an empty ErrorString after the wait means success. Both
 * streams are always closed.
 */
using System.IO;
using System.Threading;

namespace GalraNex.FtpServer.Ftp
{
	public class StreamReceiver
	{
		Stream inStream;
		Stream outStream;
		AutoResetEvent doneEvent;
		public string ErrorString { get; private set; } = "";
		public int BufSize { get; set; } = 32768;

		public void ReceiveStream()
		{
			int read = 0;
			byte[] buffer = new byte[BufSize];
			try
			{
				do
				{
					read = inStream.Read(buffer, 0, BufSize);
					if (read > 0)
						outStream.Write(buffer, 0, read);
				} while (read > 0);
				doneEvent.Set();
			}
			catch (ThreadAbortException)
			{
				//Just fall through
			}
			catch (System.Exception ex)
			{
				ErrorString = "Error: Unable to receive stream: " + ex.Message;
				if (ex.InnerException != null) this.ErrorString = this.ErrorString + " " + ex.InnerException.Message;
				doneEvent.Set();
			}
			finally
			{
				inStream.Close();
				outStream.Close();
			}
		}
		public StreamReceiver(Stream inStream, Stream outStream, AutoResetEvent doneEvent, int bufSize)
		{
			this.inStream = inStream;
			this.outStream = outStream;
			this.doneEvent = doneEvent;
			BufSize = bufSize;
		}
	}
}
