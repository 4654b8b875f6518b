/*
 * Creates, upgrades and drops the server's data store, with a boolean flag choosing between SQLite
 * and SQL Server. Setup copies template database files from the _dbtmp folder under the root
 * folder into the data folder. For SQL Server, the copied files are attached as a database named
 * FtpServerData, and CatchUp then adds any tables and columns the schema lacks. CatchUpSQLite
 * handles only the TLS column group. The factory and parameter helpers build SQLite or SQL Server
 * objects from the same flag, so callers must pass one flag consistently.
 */
using System;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;

namespace GalraNex.FtpServer.Data
{
  public class DbUtils
  {
    public static void CreateFtpServerSQLiteDb( out string connString, string rootFolder, 
      string dataFolder )
    {
      // The connection string and the copy target name the same file, and any file already there
      // is overwritten by the template.
      connString = string.Format( "Data Source={0}\\FtpServerData.db", dataFolder );
      string fNameSource = rootFolder + @"\_dbtmp\FtpServerData.db";
      string fNameDest = dataFolder + @"\FtpServerData.db";

      File.Copy( fNameSource, fNameDest, true );
    }

    public static void CreateFtpServerDataDb( string connString, string rootFolder, string dataFolder )
    {
      string masterConnString = connString;
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder( connString );
      // With the catalog cleared, the connection opens the server's default database, so the check
      // and the attach work before FtpServerData exists.
      if( builder.InitialCatalog != "" ) {
        builder.InitialCatalog = string.Empty;
        masterConnString = builder.ToString();
      }

      string mdfFile = dataFolder + @"\FtpServerData.mdf";
      string ldfFile = dataFolder + @"\FtpServerData_log.ldf";
      SqlConnection cn = new SqlConnection( masterConnString );
      cn.Open();
      try {
        SqlCommand cmd = new SqlCommand();
        cmd.Connection = cn;
        cmd.CommandText = "SELECT COUNT(*) FROM sys.databases WHERE NAME='FtpServerData'";
        int iCnt = Convert.ToInt32( cmd.ExecuteScalar() );
        // Attaches only when no database of that name exists, so a repeated call copies no files
        // and leaves the existing database as it is.
        if( iCnt == 0 ) {
          File.Copy( rootFolder + @"\_dbtmp\FtpServerData.mdf", mdfFile, true );
          File.Copy( rootFolder + @"\_dbtmp\FtpServerData_log.ldf", ldfFile, true );

          // The paths are spliced into SQL string literals, so each single quote is doubled to
          // keep each literal intact.
          cmd.CommandText = "CREATE DATABASE [FtpServerData] ON (NAME='Database', FILENAME='" +
            mdfFile.Replace( "'", "''" ) + "') LOG ON (NAME='Database_Log', FILENAME='" +
            ldfFile.Replace( "'", "''" ) + "') FOR ATTACH";
          cmd.ExecuteNonQuery();
        }
      }
      finally {
        cn.Close();
      }

      // Runs on the caller's original connection string, so the schema checks reach whatever
      // database that string names.
      CatchUp( connString );
    }

