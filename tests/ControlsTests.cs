using System;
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

    // Enter in the box commits the typed value, as the user does it.
    private static void PressEnter(Control box)
    {
        typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(box, new object[] { new KeyPressEventArgs('\r') });
    }

    [Fact]
    public void GeneratedPageShowsTheLinkedValueAndWritesAnEditBack()
    {
        ECUSettingsHandler handler = NewHandler();
        ECUSetting maxRpm = handler["StarterCtrl MaxRPM"];
        maxRpm.ValueDouble = maxRpm.MinVal;
        using (Panel page = new Panel())
        {
            AutoFormGenerator formGen = new AutoFormGenerator(page);
            formGen.AddGroupBox("Starter");
            LinkedNumericTextBox maxRpmText = new LinkedNumericTextBox();
            maxRpmText.Link(maxRpm);
            formGen.AddOneLineItem(maxRpmText, "Stop over RPM", "rpm");

            Assert.Equal(maxRpm.MinVal, maxRpmText.DoubleValue, 3);

            double edited = Math.Round((maxRpm.MinVal + maxRpm.MaxVal) / 2);
            maxRpmText.Text = edited.ToString(System.Globalization.CultureInfo.InvariantCulture);
            PressEnter(maxRpmText);

            Assert.Equal(edited, maxRpm.ValueDouble, 3);
        }
    }

    // The controlling setting's own load event drives the group, as on main.Main's pages; its combo box is left
    // out here because LinkedComboBox's constructor calls gdi32 CreateRoundRectRgn, which Mono lacks (issue 5 note).
    [Fact]
    public void ItemGroupShowsAndHidesWithItsControllingSetting()
    {
        ECUSettingsHandler handler = NewHandler();
        ECUSetting mode = handler["StarterCtrl Mode"];
        using (Panel page = new Panel())
        {
            AutoFormGenerator formGen = new AutoFormGenerator(page) { FirstShown = true };
            formGen.AddGroupBox("Starter");
            LinkedNumericTextBox timeoutText = new LinkedNumericTextBox();
            timeoutText.Link(handler["StarterCtrl Timeout"]);
            formGen.AddOneLineItem(timeoutText, "Duration", "sec", 1);
            EventHandler update = (s, e) =>
            {
                formGen.HideItemGroup(1);
                if (mode.ValueIntNoScaleNativeUnit != 0)
                    formGen.ShowItemGroup(1);
                formGen.ArangeControls();
            };
            mode.SettingLoaded += update;

            mode.ValueIntNoScaleNativeUnit = 0;
            mode.SendLoadedEvent();
            Assert.False(formGen.GetHideGrpVisability(1));

            mode.ValueIntNoScaleNativeUnit = 1;
            mode.SendLoadedEvent();
            Assert.True(formGen.GetHideGrpVisability(1));
        }
    }
}
