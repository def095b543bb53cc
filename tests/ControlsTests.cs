using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaltaVex;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using Xunit;

public class ControlsTests
{
    private static ECUSettingsHandler NewHandler()
    {
        // The main window makes one HelpHandler before any page; its static help lookups need it.
        new FenleLin.Helpers.HelpHandler();
        return SettingsTests.NewHandler();
    }

    // main.Main's starter page, shown as main.Main shows a page picked in its tree: the mode's combo box
    // (clipped to its region) hides the Duration row for manual control, on a load and on the user's pick.
    [Fact]
    public void StarterPageShowsTheDurationOnlyForAutoStart()
    {
        const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        ECUSettingsHandler handler = NewHandler();
        ECUSetting mode = handler["StarterCtrl Mode"];
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        List<SettingsPanelPage> pages = new List<SettingsPanelPage>();
        typeof(main.Main).GetField("settingsPanelList", hidden).SetValue(shell, pages);
        shell.allOutputPinsSettingsList = new List<ECUSetting>();
        typeof(main.Main).GetMethod("AddSettingsPage_StarterCtrlSettings", hidden).Invoke(shell, new object[] { new TreeNode("Outputs") });
        SettingsPanelPage page = pages.Single();
        using (Form window = new Form { Size = new Size(900, 700) })
        {
            page.SendCreatePageEvent();
            page.Visible = true;
            page.FormGenerator.FirstShown = true;
            page.FormGenerator.ArangeControls();
            window.Controls.Add(page);
            window.Show();
            Application.DoEvents();
            Func<Control, IEnumerable<Control>> all = null;
            all = parent => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
            LinkedComboBox modeCombo = all(page).OfType<LinkedComboBox>().Single(c => c.Setting == mode);
            Assert.True(modeCombo.Visible);
            using (Graphics graphics = modeCombo.CreateGraphics())
                Assert.Equal((RectangleF)modeCombo.ClientRectangle, modeCombo.Region.GetBounds(graphics));

            mode.ValueIntNoScaleNativeUnit = 0;
            mode.SendLoadedEvent();
            Assert.False(page.FormGenerator.GetHideGrpVisability(1));

            modeCombo.SelectByIndex(1);
            typeof(Control).GetMethod("OnClick", hidden).Invoke(typeof(LinkedComboBox).GetField("listBox", hidden).GetValue(modeCombo), new object[] { EventArgs.Empty });
            Assert.Equal(1, mode.ValueIntNoScaleNativeUnit);
            Assert.True(page.FormGenerator.GetHideGrpVisability(1));
        }
    }
}
