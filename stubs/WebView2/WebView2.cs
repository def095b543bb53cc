// Stands in for Microsoft.Web.WebView2 (the Edge WebView2 browser control and its Core API).
// There is no WebView2 runtime here: the control is a blank surface, CoreWebView2 stays null, and
// creating an environment fails the way it does on a machine without the runtime, so callers take
// their fallback path.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
    }

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment()
        {
        }

        public string UserDataFolder { get; private set; }

        public static void SetLoaderDllFolderPath(string folderPath)
        {
        }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options)
        {
            TaskCompletionSource<CoreWebView2Environment> failed = new TaskCompletionSource<CoreWebView2Environment>();
            failed.SetException(new PlatformNotSupportedException("No WebView2 runtime is installed."));
            return failed.Task;
        }
    }

    public class CoreWebView2
    {
        private CoreWebView2()
        {
        }

        public CoreWebView2Environment Environment { get; private set; }

        public uint BrowserProcessId { get; private set; }

        public void Navigate(string uri)
        {
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control
    {
        /// <summary>Null until EnsureCoreWebView2Async succeeds, which it never does here.</summary>
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            TaskCompletionSource<bool> failed = new TaskCompletionSource<bool>();
            failed.SetException(new PlatformNotSupportedException("No WebView2 runtime is installed."));
            return failed.Task;
        }
    }
}
