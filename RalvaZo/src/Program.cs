/*
 * Runs FtpServerService under the service control manager until stopped.
 */
namespace RalvaZo
{
	static class Program
	{
		[System.STAThread]
		static void Main()
		{
			System.ServiceProcess.ServiceBase.Run(new FtpServerService());
		}
	}
}
