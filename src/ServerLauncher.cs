/*
 * Starts a helper program from the startup folder and keeps the outcome in static state. TryLaunch
 * runs it with one looked-up argument, waits up to five seconds, maps the exit code to a
 * LaunchResult and sets serverRunning and lastCheckTime. StartDetached runs it with another
 * argument without waiting. RetryLaunchAfterDelay blocks its thread five seconds first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

public sealed class ServerLauncher
{
    public enum LaunchResult
    {
        Unavailable = 0,
        Success = 1,
        Failed = 2
    }

    public static bool serverRunning;
    public static DateTime lastCheckTime;
    private static EventHandler launchHandler;

    public static void RetryLaunchAfterDelay()
    {
        Thread.Sleep(5000);
        if (TryLaunch() == LaunchResult.Success)
            StartDetached();
    }

    public static void AddLaunchHandler(EventHandler handler)
    {
        launchHandler += handler;
    }

    public static void RemoveLaunchHandler(EventHandler handler)
    {
        launchHandler -= handler;
    }

    public static LaunchResult TryLaunch()
    {
        lastCheckTime = DateTime.Now;
        try
        {
            // Handlers are told before each attempt, with a null sender.
            launchHandler?.Invoke(null, EventArgs.Empty);
            Process process = Process.Start(Path.Combine(Application.StartupPath, StringLookup.GetString(-766119460)), StringLookup.GetString(-766119442));
            process.WaitForExit(5000);
            // If the process is still running after the wait, reading ExitCode throws, and the
            // catch reports Failed.
            if (process.ExitCode == 0)
            {
                serverRunning = true;
                return LaunchResult.Success;
            }
            // This exit code alone means Unavailable; any other non-zero code means Failed.
            if (process.ExitCode == unchecked((int)0xE0000011))
            {
                serverRunning = false;
                return LaunchResult.Unavailable;
            }
            process.Close();
        }
        catch (Exception)
        {
        }
        serverRunning = false;
        return LaunchResult.Failed;
    }

    public static void StartDetached()
    {
        try
        {
            Process.Start(Path.Combine(Application.StartupPath, StringLookup.GetString(-766119460)), StringLookup.GetString(-766119425)).Close();
        }
        catch (Exception)
        {
        }
    }
}
