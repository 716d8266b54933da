/*
 * Starts the Windows Forms application and runs the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace Device
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Norvetor.PBox.MainForm());
		}
	}
}
