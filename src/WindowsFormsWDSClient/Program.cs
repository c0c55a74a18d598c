/*
 * Runs the WDS client's main window on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace WindowsFormsWDSClient
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new WDSClientUserInterface());
		}
	}
}
