/*
 * Stores FTP user accounts in a Users table in either a SQLite or a SqlClient database, picked by
 * the flag given to the constructor and passed to every DbUtils call. Each public method works
 * through a connection it opens for that call, so no connection or row data is kept between calls.
 * Passwords are written only as Security.HashPassword output. PasswordOK hashes the attempt the
 * same way and compares the two, and GetUserPassword converts a row still stored with a _clear_
 * prefix the first time it reads it. GroupUpdated and GroupDeleted push group changes down onto
 * the user rows that carry that group's name.
 */
using GalraNex.FTP;
using System;
using System.Collections.Generic;
using System.Data;

namespace GalraNex.FtpServer.Data
{
    public class Users : IUsers
    {
        /// <summary>
        /// Handed unchanged to DbUtils.CreateDbConnection each time a method opens a connection.
        /// </summary>
        private readonly string connString = "";
        /// <summary>
        /// True selects SQLite: UpdateUserRecord builds an SQLiteCommand when set and a SqlClient
        /// SqlCommand otherwise, and every DbUtils call receives the same flag.
        /// </summary>
        private readonly bool sqLite = false;

        public Users(string connString, bool SqLite)
        {
            this.connString = connString;
            sqLite = SqLite;
        }

        /// <summary>
        /// Returns all user names in ascending order with surrounding whitespace trimmed; an empty
        /// table yields an empty list, not null.
        /// </summary>
        public List<string> GetUserNames()
        {
            List<string> names = new List<string>();

            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                string cmdString = "SELECT UserName FROM Users ORDER BY UserName";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        names.Add(Convert.ToString(rdr["UserName"]).Trim());
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// returns the requested user by login id
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public UserRecord GetUserRecord(string userName)
        {
            // Returns null when no row matches; if several rows share the name, only the first one
            // the reader returns is mapped.
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                string cmdString = "SELECT RecNo,UserName,HomeDirectory,Quota,Disabled,GroupName,CanRead,CanWrite,CanList,CanDelete,CanSiteDos,CanSiteZip,CanSiteCopy FROM Users WHERE UserName=@UserName";

                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@UserName", userName, sqLite);
                using (IDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        // The Password column is not selected, so the returned record carries no
                        // password.
                        UserRecord userRecord = new UserRecord();
                        // Convert.ToInt32 and Convert.ToBoolean throw on a NULL column value, so
                        // RecNo, Quota and the flag columns must hold values for the record to
                        // load.
                        userRecord.RecNo = Convert.ToInt32(rdr["RecNo"]);
                        userRecord.UserName = Convert.ToString(rdr["UserName"]).Trim();
                        userRecord.HomeDirectory = Convert.ToString(rdr["HomeDirectory"]).Trim();
                        userRecord.Quota = Convert.ToInt32(rdr["Quota"]);
                        userRecord.Disabled = Convert.ToBoolean(rdr["Disabled"]);
                        userRecord.GroupName = Convert.ToString(rdr["GroupName"]).Trim();
                        userRecord.CanRead = Convert.ToBoolean(rdr["CanRead"]);
                        userRecord.CanWrite = Convert.ToBoolean(rdr["CanWrite"]);
                        userRecord.CanList = Convert.ToBoolean(rdr["CanList"]);
                        userRecord.CanDelete = Convert.ToBoolean(rdr["CanDelete"]);
                        userRecord.CanSiteDos = Convert.ToBoolean(rdr["CanSiteDos"]);
                        userRecord.CanSiteZip = Convert.ToBoolean(rdr["CanSiteZip"]);
                        userRecord.CanSiteCopy = Convert.ToBoolean(rdr["CanSiteCopy"]);
                        return userRecord;
                    }
                }
            }
            return null;
        }

