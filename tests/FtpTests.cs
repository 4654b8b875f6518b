using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using GalraNex.FtpServer.Data;
using GalraNex.FtpServer.Ftp;
using Xunit;

namespace GalraNex.FtpServer.Tests
{
    /// <summary>
    /// An FtpService on loopback, as the service starts it.
    /// </summary>
    public class RunningServer : IDisposable
    {
        readonly FtpService service;
        public readonly int Port;
        public readonly List<string> Log = new List<string>();

        public RunningServer(IServerOptions options, IUsers users, IServerSettings settings = null, Stack<int> portStack = null)
        {
            // A free port is chosen and written into the options before the service reads them.
            Port = options.Port = FtpTestClient.FreePort();
            service = new FtpService(settings ?? new XmlServerSettings(), options, users, portStack ?? new Stack<int>());
            service.IpAddress = IPAddress.Loopback;
            // The service logs from its own threads, so the list is locked.
            service.WriteToLog = msg => { lock (Log) Log.Add(msg); };
            service.Start();
        }

        public FtpTestClient Connect() => new FtpTestClient(Port);

        /// <summary>
        /// Waits for a log line that contains the text, and returns the whole log.
        /// </summary>
        public string WaitForLog(string text)
        {
            // This waits up to 100 × 50 ms = 5 s. On timeout the log is returned anyway, so the
            // failing assertion shows what was logged.
            for (int i = 0; i < 100; i++)
            {
                lock (Log)
                {
                    string all = string.Join("\n", Log);
                    if (all.Contains(text)) return all;
                }
                Thread.Sleep(50);
            }
            return string.Join("\n", Log);
        }

        public void Dispose() => service.Stop();
    }

    public class FtpTests
    {
        public static readonly string Home = DataFolder.Path + "/home";

        public static XmlUsers UsersWith(params UserRecord[] records)
        {
            Directory.CreateDirectory(Home);
            XmlUsers users = new XmlUsers();
            foreach (UserRecord record in records)
            {
                // An empty home or password is filled with Home and "pw", which the tests log in
                // with.
                if (record.HomeDirectory == "") record.HomeDirectory = Home;
                if (record.Password == "") record.Password = "pw";
                users.InsertUserRecord(record);
            }
            return users;
        }

        public static UserRecord FullRights(string name) => new UserRecord { UserName = name, CanWrite = true, CanDelete = true };

        /// <summary>
        /// A .lnk file in the Shell Link format: its header, then a LinkInfo with a local base path.
        /// </summary>
        static void WriteShortcut(string linkFile, string target)
        {
            byte[] header = new byte[0x4C];
            // The header is 0x4C bytes long, and its first field holds that size.
            BitConverter.GetBytes(0x4C).CopyTo(header, 0);
            BitConverter.GetBytes(2).CopyTo(header, 0x14);
            byte[] path = Encoding.Default.GetBytes(target + "\0");
            // The LinkInfo is its 0x1C-byte header, then the path with its zero byte, then one
            // more zero byte. For a target "/a", the path is 3 bytes, size is 28 + 3 + 1 = 32, and
            // the field at offset 24 holds 31, the last byte.
            int infoHeader = 0x1C, size = infoHeader + path.Length + 1;
            byte[] info = new byte[size];
            BitConverter.GetBytes(size).CopyTo(info, 0);
            BitConverter.GetBytes(infoHeader).CopyTo(info, 4);
            BitConverter.GetBytes(1).CopyTo(info, 8);
            // The field at offset 16 holds where the path starts.
            BitConverter.GetBytes(infoHeader).CopyTo(info, 16);
            BitConverter.GetBytes(size - 1).CopyTo(info, 24);
            path.CopyTo(info, infoHeader);
            using (FileStream fs = File.Create(linkFile))
            {
                fs.Write(header, 0, header.Length);
                fs.Write(info, 0, info.Length);
            }
        }

