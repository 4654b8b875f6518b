using System;
using System.Windows.Forms;

namespace FtpServerUI
{
	static class Program
	{
		/// <summary>
		/// OpenFileDialog and other shell dialogs need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new FtpServerMainForm());
		}
	}
}
