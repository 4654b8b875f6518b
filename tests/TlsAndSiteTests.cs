using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using GalraNex.FtpServer.Data;
using Xunit;

namespace GalraNex.FtpServer.Tests
{
    public class TlsAndSiteTests
    {
        static XmlServerOptions TlsOptions() => new XmlServerOptions { AllowTls = true, CertFileName = DataFolder.BinPath + "/server.pfx", CertFilePassword = "secret" };

        /// <summary>
        /// The handshake is limited to the given protocols, so a version the server refuses makes
        /// it throw.
        /// </summary>
        static SslStream AsClient(Stream stream, SslProtocols protocols)
        {
            SslStream ssl = new SslStream(stream, false, (sender, cert, chain, errors) => true);
            ssl.AuthenticateAsClient("localhost", null, protocols, false);
            return ssl;
        }

        [Fact]
        public void AuthTlsSecuresTheSessionAndProtPItsData()
        {
            using (new DataFolder())
            using (RunningServer server = new RunningServer(TlsOptions(), FtpTests.UsersWith(FtpTests.FullRights("bob"))))
            {
                using (FtpTestClient client = server.Connect())
                {
                    Assert.Contains(" AUTH TLS", client.Send("FEAT"));
                    // Before AUTH TLS, PBSZ is out of sequence and gets 503.
                    Assert.StartsWith("503", client.Send("PBSZ 0"));
                    Assert.StartsWith("234", client.Send("AUTH TLS"));
                    // After the 234 reply, the control stream switches to TLS before any further
                    // command is sent.
                    client.UseStream(AsClient(client.Stream, SslProtocols.Tls12));
                    Assert.StartsWith("230", client.Login("bob", "pw"));
                    Assert.StartsWith("200", client.Send("PBSZ 0"));
                    Assert.StartsWith("200", client.Send("PROT P"));
                    string reply;
                    // With PROT P, each data connection needs its own TLS handshake.
                    client.Transfer("STOR secret.txt", "over tls", out reply, s => AsClient(s, SslProtocols.Tls12));
                    Assert.StartsWith("226", reply);
                    Assert.Equal("over tls", client.Transfer("RETR secret.txt", null, out reply, s => AsClient(s, SslProtocols.Tls12)));
                    // PROT C returns the same session to clear data connections.
                    Assert.StartsWith("200", client.Send("PROT C"));
                    Assert.Equal("over tls", client.Transfer("RETR secret.txt"));
                }
                using (FtpTestClient clear = server.Connect())
                {
                    Assert.StartsWith("230", clear.Login("bob", "pw"));
                    // A clear session lists the file that was stored over TLS.
                    Assert.Equal("secret.txt\r\n", clear.Transfer("NLST"));
                }
                // Logging can trail the replies, so the test waits for the line.
                Assert.Contains("TLS session established", server.WaitForLog("TLS session established"));
            }
        }

        [Fact]
        public void TlsVersionsAreAcceptedAsTheOptionsSay()
        {
            using (new DataFolder())
            {
                XmlServerOptions options = TlsOptions();
                options.UseTls12 = false;
                using (RunningServer server = new RunningServer(options, FtpTests.UsersWith()))
                {
                    foreach (SslProtocols protocol in new[] { SslProtocols.Tls, SslProtocols.Tls11, SslProtocols.Tls12 })
                    {
                        // These flags change while the server runs, and each new connection is
                        // expected to pick up the current ones. TLS 1.0 is on for the 1.0 and 1.2
                        // rounds; TLS 1.1 is on only for its own round.
                        options.UseTls10 = protocol != SslProtocols.Tls11;
                        options.UseTls11 = protocol == SslProtocols.Tls11;
                        using (FtpTestClient client = server.Connect())
                        {
                            client.Send("AUTH TLS");
                            // UseTls12 stays false, so this handshake fails and produces the log
                            // line checked below.
                            if (protocol == SslProtocols.Tls12)
                                Assert.ThrowsAny<Exception>(() => AsClient(client.Stream, protocol));
                            else
                                Assert.Equal(protocol, AsClient(client.Stream, protocol).SslProtocol);
                        }
                    }
                    Assert.Contains("TLS handshake failed", server.WaitForLog("TLS handshake failed"));
                }
            }
        }

