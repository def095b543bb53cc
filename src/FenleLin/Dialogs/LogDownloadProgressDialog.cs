using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Progress window of the log download from the ECU. It runs its own message loop on a
    /// background thread, so the download thread calls it directly; Cancel raises abortSignal.
    /// </summary>
    public class LogDownloadProgressDialog : Form
    {
        private static LogDownloadProgressDialog form;
        private static Thread formThread;

        public static bool abortSignal;

        private readonly Label fileLabel = new Label();
        private readonly Label framesLabel = new Label();

        public LogDownloadProgressDialog()
        {
            Button cancelButton = new Button();
            fileLabel.Location = new Point(12, 12);
            fileLabel.AutoSize = true;
            framesLabel.Location = new Point(12, 36);
            framesLabel.AutoSize = true;
            cancelButton.Text = "Cancel";
            cancelButton.Location = new Point(197, 62);
            cancelButton.Click += delegate { abortSignal = true; };

            Text = "Downloading logs";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(284, 97);
            Controls.Add(fileLabel);
            Controls.Add(framesLabel);
            Controls.Add(cancelButton);
        }

        public static void ShowSplashScreen()
        {
            // abortSignal is reset on every call, even when the window is already showing.
            abortSignal = false;
            if (form != null)
            {
                return;
            }
            formThread = new Thread(delegate ()
            {
                form = new LogDownloadProgressDialog();
                Application.Run(form);
            });
            formThread.IsBackground = true;
            // The thread runs its own message loop and must be STA for Windows Forms. As a
            // background thread it does not keep the process alive.
            formThread.SetApartmentState(ApartmentState.STA);
            formThread.Start();
            // This waits for the handle, since Invoke drops every update sent before the handle
            // exists.
            while (form == null || !form.IsHandleCreated)
            {
                Thread.Sleep(50);
            }
        }

        public static void SetFileNr(int fileCount, int fileIndex)
        {
            Invoke(dialog => dialog.fileLabel.Text = "Log " + (fileIndex + 1) + " of " + fileCount);
        }

        public static void SetProgress(int frameCount)
        {
            Invoke(dialog => dialog.framesLabel.Text = frameCount + " frames read");
        }

        public static void CloseForm()
        {
            Invoke(dialog => dialog.Close());
            // form is cleared at once, and the posted Close still runs because Invoke has already
            // taken the dialog.
            form = null;
            formThread = null;
        }

        private static void Invoke(Action<LogDownloadProgressDialog> action)
        {
            LogDownloadProgressDialog dialog = form;
            // Updates sent while no window is showing are dropped.
            if (dialog == null || !dialog.IsHandleCreated)
            {
                return;
            }
            // BeginInvoke posts the action and returns, so the download thread never waits on the
            // window.
            dialog.BeginInvoke(action, dialog);
        }
    }
}