    public static void CatchUp( string connString )
    {
      SqlConnection cn = new SqlConnection( connString );
      cn.Open();
      try {
        int iCnt = 0;
        SqlCommand cmd = new SqlCommand();
        cmd.Connection = cn;
        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='ServerOptions' AND COLUMN_NAME='HidePasswords'";
        // SQL Server returns COUNT(*) as an int, which this direct cast relies on.
        iCnt = ( int )cmd.ExecuteScalar();
        // Each step tests for one table or column and, if it is missing, creates it and fills
        // existing rows with defaults. Running CatchUp again therefore repeats nothing already
        // present. Where a step adds several columns, only the first one is tested.
        if( iCnt == 0 ) {
          cmd.CommandText = "ALTER TABLE ServerOptions ADD HidePasswords bit";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD FtpTimeout int";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "UPDATE ServerOptions SET HidePasswords=1,FtpTimeout=30";
          cmd.ExecuteNonQuery();
        }

        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='AutoLockout'";
        iCnt = ( int )cmd.ExecuteScalar();
        if( iCnt == 0 ) {
          cmd.CommandText = "CREATE TABLE AutoLockout( RecNo int IDENTITY(1,1) NOT NULL, " +
            "IPAddress char(128), DateTime datetime);";
          cmd.ExecuteNonQuery();
        }

        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='LockedOut'";
        iCnt = ( int )cmd.ExecuteScalar();
        if( iCnt == 0 ) {
          cmd.CommandText = "CREATE TABLE LockedOut( RecNo int IDENTITY(1,1) NOT NULL, " +
            "IPAddress char(128), Expires datetime);";
          cmd.ExecuteNonQuery();
        }

        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='LockoutOptions'";
        iCnt = ( int )cmd.ExecuteScalar();
        if( iCnt == 0 ) {
          cmd.CommandText = "CREATE TABLE LockoutOptions( RecNo int IDENTITY(1,1) NOT NULL, " +
            "ProfileName nchar(64), Enabled bit, ErrorsCount int, " +
            "GracePeriod int, LockoutPeriod int);";
          cmd.ExecuteNonQuery();
          // Seeds a single profile named _Default: lockout disabled, ErrorsCount 10, GracePeriod
          // 1, LockoutPeriod 30.
          cmd.CommandText = "INSERT INTO LockoutOptions (ProfileName,Enabled,ErrorsCount," +
            "GracePeriod,LockoutPeriod) VALUES('_Default',0,10,1,30)";
          cmd.ExecuteNonQuery();
        }

        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='ServerOptions' AND COLUMN_NAME='Greeting'";
        iCnt = ( int )cmd.ExecuteScalar();
        if( iCnt == 0 ) {
          cmd.CommandText = "ALTER TABLE ServerOptions ADD Greeting nchar(512)";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "UPDATE ServerOptions SET Greeting=''";
          cmd.ExecuteNonQuery();
        }

        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='ServerOptions' AND COLUMN_NAME='BufSize'";
        iCnt = ( int )cmd.ExecuteScalar();
        if( iCnt == 0 ) {
          cmd.CommandText = "ALTER TABLE ServerOptions ADD BufSize int";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "UPDATE ServerOptions SET BufSize=32";
          cmd.ExecuteNonQuery();
		}

        cmd.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='ServerOptions' AND COLUMN_NAME='AllowTls'";
        iCnt = ( int )cmd.ExecuteScalar();
        // AllowTls stands for the whole TLS group. The six other columns are added only when it is
        // missing, and then all seven get defaults: TLS off, each listed protocol on, empty
        // certificate fields.
        if( iCnt == 0 ) {
          cmd.CommandText = "ALTER TABLE ServerOptions ADD AllowTls bit";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD UseTls10 bit";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD UseTls11 bit";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD UseTls12 bit";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD CertFileName nchar(255)";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD CertFilePassword nchar(255)";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "ALTER TABLE ServerOptions ADD CertSerialNumber nchar(255)";
          cmd.ExecuteNonQuery();
          cmd.CommandText = "UPDATE ServerOptions SET AllowTls=0,UseTls10=1,UseTls11=1,UseTls12=1,CertFileName='',CertFilePassword='',CertSerialNumber=''";
          cmd.ExecuteNonQuery();
        }
      }
      finally {
        cn.Close();
      }
    }

    public static bool SQLiteTableContainsColumn( SQLiteConnection conn, string tableName, string columnName )
    {
      string sql = string.Format( "PRAGMA table_info('{0}')", tableName.Replace( "'", "''" ) );
      SQLiteCommand cmd = new SQLiteCommand( sql, conn );
      bool contains = false;
      using( SQLiteDataReader reader = cmd.ExecuteReader() ) {
        // Stops at the first match. Names are trimmed and compared ignoring case, so allowtls
        // matches AllowTls.
        while( !contains && reader.Read() ) {
          string name = reader[ "name" ].ToString().Trim();
          contains = string.Compare( name, columnName, true ) == 0;
        }

        return contains;
      }
    }