        [Fact]
        public void SessionLogsInMovesAroundAndLogsItsCommands()
        {
            using (new DataFolder())
            {
                XmlUsers users = UsersWith(FullRights("bob"), new UserRecord { UserName = "off", Disabled = true });
                using (RunningServer server = new RunningServer(new XmlServerOptions { Greeting = "Welcome\r\nto the test" }, users))
                {
                    using (FtpTestClient client = server.Connect())
                    {
                        // A two-line greeting is sent as a "220-" line followed by a final "220 "
                        // line, and the client joins them with "\n".
                        Assert.Equal("220-Welcome\n220 to the test", client.Greeting);
                        Assert.StartsWith("530", client.Send("PWD"));
                        Assert.Equal("215 UNIX Type: L8", client.Send("SYST"));
                        Assert.Contains(" EPSV", client.Send("FEAT"));
                        Assert.StartsWith("530", client.Login("bob", "wrong"));
                        Assert.StartsWith("530", client.Login("off", "pw"));
                        Assert.StartsWith("530", client.Login("nobody", "pw"));
                        Assert.StartsWith("230", client.Login("bob", "pw"));
                        Assert.Equal("257 \"/\" is current directory.", client.Send("PWD"));
                        Assert.StartsWith("257", client.Send("MKD sub"));
                        Assert.StartsWith("250", client.Send("CWD sub"));
                        Assert.StartsWith("550", client.Send("CWD missing"));
                        Assert.Equal("257 \"/sub/\" is current directory.", client.Send("XPWD"));
                        Assert.StartsWith("250", client.Send("CDUP"));
                        Assert.Equal("257 \"/\" is current directory.", client.Send("PWD"));
                        Assert.StartsWith("200", client.Send("TYPE I"));
                        Assert.StartsWith("502", client.Send("XYZ"));
                        Assert.StartsWith("221", client.Send("QUIT"));
                    }
                    string log = server.WaitForLog("Connection closed");
                    Assert.Contains("Login refused for bob", log);
                    Assert.Contains("User bob logged in", log);
                    // The password is masked in the command log, which puts a session id and a
                    // time stamp before each command.
                    Assert.Matches(@"\[FTP 000000 \d\d-\d\d-\d\d \d\d:\d\d:\d\d\] PASS \*\*\*", log);
                    Assert.DoesNotContain("PASS pw", log);
                    // A client that resets at once leaves the server accepting the next one.
                    using (System.Net.Sockets.TcpClient dropped = new System.Net.Sockets.TcpClient { LingerState = new System.Net.Sockets.LingerOption(true, 0) })
                        dropped.Connect("127.0.0.1", server.Port);
                    using (FtpTestClient client = server.Connect())
                        Assert.StartsWith("220", client.Greeting);
                }
            }
        }

        [Fact]
        public void FilesAreStoredAppendedRetrievedListedRenamedAndDeleted()
        {
            using (new DataFolder())
            {
                XmlServerOptions options = new XmlServerOptions();
                using (RunningServer server = new RunningServer(options, UsersWith(FullRights("bob"))))
                using (FtpTestClient client = server.Connect())
                {
                    client.Login("bob", "pw");
                    Assert.StartsWith("226", client.Transfer("STOR a.txt", "hello"));
                    Assert.StartsWith("226", client.Transfer("APPE a.txt", " world"));
                    Assert.Equal("hello world", client.Transfer("RETR a.txt"));
                    Assert.StartsWith("550", client.Transfer("RETR none.txt"));
                    client.Send("MKD sub");
                    // Size 11 is "hello world" after the append. The UNIX-style line carries a
                    // fixed owner and group.
                    Assert.Matches(@"(?m)^-rw-r--r-- 1 owner group\s+11 [A-Z][a-z]{2} \d\d \d\d:\d\d a\.txt\r\n", client.Transfer("LIST"));
                    Assert.Contains("drwxr-xr-x 1 owner group", client.Transfer("LIST -la"));
                    // The running session reads the live options object, so changing SystemType
                    // switches SYST and LIST to the Windows style at once.
                    options.SystemType = 1;
                    Assert.Equal("215 Windows_NT", client.Send("SYST"));
                    Assert.Matches(@"\d\d-\d\d-\d\d  \d\d:\d\d[AP]M\s+11 a\.txt\r\n", client.Transfer("LIST"));
                    Assert.Matches(@"\d\d-\d\d-\d\d  \d\d:\d\d[AP]M\s+<DIR>\s+sub\r\n", client.Transfer("LIST"));
                    Assert.Equal(new[] { "a.txt", "sub" }, SortedLines(client.Transfer("NLST")));
                    Assert.StartsWith("350", client.Send("RNFR a.txt"));
                    Assert.StartsWith("250", client.Send("RNTO sub/b.txt"));
                    Assert.Equal("hello world", File.ReadAllText(Home + "/sub/b.txt"));
                    Assert.StartsWith("250", client.Send("DELE sub/b.txt"));
                    Assert.StartsWith("250", client.Send("RMD sub"));
                    // A second RMD of a folder already removed fails.
                    Assert.StartsWith("550", client.Send("RMD sub"));
                    Assert.Empty(Directory.GetFileSystemEntries(Home));
                }
            }
        }

