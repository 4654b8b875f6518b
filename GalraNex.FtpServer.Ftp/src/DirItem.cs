/*
 * Pairs a path segment as the client sees it with the physical directory it maps to.
 */
namespace GalraNex.FtpServer.Ftp
{
	internal class DirItem
	{
		public string ServerPath { get; } = "";
		public string PhysicalPath { get; } = "";
		public DirItem(string serverPath, string physicalPath)
		{
			this.ServerPath = serverPath;
			this.PhysicalPath = physicalPath;
		}
	}

}
