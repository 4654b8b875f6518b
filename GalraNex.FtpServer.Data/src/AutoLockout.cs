/*
 * Tracks failed attempts per IP address and locks an address out for a set time once too many
 * failures fall inside a grace window. Each failure is one timestamped row in AutoLockout, and
 * each active lockout is an expiry time in LockedOut. RegisterIp reads the recent count, then
 * either writes a lockout through Lockout or records one more failure. IsLockedOut compares the
 * stored expiry with the current time, and Reset and CleanUpLockedOut empty the two tables. Every
 * public method opens and closes its own connection under one shared lock, which the private
 * helpers take again; C# locks allow this on the same thread.
 */
using System;
using System.Data;

namespace GalraNex.FtpServer.Data
{
  public class AutoLockout
  {
    /// <summary>
    /// When true, the SQLite provider is used, otherwise SQL Server. Every DbUtils call here passes
    /// this flag so that connection, command and parameter types match.
    /// </summary>
    private readonly bool sqLite = false;
    private readonly object theLock = new object();

    public AutoLockout( bool SqLite )
    {
      sqLite = SqLite;
    }

    public bool IsLockedOut( string connString, string ipAddress )
    {
      lock( theLock ) {
        IDbConnection conn = DbUtils.CreateDbConnection( sqLite, connString );
        conn.Open();
        try {
          string sql = "SELECT Expires FROM LockedOut WHERE IPAddress=@IPAddress";
          IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, sql, conn );
          DbUtils.AddParameter( cmd, "@IPAddress", ipAddress, sqLite );
          IDataReader dr = cmd.ExecuteReader();
          try {
            // Only the first row for the address is read; a missing row or a past expiry means the
            // address is not locked out.
            if( dr.Read() ) {
              DateTime expires = Convert.ToDateTime( dr[ "Expires" ] );
              if( expires > DateTime.Now ) return true;
            }
            else return false;
          }
          finally {
            dr.Close();
          }
          return false;
        }
        finally {
          conn.Close();
        }
      }
    }

    // return true if lockout occurs
    public bool RegisterIp( string connString, string ipAddress, int allowedErrorsCount,
      int gracePeriod, int lockoutPeriod, ref int errorsCount )
    {
      lock( theLock ) {
        IDbConnection conn = DbUtils.CreateDbConnection( sqLite, connString );
        conn.Open();
        try {
          // Sets the start of the window: with gracePeriod 5 and a call at 12:10, only failures
          // after 12:05 count.
          DateTime since = DateTime.Now.AddMinutes( -gracePeriod );
          errorsCount = GetCountSince( conn, ipAddress, since );
          // Example: with allowedErrorsCount 3 and three failures already in the window, the
          // address is locked out and this attempt is not stored. With two failures, this one is
          // stored and errorsCount becomes 3. A limit of 0 or less locks out on the first call.
          if( errorsCount >= allowedErrorsCount ) {
            Lockout( conn, ipAddress, DateTime.Now.AddMinutes( lockoutPeriod ) );
            return true;
          }

          RegisterError( conn, ipAddress );
          errorsCount += 1;
          return false;
        }
        finally {
          conn.Close();
        }
      }
    }

    private void RegisterError( IDbConnection conn, string ipAddress )
    {
      lock( theLock ) {
        string cmdSt = "INSERT INTO AutoLockout (IPAddress,DateTime) VALUES (@IPAddress,@DateTime)";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, conn );
        DbUtils.AddParameter( cmd, "@IPAddress", ipAddress, sqLite );
        DbUtils.AddParameter( cmd, "@DateTime", DateTime.Now, sqLite );
        cmd.ExecuteNonQuery();
      }
    }

    private int GetCountSince( IDbConnection conn, string ipAddress, DateTime dateTime )
    {
      lock( theLock ) {
        // Because the comparison is a strict >, a failure stamped exactly at the window start is
        // not counted.
        string cmdSt = "SELECT Count(*) FROM AutoLockout WHERE IPAddress=@IPAddress" +
          " AND DateTime>@DateTime";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, conn );
        DbUtils.AddParameter( cmd, "@IPAddress", ipAddress, sqLite );
        DbUtils.AddParameter( cmd, "@DateTime", dateTime, sqLite );
        return Convert.ToInt32( cmd.ExecuteScalar() );
      }
    }

    private int GetRecNo( IDbConnection conn, string ipAddress )
    {
      lock( theLock ) {
        string cmdSt = "SELECT RecNo FROM LockedOut WHERE IPAddress=@IPAddress";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, conn );
        DbUtils.AddParameter( cmd, "@IPAddress", ipAddress, sqLite );
        IDataReader dr = cmd.ExecuteReader();
        try {
          if( dr.Read() ) return Convert.ToInt32( dr[ "RecNo" ] );
          return -1;
        }
        finally {
          dr.Close();
        }
      }
    }

    private void Lockout( IDbConnection conn, string ipAddress, DateTime expires )
    {
      lock( theLock ) {
        // Updating the existing row instead of adding another keeps one lockout row per address
        // for lockouts written here. IsLockedOut, which reads only the first row, therefore sees
        // the latest expiry.
        int recno = GetRecNo( conn, ipAddress );
        if( recno == -1 ) {
          string cmdSt = "INSERT INTO LockedOut (IPAddress,Expires) VALUES (@IPAddress,@Expires)";
          IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, conn );
          DbUtils.AddParameter( cmd, "@IPAddress", ipAddress, sqLite );
          DbUtils.AddParameter( cmd, "@Expires", expires, sqLite );
          cmd.ExecuteNonQuery();
        }
        else {
          string cmdSt = "UPDATE LockedOut SET Expires=@Expires WHERE RecNo=@RecNo";
          IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, conn );
          DbUtils.AddParameter( cmd, "@Expires", expires, sqLite );
          DbUtils.AddParameter( cmd, "@RecNo", recno, sqLite );
          cmd.ExecuteNonQuery();
        }
      }
    }

    public void Reset( string connString )
    {
      lock( theLock ) {
        IDbConnection conn = DbUtils.CreateDbConnection( sqLite, connString );
        conn.Open();
        try {
          string s = "";
          // Only the failure history is cleared; LockedOut rows remain. SQLite has no TRUNCATE, so
          // it deletes every row instead.
          if( sqLite ) s = "DELETE FROM AutoLockout";
          else s = "TRUNCATE TABLE AutoLockout";
          IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, s, conn );
          cmd.ExecuteNonQuery();
        }
        finally {
          conn.Close();
        }
      }
    }

    public void CleanUpLockedOut( string connString )
    {
      lock( theLock ) {
        IDbConnection conn = DbUtils.CreateDbConnection( sqLite, connString );
        conn.Open();
        try {
          // Removes only lockouts whose expiry has passed. IsLockedOut already ignores expired
          // rows, so this just trims the table.
          string sql = "DELETE FROM LockedOut WHERE Expires<@Current";
          IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, sql, conn );
          DbUtils.AddParameter( cmd, "@Current", DateTime.Now, sqLite );
          cmd.ExecuteNonQuery();
        }
        finally {
          conn.Close();
        }
      }
    }
  }
}
