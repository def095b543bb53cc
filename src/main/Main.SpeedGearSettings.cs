/*
 * Builds the speed and gear settings page: the tree entry is registered at once, but the controls
 * are built only when the page raises its creation event. Each control is linked to a named entry
 * in settingsHandler and tagged with a numeric item group. One visibility handler shows or hides
 * those groups from the speed source, the gear calculation mode, the gear counts and the delayed
 * counter switch. Calibration buttons read live values from realtimeDataHandler, write a derived
 * value into a setting and raise that setting's loaded event. After building, the page is arranged
 * and the visibility handler runs once to apply the current settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using FenleLin.ECUCom;
using FenleLin.Helpers;

using FenleLin.ECUGuiCtrl;

namespace main {
    public partial class Main : System.Windows.Forms.Form {

        /// <summary>
        /// Adds the page under treeNodeParent. Everything after that runs inside CreatePageEvent,
        /// so the controls and handlers exist only once the page is created, and every closure
        /// captures the locals of that one run.
        /// </summary>
        private void AddSettingsPage_SpeedGearSettings(TreeNode treeNodeParent) {
            CaltaVex.SettingsPanelPage SettingsPage = new CaltaVex.SettingsPanelPage("Speed/Gear ", this, "settings-wheel_transmission_speed-speed_gear", 55);
            TreeNode newTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += (a, b) => {
                CaltaVex.AutoFormGenerator formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Speed sensor");

                // Option values are the stored setting values. hideShowEvent tests value 0, the
                // single sensor, to decide whether the calibration row and its button are shown.
                LinkedComboBox SourceCombo = new LinkedComboBox();
                SourceCombo.AddOption("VSS (single speed sensor, old system)", 0);
                SourceCombo.AddOption("Driven wheel speed (new system)", 1);
                SourceCombo.AddOption("CAN-bus (OBD2/OEM protocol)", 2);
                SourceCombo.Link(settingsHandler["VSS source"]);
                formGen.AddOneLineItem(SourceCombo, "Speed source", "");

                CaltaVex.LinkedNumericTextBox SensorCalEdit = new CaltaVex.LinkedNumericTextBox();
                SensorCalEdit.Link(settingsHandler["VSS pulseperKM"]);
                // Tagged item group 11 so hideShowEvent can hide the calibration row whenever the
                // speed source is not the single sensor.
                formGen.AddOneLineItem(SensorCalEdit, "Sensor calibration", Units.PulsePerKMUnit(), 11);

                // Added straight to the page rather than through formGen, so it starts hidden and
                // is managed by hand: GUIUpdatedEvent places it and hideShowEvent toggles its
                // visibility.
                CaltaVex.FormGenButton calibrateVSSButton = new CaltaVex.FormGenButton();
                calibrateVSSButton.Visible = false;
                calibrateVSSButton.BackColor = System.Drawing.Color.Transparent;
                calibrateVSSButton.Text = "Calibrate sensor...";
                calibrateVSSButton.Width = 140;
                calibrateVSSButton.Height = 22;
                SettingsPage.Controls.Add(calibrateVSSButton);
                calibrateVSSButton.Click += (object sender, EventArgs e) => {
                    string msg;
                    // The user must hold a known speed while pressing OK: 30 mph or 50 km/h,
                    // depending on the unit setting.
                    if (Units.ImperialUnits == true)
                        msg = "Use GPS or similar to drive the vehicle at 30mph in any gear and press the OK-button!";
                    else
                        msg = "Use GPS or similar to drive the vehicle at 50km/h in any gear and press the OK-button!";
                    var res = MessageBox.Show(msg, "Calibrate sensor", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                    if (res == DialogResult.OK) {
                        // A zero frequency means no pulses are arriving, so no calibration is
                        // attempted and the setting is left unchanged.
                        if (realtimeDataHandler["VSS Freq"].Value == 0) {
                            MessageBox.Show("No speed signal detected!\nPlease check the wiring and input settings.", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        } else {
                            // Pulsecount per KM is frequency (Hz) * 3600 / speed (km/h)
                            double CalDouble;
                            // 48.28032 is 30 mph expressed in km/h (30 × 1.609344), so both
                            // branches divide by the target speed in km/h. Example: 100 Hz at 50
                            // km/h gives 100 × 3600 / 50 = 7200 pulses per km, and 100 Hz at 30
                            // mph gives about 7456.
                            if (Units.ImperialUnits == true)
                                CalDouble = (realtimeDataHandler["VSS Freq"].Value * 3600) / 48.28032;
                            else
                                CalDouble = (realtimeDataHandler["VSS Freq"].Value * 3600) / 50.0;

                            // Max limit for VSS calibration is set @ 65535
                            if (CalDouble > 65535 || CalDouble < 1) {
                                // Results below 1 or above 65535 are refused and nothing is
                                // written. For example, 1000 Hz at 50 km/h gives 72000, so
                                // calibration fails.
                                MessageBox.Show("Invalid pulse count " + CalDouble + "!\n Calibration failed!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            } else {
                                // Written through ValueDoubleNativeUnit because CalDouble is in
                                // pulses per km in both unit branches. SendLoadedEvent then raises
                                // the setting's loaded event.
                                settingsHandler["VSS pulseperKM"].ValueDoubleNativeUnit = CalDouble;
                                settingsHandler["VSS pulseperKM"].SendLoadedEvent();
                            }
                        }
                    }
                };
                // Runs on every GUI update from formGen. It moves the button 80 pixels to the
                // right of the calibration editor, in panel coordinates, and raises it above the
                // generated controls. Visibility is left to hideShowEvent.
                formGen.GUIUpdatedEvent += (object sender, EventArgs e) => {
                    calibrateVSSButton.Location = formGen.CtrlPointToPanelPoint(new Point(SensorCalEdit.Right + 80, SensorCalEdit.Top), SensorCalEdit);
                    calibrateVSSButton.BringToFront();
                };

                formGen.AddGroupBox("Gear calculation", 1);

                // Option values are not sequential. hideShowEvent has branches for 1, 4, 5 and 12,
                // while 0, 2 and 11 show no extra groups.
                LinkedComboBox GearCalcEnableCombo = new LinkedComboBox();
                GearCalcEnableCombo.AddOption("Disable", 0);
                GearCalcEnableCombo.AddOption("Manual transmission (calculated)", 1);
                GearCalcEnableCombo.AddOption("Automatic transmission (ECU controlled)", 2);
                GearCalcEnableCombo.AddOption("Shiftcounter/clutch (sequential gearboxes only)", 4);
                GearCalcEnableCombo.AddOption("RPM Drop (upshift sequential gearboxes only)", 12);
                GearCalcEnableCombo.AddOption("Analog gear position sensor (sequential gearboxes)", 5);
                GearCalcEnableCombo.AddOption("CAN protocol (OEM)", 11);
                GearCalcEnableCombo.Link(settingsHandler["VSS gear enable"]);
                formGen.AddOneLineItem(GearCalcEnableCombo, "Gear calculation", "");
                
                LinkedComboBox TransRPMsourceCombo = new LinkedComboBox();
                TransRPMsourceCombo.AddOption("Engine RPM", 0);
                TransRPMsourceCombo.AddOption("Transmission input RPM sensor", 1);
                TransRPMsourceCombo.Link(settingsHandler["VSS input source"]);
                // Tagged 2, like the manual gear count, so the RPM source row appears only in
                // manual transmission mode (value 1).
                formGen.AddOneLineItem(TransRPMsourceCombo, "Transmission RPM source", "", 2);

                LinkedComboBox ManualGearCountCombo = new LinkedComboBox();
                ManualGearCountCombo.AddOption("3", 3);
                ManualGearCountCombo.AddOption("4", 4);
                ManualGearCountCombo.AddOption("5", 5);
                ManualGearCountCombo.AddOption("6", 6);
                ManualGearCountCombo.AddOption("7", 7);
                // A stored value N makes hideShowEvent show item groups 3000 through 3000 + N,
                // that is, the ratio rows for gears 1 to N.
                ManualGearCountCombo.Link(settingsHandler["VSS gearcalc gears"]);
                formGen.AddOneLineItem(ManualGearCountCombo, "Gear count", "(number of forward gears)", 2);

                // Seven ratio rows are always created. Each is tagged 3000 + gear number and
                // appears only when hideShowEvent selects it.
                for (int i = 1; i <= 7; i++) {
                    // gearString is declared inside the loop body, so each Click closure below
                    // captures its own gear number rather than the shared loop variable i.
                    string gearString = i.ToString();

                    CaltaVex.LinkedNumericTextBox GearRatioEdit = new CaltaVex.LinkedNumericTextBox();
                    GearRatioEdit.Link(settingsHandler["VSS gearratio " + gearString]);

                    // Passed to AddOneLineItem as the row's extra control instead of being added
                    // to the page by hand.
                    CaltaVex.FormGenButton calibrateGearButton = new CaltaVex.FormGenButton();
                    calibrateGearButton.Visible = false;
                    calibrateGearButton.BackColor = System.Drawing.Color.Transparent;
                    calibrateGearButton.Text = "Calibrate gear...";
                    calibrateGearButton.Width = 140;
                    calibrateGearButton.Height = 22;
                    calibrateGearButton.Click += (object sender, EventArgs e) => {
                        // Both values must be non-zero: RPM is the divisor, and a zero speed would
                        // store a ratio of 0.
                        if (realtimeDataHandler["RPM"].Value == 0 || realtimeDataHandler["VSS Speed"].Value == 0) {
                            MessageBox.Show("No speed signal or engine RPM!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        } else {
                            // Speed is KM/H
                            double CalDouble = (realtimeDataHandler["VSS Speed"].Value * 1000.0) / realtimeDataHandler["RPM"].Value;

                            // The stored ratio is km/h per 1000 rpm in the current gear. For
                            // example, 60 km/h at 3000 rpm gives 60 × 1000 / 3000 = 20. Unlike the
                            // sensor calibration, it is written through ValueDouble and no range
                            // check is applied.
                            settingsHandler["VSS gearratio " + gearString].ValueDouble = CalDouble;
                            settingsHandler["VSS gearratio " + gearString].SendLoadedEvent();
                        }
                    };

                    int idx = 3000 + i;
                    formGen.AddOneLineItem(GearRatioEdit, "Gear " + gearString + " ratio", Units.KMHPer1000RPMUnit(), idx, calibrateGearButton);
                }

                // Rows from here to the RPM drop entries are tagged 2000, or 2100 to 2104. Group
                // 2000 is shown in shift counter mode (4) and RPM drop mode (12).
                formGen.AddGroupBox("Gear counter (drag transmissions)", 2000);
                // Reset Source for Counter

                LinkedComboBox DragResetSrcCombo = new LinkedComboBox();
                DragResetSrcCombo.AddOption("Launch control input release", 0);
                DragResetSrcCombo.AddOption("Clutch switch input release", 1);
                DragResetSrcCombo.AddOption("Transbrake input release", 2);
                DragResetSrcCombo.Link(settingsHandler["DragTrans ResetSrc"]);
                formGen.AddOneLineItem(DragResetSrcCombo, "Counter reset source", "", 2000);

                LinkedComboBox DragGearCountCombo = new LinkedComboBox();
                DragGearCountCombo.AddOption("2", 2);
                DragGearCountCombo.AddOption("3", 3);
                DragGearCountCombo.AddOption("4", 4);
                DragGearCountCombo.AddOption("5", 5);
                DragGearCountCombo.AddOption("6", 6);
                // The value N also limits the RPM drop rows in mode 12: groups 2100 through 2100 +
                // N − 2 are shown, one per shift.
                DragGearCountCombo.Link(settingsHandler["Dragtrans Gearcount"]);
                formGen.AddOneLineItem(DragGearCountCombo, "Gear count", "", 2000);

                CaltaVex.LinkedNumericTextBox DragSlipCalcTime = new CaltaVex.LinkedNumericTextBox();
                DragSlipCalcTime.Link(settingsHandler["Dragtrans Clutchreset Time"]);
                formGen.AddOneLineItem(DragSlipCalcTime, "Clutch reset time", "sec", 2000);

                CaltaVex.LinkedNumericTextBox DragSlipDelayTime = new CaltaVex.LinkedNumericTextBox();
                DragSlipDelayTime.Link(settingsHandler["Dragtrans FirstDelay Time"]);
                formGen.AddOneLineItem(DragSlipDelayTime, "Clutch release to 1st delay", "sec", 2000);


                // Drop rows use tags 2100 to 2104, one per shift, instead of 2000, so
                // hideShowEvent can show them individually according to the drag gear count.
                formGen.AddGroupBox("Min RPM Drops", 2000);

                CaltaVex.LinkedNumericTextBox RPMDropMinDropValue1 = new CaltaVex.LinkedNumericTextBox();
                RPMDropMinDropValue1.Link(settingsHandler["RPMDropGear Drop 1"]);
                formGen.AddOneLineItem(RPMDropMinDropValue1, "RPM Drop gear 1->2", "rpm", 2100);

                CaltaVex.LinkedNumericTextBox RPMDropMinDropValue2 = new CaltaVex.LinkedNumericTextBox();
                RPMDropMinDropValue2.Link(settingsHandler["RPMDropGear Drop 2"]);
                formGen.AddOneLineItem(RPMDropMinDropValue2, "RPM Drop gear 2->3", "rpm", 2101);

                CaltaVex.LinkedNumericTextBox RPMDropMinDropValue3 = new CaltaVex.LinkedNumericTextBox();
                RPMDropMinDropValue3.Link(settingsHandler["RPMDropGear Drop 3"]);
                formGen.AddOneLineItem(RPMDropMinDropValue3, "RPM Drop gear 3->4", "rpm", 2102);

                CaltaVex.LinkedNumericTextBox RPMDropMinDropValue4 = new CaltaVex.LinkedNumericTextBox();
                RPMDropMinDropValue4.Link(settingsHandler["RPMDropGear Drop 4"]);
                formGen.AddOneLineItem(RPMDropMinDropValue4, "RPM Drop gear 4->5", "rpm", 2103);

                CaltaVex.LinkedNumericTextBox RPMDropMinDropValue5 = new CaltaVex.LinkedNumericTextBox();
                RPMDropMinDropValue5.Link(settingsHandler["RPMDropGear Drop 5"]);
                formGen.AddOneLineItem(RPMDropMinDropValue5, "RPM Drop gear 5->6", "rpm", 2104);


                // These time rows reuse tags 2101 to 2104, so each appears and disappears together
                // with the drop row that shares its tag. The time after shift 1->2 shares tag 2101
                // with the drop for shift 2->3.
                formGen.AddGroupBox("Min time to next shift", 2000);

                CaltaVex.LinkedNumericTextBox RPMDropShiftTime1 = new CaltaVex.LinkedNumericTextBox();
                RPMDropShiftTime1.Link(settingsHandler["RPMDropGear Time 1"]);
                formGen.AddOneLineItem(RPMDropShiftTime1, "Time to next shift after 1->2", "sec", 2101);

                CaltaVex.LinkedNumericTextBox RPMDropShiftTime2 = new CaltaVex.LinkedNumericTextBox();
                RPMDropShiftTime2.Link(settingsHandler["RPMDropGear Time 2"]);
                formGen.AddOneLineItem(RPMDropShiftTime2, "Time to next shift after 2->3", "sec", 2102);

                CaltaVex.LinkedNumericTextBox RPMDropShiftTime3 = new CaltaVex.LinkedNumericTextBox();
                RPMDropShiftTime3.Link(settingsHandler["RPMDropGear Time 3"]);
                formGen.AddOneLineItem(RPMDropShiftTime3, "Time to next shift after 3->4", "sec", 2103);

                CaltaVex.LinkedNumericTextBox RPMDropShiftTime4 = new CaltaVex.LinkedNumericTextBox();
                RPMDropShiftTime4.Link(settingsHandler["RPMDropGear Time 4"]);
                formGen.AddOneLineItem(RPMDropShiftTime4, "Time to next shift after 4->5", "sec", 2104);

                // The group box and the gear count row are tagged 1000. The per-gear setup rows
                // use tags 1001 to 1010.
                formGen.AddGroupBox("Analog gear position sensor", 1000);
                LinkedComboBox GearCountCombo = new LinkedComboBox();
                // Values count positions including reverse and neutral, so R+N+4 gears is stored
                // as 6. hideShowEvent shows groups 1000 through 1000 + value, so 6 reveals the
                // setups for reverse, neutral and gears 1 to 4.
                GearCountCombo.AddOption("R+N+4 gears", 6);
                GearCountCombo.AddOption("R+N+5 gears", 7);
                GearCountCombo.AddOption("R+N+6 gears", 8);
                GearCountCombo.Link(settingsHandler["Analog Gearsensor GearCount"]);
                formGen.AddOneLineItem(GearCountCombo, "Gears", "", 1000);

                // Index 1 is reverse, 2 is neutral, and 3 to 10 are gears 1 to 8. Each index gets
                // its own group box and rows tagged 1000 + index.
                for (int i = 1; i <= 10; i++) {
                    string gearname = "";
                    // Copy of i for the closures below. A C# for-loop variable is shared across
                    // iterations, so capturing i would see 11 once the loop ends.
                    int gearNr = i;
                    switch (i) {
                        case 1: gearname = "Reverse gear"; break;
                        case 2: gearname = "Neutral"; break;
                        case 3: gearname = "1st gear"; break;
                        case 4: gearname = "2nd gear"; break;
                        case 5: gearname = "3rd gear"; break;
                        case 6: gearname = "4th gear"; break;
                        case 7: gearname = "5th gear"; break;
                        case 8: gearname = "6th gear"; break;
                        case 9: gearname = "7th gear"; break;
                        case 10: gearname = "8th gear"; break;
                    }
                    formGen.AddGroupBox(gearname + " setup", 1000 + i);

                    CaltaVex.LinkedNumericTextBox CenterValueEdit = new CaltaVex.LinkedNumericTextBox();
                    CenterValueEdit.Link(settingsHandler["Analog Gearsensor CenterVal " + i]);
                    formGen.AddOneLineItem(CenterValueEdit, gearname + " sensor value", "%", 1000 + i);

                    CaltaVex.FormGenButton calibrateGearButton = new CaltaVex.FormGenButton();
                    calibrateGearButton.Visible = false;
                    calibrateGearButton.BackColor = System.Drawing.Color.Transparent;
                    calibrateGearButton.Text = "Get current value";
                    calibrateGearButton.Width = 140;
                    calibrateGearButton.Height = 22;
                    // Added by hand to the page, like the speed sensor button. Its position and
                    // visibility are set in the GUIUpdatedEvent handler below.
                    SettingsPage.Controls.Add(calibrateGearButton);

                    CaltaVex.LinkedNumericTextBox GearRangeMinEdit = new CaltaVex.LinkedNumericTextBox();
                    GearRangeMinEdit.Link(settingsHandler["Analog Gearsensor MinTol " + i]);
                    formGen.AddOneLineItem(GearRangeMinEdit, gearname + " min range", "%", 1000 + i);

                    CaltaVex.LinkedNumericTextBox GearRangeMaxEdit = new CaltaVex.LinkedNumericTextBox();
                    GearRangeMaxEdit.Link(settingsHandler["Analog Gearsensor MaxTol " + i]);
                    formGen.AddOneLineItem(GearRangeMaxEdit, gearname + " max range", "%", 1000 + i);

                    calibrateGearButton.Click += (sender, e) => {
                        // Stores the live analog gear position as this gear's centre value, then
                        // raises the setting's loaded event.
                        settingsHandler["Analog Gearsensor CenterVal " + gearNr].ValueDouble = realtimeDataHandler["Analog gear position"].Value;
                        settingsHandler["Analog Gearsensor CenterVal " + gearNr].SendLoadedEvent();
                    };

                    formGen.GUIUpdatedEvent += (sender, e) => {
                        bool visible = false;
                        // Visible only in analog sensor mode (5) when this index is within the
                        // selected count. With R+N+5 gears (value 7), indexes 1 to 7 qualify, that
                        // is, reverse through 5th gear.
                        if (GearCalcEnableCombo.Setting.ValueIntNoScaleNativeUnit == 5 && GearCountCombo.Setting.ValueIntNoScaleNativeUnit >= gearNr) visible = true;
                        // Placed 140 pixels to the right of the sensor value editor, converted
                        // into panel coordinates.
                        calibrateGearButton.Location = formGen.CtrlPointToPanelPoint(new Point(CenterValueEdit.Right + 140, CenterValueEdit.Top), CenterValueEdit);
                        calibrateGearButton.Visible = visible;
                        calibrateGearButton.BringToFront();
                    };
                }

                formGen.AddGroupBox("Delayed gear counter");
                LinkedComboBox DelayedGearCounterEnable = new LinkedComboBox();
                DelayedGearCounterEnable.AddOption("Disabled", 0);
                DelayedGearCounterEnable.AddOption("Enabled", 1);
                // When set to 1, hideShowEvent reveals delay rows tagged from 51 upward; at 0 they
                // all stay hidden.
                DelayedGearCounterEnable.Link(settingsHandler["GearCounter DelayEnable"]);
                formGen.AddOneLineItem(DelayedGearCounterEnable, "Delayed Gear Counter Value", "");

                formGen.AddGroupBox("Delayed gear counter UP shift delays");
                CaltaVex.LinkedNumericTextBox delayUpTime1 = new CaltaVex.LinkedNumericTextBox();
                delayUpTime1.Link(settingsHandler["GearCounter UpDelay 1"]);
                // Up and down delay rows share tags 51 to 55, one tag per pair of gears, so an up
                // delay and its matching down delay are shown or hidden together.
                formGen.AddOneLineItem(delayUpTime1, "Gear Counter Delay 1->2", "sec", 51);

                CaltaVex.LinkedNumericTextBox delayUpTime2 = new CaltaVex.LinkedNumericTextBox();
                delayUpTime2.Link(settingsHandler["GearCounter UpDelay 2"]);
                formGen.AddOneLineItem(delayUpTime2, "Gear Counter Delay 2->3", "sec", 52);

                CaltaVex.LinkedNumericTextBox delayUpTime3 = new CaltaVex.LinkedNumericTextBox();
                delayUpTime3.Link(settingsHandler["GearCounter UpDelay 3"]);
                formGen.AddOneLineItem(delayUpTime3, "Gear Counter Delay 3->4", "sec", 53);

                CaltaVex.LinkedNumericTextBox delayUpTime4 = new CaltaVex.LinkedNumericTextBox();
                delayUpTime4.Link(settingsHandler["GearCounter UpDelay 4"]);
                formGen.AddOneLineItem(delayUpTime4, "Gear Counter Delay 4->5", "sec", 54);

                CaltaVex.LinkedNumericTextBox delayUpTime5 = new CaltaVex.LinkedNumericTextBox();
                delayUpTime5.Link(settingsHandler["GearCounter UpDelay 5"]);
                formGen.AddOneLineItem(delayUpTime5, "Gear Counter Delay 5->6", "sec", 55);

                formGen.AddGroupBox("Delayed gear counter DOWN shift delays");
                CaltaVex.LinkedNumericTextBox delayDownTime1 = new CaltaVex.LinkedNumericTextBox();
                delayDownTime1.Link(settingsHandler["GearCounter DownDelay 1"]);
                formGen.AddOneLineItem(delayDownTime1, "Gear Counter Delay 2->1", "sec", 51);

                CaltaVex.LinkedNumericTextBox delayDownTime2 = new CaltaVex.LinkedNumericTextBox();
                delayDownTime2.Link(settingsHandler["GearCounter DownDelay 2"]);
                formGen.AddOneLineItem(delayDownTime2, "Gear Counter Delay 3->2", "sec", 52);

                CaltaVex.LinkedNumericTextBox delayDownTime3 = new CaltaVex.LinkedNumericTextBox();
                delayDownTime3.Link(settingsHandler["GearCounter DownDelay 3"]);
                formGen.AddOneLineItem(delayDownTime3, "Gear Counter Delay 4->3", "sec", 53);

                CaltaVex.LinkedNumericTextBox delayDownTime4 = new CaltaVex.LinkedNumericTextBox();
                delayDownTime4.Link(settingsHandler["GearCounter DownDelay 4"]);
                formGen.AddOneLineItem(delayDownTime4, "Gear Counter Delay 5->4", "sec", 54);

                CaltaVex.LinkedNumericTextBox delayDownTime5 = new CaltaVex.LinkedNumericTextBox();
                delayDownTime5.Link(settingsHandler["GearCounter DownDelay 5"]);
                formGen.AddOneLineItem(delayDownTime5, "Gear Counter Delay 6->5", "sec", 55);

                // Recomputes the visibility of every tagged group from the current setting values,
                // then re-arranges the page. It hides all mode-dependent groups first and shows
                // only what the current values call for, so the result does not depend on earlier
                // calls.
                EventHandler hideShowEvent = (object sender, EventArgs e) => {
                    // Does nothing while settingsHandler is loading. The LoadingCompleted
                    // subscription below runs it once loading has finished.
                    if (settingsHandler.IsLoading) return;
                    // Vehicle speed sensor
                    if (SourceCombo.Setting.ValueIntNoScaleNativeUnit == 0) {
                        // Group 11 holds the sensor calibration row. The button is toggled
                        // separately because it does not belong to a formGen group.
                        formGen.ShowItemGroup(11);
                        calibrateVSSButton.Visible = true;
                    } else {
                        formGen.HideItemGroup(11);
                        calibrateVSSButton.Visible = false;
                    }
                    // Gear calculation
                    for (int i = 0; i < 11; i++) {
                        // Clears tags 1000–1010, 2000–2010 and 3000–3010, so the branches below
                        // only need to show what applies.
                        formGen.HideItemGroup(1000 + i);     // Hide Analog gear sensors
                        formGen.HideItemGroup(2000 + i);     // Hide Shiftcounter settings
                        formGen.HideItemGroup(3000 + i);     // Hide Gear ratios
                    }
                    // Group 2 holds both the manual gear count row and the transmission RPM source
                    // row.
                    formGen.HideItemGroup(2);            // Hide gear count for manual
                    // Tags 2101 to 2104 also carry the minimum shift time rows, so those rows are
                    // hidden here too.
                    formGen.HideItemGroup(2100);         // Hide RPMDrop Drop 1->2
                    formGen.HideItemGroup(2101);         // Hide RPMDrop Drop 2->3
                    formGen.HideItemGroup(2102);         // Hide RPMDrop Drop 3->4
                    formGen.HideItemGroup(2103);         // Hide RPMDrop Drop 4->5
                    formGen.HideItemGroup(2104);         // Hide RPMDrop Drop 5->6
                    if (GearCalcEnableCombo.Setting.ValueIntNoScaleNativeUnit == 5) {       // Is the analog gear sensor selected?
                                                                                            // Show analog gear settings
                        int i = 0;
                        formGen.HideItemGroup(2000);    // hide shift counter gear calc
                        // Shows groups 1000 through 1000 + count inclusive. For example, a count
                        // of 7 shows 1000–1007 (the header plus reverse through 5th gear), and the
                        // next loop hides 1008–1010.
                        for (i = 0; i <= GearCountCombo.Setting.ValueIntNoScaleNativeUnit; i++) formGen.ShowItemGroup(1000 + i);    // Show analog gear positions
                        for (; i < 11; i++) formGen.HideItemGroup(1000 + i);        // Hide analog gear positions
                    } else if (GearCalcEnableCombo.Setting.ValueIntNoScaleNativeUnit == 4) {    // Is that Shiftcounter Gear selected?
                                                                                                // Show Shiftcounter Gear settings
                        formGen.ShowItemGroup(2000);    // Show shift counter gear calc
                        for (int i = 0; i < 11; i++) formGen.HideItemGroup(1000 + i);    // Hide analog gear positions
                    } else if (GearCalcEnableCombo.Setting.ValueIntNoScaleNativeUnit == 12) {  // Is that RPMDrop Gear selected?
                                                                                               // Show Shiftcount Gear settings aswell
                        formGen.ShowItemGroup(2000);  // Show shift counter gear calc
                        int i = 0;
                        for (; i < 11; i++) formGen.HideItemGroup(1000 + i);  // Hide analog gear positions
                        // Shows one drop row per shift. A drag gear count of 4 gives i = 0..2,
                        // which shows 2100–2102 (shifts 1->2 to 3->4); the next loop then hides
                        // 2103 and 2104.
                        for (i = 0; i <= DragGearCountCombo.Setting.ValueIntNoScaleNativeUnit - 2; i++) formGen.ShowItemGroup(2100 + i);  // Show Drop/drops for gears
                        for (; i < 5; i++) formGen.HideItemGroup(2100 + i);  // Hide Drop/drops for gears

                    } else if (GearCalcEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1) {    // Is that manual gear calc Gear selected?
                                                                                                // show gear ratios for manual gears
                        formGen.ShowItemGroup(2);    // show manual gearcount
                        // The loop starts at 3000, which tags no rows, so a count of N shows ratio
                        // rows 3001 to 3000 + N. For example, 5 shows gears 1 to 5.
                        for (int i = 0; i <= ManualGearCountCombo.Setting.ValueIntNoScaleNativeUnit; i++) formGen.ShowItemGroup(3000 + i);    // Show gear ratios for manual gears (depends on gear count)

                    } else {
                        // Reached for modes 0, 2 and 11, which leave every mode-dependent group
                        // hidden.
                        formGen.HideItemGroup(2000);    // Hide shift counter gear calc
                        for (int i = 0; i < 11; i++) formGen.HideItemGroup(1000 + i);    // Hide analog gear positions
                    }
                    // Hides every delay row tag from 51 to 56 before the loop below shows the ones
                    // that apply.
                    formGen.HideItemGroup(51);  // Delay counter settings
                    formGen.HideItemGroup(52);  // Delay counter settings
                    for (int i = 3; i <= 6; i++) {
                        formGen.HideItemGroup(50 + i);  // Delay counter settings
                    }
                    int Gearnum = getGearCount();
                    // Nothing is shown unless the delayed counter is enabled. When it is and
                    // Gearnum is 2 or more, 51 and 52 are always shown, plus 53 up to 50 +
                    // Gearnum - 1. For example, with Gearnum 5 the delays for shifts 1->2
                    // through 4->5 are shown, and with Gearnum 3 those for 1->2 and 2->3.
                    for (int i = 1; i < Gearnum; i++) {
                        if (DelayedGearCounterEnable.Setting.ValueIntNoScaleNativeUnit == 1) {
                            formGen.ShowItemGroup(51);  // Delay counter settings
                            formGen.ShowItemGroup(52);  // Delay counter settings
                            formGen.ShowItemGroup(50 + i);  // Delay counter settings
                        }
                    }
                    // Re-arranges the page after the visibility changes above.
                    formGen.ArangeControls();
                };
                // Attached both to each setting's loaded event and to the combo's selection
                // change, so it runs when a value is loaded into the setting and when the user
                // picks an option.
                SourceCombo.Setting.SettingLoaded += hideShowEvent;
                SourceCombo.SelectedIndexChanged += hideShowEvent;
                // Gear calculation
                GearCalcEnableCombo.Setting.SettingLoaded += hideShowEvent;
                GearCalcEnableCombo.SelectedIndexChanged += hideShowEvent;
                // Covers the end of a full load, during which each SettingLoaded call above
                // returned early.
                settingsHandler.LoadingCompleted += hideShowEvent;
                GearCountCombo.Setting.SettingLoaded += hideShowEvent;
                GearCountCombo.SelectedIndexChanged += hideShowEvent;
                DragGearCountCombo.Setting.SettingLoaded += hideShowEvent;
                DragGearCountCombo.SelectedIndexChanged += hideShowEvent;
                // Delayed gear counter
                DelayedGearCounterEnable.Setting.SettingLoaded += hideShowEvent;
                DelayedGearCounterEnable.SelectedIndexChanged += hideShowEvent;
                ManualGearCountCombo.Setting.SettingLoaded += hideShowEvent;
                ManualGearCountCombo.SelectedIndexChanged += hideShowEvent;

                // Arranges once, then runs the handler to apply visibility for the current values.
                // The handler does nothing if a load is still in progress.
                formGen.ArangeControls();
                hideShowEvent.Invoke(this, EventArgs.Empty);
            };
        }
    }
}
