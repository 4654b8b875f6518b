using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using GalraNex.FtpServer.Data;
using Xunit;

namespace GalraNex.FtpServer.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Reaches non-public instance methods such as OnStart and OnStop by name. A name that
        /// isn't found makes GetMethod return null, and the call then throws.
        /// </summary>
        static void Call(ServiceBase service, string method, params object[] args)
        {
            service.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        /// <summary>
        /// RalvaZo's FtpServerService, started and stopped as the service host does, serves a user.
        /// </summary>
        public static string RunService(IServerOptions options, string parameter, IUsers users)
        {
            options.Port = FtpTestClient.FreePort();
            options.IpHome = "127.0.0.1";
            // The service is created with no arguments, so port and address reach it through what
            // Update stores under the given parameter.
            options.Update(parameter);
            users.InsertUserRecord(new UserRecord { UserName = "bob", Password = "pw", HomeDirectory = DataFolder.Path });
            ServiceBase service = (ServiceBase)Activator.CreateInstance(typeof(RalvaZo.MyServiceInstaller).Assembly.GetType("RalvaZo.FtpServerService"));
            // The empty string[] is wrapped so it arrives as OnStart's single argument. Passed
            // bare, it would be taken as the params array itself, and no argument would be given.
            Call(service, "OnStart", new object[] { new string[0] });
            using (FtpTestClient client = new FtpTestClient(options.Port))
            {
                Assert.StartsWith("230", client.Login("bob", "pw"));
                Assert.StartsWith("221", client.Send("QUIT"));
            }
            System.Threading.Thread.Sleep(200);
            Call(service, "OnStop");
            return File.ReadAllText(Directory.GetFiles(DataFolder.Path + "/_logs")[0]);
        }

        [Fact]
        public void TheServiceStartsServesAndStopsWithXmlAndSQLiteStorage()
        {
            using (new DataFolder())
            {
                string log = RunService(new XmlServerOptions(), "", new XmlUsers());
                Assert.Matches(@"Service started\.  Listening on 127\.0\.0\.1:\d+", log);
                Assert.Contains("] User bob logged in", log);
                Assert.EndsWith("Service stopped..." + Environment.NewLine, log);
            }
            using (DataFolder folder = new DataFolder())
            {
                string cs = folder.CreateSQLiteDb();
                // The instance is dropped at once; its setters are relied on to store the
                // connection string and the SQLite flag for the service.
                new XmlServerSettings { ConnectionString = cs, SqLite = true };
                string log = RunService(new ServerOptions(true), cs, new Users(cs, true));
                Assert.Contains("Resetting lockout manager databases", log);
                Assert.Contains("] User bob logged in", log);
                Assert.EndsWith("Service stopped..." + Environment.NewLine, log);
            }
        }
    }
}
