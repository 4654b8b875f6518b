/*
 * Appends lines to one log file per day and reads a day's file back. File access is serialized
 * with a system-wide named mutex, so any process that opens a mutex with the same name also waits.
 */
using System;
using System.IO;
using System.Threading;

namespace GalraNex.FtpServer.Data
{
  /// <summary>
  /// A class to manage writing/reading of log file.
  /// </summary>
  public class LogFileManager : IDisposable
  {
    private readonly string logPath = "";
    private Mutex mutex = null;

    public AdditionalLogDelegate OnAdditionalLog { get; set; } = null;

    /// <summary>
    /// Init the object.
    /// </summary>
    public LogFileManager(string logPath)
    {
      this.logPath = logPath;
      mutex = new Mutex(false, "MailServerNetLogLock");
    }

    public void Dispose()
    {
      mutex.Close();
    }

    private string MakeFileName(DateTime dateTime)
    {
      // The yyMMdd format gives six digits, so each day gets its own fs file under logPath, and
      // writes made on the same day append to it.
      return logPath + "\\fs" + dateTime.ToString("yyMMdd") + ".log";
    }

    public void WriteToLogFile(string s)
    {
      mutex.WaitOne();
      try {
        using( StreamWriter sw = new StreamWriter( MakeFileName( DateTime.Now ), true ) ) {
          sw.WriteLine( s );
          // The handler runs while the mutex is held and the file is open, so a slow handler
          // delays every other writer.
          if( OnAdditionalLog != null ) OnAdditionalLog( this, s );
        }
      }
      finally {
        mutex.ReleaseMutex();
      }
    }

    public string GetLogText( DateTime dateTime )
    {
      string fName = MakeFileName( dateTime );
      if( !File.Exists( fName ) ) throw new Exception( "Log for selected date not found..." );

      mutex.WaitOne();
      try {
        using( StreamReader sr = new StreamReader( MakeFileName( dateTime ) ) ) {
          return sr.ReadToEnd();
        }
      }
      finally {
        mutex.ReleaseMutex();
      }
    }
  }
}