        static string[] SortedLines(string text)
        {
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Array.Sort(lines);
            return lines;
        }

        [Fact]
        public void RightsAreCheckedAndAFoldersUserRightsStandInstead()
        {
            using (new DataFolder())
            {
                XmlUsers users = UsersWith(new UserRecord { UserName = "guest" }, new UserRecord { UserName = "blind", CanList = false, CanRead = false });
                Directory.CreateDirectory(Home + "/open");
                Directory.CreateDirectory(Home + "/secret");
                File.WriteAllText(Home + "/a.txt", "a");
                // The user name in _userRights.xml matches in any case. Inside that folder, these
                // rights stand in for guest's own.
                File.WriteAllText(Home + "/open/_userRights.xml", "<UserList><User><UserName>GUEST</UserName><CanWrite>True</CanWrite><CanList>True</CanList><CanDelete>True</CanDelete></User></UserList>");
                // Hidden keeps "secret" out of guest's listing.
                File.WriteAllText(Home + "/secret/_userRights.xml", "<UserList><User><UserName>guest</UserName><Hidden>True</Hidden></User></UserList>");
                using (RunningServer server = new RunningServer(new XmlServerOptions(), users))
                {
                    using (FtpTestClient client = server.Connect())
                    {
                        client.Login("guest", "pw");
                        // guest has no write, delete or rename rights of its own here.
                        Assert.StartsWith("550", client.Transfer("STOR b.txt", "b"));
                        Assert.StartsWith("550", client.Send("DELE a.txt"));
                        Assert.StartsWith("550", client.Send("MKD new"));
                        Assert.StartsWith("550", client.Send("RNFR a.txt"));
                        Assert.Equal(new[] { "a.txt", "open" }, SortedLines(client.Transfer("NLST")));
                        Assert.StartsWith("226", client.Transfer("STOR open/b.txt", "b"));
                        client.Send("CWD open");
                        Assert.Equal(new[] { "b.txt" }, SortedLines(client.Transfer("NLST")));
                        Assert.StartsWith("250", client.Send("DELE b.txt"));
                    }
                    using (FtpTestClient client = server.Connect())
                    {
                        client.Login("blind", "pw");
                        // Without list and read rights, both transfers are refused.
                        Assert.StartsWith("550", client.Transfer("LIST"));
                        Assert.StartsWith("550", client.Transfer("RETR a.txt"));
                    }
                }
            }
        }

        [Fact]
        public void AFullQuotaRefusesUploads()
        {
            using (new DataFolder())
            {
                XmlUsers users = UsersWith(new UserRecord { UserName = "bob", CanWrite = true, Quota = 1 });
                using (RunningServer server = new RunningServer(new XmlServerOptions(), users))
                using (FtpTestClient client = server.Connect())
                {
                    client.Login("bob", "pw");
                    Assert.StartsWith("226", client.Transfer("STOR small.txt", "x"));
                    // A 1 MiB file put straight into the home counts towards the quota. That fills
                    // it, and both new files and appends are then refused.
                    File.WriteAllBytes(Home + "/big.bin", new byte[1024 * 1024]);
                    Assert.StartsWith("552", client.Transfer("STOR more.txt", "x"));
                    Assert.StartsWith("552", client.Transfer("APPE small.txt", "x"));
                }
            }
        }

        [Fact]
        public void APortRangeHandsOutItsPortsWithTheRouterAddress()
        {
            using (new DataFolder())
            {
                int dataPort = FtpTestClient.FreePort();
                Stack<int> ports = new Stack<int>();
                // The stack holds the one data port that the range allows.
                ports.Push(dataPort);
                XmlServerOptions options = new XmlServerOptions { UsePortRanges = true, LowPort = dataPort, HighPort = dataPort, RouterAddress = "192.0.2.7" };
                using (RunningServer server = new RunningServer(options, UsersWith(FullRights("bob")), null, ports))
                using (FtpTestClient first = server.Connect())
                using (FtpTestClient second = server.Connect())
                {
                    first.Login("bob", "pw");
                    second.Login("bob", "pw");
                    // The port is sent as two bytes, high then low: 50000 gives 195,80.
                    Assert.Equal(string.Format("227 Entering Passive Mode (192,0,2,7,{0},{1})", dataPort / 256, dataPort % 256), first.Send("PASV"));
                    // The second session finds the stack empty. Once the first transfer ends, the
                    // port is back and EPSV gets it.
                    Assert.StartsWith("425", second.Send("PASV"));
                    Assert.StartsWith("226", first.Transfer("STOR a.txt", "a"));
                    Assert.Equal(string.Format("229 Entering Extended Passive Mode (|||{0}|)", dataPort), second.Send("EPSV"));
                }
            }
        }

