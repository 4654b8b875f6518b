using System.IO;
using System.Windows.Forms;
using GalraNex.FtpServer.Data;
using Xunit;

namespace GalraNex.FtpServer.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// MyServiceInstaller's steps, run by the installer host's stand-in into a clean data folder.
        /// </summary>
        [Fact]
        public void InstallMakesTheSQLiteStoreAndUninstallWipesItOnlyWhenConfirmed()
        {
            // The folder is removed before install, so the install itself must create the data
            // folder, the database and _logs.
            string bin = Path.GetDirectoryName(typeof(RalvaZo.MyServiceInstaller).Assembly.Location);
            string[] uninstall = { "/u", bin + "/RalvaZo.exe" };
            using (new DataFolder())
            {
                Directory.Delete(DataFolder.Path);
                Assert.Equal(0, InstallUtil.Program.Main(new[] { "/INSTALLDIR=" + bin, bin + "/RalvaZo.exe" }));
                XmlServerSettings settings = new XmlServerSettings();
                Assert.Equal(new object[] { "SLT", true }, new object[] { settings.SqlInstance, settings.SqLite });
                Assert.EndsWith("FtpServerData.db", settings.ConnectionString);
                Assert.True(File.Exists(DataFolder.Path + "/FtpServerData.db"));
                Assert.True(Directory.Exists(DataFolder.Path + "/_logs"));
                string log = ServiceTests.RunService(new ServerOptions(true), settings.ConnectionString, new Users(settings.ConnectionString, true));
                Assert.Contains("User bob logged in", log);

                // Answers are queued before uninstall runs. A lone Yes must leave the stored data
                // in place, as the entry count below shows.
                FormsTests.AnswerMessageBoxes(DialogResult.Yes);
                Assert.Equal(0, InstallUtil.Program.Main(uninstall));
                Assert.Equal(3, Directory.GetFileSystemEntries(DataFolder.Path).Length);
                // No followed by Yes is the answer order that wipes the folder, so the check below
                // expects it empty.
                FormsTests.AnswerMessageBoxes(DialogResult.No, DialogResult.Yes);
                Assert.Equal(0, InstallUtil.Program.Main(uninstall));
                Assert.Empty(Directory.GetFileSystemEntries(DataFolder.Path));
            }
        }
    }
}
