using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalraNex.FtpServer.Tests
{
    /// <summary>
    /// Gives a test the program's data folder empty: a folder already there is moved aside and put
    /// back afterwards, and what the test wrote is removed.
    /// </summary>
    public class DataFolder : IDisposable
    {
        public static readonly string Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/GalraNex/FtpServer.Net";
        static readonly string saved = Path + ".saved-by-tests";
        public static readonly string BinPath = System.IO.Path.GetDirectoryName(typeof(DataFolder).Assembly.Location);

        public DataFolder()
        {
            if (Directory.Exists(Path) && !Directory.Exists(saved)) Directory.Move(Path, saved);
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Copies the template database into the data folder and returns its connection string.
        /// </summary>
        public string CreateSQLiteDb()
        {
            string connString;
            Data.DbUtils.CreateFtpServerSQLiteDb(out connString, BinPath, Path);
            return connString;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
            if (Directory.Exists(saved)) Directory.Move(saved, Path);
        }
    }
}
