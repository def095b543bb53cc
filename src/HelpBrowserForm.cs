/*
 * Shows local help pages in one shared window. It prefers a WebView2 control and falls back to the
 * WebBrowser control when WebView2 cannot start. ShowPage creates the form on demand and calls
 * Navigate, which resolves the page to a file under the help folder, shows the window, awaits a
 * once-per-form WebView2 setup, then loads the file URL in whichever control is usable. A user
 * close only hides the form; CloseBrowser disposes it and deletes the WebView2 user data folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32;

public sealed class HelpBrowserForm : Form
{
    private static readonly string HelpFolder = Path.Combine(Application.StartupPath, StringLookup.GetString(-766013239));
    private static readonly string UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringLookup.GetString(-766003793), StringLookup.GetString(-766013241));

    private static HelpBrowserForm instance;
    /// <summary>
    /// Static, so the loader folder is set at most once per process, across form instances; the
    /// flag is set before trying, so a failing call is not retried.
    /// </summary>
    private static bool loaderPathSet;
    private readonly WebView2 webView;
    private readonly WebBrowser fallbackBrowser;
    /// <summary>
    /// Cached so each Navigate awaits one setup; a false result stays cached, so that form keeps
    /// using the fallback control.
    /// </summary>
    private Task<bool> webViewInitTask;
    /// <summary>
    /// Latest requested URL; a Navigate that resumes after a newer request sees a different value
    /// and stops.
    /// </summary>
    private string currentUrl;
    private IContainer components;
    private FormWindowState lastWindowState = FormWindowState.Maximized;

    private HelpBrowserForm()
    {
        InitializeComponent();
        Text = StringLookup.GetString(-766013408);
        Padding = new Padding(5);
        StartPosition = FormStartPosition.Manual;
        Rectangle workingArea = Screen.FromPoint(Cursor.Position).WorkingArea;
        // Scaled 800 by 600, capped at the working area less 100: with a working area 550 high, a
        // scaled height of 600 becomes 450.
        Size = new Size(Math.Min(ScaleManager.ScaleInt(800), workingArea.Width - 100), Math.Min(ScaleManager.ScaleInt(600), workingArea.Height - 100));
        Location = new Point(workingArea.Left + (workingArea.Width - Width) / 2, workingArea.Top + (workingArea.Height - Height) / 2);
        // Set after the centred bounds, which become the bounds the window restores to.
        WindowState = FormWindowState.Maximized;
        fallbackBrowser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true, Visible = false };
        webView = new WebView2 { Dock = DockStyle.Fill };
        Controls.Add(webView);
        Controls.Add(fallbackBrowser);
        SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
    }

    /// <summary>
    /// Exceptions from creating or navigating are discarded here.
    /// </summary>
    public static void ShowPage(string page)
    {
        try
        {
            if (instance == null || instance.IsDisposed)
                instance = new HelpBrowserForm();
            instance.Navigate(page);
        }
        catch (Exception)
        {
        }
    }

    public static void HideWindow()
    {
        if (instance != null && !instance.IsDisposed)
            instance.Hide();
    }

    public static void CloseBrowser()
    {
        // Cleared first so a later ShowPage builds a new form.
        HelpBrowserForm form = instance;
        instance = null;
        if (form == null || form.IsDisposed)
            return;

        string userDataFolder = null;
        Process browserProcess = null;
        try
        {
            // Read before Dispose, while CoreWebView2 is still reachable.
            if (form.webView.CoreWebView2 != null)
            {
                userDataFolder = form.webView.CoreWebView2.Environment.UserDataFolder;
                browserProcess = Process.GetProcessById((int)form.webView.CoreWebView2.BrowserProcessId);
            }
        }
        catch (Exception)
        {
        }

        form.Dispose();

        try
        {
            // Waits up to three seconds for the browser process to exit before the recursive
            // delete; failures are ignored.
            browserProcess?.WaitForExit(3000);
            if (userDataFolder != null && Directory.Exists(userDataFolder))
                Directory.Delete(userDataFolder, true);
        }
        catch (Exception)
        {
        }
        finally
        {
            browserProcess?.Dispose();
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // A user close hides the form and keeps its page; other close reasons close it.
        if (e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            Hide();
            return;
        }
        base.OnFormClosing(e);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (WindowState != FormWindowState.Minimized)
            lastWindowState = WindowState;
    }

    private void OnDisplaySettingsChanged(object sender, EventArgs e)
    {
        if (!IsDisposed)
            EnsureVisibleOnScreen();
    }

    private void EnsureVisibleOnScreen()
    {
        Rectangle bounds = WindowState == FormWindowState.Normal ? DesktopBounds : RestoreBounds;
        // If no screen shows any part of the window, it is centred on the primary screen while
        // Normal, e.g. 800 by 600 on a 1920 by 1040 area at the origin lands at (560, 220); only a
        // maximized state is put back.
        if (Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(bounds)))
            return;

        FormWindowState state = WindowState;
        if (state != FormWindowState.Normal)
            WindowState = FormWindowState.Normal;

        Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
        Size = new Size(Math.Min(Width, workingArea.Width), Math.Min(Height, workingArea.Height));
        Location = new Point(workingArea.Left + (workingArea.Width - Width) / 2, workingArea.Top + (workingArea.Height - Height) / 2);

        if (state == FormWindowState.Maximized)
            WindowState = state;
    }

    private void ShowAndActivate()
    {
        EnsureVisibleOnScreen();
        if (!Visible)
            base.Show();
        if (WindowState == FormWindowState.Minimized)
            WindowState = lastWindowState;
        Activate();
    }

    private async void Navigate(string page)
    {
        // A missing file shows the resolved path in an error and leaves the window as it was.
        if (!TryResolvePage(page, out string url, out string path))
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766013335) + path, StringLookup.GetString(-766013323), MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
            return;
        }

        currentUrl = url;
        ShowAndActivate();

        try
        {
            bool ready = await EnsureWebViewAsync();
            // The form may have closed, or a newer page may have been requested, during the await.
            if (IsDisposed || currentUrl != url)
                return;
            if (ready)
            {
                webView.CoreWebView2.Navigate(url);
                webView.Visible = true;
                fallbackBrowser.Visible = false;
                return;
            }
        }
        catch (Exception)
        {
            if (IsDisposed || currentUrl != url)
                return;
        }

        try
        {
            // Reached when WebView2 is not ready, or when it threw for a still-current request.
            webView.Visible = false;
            fallbackBrowser.Visible = true;
            fallbackBrowser.Navigate(new Uri(url));
        }
        catch (Exception ex)
        {
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766013440) + ex.Message, StringLookup.GetString(-766013323), MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
        }
    }

    /// <summary>
    /// E.g. "intro#setup" gives anchor "#setup" and name "intro". An empty name becomes a looked-up
    /// default, and a name ending in the looked-up suffix has its last five characters cut before
    /// the suffix is appended. path is set even when the file is missing.
    /// </summary>
    private static bool TryResolvePage(string page, out string url, out string path)
    {
        string name = (page ?? string.Empty).Trim();
        string anchor = string.Empty;
        int hashIndex = name.IndexOf('#');
        if (hashIndex >= 0)
        {
            anchor = name.Substring(hashIndex);
            name = name.Substring(0, hashIndex);
        }
        if (name.Length == 0)
            name = StringLookup.GetString(-766013226);
        if (name.EndsWith(StringLookup.GetString(-766013214), StringComparison.OrdinalIgnoreCase))
            name = name.Substring(0, name.Length - 5);

        path = Path.Combine(HelpFolder, name + StringLookup.GetString(-766013214));
        url = null;
        if (!File.Exists(path))
            return false;
        url = new Uri(path).AbsoluteUri + anchor;
        return true;
    }

    private Task<bool> EnsureWebViewAsync()
    {
        if (webViewInitTask == null)
            webViewInitTask = InitializeWebViewAsync();
        return webViewInitTask;
    }

    private async Task<bool> InitializeWebViewAsync()
    {
        try
        {
            if (!loaderPathSet)
            {
                loaderPathSet = true;
                // A looked-up subfolder of the executable folder, picked by process bitness.
                string loaderFolder = Path.Combine(
                    Path.GetDirectoryName(Application.ExecutablePath),
                    StringLookup.GetString(-766013514),
                    Environment.Is64BitProcess ? StringLookup.GetString(-766013345) : StringLookup.GetString(-766013371));
                try
                {
                    CoreWebView2Environment.SetLoaderDllFolderPath(loaderFolder);
                }
                catch (InvalidOperationException)
                {
                }
            }

            // A null browser folder lets WebView2 use the installed runtime; any failure returns
            // false.
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, UserDataFolder, null);
            await webView.EnsureCoreWebView2Async(environment);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(HelpBrowserForm));
        SuspendLayout();
        AutoScaleDimensions = new SizeF(9F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(800, 450);
        Icon = (Icon)resources.GetObject(StringLookup.GetString(-766000901));
        Name = StringLookup.GetString(-766013186);
        Text = StringLookup.GetString(-766013299);
        ResumeLayout(false);
    }
}
