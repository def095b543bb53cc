using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUGuiCtrl;
using Xunit;

public class StartTests
{
    private static object Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    // Each page node's path in the tree and the page name it opens.
    private static void AddPageNodes(TreeNodeCollection nodes, List<KeyValuePair<string, string>> pages)
    {
        foreach (TreeNode node in nodes)
        {
            if (node.Tag is string) pages.Add(new KeyValuePair<string, string>(node.FullPath, (string)node.Tag));
            AddPageNodes(node.Nodes, pages);
        }
    }

    // The main window as main.Program makes it, shown: its Load builds the settings tree.
    // PredefLoader reads the predef folder beside the running executable, and a first start
    // copies the local settings file from there; here that is the test runner: the program's
    // folder and file are put there for the run.
    internal static main.Main OpenMainWindow()
    {
        string runnerFolder = Path.GetDirectoryName(Application.ExecutablePath);
        string programFolder = Path.GetDirectoryName(typeof(main.Main).Assembly.Location);
        string predefFolder = Path.Combine(runnerFolder, "predef");
        if (!Directory.Exists(predefFolder))
        {
            Directory.CreateDirectory(predefFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(programFolder, "predef")))
                File.Copy(file, Path.Combine(predefFolder, Path.GetFileName(file)));
        }
        if (!File.Exists(Path.Combine(runnerFolder, "settings.xml")))
            File.Copy(Path.Combine(programFolder, "settings.xml"), Path.Combine(runnerFolder, "settings.xml"));
        // main.Main shows a splash screen on a thread of its own while it loads, and Mono's X11 code
        // now and then crashes (in XFilterEvent) while two threads drive it: here the splash counts
        // as shown already, so ShowSplash returns at once and RequestClose lets it go.
        SplashScreen splash = (SplashScreen)FormatterServices.GetUninitializedObject(typeof(SplashScreen));
        GC.SuppressFinalize(splash);
        typeof(SplashScreen).GetField("frmSplash", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, splash);
        main.Main window = new main.Main();
        // The window's undo timer is never stopped (the program ends with its window): once a test's
        // window is gone, its ticks skip the snapshot as before the load, or every window a test run
        // has made would serialize its tune each second and starve the later tests' message loops.
        window.Disposed += (sender, e) => typeof(main.Main).GetField("settingsLoadingComplete", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, false);
        window.Show();
        Application.DoEvents();
        return window;
    }

    // The start as Program runs it: the main window's Load builds the settings tree; then each page
    // is opened as a click on its tree node opens it.
    [Fact]
    public void MainWindowStartsAndOpensEveryPageOfItsSettingsTree()
    {
        List<string> failures = new List<string>();
        string opening = "(start)";
        ThreadExceptionEventHandler onError = (sender, e) => failures.Add(opening + ": " + e.Exception);
        Application.ThreadException += onError;
        try
        {
            using (main.Main window = OpenMainWindow())
            {
                List<KeyValuePair<string, string>> pages = new List<KeyValuePair<string, string>>();
                AddPageNodes(((TreeView)Field(window, "treeView_ECUTuning")).Nodes, pages);
                Assert.Contains(pages, page => page.Key.StartsWith("Tuning\\"));
                MethodInfo openPage = typeof(main.Main).GetMethod("HandleTreeViewAfterSelect", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (KeyValuePair<string, string> page in pages)
                {
                    opening = page.Key;
                    try
                    {
                        openPage.Invoke(window, new object[] { page.Value });
                        Application.DoEvents();
                    }
                    catch (TargetInvocationException e)
                    {
                        failures.Add(opening + ": " + e.InnerException);
                    }
                }
                // The last page opened is shown in the page area, which is sized as the start page was.
                Panel pageArea = (Panel)Field(window, "panelSettingsContainer");
                Assert.Contains(pageArea.Controls.Cast<Control>(), page => page.Visible && page.Name == pages[pages.Count - 1].Value && page.Controls.Count > 0);
                Assert.True(pageArea.Width > 400);
                // The tabs beside the tree (Shortcuts) and under it (Logger, Real Time, Shortcuts).
                foreach (string tabs in new[] { "fenleLinTabControlLeftBar", "fenleLinTabControl1" })
                    foreach (TabPage tab in ((TabControl)Field(window, tabs)).TabPages)
                    {
                        opening = tab.Text;
                        ((TabControl)tab.Parent).SelectedTab = tab;
                        Application.DoEvents();
                    }
            }
        }
        finally
        {
            Application.ThreadException -= onError;
        }
        Assert.Empty(failures);
    }

    // AIN 5 with its Class chosen as "User-defined input" shows its input settings, error detection
    // and calibration groups on the page, also after AIN 6 and back: each group is where the page
    // puts it (groups hidden at the page's first layout while it had no window of its own stayed
    // under Mono's foster window, off the page).
    [Fact]
    public void AnalogInputPageShowsItsCalibrationGroupsForAUserDefinedInput()
    {
        using (main.Main window = OpenMainWindow())
        {
            Action<Control> groupsShown = page =>
            {
                foreach (string name in new[] { "Input Settings", "Error detection", "Sensor calibration table" })
                {
                    GroupBox group = page.Controls.OfType<GroupBox>().Single(g => g.Text == name);
                    Assert.True(group.Visible);
                    Assert.Equal(page.PointToScreen(group.Location), group.PointToScreen(Point.Empty));
                }
            };
            Control ain5 = OnlineToolsTests.OpenPage(window, "AIN 5 (0-5V)");
            LinkedComboBox sensorClass = OnlineToolsTests.Descendants(ain5).OfType<LinkedComboBox>().Single(c => c.Setting != null && c.Setting.Name == "USERAIN 5 Class");
            sensorClass.SelectByIndex(1);
            TableChartTests.Invoke(sensorClass, "OnListClick", null, EventArgs.Empty);
            groupsShown(ain5);
            OnlineToolsTests.OpenPage(window, "AIN 6 (0-5V)");
            groupsShown(OnlineToolsTests.OpenPage(window, "AIN 5 (0-5V)"));
        }
    }

    // With the focus still in a number box just typed into, Ctrl+Z gives the box and the tune the
    // value from before the edit, which stays when the box is left; Ctrl+R brings the edit back. The
    // keys reach the box as Mono delivers them: the main window sees them first (KeyPreview), then
    // Mono's TextBox runs its own undo of the typing unless the window marked them handled.
    [Fact]
    public void CtrlZInANumberBoxJustEditedGivesBackTheOldValueAndCtrlRTheEdit()
    {
        using (main.Main window = OpenMainWindow())
        {
            Control page = OnlineToolsTests.OpenPage(window, "Rev limit");
            LinkedNumericTextBox box = OnlineToolsTests.Descendants(page).OfType<LinkedNumericTextBox>().Single(b => b.Setting.Name == "Revlimit RPM");
            // Mono's state of the Ctrl key, held down while Z or R goes down.
            object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            Action<int, int> send = (message, key) => TableChartTests.Invoke(box, "WndProc", Message.Create(box.Handle, message, (IntPtr)key, IntPtr.Zero));
            Action<string> type = number =>
            {
                box.Focus();
                box.SelectAll();
                foreach (char c in number + "\r")
                    send(0x102, c); // WM_CHAR
            };
            Action<Keys> ctrl = key =>
            {
                keys[(int)Keys.ControlKey] = 0x80;
                try { send(0x100, (int)key); } // WM_KEYDOWN
                finally { keys[(int)Keys.ControlKey] = 0; }
            };
            type("6300");
            TableChartTests.Invoke(window, "Timer_Tick_UndoSaveTimer", null, EventArgs.Empty); // the undo timer's tick between the edits
            type("7000");
            ctrl(Keys.Z);
            Assert.Equal("6300", box.Text);
            TableChartTests.Invoke(box, "OnValidated", EventArgs.Empty); // the box is left
            Assert.Equal(6300, box.Setting.ValueDouble);
            ctrl(Keys.R);
            Assert.Equal("7000", box.Text);
            Assert.Equal(7000, box.Setting.ValueDouble);
        }
    }

    // An unselected page node of the settings tree is drawn with its white text on the tree's own
    // BackColor, though Mono fills every owner-drawn label white before it raises DrawNode.
    [Fact]
    public void SettingsTreeDrawsAnUnselectedLabelOnTheTreesOwnBackColor()
    {
        using (main.Main window = OpenMainWindow())
        using (Bitmap bitmap = new Bitmap(300, 40))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            TreeView tree = (TreeView)Field(window, "treeView_ECUTuning");
            TreeNode node = tree.Nodes[0];
            while (!(node.Tag is string)) node = node.Nodes[0]; // the first page node, drawn white
            Rectangle bounds = new Rectangle(0, 0, 300, tree.ItemHeight);
            graphics.Clear(Color.White); // as Mono fills the label
            TableChartTests.Invoke(window, "treeView_DrawNodeOptimized", tree, new DrawTreeNodeEventArgs(graphics, node, bounds, 0));
            Assert.NotEqual(Color.White.ToArgb(), tree.BackColor.ToArgb());
            Assert.Equal(tree.BackColor.ToArgb(), bitmap.GetPixel(bounds.Right - 1, bounds.Bottom - 1).ToArgb());
            Assert.Contains(Enumerable.Range(0, bounds.Width * bounds.Height), p => bitmap.GetPixel(p % bounds.Width, p / bounds.Width).ToArgb() != tree.BackColor.ToArgb());
        }
    }
}
