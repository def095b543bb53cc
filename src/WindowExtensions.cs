/*
 * Restores a minimized form through the Win32 ShowWindow call with SW_RESTORE on the form's
 * handle. Forms that are not minimized are left as they are.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static class WindowExtensions {
    private const int SW_RESTORE = 9;

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    private static extern int ShowWindow(IntPtr hWnd, uint Msg);

    public static void RestoreIfMinimized(this Form form) {
        if (form.WindowState == FormWindowState.Minimized) {
            ShowWindow(form.Handle, SW_RESTORE);
        }
    }
}