        [Fact]
        public void ShortcutsLeadToTheirFolderAndFile()
        {
            using (new DataFolder())
            {
                XmlUsers users = UsersWith(FullRights("bob"));
                string elsewhere = DataFolder.Path + "/elsewhere";
                Directory.CreateDirectory(elsewhere + "/docs");
                File.WriteAllText(elsewhere + "/docs/inside.txt", "inside");
                File.WriteAllText(elsewhere + "/report.txt", "report");
                WriteShortcut(Home + "/docs.lnk", elsewhere + "/docs");
                WriteShortcut(Home + "/report.lnk", elsewhere + "/report.txt");
                using (RunningServer server = new RunningServer(new XmlServerOptions(), users))
                using (FtpTestClient client = server.Connect())
                {
                    client.Login("bob", "pw");
                    // The shortcuts are listed as "docs" for the folder and "report.txt" for the
                    // file, and are followed to their targets.
                    Assert.Equal(new[] { "docs", "report.txt" }, SortedLines(client.Transfer("NLST")));
                    Assert.Equal("report", client.Transfer("RETR report.txt"));
                    Assert.StartsWith("226", client.Transfer("STOR new.txt", "new"));
                    // Storing a new file leaves the shortcut's target untouched.
                    Assert.Equal(new[] { "new", "report" }, new[] { File.ReadAllText(Home + "/new.txt"), File.ReadAllText(elsewhere + "/report.txt") });
                    WriteShortcut(Home + "/gone.lnk", elsewhere + "/gone");
                    // A shortcut to a missing target cannot be entered.
                    Assert.StartsWith("550", client.Send("CWD gone"));
                    Assert.StartsWith("250", client.Send("CWD docs"));
                    Assert.Equal("inside", client.Transfer("RETR inside.txt"));
                }
            }
        }

        [Fact]
        public void AnIdleSessionTimesOut()
        {
            using (new DataFolder())
            using (RunningServer server = new RunningServer(new XmlServerOptions { FtpTimeout = 0 }, UsersWith()))
            using (FtpTestClient client = server.Connect())
            {
                // With FtpTimeout 0, the session times out at once with 421 and closes, so the
                // next read gets null.
                Assert.StartsWith("421", client.ReadReply());
                Assert.Null(client.ReadReply());
            }
        }

        [Fact]
        public void WithSQLiteStorageAnAddressIsLockedOutAfterTheAllowedErrors()
        {
            using (DataFolder folder = new DataFolder())
            {
                string cs = folder.CreateSQLiteDb();
                XmlServerSettings settings = new XmlServerSettings { ConnectionString = cs, SqLite = true };
                LockoutOptionsRecord lockoutOptions = new LockoutOptionsRecord(true) { Enabled = true, ErrorsCount = 2 };
                // The lockout options are saved to the same database the server uses.
                lockoutOptions.Save(cs);
                Users users = new Users(cs, true);
                users.InsertUserRecord(new UserRecord { UserName = "bob", Password = "pw", HomeDirectory = DataFolder.Path });
                using (RunningServer server = new RunningServer(new ServerOptions(true), users, settings))
                {
                    using (FtpTestClient client = server.Connect())
                    {
                        Assert.StartsWith("230", client.Login("bob", "pw"));
                        Assert.StartsWith("530", client.Login("bob", "x"));
                        Assert.StartsWith("530", client.Login("bob", "x"));
                        // After two refused logins, the third wrong password exceeds the count:
                        // the reply is 421 and the connection is closed.
                        Assert.StartsWith("421", client.Login("bob", "x"));
                        Assert.Null(client.ReadReply());
                    }
                    // A locked-out address is refused already at the greeting.
                    using (FtpTestClient client = server.Connect())
                        Assert.StartsWith("421", client.Greeting);
                }
            }
        }
    }
}
