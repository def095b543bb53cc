using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl.Grid;
using FenleLin.Helpers;
using Xunit;

// Units the values are shown and entered in, and the sensor calibration dialogs, through the
// classes main.Main's pages join them with.
public class UnitsAndCalibrationTests
{
    // A realtime image, as the ECU sends it, with one 16-bit raw value set.
    private static void LoadLiveValue(ECURealtimeDataHandler realtime, string channel, short raw)
    {
        byte[] image = new byte[realtime.ECUMemAreaSizeGEN1];
        BitConverter.GetBytes(raw).CopyTo(image, realtime[channel].GetOffset());
        realtime.LoadValuesFromDataBuffer(ref image, 1.0);
    }

    // Clicks the dialog's button and answers the message box it may show (a refused input), so a
    // refusal fails the test instead of waiting for a user; returns whether one was shown.
    private static bool ClickAnsweringMessageBox(Form dialog, string button)
    {
        bool shown = false;
        Timer answer = new Timer { Interval = 50 };
        answer.Tick += (sender, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null)
                return;
            shown = true;
            box.Close();
        };
        answer.Start();
        ((Button)dialog.Controls.Find(button, true)[0]).PerformClick();
        answer.Stop();
        return shown;
    }

    [Fact]
    public void AnalogInputIsShownInTheChosenUnitsByItsValueType()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        EcuParameter ain = handler.RTDataHandler["User AIN1 {x}"];
        LoadLiveValue(handler.RTDataHandler, "User AIN1 {x}", 200);
        bool imperial = Units.ImperialUnits;
        try
        {
            // As the sensor settings' update gives the input its unit and "Value type" converter.
            handler["USERAIN 1 Unit"].ValueString = "%";
            ain.UserUnit = handler["USERAIN 1 Unit"].ValueString;
            handler["USERAIN 1 Converter"].ValueIntNoScaleNativeUnit = 3;
            ain.ValueConverter = ValueConverters.CreateValueConverter(handler["USERAIN 1 Converter"].ValueIntNoScaleNativeUnit);
            Units.ImperialUnits = false;
            Assert.Equal("200 kPa", ain.ToString());
            Units.ImperialUnits = true;
            Assert.Equal("29 psi", ain.ToString());
            // A temperature input follows the same choice (its unit names are hidden strings).
            handler["USERAIN 1 Converter"].ValueIntNoScaleNativeUnit = 1;
            ain.ValueConverter = ValueConverters.CreateValueConverter(handler["USERAIN 1 Converter"].ValueIntNoScaleNativeUnit);
            Assert.StartsWith("392 ", ain.ToString());
            Units.ImperialUnits = false;
            Assert.StartsWith("200 ", ain.ToString());

            // General purpose: the number as the ECU gives it, with the unit the user entered.
            handler["USERAIN 1 Converter"].ValueIntNoScaleNativeUnit = 0;
            ain.ValueConverter = ValueConverters.CreateValueConverter(handler["USERAIN 1 Converter"].ValueIntNoScaleNativeUnit);
            Assert.Equal("200 %", ain.ToString());
        }
        finally
        {
            Units.ImperialUnits = imperial;
        }
    }

    [Fact]
    public void CompareLevelOnAPressureInputIsEnteredInPsiAndKeptInKpa()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        EcuParameter ain = handler.RTDataHandler["User AIN1 {x}"];
        ain.ValueConverter = ValueConverters.CreateValueConverter(3);
        ECUSetting compare = handler["GPO 1 In 1 Compare"];
        bool imperial = Units.ImperialUnits;
        try
        {
            Units.ImperialUnits = true;
            // As the output page does when the input is picked as the condition's channel.
            compare.LinkScaleAndRangeToRTDataItem(ain);
            compare.ValueDouble = 10;

            // 10 psi is 68.9 kPa, kept in the channel's whole kPa; the range is the channel's, in psi.
            Assert.Equal(69, compare.ValueDoubleNativeUnit, 6);
            Assert.Equal(10, compare.ValueDouble, 6);
            Assert.Equal(4752, compare.MaxVal, 6);
            Units.ImperialUnits = false;
            Assert.Equal(69, compare.ValueDouble, 6);
        }
        finally
        {
            Units.ImperialUnits = imperial;
        }
    }

    [Fact]
    public void ChannelConverterNamedInTheDefinitionsFollowsTheChosenUnits()
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(
            "<Definitions><RealtimeItems>" +
            "<Item name=\"Oil temp\" index=\"0\" offset=\"0\" type=\"s16\" scale=\"0.1\" converter=\"Temperature\"/>" +
            "<Item name=\"Oil temp rise\" index=\"1\" offset=\"2\" type=\"s16\" scale=\"0.1\" converter=\"temperatureDelta\"/>" +
            "<Item name=\"Fuel pressure\" index=\"2\" offset=\"4\" type=\"s16\" scale=\"0.1\" converter=\"PRESSURE\"/>" +
            "</RealtimeItems></Definitions>");
        ECURealtimeDataHandler realtime = new ECURealtimeDataHandler();
        realtime.LoadItemsFromXml(document.SelectSingleNode("//RealtimeItems"));
        // 100.0 degC, a rise of 10.0 degC, 351.2 kPa.
        byte[] image = { 0xE8, 0x03, 0x64, 0x00, 0xB8, 0x0D };
        realtime.LoadValuesFromDataBuffer(ref image, 1.0);
        UnitSettings.UnitsTemperature temperature = UnitSettings.TemperatureUnit;
        UnitSettings.UnitsPressure pressure = UnitSettings.PressureUnit;
        try
        {
            UnitSettings.TemperatureUnit = UnitSettings.UnitsTemperature.FARENHEIT;
            UnitSettings.PressureUnit = UnitSettings.UnitsPressure.BAR;
            Assert.Equal(212, realtime["Oil temp"].Value, 6);
            Assert.Equal(18, realtime["Oil temp rise"].Value, 6);
            // Bar numbers are a hundredth of kPa ones, so they keep two more decimals.
            Assert.Equal(3.512, realtime["Fuel pressure"].Value, 6);
            Assert.Equal("3.512", realtime["Fuel pressure"].FormatAsStringNoUnit(realtime["Fuel pressure"].Value));
        }
        finally
        {
            UnitSettings.TemperatureUnit = temperature;
            UnitSettings.PressureUnit = pressure;
        }

        document.LoadXml("<Definitions><RealtimeItems><Item name=\"Torque\" index=\"0\" converter=\"Torque\"/></RealtimeItems></Definitions>");
        Assert.Throws<ArgumentException>(() => new ECURealtimeDataHandler().LoadItemsFromXml(document.SelectSingleNode("//RealtimeItems")));
    }

    [Fact]
    public void NtcCalibrationEnteredInFahrenheitGivesTheSameCelsiusTable()
    {
        using (NTCCalDlg celsius = new NTCCalDlg())
        using (NTCCalDlg fahrenheit = new NTCCalDlg())
        {
            celsius.Show();
            Assert.False(ClickAnsweringMessageBox(celsius, "button1"));

            fahrenheit.Show();
            ((RadioButton)fahrenheit.Controls.Find("radioButton_F", true)[0]).Checked = true;
            // The entered points and range are shown converted.
            Assert.Equal(77, ((CaltaVex.NumericTextBox)fahrenheit.Controls.Find("numericTextBox_T2", true)[0]).DoubleValue, 6);
            Assert.Equal(266, ((CaltaVex.NumericTextBox)fahrenheit.Controls.Find("numericTextBox_RangeHigh", true)[0]).DoubleValue, 6);
            Assert.Equal("\u00b0F", fahrenheit.Controls.Find("label_Unit1", true)[0].Text);
            Assert.False(ClickAnsweringMessageBox(fahrenheit, "button1"));

            Assert.Equal(DialogResult.OK, fahrenheit.DialogResult);
            Assert.Equal(celsius.TempereatureList, fahrenheit.TempereatureList);
            Assert.Equal(celsius.ResistanceList, fahrenheit.ResistanceList);
        }
    }

    [Fact]
    public void NtcCalibrationIsStoredAsVoltagesThatShowBackAsItsResistances()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        using (NTCCalDlg dialog = new NTCCalDlg())
        {
            dialog.Show();
            Assert.False(ClickAnsweringMessageBox(dialog, "button1"));

            // As the IAT sensor page stores the dialog's 18 points: each resistance as the voltage
            // ECUStatic.ResistanceToVoltage gives; its resistance table shows the stored voltages
            // through ValueConverterResistanceSensor.
            SettingListInt16 voltages = handler["IATSensor Input Voltage"].GetList();
            SettingListInt16 temperatures = handler["IATSensor Output Temperature"].GetList();
            for (int i = 0; i < 18; ++i)
            {
                temperatures.SetValueNativeUnit(i, dialog.TempereatureList[i]);
                voltages.SetValueNativeUnit(i, TelveFen.ECUStatic.ResistanceToVoltage(dialog.ResistanceList[i]));
            }
            ValueConverterResistanceSensor table = new ValueConverterResistanceSensor();
            for (int i = 0; i < 18; ++i)
            {
                double ohm = dialog.ResistanceList[i];
                double stored = voltages.ValueNativeUnit(i);
                Assert.InRange(stored, 0, 5);
                Assert.InRange(table.ToDisplayValue(stored), ohm * 0.99, ohm * 1.01);
                // A resistance typed into the table is stored as the voltage it stands for.
                Assert.InRange(table.ToRealValue(table.ToDisplayValue(stored)), stored - 0.002, stored + 0.002);
                Assert.Equal(Math.Round(dialog.TempereatureList[i]), temperatures.ValueNativeUnit(i), 6);
            }
        }
    }

    [Fact]
    public void ThreePointCalibrationTakesTheLiveVoltageAsItsMiddlePoint()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        LoadLiveValue(handler.RTDataHandler, "USER AIN1 input voltage", 2200);
        using (ThreePointAINCalibDlg dialog = new ThreePointAINCalibDlg())
        {
            // As the sensor page opens it: the table's end voltages and the input's voltage channel.
            dialog.RtDataHandler = handler.RTDataHandler;
            dialog.RawValueDataIndex = handler.RTDataHandler["USER AIN1 input voltage"].Index;
            dialog.MinVoltage = 0.5;
            dialog.MaxVoltage = 0.5;
            dialog.Show();

            ((Button)dialog.Controls.Find("buttonMid", true)[0]).PerformClick();
            Assert.Equal(2.2, dialog.MidVoltage, 6);
        }
    }

    [Fact]
    public void CalibrationVoltageOutsideZeroToFiveIsNotTaken()
    {
        // Three point dialog: a typed voltage over 5 V does not pass validation.
        using (ThreePointAINCalibDlg threePoint = new ThreePointAINCalibDlg())
        {
            TextBox maxVoltage = (TextBox)threePoint.Controls.Find("numericTextBoxMaxVoltage", true)[0];
            MethodInfo validating = typeof(Control).GetMethod("OnValidating", BindingFlags.Instance | BindingFlags.NonPublic);
            CancelEventArgs check = new CancelEventArgs();
            maxVoltage.Text = "5.5";
            validating.Invoke(maxVoltage, new object[] { check });
            Assert.True(check.Cancel);
            Assert.Equal(Color.Pink, maxVoltage.BackColor);
            check = new CancelEventArgs();
            maxVoltage.Text = "4.5";
            validating.Invoke(maxVoltage, new object[] { check });
            Assert.False(check.Cancel);
        }

        // Two point dialog: a live reading over 5 V is taken as 5 V.
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        LoadLiveValue(handler.RTDataHandler, "USER AIN1 input voltage", 5200);
        using (TwoPointAINCalibDlg twoPoint = new TwoPointAINCalibDlg())
        {
            twoPoint.RtDataHandler = handler.RTDataHandler;
            twoPoint.RawValueDataIndex = handler.RTDataHandler["USER AIN1 input voltage"].Index;
            twoPoint.Show();
            twoPoint.Controls.OfType<Button>().First(b => b.Text == "Get current").PerformClick();
            Assert.Equal(5, twoPoint.MinVoltage, 6);
        }
    }
}
