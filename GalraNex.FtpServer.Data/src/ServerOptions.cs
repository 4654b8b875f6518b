/*
 * Saves and loads the FTP server's options in a database table, and the constructor's flag picks
 * SQLite or SQL Server for every call. TryLoad runs the catch-up step that matches the flag and
 * then calls Load. Load copies the first row's columns into the inherited properties, and Update
 * writes those properties back. Each method opens its own connection and disposes it before
 * returning. These methods hide the base class's methods with new, so a call through a variable
 * typed as XmlServerOptions runs the base version instead.
 */
using System;
using System.Data;

namespace GalraNex.FtpServer.Data
{
    /// <summary>
    /// XmlServerOptions' options and defaults, kept in the one row of table ServerOptions of the
    /// SQLite or SQL Server database. TryLoad, Load and Update take the connection string.
    /// </summary>
    public class ServerOptions : XmlServerOptions, IServerOptions
    {
        /// <summary>
        /// The initializer is always overwritten by the constructor. A true value means SQLite, and
        /// the value must match the kind of database the connection string points at.
        /// </summary>
        private readonly bool sqLite = false;

        public ServerOptions(bool SqLite)
        {
            sqLite = SqLite;
        }

        /// <summary>
        /// The service's start-up load: brings an older database up to date, then loads.
        /// </summary>
        public new void TryLoad(string connString)
        {
            // The catch-up step has to finish before Load, because Load reads columns by name. If
            // either step throws, the exception leaves TryLoad.
            if (sqLite)
                DbUtils.CatchUpSQLite(connString);
            else
                DbUtils.CatchUp(connString);
            Load(connString);
        }

        /// <summary>
        /// Reads the options from the first row; with no row the current values stay.
        /// </summary>
        public new void Load(string connString)
        {
            // The using block disposes the connection on every path, including the early return
            // when no row exists.
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                // With no WHERE or ORDER BY, the first row the database returns is the one read. A
                // column missing from the table makes the reader's indexer throw.
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, "SELECT * FROM ServerOptions", conn);
                using (IDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return;
                    // Properties are assigned one at a time. If a conversion throws partway, for
                    // example Convert.ToInt32 on a DBNull, the properties set before it keep their
                    // new values. Convert.ToString turns DBNull into "", so the Trim calls below
                    // do not fail on null columns.
                    SystemType = Convert.ToInt32(r["SystemType"]);
                    Port = Convert.ToInt32(r["Port"]);
                    LogFtpCommands = Convert.ToBoolean(r["LogFtpCommands"]);
                    LogToScreen = Convert.ToBoolean(r["LogToScreen"]);
                    HidePasswords = Convert.ToBoolean(r["HidePasswords"]);
                    FtpTimeout = Convert.ToInt32(r["FtpTimeout"]);
                    UsePortRanges = Convert.ToBoolean(r["UsePortRanges"]);
                    LowPort = Convert.ToInt32(r["LowPort"]);
                    HighPort = Convert.ToInt32(r["HighPort"]);
                    // Trim removes trailing spaces that fixed-width text columns can return.
                    RouterAddress = Convert.ToString(r["RouterAddress"]).Trim();
                    IpHome = Convert.ToString(r["IpHome"]).Trim();
                    Greeting = Convert.ToString(r["Greeting"]).Trim();
                    BufSize = Convert.ToInt32(r["BufSize"]);
                    AllowTls = Convert.ToBoolean(r["AllowTls"]);
                    UseTls10 = Convert.ToBoolean(r["UseTls10"]);
                    UseTls11 = Convert.ToBoolean(r["UseTls11"]);
                    UseTls12 = Convert.ToBoolean(r["UseTls12"]);
                    CertFileName = Convert.ToString(r["CertFileName"]).Trim();
                    // Stored encrypted, as XmlServerOptions keeps it.
                    CertFilePassword = EncDec.Decrypt(Convert.ToString(r["CertFilePassword"]).Trim());
                    CertSerialNumber = Convert.ToString(r["CertSerialNumber"]).Trim();
                }
            }
        }

        /// <summary>
        /// Writes the options to the table's one row.
        /// </summary>
        public new void Update(string connString)
        {
            using (IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString))
            {
                conn.Open();
                // The UPDATE has no WHERE, so it sets every row in the table. It inserts nothing,
                // so on an empty table no options are saved, and the row count from
                // ExecuteNonQuery is not checked.
                string sql = "UPDATE ServerOptions SET SystemType=@SystemType,Port=@Port,LogFtpCommands=@LogFtpCommands," +
                    "LogToScreen=@LogToScreen,HidePasswords=@HidePasswords,FtpTimeout=@FtpTimeout,UsePortRanges=@UsePortRanges," +
                    "LowPort=@LowPort,HighPort=@HighPort,RouterAddress=@RouterAddress,IpHome=@IpHome,Greeting=@Greeting," +
                    "BufSize=@BufSize,AllowTls=@AllowTls,UseTls10=@UseTls10,UseTls11=@UseTls11,UseTls12=@UseTls12," +
                    "CertFileName=@CertFileName,CertFilePassword=@CertFilePassword,CertSerialNumber=@CertSerialNumber";
                IDbCommand cmd = DbUtils.CreateDbCommand(sqLite, sql, conn);
                // Each name passed here must match a placeholder in the SQL text exactly. The flag
                // lets AddParameter build the parameter type for the chosen provider.
                DbUtils.AddParameter(cmd, "@SystemType", SystemType, sqLite);
                DbUtils.AddParameter(cmd, "@Port", Port, sqLite);
                DbUtils.AddParameter(cmd, "@LogFtpCommands", LogFtpCommands, sqLite);
                DbUtils.AddParameter(cmd, "@LogToScreen", LogToScreen, sqLite);
                DbUtils.AddParameter(cmd, "@HidePasswords", HidePasswords, sqLite);
                DbUtils.AddParameter(cmd, "@FtpTimeout", FtpTimeout, sqLite);
                DbUtils.AddParameter(cmd, "@UsePortRanges", UsePortRanges, sqLite);
                DbUtils.AddParameter(cmd, "@LowPort", LowPort, sqLite);
                DbUtils.AddParameter(cmd, "@HighPort", HighPort, sqLite);
                DbUtils.AddParameter(cmd, "@RouterAddress", RouterAddress, sqLite);
                DbUtils.AddParameter(cmd, "@IpHome", IpHome, sqLite);
                DbUtils.AddParameter(cmd, "@Greeting", Greeting, sqLite);
                DbUtils.AddParameter(cmd, "@BufSize", BufSize, sqLite);
                DbUtils.AddParameter(cmd, "@AllowTls", AllowTls, sqLite);
                DbUtils.AddParameter(cmd, "@UseTls10", UseTls10, sqLite);
                DbUtils.AddParameter(cmd, "@UseTls11", UseTls11, sqLite);
                DbUtils.AddParameter(cmd, "@UseTls12", UseTls12, sqLite);
                DbUtils.AddParameter(cmd, "@CertFileName", CertFileName, sqLite);
                // The password is encrypted here to mirror the decryption in Load, so the property
                // holds the plain value while the column holds the encrypted one.
                DbUtils.AddParameter(cmd, "@CertFilePassword", EncDec.Encrypt(CertFilePassword), sqLite);
                DbUtils.AddParameter(cmd, "@CertSerialNumber", CertSerialNumber, sqLite);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
