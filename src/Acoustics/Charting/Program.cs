/*
 * Starts the Windows Forms application. When the first command-line argument equals a fixed
 * string, it only shows the data-reset dialog and exits. Otherwise it runs the message loop with
 * the splash form as the main form, so the process ends when that form closes.
 */
using System;
using System.Windows.Forms;
using App.Text;

namespace Acoustics.Charting
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] loaderArgs = null)
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

			if ((loaderArgs != null) && (loaderArgs.Length > 0))
			{
				string argStr = loaderArgs[0];
				if (((argStr != null)) && argStr.Equals(StringTable.GetString510()))
				{
					AppConfig.ShowLaunchDialog();
					return;
				}
			}

			System.Windows.Forms.Application.Run((System.Windows.Forms.Form)new SplashForm());
		}
	}
}
