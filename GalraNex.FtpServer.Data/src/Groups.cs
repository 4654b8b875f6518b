/*
 * Stores groups and their permission flags in the Groups table, on SQLite or SQL Server as chosen
 * at construction. A new GroupRecord allows read and list and denies everything else. Its RecNo
 * stays -1 unless GetGroupRecord fills it from the table. Each method opens its own connection,
 * runs one statement keyed by group name, and closes the connection in a finally block. Updates
 * and deletes then pass the change to Users, built from the same connection string and flag, while
 * the group connection is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace GalraNex.FtpServer.Data
{
  public class GroupRecord
  {
    public int RecNo { get; set; } = -1;
    public string GroupName { get; set; } = "";
    public bool CanRead { get; set; } = true;
    public bool CanWrite { get; set; } = false;
    public bool CanList { get; set; } = true;
    public bool CanDelete { get; set; } = false;
    public bool CanSiteDos { get; set; } = false;
    public bool CanSiteZip { get; set; } = false;
    public bool CanSiteCopy { get; set; } = false;
  }

  public class Groups : IGroups
  {
    private readonly string connString = "";
    private readonly bool sqLite = false;

    public Groups( string connString, bool SqLite )
    {
      this.connString = connString;
      sqLite = SqLite;
    }
  
    public List<string> GetGroupNames()
    {
      List<string> lst = new List<string>();
      IDbConnection cn = DbUtils.CreateDbConnection( sqLite, connString );
      cn.Open();
      try {
        string cmdSt = "SELECT GroupName FROM Groups ORDER BY GroupName";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, cn );
        IDataReader dr = cmd.ExecuteReader();
        try {
          while( dr.Read() ) {
            // Trim removes any padding a fixed-width column returns, so the names listed here
            // match the names passed to the other methods.
            string groupName = Convert.ToString( dr[ "GroupName" ] ).Trim();
            lst.Add( groupName );
          }
          return lst;
        }
        finally {
          dr.Close();
        }
      }
      finally {
        cn.Close();
      }
    }

    public GroupRecord GetGroupRecord( string groupName )
    {
      IDbConnection cn = DbUtils.CreateDbConnection( sqLite, connString );
      cn.Open();
      try {
        string cmdSt = "SELECT RecNo,GroupName,CanRead,CanWrite,CanList,CanDelete,CanSiteDos," +
          "CanSiteZip,CanSiteCopy FROM Groups WHERE GroupName=@GroupName";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, cn );
        DbUtils.AddParameter( cmd, "@GroupName", groupName, sqLite );
        IDataReader dr = cmd.ExecuteReader();
        try {
          // Only the first matching row is used. When nothing matches, the method returns null,
          // which callers must check before reading permissions.
          if( dr.Read() ) {
            GroupRecord gr = new GroupRecord();
            gr.RecNo = Convert.ToInt32( dr[ "RecNo" ] );
            gr.GroupName = Convert.ToString( dr[ "GroupName" ] ).Trim();
            // A NULL in any flag column makes Convert.ToBoolean throw on DBNull, so every flag
            // must hold a value.
            gr.CanRead = Convert.ToBoolean( dr[ "CanRead" ] );
            gr.CanWrite = Convert.ToBoolean( dr[ "CanWrite" ] );
            gr.CanList = Convert.ToBoolean( dr[ "CanList" ] );
            gr.CanDelete = Convert.ToBoolean( dr[ "CanDelete" ] );
            gr.CanSiteDos = Convert.ToBoolean( dr[ "CanSiteDos" ] );
            gr.CanSiteZip = Convert.ToBoolean( dr[ "CanSiteZip" ] );
            gr.CanSiteCopy = Convert.ToBoolean( dr[ "CanSiteCopy" ] );
            return gr;
          }
          return null;
        }
        finally {
          dr.Close();
        }
      }
      finally {
        cn.Close();
      }
    }

    public void InsertGroupRecord( GroupRecord groupRecord )
    {
      IDbConnection cn = DbUtils.CreateDbConnection( sqLite, connString );
      cn.Open();
      try {
        // RecNo is left out of the insert, so any value set on the record is ignored.
        string insCmd = "INSERT INTO Groups (GroupName,CanRead,CanWrite,CanList,CanDelete,CanSiteDos,CanSiteZip,CanSiteCopy) " +
          "VALUES(@GroupName,@CanRead,@CanWrite,@CanList,@CanDelete,@CanSiteDos,@CanSiteZip,@CanSiteCopy)";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, insCmd, cn );
        DbUtils.AddParameter( cmd, "@GroupName", groupRecord.GroupName, sqLite );
        DbUtils.AddParameter( cmd, "@CanRead", groupRecord.CanRead, sqLite );
        DbUtils.AddParameter( cmd, "@CanWrite", groupRecord.CanWrite, sqLite );
        DbUtils.AddParameter( cmd, "@CanList", groupRecord.CanList, sqLite );
        DbUtils.AddParameter( cmd, "@CanDelete", groupRecord.CanDelete, sqLite );
        DbUtils.AddParameter( cmd, "@CanSiteDos", groupRecord.CanSiteDos, sqLite );
        DbUtils.AddParameter( cmd, "@CanSiteZip", groupRecord.CanSiteZip, sqLite );
        DbUtils.AddParameter( cmd, "@CanSiteCopy", groupRecord.CanSiteCopy, sqLite );
        cmd.ExecuteNonQuery();
      }
      finally {
        cn.Close();
      }
    }

    public void UpdateGroupRecord( GroupRecord groupRecord )
    {
      IDbConnection cn = DbUtils.CreateDbConnection( sqLite, connString );
      cn.Open();
      try {
        // Rows are matched by GroupName and RecNo is ignored, so this method cannot rename a
        // group. A name with no row updates nothing but is still passed to Users.GroupUpdated.
        string cmdSt = "UPDATE Groups SET CanRead=@CanRead,CanWrite=@CanWrite" +
          ",CanList=@CanList,CanDelete=@CanDelete,CanSiteDos=@CanSiteDos" +
          ",CanSiteZip=@CanSiteZip,CanSiteCopy=@CanSiteCopy" +
          " WHERE GroupName=@GroupName";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, cn );
        DbUtils.AddParameter( cmd, "@CanRead", groupRecord.CanRead, sqLite );
        DbUtils.AddParameter( cmd, "@CanWrite", groupRecord.CanWrite, sqLite );
        DbUtils.AddParameter( cmd, "@CanList", groupRecord.CanList, sqLite );
        DbUtils.AddParameter( cmd, "@CanDelete", groupRecord.CanDelete, sqLite );
        DbUtils.AddParameter( cmd, "@CanSiteDos", groupRecord.CanSiteDos, sqLite );
        DbUtils.AddParameter( cmd, "@CanSiteZip", groupRecord.CanSiteZip, sqLite );
        DbUtils.AddParameter( cmd, "@CanSiteCopy", groupRecord.CanSiteCopy, sqLite );
        DbUtils.AddParameter( cmd, "@GroupName", groupRecord.GroupName, sqLite );
        cmd.ExecuteNonQuery();

        // Users is notified only after the group row has changed. Because the call is inside the
        // same try, an exception there still closes this connection.
        Users users = new Users( connString, sqLite );
        users.GroupUpdated( groupRecord );
      }
      finally {
        cn.Close();
      }
    }

    public void DeleteGroupRecord( string groupName )
    {
      IDbConnection cn = DbUtils.CreateDbConnection( sqLite, connString );
      cn.Open();
      try {
        string cmdSt = "DELETE FROM Groups WHERE GroupName=@GroupName";
        IDbCommand cmd = DbUtils.CreateDbCommand( sqLite, cmdSt, cn );
        DbUtils.AddParameter( cmd, "@GroupName", groupName, sqLite );
        // The delete runs first and GroupDeleted follows. A name with no row deletes nothing but
        // is still passed to Users.
        cmd.ExecuteNonQuery();

        Users users = new Users( connString, sqLite );
        users.GroupDeleted( groupName );
      }
      finally {
        cn.Close();
      }
    }
  }
}
