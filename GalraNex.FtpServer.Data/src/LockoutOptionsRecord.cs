using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace GalraNex.FtpServer.Data
{
    public class LockoutOptionsRecord
    {
        /// <summary>
        /// Chooses the SQLite or SQL Server provider for every connection, command and parameter.
        /// </summary>
        private readonly bool sqLite = false;
        /// <summary>
        /// Gets or sets if the lockout options are enabled
        /// </summary>
        public bool Enabled { get; set; } = false;
        /// <summary>
        /// Gets or sets the number of login retries
        /// </summary>
        public int ErrorsCount { get; set; } = 10;
        /// <summary>
        /// Gets or sets the grace period
        /// </summary>
        public int GracePeriod { get; set; } = 1;
        /// <summary>
        /// Gets or sets the number of minutes a client is locked out
        /// </summary>
        public int LockoutPeriod { get; set; } = 30;
        public LockoutOptionsRecord(bool SqLite)
        {
            sqLite = SqLite;
        }
        /// <summary>
        /// Loads the record from the database
        /// </summary>
        /// <param name="connString">DB Connection string</param>
        public void Load(string connString)
        {
            IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString);
            conn.Open();
            try
            {
                var sql = "SELECT Enabled,ErrorsCount,GracePeriod,LockoutPeriod FROM LockoutOptions " +
                    "WHERE ProfileName='_Default'";
                var cmd = DbUtils.CreateDbCommand(sqLite, sql, conn);
                var r = cmd.ExecuteReader();
                try
                {
                    // With no '_Default' row the properties keep their current values, which are
                    // the initializer defaults (off, 10, 1, 30) on a fresh instance. Only the
                    // first matching row is read.
                    if (r.Read())
                    {
                        // Convert copes with both a SQL Server bit and a SQLite integer; SQLite
                        // returns Int64, which Convert.ToInt32 narrows or rejects with an
                        // OverflowException. A NULL column throws.
                        this.Enabled = Convert.ToBoolean(r["Enabled"]);
                        this.ErrorsCount = Convert.ToInt32(r["ErrorsCount"]);
                        this.GracePeriod = Convert.ToInt32(r["GracePeriod"]);
                        this.LockoutPeriod= Convert.ToInt32(r["LockoutPeriod"]);
                    }
                }
                finally
                {
                    r.Close();
                }
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Saves the record
        /// </summary>
        /// <param name="connString">Connection string</param>
        public void Save(string connString)
        {
            IDbConnection conn = DbUtils.CreateDbConnection(sqLite, connString);
            conn.Open();
            try
            {
                // UPDATE only: if no '_Default' row exists, nothing is written and no error is
                // raised, since the affected row count is ignored.
                var sql = "UPDATE LockoutOptions SET Enabled=@Enabled,ErrorsCount=@ErrorsCount," +
                    "GracePeriod=@GracePeriod,LockoutPeriod=@LockoutPeriod WHERE ProfileName='_Default'";
                var cmd = DbUtils.CreateDbCommand(sqLite, sql, conn);
                DbUtils.AddParameter(cmd, "@Enabled", Enabled, sqLite);
                DbUtils.AddParameter(cmd, "@ErrorsCount", ErrorsCount, sqLite);
                DbUtils.AddParameter(cmd, "@GracePeriod", GracePeriod, sqLite);
                DbUtils.AddParameter(cmd, "@LockoutPeriod", LockoutPeriod, sqLite);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
