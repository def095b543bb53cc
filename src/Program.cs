/*
 * Sets up WinForms visual styles and GDI+ text rendering, installs an application-wide key-state
 * message filter, calls ajt.mnj, then runs SettingsForm2 on this STA thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static class Program {
	[DllImport("Shcore.dll", EntryPoint = "SetProcessDpiAwareness")]
	private static extern int SetProcessDpiAwareness(int value);
	private static KeyStateFilter keyStateFilter = new KeyStateFilter();
	[STAThread]
	private static void Main() {
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.AddMessageFilter(keyStateFilter);
		ajt.mnj();
		Application.Run(new SettingsForm2());
	}
}