        [Fact]
        public void AuthIsRefusedWithTlsOffOrNoCertificate()
        {
            using (new DataFolder())
            {
                XmlServerOptions options = new XmlServerOptions { AllowTls = false };
                using (RunningServer server = new RunningServer(options, FtpTests.UsersWith()))
                {
                    using (FtpTestClient client = server.Connect())
                    {
                        Assert.StartsWith("502", client.Send("AUTH TLS"));
                        Assert.DoesNotContain("AUTH", client.Send("FEAT"));
                    }
                    // This is switched on the running server, and the next connection sees it. No
                    // certificate is available in this setup, so AUTH gets 534 and PROT P stays
                    // out of sequence.
                    options.AllowTls = true;
                    options.CertSerialNumber = "00";
                    using (FtpTestClient client = server.Connect())
                    {
                        Assert.StartsWith("534", client.Send("AUTH TLS"));
                        Assert.StartsWith("503", client.Send("PROT P"));
                    }
                }
            }
        }

        [Fact]
        public void SiteCommandsRunBehindTheirRights()
        {
            // Stub commands go first on PATH so that SITE DOS ls runs the stub.
            string stubs = Path.GetFullPath(DataFolder.BinPath + "/../../../../stubs/cmd");
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            using (new DataFolder())
            {
                UserRecord all = FtpTests.FullRights("bob");
                // The SITE rights are separate flags that FullRights does not set.
                all.CanSiteDos = all.CanSiteZip = all.CanSiteCopy = true;
                XmlUsers users = FtpTests.UsersWith(all, FtpTests.FullRights("none"));
                Directory.CreateDirectory(FtpTests.Home + "/dir");
                File.WriteAllText(FtpTests.Home + "/dir/a.txt", "a");
                using (RunningServer server = new RunningServer(new XmlServerOptions(), users))
                {
                    using (FtpTestClient client = server.Connect())
                    {
                        client.Login("bob", "pw");
                        client.Send("CWD dir");
                        // This is a multi-line reply: output lines carry "200-" and the last line
                        // "200 ".
                        Assert.Equal("200-a.txt\n200 SITE DOS command done.", client.Send("SITE DOS ls"));
                        client.Send("CDUP");
                        Assert.StartsWith("200", client.Send("SITE ZIP dir.zip dir"));
                        Assert.StartsWith("200", client.Send("SITE ZIP one.zip dir/a.txt"));
                        Assert.StartsWith("200", client.Send("SITE COPY dir/a.txt b.txt"));
                        // b.txt now exists, so a second copy onto it is refused with 550.
                        Assert.StartsWith("550", client.Send("SITE COPY dir/a.txt b.txt"));
                        client.Send("MKD out");
                        client.Send("CWD out");
                        // The archive unpacks into the current directory, out, and is named
                        // relative to it.
                        Assert.StartsWith("200", client.Send("SITE UNZIP ../dir.zip"));
                        client.Send("CDUP");
                        // The single-file archive unpacks a.txt straight into home, as checked
                        // below.
                        Assert.StartsWith("200", client.Send("SITE UNZIP one.zip"));
                        Assert.StartsWith("502", client.Send("SITE XYZ"));
                    }
                    Assert.Equal("a", File.ReadAllText(FtpTests.Home + "/out/a.txt"));
                    Assert.Equal("a", File.ReadAllText(FtpTests.Home + "/a.txt"));
                    Assert.Equal("a", File.ReadAllText(FtpTests.Home + "/b.txt"));
                    using (FtpTestClient client = server.Connect())
                    {
                        client.Login("none", "pw");
                        // Full file rights without the SITE flags still give 550 for every SITE
                        // command.
                        foreach (string command in new[] { "SITE DOS ls", "SITE ZIP x.zip dir", "SITE UNZIP dir.zip", "SITE COPY b.txt c.txt" })
                            Assert.StartsWith("550", client.Send(command));
                    }
                }
            }
        }
    }
}