        public int GetUserRecordNo(string userName)
        {
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                string cmdString = "SELECT RecNo FROM Users WHERE UserName=@UserName";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@UserName", userName, sqLite);

                // ExecuteScalar gives null when no row matches and DBNull when the RecNo column is
                // NULL; both map to -1.
                object rec = cmd.ExecuteScalar();
                if (rec == null || rec == DBNull.Value)
                    return -1;
                return Convert.ToInt32(rec);
            }
        }

        /// <summary>
        /// Removes every row with this name; a name with no row changes nothing and raises no
        /// error.
        /// </summary>
        public void DeleteUserRecord(string userName)
        {
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                string cmdString = "DELETE FROM Users WHERE UserName=@UserName";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@UserName", userName, sqLite);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// RecNo is not among the columns written. The password is stored as its
        /// Security.HashPassword result, so PasswordOK, which hashes the login attempt the same
        /// way, can match it.
        /// </summary>
        public void InsertUserRecord(UserRecord userRecord)
        {
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                string cmdString = "INSERT INTO Users (UserName,Password,HomeDirectory,Quota,Disabled,GroupName,CanRead,CanWrite,CanList,CanDelete,CanSiteDos,CanSiteZip,CanSiteCopy) VALUES (@UserName,@Password,@HomeDirectory,@Quota,@Disabled,@GroupName,@CanRead,@CanWrite,@CanList,@CanDelete,@CanSiteDos,@CanSiteZip,@CanSiteCopy)";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@UserName", userRecord.UserName, sqLite);
                DbUtils.AddParameter(cmd, "@Password", Security.HashPassword(userRecord.Password), sqLite);
                DbUtils.AddParameter(cmd, "@HomeDirectory", userRecord.HomeDirectory, sqLite);
                DbUtils.AddParameter(cmd, "@Quota", userRecord.Quota, sqLite);
                DbUtils.AddParameter(cmd, "@Disabled", userRecord.Disabled, sqLite);
                DbUtils.AddParameter(cmd, "@GroupName", userRecord.GroupName, sqLite);
                DbUtils.AddParameter(cmd, "@CanRead", userRecord.CanRead, sqLite);
                DbUtils.AddParameter(cmd, "@CanWrite", userRecord.CanWrite, sqLite);
                DbUtils.AddParameter(cmd, "@CanList", userRecord.CanList, sqLite);
                DbUtils.AddParameter(cmd, "@CanDelete", userRecord.CanDelete, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteDos", userRecord.CanSiteDos, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteZip", userRecord.CanSiteZip, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteCopy", userRecord.CanSiteCopy, sqLite);
                cmd.ExecuteNonQuery();
            }
        }

        public void UpdateUserRecord(UserRecord userRecord)
        {
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                IDbCommand cmd;
                // The command is built here rather than through DbUtils.CreateDbCommand, so the
                // connection is attached separately before it runs.
                if (sqLite)
                    cmd = new System.Data.SQLite.SQLiteCommand();
                else
                    cmd = new System.Data.SqlClient.SqlCommand();

                string cmdStringA = "UPDATE USERS SET UserName=@UserName,Password=@Password,HomeDirectory=@HomeDirectory,Quota=@Quota,Disabled=@Disabled,GroupName=@GroupName,CanRead=@CanRead,CanWrite=@CanWrite,CanList=@CanList,CanDelete=@CanDelete,CanSiteDos=@CanSiteDos,CanSiteZip=@CanSiteZip,CanSiteCopy=@CanSiteCopy WHERE RecNo=@RecNo";
                string cmdStringB = "UPDATE USERS SET UserName=@UserName,HomeDirectory=@HomeDirectory,Quota=@Quota,Disabled=@Disabled,GroupName=@GroupName,CanRead=@CanRead,CanWrite=@CanWrite,CanList=@CanList,CanDelete=@CanDelete,CanSiteDos=@CanSiteDos,CanSiteZip=@CanSiteZip,CanSiteCopy=@CanSiteCopy WHERE RecNo=@RecNo";

                // An empty Password keeps the stored one, because statement B leaves the Password
                // column out. Any other value, null included, selects statement A and stores its
                // hash. @Password is added only for A, since B has no placeholder for it.
                if (userRecord.Password != "")
                {
                    cmd.CommandText = cmdStringA;
                    DbUtils.AddParameter(cmd, "@Password", Security.HashPassword(userRecord.Password), sqLite);
                }
                else
                    cmd.CommandText = cmdStringB;

                // Rows are matched on RecNo rather than UserName, so this statement can rename a
                // user. The record needs the RecNo of an existing row, such as one read by
                // GetUserRecord; a RecNo with no row updates nothing.
                DbUtils.AddParameter(cmd, "@UserName", userRecord.UserName, sqLite);
                DbUtils.AddParameter(cmd, "@HomeDirectory", userRecord.HomeDirectory, sqLite);
                DbUtils.AddParameter(cmd, "@Quota", userRecord.Quota, sqLite);
                DbUtils.AddParameter(cmd, "@Disabled", userRecord.Disabled, sqLite);
                DbUtils.AddParameter(cmd, "@GroupName", userRecord.GroupName, sqLite);
                DbUtils.AddParameter(cmd, "@CanRead", userRecord.CanRead, sqLite);
                DbUtils.AddParameter(cmd, "@CanWrite", userRecord.CanWrite, sqLite);
                DbUtils.AddParameter(cmd, "@CanList", userRecord.CanList, sqLite);
                DbUtils.AddParameter(cmd, "@CanDelete", userRecord.CanDelete, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteDos", userRecord.CanSiteDos, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteZip", userRecord.CanSiteZip, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteCopy", userRecord.CanSiteCopy, sqLite);
                DbUtils.AddParameter(cmd, "@RecNo", userRecord.RecNo, sqLite);
                // The command was created without a connection, and ExecuteNonQuery refuses to run
                // a command that has none.
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A group was updated.  Update the user's rights
        /// </summary>
        /// <param name="groupRecord"></param>
        public void GroupUpdated(GroupRecord groupRecord)
        {
            // Copies the group's seven permission flags onto every user whose GroupName equals the
            // group's name, overwriting any values set per user. GroupName and the other user
            // columns are left as they are.
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite ,connString))
            {
                conn.Open();
                string cmdString = "UPDATE Users SET CanRead=@CanRead,CanWrite=@CanWrite,CanList=@CanList,CanDelete=@CanDelete,CanSiteDos=@CanSiteDos,CanSiteZip=@CanSiteZip,CanSiteCopy=@CanSiteCopy WHERE GroupName=@GroupName";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@CanRead", groupRecord.CanRead, sqLite);
                DbUtils.AddParameter(cmd, "@CanWrite", groupRecord.CanWrite, sqLite);
                DbUtils.AddParameter(cmd, "@CanList", groupRecord.CanList, sqLite);
                DbUtils.AddParameter(cmd, "@CanDelete", groupRecord.CanDelete, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteDos", groupRecord.CanSiteDos, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteZip", groupRecord.CanSiteZip, sqLite);
                DbUtils.AddParameter(cmd, "@CanSiteCopy", groupRecord.CanSiteCopy, sqLite);
                DbUtils.AddParameter(cmd, "@GroupName", groupRecord.GroupName, sqLite);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A group was deleted.  Move its users to the group None
        /// </summary>
        /// <param name="groupName"></param>
        public void GroupDeleted(string groupName)
        {
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite,connString))
            {
                conn.Open();
                // Users of the deleted group are moved to the literal group name None, so none are
                // left naming a group that no longer exists. No other column changes.
                string cmdString = "UPDATE Users SET GroupName='None' WHERE GroupName=@GroupName";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@GroupName", groupName, sqLite);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gets the user password
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        private string GetUserPassword(string userName)
        {
            // Returns null when no row matches or the Password column is NULL, which PasswordOK
            // treats as a failed login.
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                string cmdString = "SELECT Password FROM Users WHERE UserName=@UserName";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
                DbUtils.AddParameter(cmd, "@UserName", userName, sqLite);
                object obj = cmd.ExecuteScalar();
                if (obj == DBNull.Value || obj == null) return null;
                string thePwd = Convert.ToString(obj).Trim();
                // A value starting with the seven-character prefix _clear_ holds a plain password.
                // The prefix is cut off, the rest is hashed and written back on this still-open
                // connection, and the hash is returned. For example a stored _clear_pass becomes
                // HashPassword("pass"), and later reads find that hash with no prefix, so the
                // conversion happens only once.
                if (thePwd.StartsWith("_clear_"))
                {
                    thePwd = GalraNex.FTP.Security.HashPassword(thePwd.Substring(7));
                    UpdatePassword(userName,thePwd, conn);
                }
                return thePwd;
            }
        }

        /// <summary>
        /// Updates the password
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="thePwd"></param>
        private void UpdatePassword(string userName, string thePwd, IDbConnection conn)
        {
            // Runs on the caller's connection, which must already be open; this method neither
            // opens nor disposes it.
            string cmdString = "UPDATE Users SET Password=@Password WHERE UserName=@UserName";
            IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, cmdString, conn);
            DbUtils.AddParameter(cmd, "@Password", thePwd, sqLite);
            DbUtils.AddParameter(cmd, "@UserName", userName, sqLite);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Checks login and returns true or false.
        /// If anonymous, password is ignored
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool PasswordOK(string userName, string password)
        {
            // Disable password checking for anonymous users
            if (string.Compare(userName, "anonymous", true) == 0)
            {
                // The name is compared with anonymous ignoring case, and the password is then not
                // checked at all. Login succeeds only if such a user row exists and is not marked
                // Disabled.
                UserRecord anonRecord = GetUserRecord(userName);
                return anonRecord != null && !anonRecord.Disabled;
            }

            string pwd = GetUserPassword(userName);
            if (pwd == null)
                return false;

            // An unknown user was already rejected above. The attempt is hashed and compared
            // case-sensitively with the stored hash, so both sides must come from the same
            // HashPassword.
            string pwd1 = GalraNex.FTP.Security.HashPassword(password);
            return (string.Compare(pwd1, pwd, false) == 0);
        }
    }

}
