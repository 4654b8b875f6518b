using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using GalraNex.FtpServer.Data;
using Microsoft.Win32;
using Xunit;

namespace GalraNex.FtpServer.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Runs one statement on its own connection and closes it again at once, so the stores
        /// under test see the change through their own connections.
        /// </summary>
        static void Sql(string connString, string sql)
        {
            using (var conn = new SQLiteConnection(connString))
            {
                conn.Open();
                new SQLiteCommand(sql, conn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Insert, read, update (an empty password keeps the old one), PasswordOK, delete.
        /// </summary>
        static void UserStoreJobs(IUsers users)
        {
            users.InsertUserRecord(new UserRecord { UserName = "bob", Password = "secret", HomeDirectory = "/tmp", Quota = 5, GroupName = "Guests" });
            // Lookup ignores case, so "BOB" finds "bob". The password comes back empty rather than
            // as stored.
            UserRecord rec = users.GetUserRecord("BOB");
            Assert.Equal(new object[] { "bob", "/tmp", 5, "Guests", "" }, new object[] { rec.UserName, rec.HomeDirectory, rec.Quota, rec.GroupName, rec.Password });
            Assert.Equal(rec.RecNo, users.GetUserRecordNo("bob"));
            // -1 marks a user that does not exist.
            Assert.Equal(-1, users.GetUserRecordNo("nobody"));

            rec.HomeDirectory = "/var"; rec.CanWrite = true;
            // rec.Password is still the empty string read back, so this update has to keep
            // "secret", as the checks below show.
            users.UpdateUserRecord(rec);
            Assert.True(users.GetUserRecord("bob").CanWrite);
            Assert.True(users.PasswordOK("bob", "secret"));
            Assert.False(users.PasswordOK("bob", "wrong"));
            Assert.False(users.PasswordOK("nobody", "secret"));

            rec.Password = "changed";
            users.UpdateUserRecord(rec);
            Assert.True(users.PasswordOK("bob", "changed"));

            // An anonymous user with no password accepts any password, including an e-mail address
            // as FTP clients send.
            users.InsertUserRecord(new UserRecord { UserName = "anonymous", HomeDirectory = "/tmp" });
            Assert.True(users.PasswordOK("anonymous", "any@where"));
            users.InsertUserRecord(new UserRecord { UserName = "carl", Password = "x", GroupName = "Guests" });
            // GroupUpdated copies the group's rights onto its members, and GroupDeleted moves them
            // to the group "None".
            users.GroupUpdated(new GroupRecord { GroupName = "Guests", CanDelete = true, CanSiteZip = true });
            Assert.True(users.GetUserRecord("carl").CanSiteZip);
            users.GroupDeleted("Guests");
            Assert.Equal("None", users.GetUserRecord("carl").GroupName);

            users.DeleteUserRecord("bob");
            Assert.Null(users.GetUserRecord("bob"));
            Assert.Equal(new[] { "anonymous", "carl" }, users.GetUserNames().ToArray());
        }

        [Fact]
        public void XmlUsersKeepUsersInUsersXml()
        {
            using (new DataFolder())
            {
                // Directory.Delete without recursion only removes an empty folder. The store then
                // has to work with no data folder at all.
                Directory.Delete(DataFolder.Path);
                UserStoreJobs(new XmlUsers());
                // A password with the prefix "_clear_" is held in clear text: "pw" is accepted,
                // but the whole stored string is not.
                File.WriteAllText(DataFolder.Path + "/Users.xml", "<UserRecords><Item><UserName>old</UserName><Password>_clear_pw</Password></Item>" +
                    "<Item><UserName>anonymous</UserName><Disabled>True</Disabled></Item></UserRecords>");
                var users = new XmlUsers();
                Assert.True(users.PasswordOK("old", "pw"));
                Assert.False(users.PasswordOK("old", "_clear_pw"));
                // The XML store lets anonymous in whatever its record says; the session refuses a disabled user.
                Assert.True(users.PasswordOK("anonymous", ""));
            }
        }

        [Fact]
        public void UsersKeepUsersInTheSQLiteDatabase()
        {
            using (var folder = new DataFolder())
            {
                string cs = folder.CreateSQLiteDb();
                UserStoreJobs(new Users(cs, true));
                Sql(cs, "INSERT INTO Users (UserName,Password,Disabled) VALUES ('old','_clear_pw',0)");
                var users = new Users(cs, true);
                Assert.True(users.PasswordOK("old", "pw"));
                // Asked a second time, so the record as the first check left it must still accept
                // the password.
                Assert.True(users.PasswordOK("old", "pw"));
                Sql(cs, "UPDATE Users SET Disabled=1 WHERE UserName='anonymous'");
                // Unlike the XML store, the SQLite store refuses a disabled anonymous user.
                Assert.False(users.PasswordOK("anonymous", ""));
            }
        }

        static void GroupStoreJobs(IGroups groups)
        {
            // A new store starts with exactly these three groups.
            Assert.Equal(new[] { "Administrators", "Guests", "Power Users" }, groups.GetGroupNames().ToArray());
            groups.InsertGroupRecord(new GroupRecord { GroupName = "Uploaders", CanWrite = true });
            Assert.True(groups.GetGroupRecord("uploaders").CanWrite);
            // An update replaces every right, so CanWrite turns back to false.
            groups.UpdateGroupRecord(new GroupRecord { GroupName = "Uploaders", CanWrite = false, CanSiteCopy = true });
            GroupRecord rec = groups.GetGroupRecord("Uploaders");
            Assert.False(rec.CanWrite);
            Assert.True(rec.CanSiteCopy);
            groups.DeleteGroupRecord("Uploaders");
            Assert.Null(groups.GetGroupRecord("Uploaders"));
        }

        [Fact]
        public void XmlGroupsStartWithTheThreeGroupsAndKeepChanges()
        {
            using (new DataFolder())
                GroupStoreJobs(new XmlGroups());
        }

        [Fact]
        public void GroupsInTheDatabaseCarryTheirChangesToTheirUsers()
        {
            using (var folder = new DataFolder())
            {
                string cs = folder.CreateSQLiteDb();
                GroupStoreJobs(new Groups(cs, true));
                var users = new Users(cs, true);
                var groups = new Groups(cs, true);
                users.InsertUserRecord(new UserRecord { UserName = "ann", Password = "x", GroupName = "Guests" });
                groups.UpdateGroupRecord(new GroupRecord { GroupName = "Guests", CanWrite = true, CanSiteDos = true });
                Assert.True(users.GetUserRecord("ann").CanSiteDos);
                groups.DeleteGroupRecord("Guests");
                Assert.Equal("None", users.GetUserRecord("ann").GroupName);
            }
        }

        static void OptionsRoundTrip(Func<IServerOptions> create, string parameter)
        {
            IServerOptions options = create();
            options.Load(parameter);
            // These are the defaults of a store with no saved options.
            Assert.Equal(new object[] { 21, 32, "All Available", true }, new object[] { options.Port, options.BufSize, options.IpHome, options.UseTls12 });
            options.Port = 2121; options.Greeting = "Hello"; options.UsePortRanges = true; options.LowPort = 5000; options.HighPort = 5010;
            options.AllowTls = true; options.UseTls10 = false; options.CertFileName = "/etc/c.pfx"; options.CertFilePassword = "pfx pass"; options.CertSerialNumber = "0A1B";
            options.Update(parameter);
            // A new instance must read back what Update wrote. The parameter is the connection
            // string, or "" for the XML file.
            IServerOptions loaded = create();
            loaded.TryLoad(parameter);
            Assert.Equal(new object[] { 2121, "Hello", true, 5000, 5010, true, false, "/etc/c.pfx", "pfx pass", "0A1B" },
                new object[] { loaded.Port, loaded.Greeting, loaded.UsePortRanges, loaded.LowPort, loaded.HighPort, loaded.AllowTls, loaded.UseTls10, loaded.CertFileName, loaded.CertFilePassword, loaded.CertSerialNumber });
        }

        [Fact]
        public void XmlServerOptionsRoundTripThroughServerOptionsXml()
        {
            using (new DataFolder())
            {
                OptionsRoundTrip(() => new XmlServerOptions(), "");
                // The certificate password must not reach the file in clear text.
                Assert.DoesNotContain("pfx pass", File.ReadAllText(DataFolder.Path + "/ServerOptions.xml"));
            }
        }

        [Fact]
        public void ServerOptionsRoundTripThroughTheDatabaseRow()
        {
            using (var folder = new DataFolder())
                OptionsRoundTrip(() => new ServerOptions(true), folder.CreateSQLiteDb());
        }

        [Fact]
        public void CatchUpSQLiteAddsTheTlsColumnsToAnOlderDatabase()
        {
            using (new DataFolder())
            {
                string cs = "Data Source=" + DataFolder.Path + "/old.db";
                // This table has the shape older versions made, without the TLS columns.
                Sql(cs, "CREATE TABLE ServerOptions (SystemType int, Port int, LogFtpCommands bit, LogToScreen bit, HidePasswords bit, FtpTimeout int, UsePortRanges bit, " +
                    "LowPort int, HighPort int, RouterAddress nchar(64), IpHome nchar(64), Greeting nchar(512), BufSize int)");
                Sql(cs, "INSERT INTO ServerOptions VALUES (1,2121,1,0,1,30,0,0,0,'','All Available','',32)");
                var options = new ServerOptions(true);
                options.TryLoad(cs);
                // TryLoad has added the missing columns, with AllowTls off and UseTls11 on.
                Assert.Equal(new object[] { 1, 2121, false, true }, new object[] { options.SystemType, options.Port, options.AllowTls, options.UseTls11 });
                // A second load must not fail on columns that now exist.
                options.TryLoad(cs);
            }
        }

        [Fact]
        public void XmlServerSettingsBuildTheConnectionStringFromTheSqlInstance()
        {
            using (new DataFolder())
            {
                var settings = new XmlServerSettings();
                settings.SqlInstance = "SLT";
                // "SLT" gives no connection string, while an SQL Server instance name gives one
                // that points at that instance.
                Assert.Equal("", settings.ConnectionString);
                settings.SqlInstance = "MSSQL$SQLEXPRESS";
                Assert.Contains(@"Data Source=.\SQLEXPRESS;Initial Catalog=FtpServerData", settings.ConnectionString);
                Assert.Equal(DateTime.MinValue, settings.Expires);
                var other = new XmlServerSettings();
                // Setting a property stores the settings at once, so a fresh instance sees the
                // result.
                other.ConnectionString = "";
                other.SqlInstance = "mssqlserver";
                // The default instance name leads to localhost in any case of letters.
                Assert.Contains("Data Source=localhost;", new XmlServerSettings().ConnectionString);
            }
        }

        [Fact]
        public void RegistrySettingsOfAnOlderVersionAreImportedAndWiped()
        {
            using (new DataFolder())
            {
                // This writes under HKEY_LOCAL_MACHINE, so the test needs write rights to that
                // hive.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\GalraNex\\FtpServer.Net"))
                {
                    key.SetValue("ConnectionString", "Data Source=/x/FtpServerData.db");
                    key.SetValue("SqlInstance", "SLT");
                    key.SetValue("SqLite", "True");
                }
                XmlServerSettings.ImportRegistrySettings();
                var settings = new XmlServerSettings();
                Assert.Equal("Data Source=/x/FtpServerData.db", settings.ConnectionString);
                Assert.True(settings.SqLite);
                // After the import, the registry values are gone and Started reads
                // DateTime.MaxValue.
                Assert.Equal(DateTime.MaxValue, settings.Started);
                Assert.False(RegistryServerSettings.DataExists());
            }
        }

        [Fact]
        public void AutoLockoutLocksAnAddressOutAfterTheAllowedErrors()
        {
            using (var folder = new DataFolder())
            {
                string cs = folder.CreateSQLiteDb();
                var options = new LockoutOptionsRecord(true);
                options.Load(cs);
                // The defaults are: off, 10 errors, grace 1, lockout 30.
                Assert.Equal(new object[] { false, 10, 1, 30 }, new object[] { options.Enabled, options.ErrorsCount, options.GracePeriod, options.LockoutPeriod });
                options.Enabled = true; options.ErrorsCount = 2;
                options.Save(cs);
                options = new LockoutOptionsRecord(true);
                options.Load(cs);
                Assert.True(options.Enabled);

                var lockout = new AutoLockout(true);
                int errors = 0;
                // With ErrorsCount 2, the first two errors pass and the third locks the address.
                // Other addresses stay free.
                Assert.False(lockout.RegisterIp(cs, "10.1.1.1", options.ErrorsCount, options.GracePeriod, options.LockoutPeriod, ref errors));
                Assert.False(lockout.RegisterIp(cs, "10.1.1.1", options.ErrorsCount, options.GracePeriod, options.LockoutPeriod, ref errors));
                Assert.False(lockout.IsLockedOut(cs, "10.1.1.1"));
                Assert.True(lockout.RegisterIp(cs, "10.1.1.1", options.ErrorsCount, options.GracePeriod, options.LockoutPeriod, ref errors));
                Assert.True(lockout.IsLockedOut(cs, "10.1.1.1"));
                Assert.False(lockout.IsLockedOut(cs, "10.2.2.2"));

                // Errors older than the grace period no longer count.
                lockout.Reset(cs);
                // With a count of 1, a second counted error would lock. A grace of 0 and the 20 ms
                // pause leave only one error counted.
                Assert.False(lockout.RegisterIp(cs, "10.2.2.2", 1, 0, 30, ref errors));
                Thread.Sleep(20);
                Assert.False(lockout.RegisterIp(cs, "10.2.2.2", 1, 0, 30, ref errors));

                // A lockout that has expired is removed.
                Assert.True(lockout.RegisterIp(cs, "10.3.3.3", 0, 1, -1, ref errors));
                Assert.False(lockout.IsLockedOut(cs, "10.3.3.3"));
                lockout.CleanUpLockedOut(cs);
                Assert.True(lockout.IsLockedOut(cs, "10.1.1.1"));
                using (var conn = new SQLiteConnection(cs))
                {
                    conn.Open();
                    Assert.Equal(1L, new SQLiteCommand("SELECT Count(*) FROM LockedOut", conn).ExecuteScalar());
                }
            }
        }

        [Fact]
        public void LogFileManagerWritesAndReadsADaysLog()
        {
            using (new DataFolder())
            using (var log = new LogFileManager(DataFolder.Path))
            {
                string seen = null;
                log.OnAdditionalLog = (sender, line) => seen = line;
                log.WriteToLogFile("first line");
                Assert.Equal("first line", seen);
                // A day's log holds each line followed by Environment.NewLine.
                Assert.Equal("first line" + Environment.NewLine, log.GetLogText(DateTime.Now));
                // Assert.Throws needs the exact type, so a day with no log must throw a plain
                // Exception, not a subclass.
                Assert.Throws<Exception>(() => log.GetLogText(DateTime.Now.AddDays(-3)));
            }
        }
    }
}
