/*
 * Starts the WinForms application with a key message filter installed, and includes helpers that
 * report which .NET Framework 4.5-or-later release is installed, based on the registry Release
 * value.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;
using FenleLin.Helpers;

namespace main
{
    static class Program
    {
        static KeyMessageFilter m_filter = new KeyMessageFilter();

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The filter is added before Application.Run, so it sees messages for the whole life
            // of the main form.
            Application.AddMessageFilter(m_filter);
            Application.Run(new Main());
        }

        static string CheckFor45DotVersion(int releaseKey)
        {
            // The thresholds are checked from lowest to highest, and the first one that the key
            // falls below decides the text. For example, 379000 passes the first two checks, falls
            // below 379893, and returns "4.5.1 or later".
            if (releaseKey < 378389)
                return "No 4.5 or later version detected";
            if (releaseKey < 378675)
                return "4.5 or later";
            if (releaseKey < 379893)
                return "4.5.1 or later";
            if (releaseKey < 393295)
                return "4.5.2 or later";
            return "4.6 or later";
        }


        static void Get45or451FromRegistry()
        {
            // Reads the 32-bit registry view of the local machine hive. If the key or its Release
            // value is missing, it writes the not-detected message instead.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
              OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    Console.WriteLine("Version: " + CheckFor45DotVersion((int)ndpKey.GetValue("Release")));
                }
                else
                {
                    Console.WriteLine("Version 4.5 or later is not detected.");
                }
            }
        }
    }
}