    public static void SQLiteAddColumnToTable( SQLiteConnection conn, string tableName, string columnDefinition )
    {
      // Both values go into the statement exactly as passed, so callers supply fixed text such as
      // [AllowTls] bit.
      string sql = string.Format( "ALTER TABLE {0} ADD COLUMN {1}", tableName, columnDefinition );
      SQLiteCommand cmd = new SQLiteCommand( sql, conn );
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Check if table contains a column and alter table if needed
    /// </summary>
    public static void CatchUpSQLite( string connString )
    {
      SQLiteConnection cn = new SQLiteConnection( connString );
      cn.Open();
      try {
        // Repeats the AllowTls step of CatchUp with the same seven columns and defaults. The other
        // CatchUp steps have no SQLite counterpart here.
        if( !SQLiteTableContainsColumn( cn, "ServerOptions", "AllowTls" ) ) {
          SQLiteAddColumnToTable( cn, "ServerOptions", "[AllowTls] bit" );
          SQLiteAddColumnToTable( cn, "ServerOptions", "[UseTls10] bit" );
          SQLiteAddColumnToTable( cn, "ServerOptions", "[UseTls11] bit" );
          SQLiteAddColumnToTable( cn, "ServerOptions", "[UseTls12] bit" );
          SQLiteAddColumnToTable( cn, "ServerOptions", "[CertFileName] nchar(255)" );
          SQLiteAddColumnToTable( cn, "ServerOptions", "[CertFilePassword] nchar(255)" );
          SQLiteAddColumnToTable( cn, "ServerOptions", "[CertSerialNumber] nchar(255)" );
          string sql = "UPDATE ServerOptions SET AllowTls=0,UseTls10=1,UseTls11=1,UseTls12=1,CertFileName='',CertFilePassword='',CertSerialNumber=''";
          SQLiteCommand cmd = new SQLiteCommand( sql, cn  );
          cmd.ExecuteNonQuery();
        }
      }
      finally {
        cn.Close();
      }
    }

    public static void DropFtpServerDataDb( string connString )
    {
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder( connString );
      // Connecting without a catalog keeps this session out of FtpServerData, since SQL Server
      // refuses to drop a database that is in use.
      builder.InitialCatalog = "";

      SqlConnection cn = new SqlConnection( builder.ToString() );
      cn.Open();
      try {
        string cmdText = "DROP DATABASE FtpServerData";
        SqlCommand cmd = new SqlCommand( cmdText, cn );
        cmd.ExecuteNonQuery();
      }
      finally {
        cn.Close();
      }
    }

    public static void AddParameter( System.Data.IDbCommand cmd, string parameterName, object value,
      bool sqLite )
    {
      // If the command belongs to the other provider, the as cast yields null and the call throws
      // NullReferenceException.
      if( sqLite ) ( cmd as SQLiteCommand ).Parameters.AddWithValue( parameterName, value );
      else ( cmd as SqlCommand ).Parameters.AddWithValue( parameterName, value );
    }

    public static System.Data.IDbConnection CreateDbConnection( bool sqLite, string connString )
    {
      if( sqLite ) return new SQLiteConnection( connString );
      return new SqlConnection( connString );
    }

    public static System.Data.IDbCommand CreateDbCommand( bool sqLite, string cmdString,
      System.Data.IDbConnection conn )
    {
      // These direct casts throw InvalidCastException if the connection belongs to the other
      // provider.
      if( sqLite ) return new SQLiteCommand( cmdString, ( SQLiteConnection )conn );
      return new SqlCommand( cmdString, ( SqlConnection )conn );
    }

    public static System.Data.IDbDataAdapter CreateDbAdapter( bool sqLite, string cmdString,
      System.Data.IDbConnection conn )
    {
      if( sqLite ) return new SQLiteDataAdapter( cmdString, ( SQLiteConnection )conn );
      return new SqlDataAdapter( cmdString, ( SqlConnection )conn );
    }
  }


}
