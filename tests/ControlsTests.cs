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

    private const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    // main.Main's starter page in the window, shown as main.Main shows a page picked in its tree.
    private static SettingsPanelPage ShowStarterPage(ECUSettingsHandler handler, Form window)
    {
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        List<SettingsPanelPage> pages = new List<SettingsPanelPage>();
        typeof(main.Main).GetField("settingsPanelList", hidden).SetValue(shell, pages);
        shell.allOutputPinsSettingsList = new List<ECUSetting>();
        typeof(main.Main).GetMethod("AddSettingsPage_StarterCtrlSettings", hidden).Invoke(shell, new object[] { new TreeNode("Outputs") });
        SettingsPanelPage page = pages.Single();
        page.SendCreatePageEvent();
        page.Visible = true;
        page.FormGenerator.FirstShown = true;
        page.FormGenerator.ArangeControls();
        window.Controls.Add(page);
        window.Show();
        Application.DoEvents();
        return page;
    }

    // The starter page's mode combo box (clipped to its region) hides the Duration row for manual
    // control, on a load and on the user's pick; its list closed with Enter keeps the value.
    [Fact]
    public void StarterPageShowsTheDurationOnlyForAutoStart()
    {
        ECUSettingsHandler handler = NewHandler();
        ECUSetting mode = handler["StarterCtrl Mode"];
        using (Form window = new Form { Size = new Size(900, 700) })
        {
            SettingsPanelPage page = ShowStarterPage(handler, window);
            LinkedComboBox modeCombo = OnlineToolsTests.Descendants(page).OfType<LinkedComboBox>().Single(c => c.Setting == mode);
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

            // The list opened again and closed with Enter before the mouse is on a row keeps the value.
            typeof(LinkedComboBox).GetMethod("OnLabelClick", hidden).Invoke(modeCombo, new object[] { null, EventArgs.Empty });
            typeof(Control).GetMethod("OnPreviewKeyDown", hidden).Invoke(typeof(LinkedComboBox).GetField("listBox", hidden).GetValue(modeCombo), new object[] { new PreviewKeyDownEventArgs(Keys.Return) });
            Assert.Equal(1, mode.ValueIntNoScaleNativeUnit);
        }
    }

    // A row's own button (the page's "Test starter") is laid out at least as wide as its text.
    [Fact]
    public void StarterPageShowsItsTestButtonAtItsTextsWidth()
    {
        using (Form window = new Form { Size = new Size(900, 700) })
        {
            SettingsPanelPage page = ShowStarterPage(NewHandler(), window);
            Button test = OnlineToolsTests.PageButton(page, "Test starter");
            Assert.True(test.Visible);
            Assert.InRange(test.Width, TextRenderer.MeasureText(test.Text, test.Font).Width, page.Width);
        }
    }
}
