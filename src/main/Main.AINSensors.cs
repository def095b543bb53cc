/*
 * Builds the settings page for the coolant, intake-air and throttle sensors. It also holds helpers
 * that fill sensor tables and option lists from the sensor catalog and the analog-input function
 * list. The page registration wires each control to a named entry in settingsHandler, so user
 * edits and loaded values both pass through those shared settings. Every row is tagged with an
 * item-group number, and a single handler, hideItems, recomputes which groups are visible when a
 * combo, a linked setting or a full settings load changes. Picking a catalog sensor calls
 * FillPrefedNTCSensorTable, which copies 18 points into the voltage and temperature settings and
 * raises their loaded events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO.Ports;
using System.Text; //For string builder
using System.Xml; //For XML
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Security.Principal;
using System.Security.Permissions;
using FTD2XX_NET; //Needed for serial communication FTD232
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Registers the page under treeNodeParent and builds no controls yet. Every control is
        /// created, and every lookup into settingsHandler and realtimeDataHandler happens, only
        /// inside the CreatePageEvent handler when the page raises that event.
        /// </summary>
        private void AddSettingsPage_AINSensors(TreeNode treeNodeParent)
        {
            var SettingsPage = new CaltaVex.SettingsPanelPage("Sensors (CLT,IAT,TPS)", this, "settings-inputs-sensors", 127);
            AddSettingsPage(SettingsPage, treeNodeParent);
            SettingsPage.CreatePageEvent += delegate
            {
                // Initialize form items
                var formGen = new CaltaVex.AutoFormGenerator(SettingsPage);

                #region Intake air temperature sensor (IAT)

                // Label for categorizing
                formGen.AddGroupBox("Intake air temperature sensor (IAT)");

                // The linked setting stores option numbers, not list positions, and
                // GetCurrentlySelectedIndex is compared against those numbers later. 0 means a
                // user-defined table, 255 means no sensor and 254 means read from an EGT input.
                // Any other number is passed to the sensor catalog as a sensor index.
                var IATSensorCombo = new LinkedComboBox();
                IATSensorCombo.AddOption("User defined sensor", 0);
                IATSensorCombo.AddOption("No IAT sensor used", 255);
                IATSensorCombo.AddOption("On EGT sensor input", 254);
                // Catalog entries are appended after the three fixed options. Their option numbers
                // must stay clear of 0, 254 and 255, because the selection handlers treat those as
                // special and would skip filling the table.
                AddNTCSensorsToCombo(ref IATSensorCombo);
                IATSensorCombo.Link(settingsHandler["IATSensor Predef"]);
                formGen.AddOneLineItem(IATSensorCombo, "IAT sensor type");

                // Each channel stores one less than its label, so "EGT 1" stores 0 and "EGT 12"
                // stores 11.
                var IATEGTSensorCH = new LinkedComboBox();
                IATEGTSensorCH.AddOption("EGT 1", 0);
                IATEGTSensorCH.AddOption("EGT 2", 1);
                IATEGTSensorCH.AddOption("EGT 3", 2);
                IATEGTSensorCH.AddOption("EGT 4", 3);
                IATEGTSensorCH.AddOption("EGT 5", 4);
                IATEGTSensorCH.AddOption("EGT 6", 5);
                IATEGTSensorCH.AddOption("EGT 7", 6);
                IATEGTSensorCH.AddOption("EGT 8", 7);
                IATEGTSensorCH.AddOption("EGT 9", 8);
                IATEGTSensorCH.AddOption("EGT 10", 9);
                IATEGTSensorCH.AddOption("EGT 11", 10);
                IATEGTSensorCH.AddOption("EGT 12", 11);
                IATEGTSensorCH.Link(settingsHandler["IAT EGT Sensor CH"]);
                // The trailing number is an item-group id. hideItems shows group 11 only while the
                // IAT type is 254.
                formGen.AddOneLineItem(IATEGTSensorCH, "IAT on EGT input", "", 11);


                var IATPullupCombo = new LinkedComboBox();
                IATPullupCombo.AddOption("Internal pullup resistor (default)", 0);
                IATPullupCombo.AddOption("External pullup resistor (piggyback)", 1);
                IATPullupCombo.Link(settingsHandler["IATSensor Pullup Enable"]);
                // Group 301 appears only for a wired IAT sensor (type not 254 or 255) on hardware
                // revision 11 or higher. Group 302 additionally needs this combo set to 1.
                formGen.AddOneLineItem(IATPullupCombo, "Pullup resistor", "", 301);


                var IATExtPullupBox = new CaltaVex.LinkedNumericTextBox();
                IATExtPullupBox.Link(settingsHandler["IATSensor External Pullup"]);
                formGen.AddOneLineItem(IATExtPullupBox, "External pullup resistor", "ohm", 302);


                // Create a combobox for the fail safe mode
                var IATSensorFailsafe = new LinkedComboBox();
                IATSensorFailsafe.AddOption("Disabled", 0);
                IATSensorFailsafe.AddOption("Enabled, default values", 1);
                IATSensorFailsafe.AddOption("Enabled, custom thresholds", 2);
                IATSensorFailsafe.Link(settingsHandler["IATSensor Failsafe"]);
                // Group 3. A stored mode of 2 here reveals the three custom-threshold boxes in
                // group 201.
                formGen.AddOneLineItem(IATSensorFailsafe, "IAT fail safe/failure detection", "", 3);

                var IATFailedBox1 = new CaltaVex.LinkedNumericTextBox();
                IATFailedBox1.Link(settingsHandler["IAT Custom Failsafe Min Volt"]);
                // All three boxes share group 201, which is shown only when the IAT failsafe mode
                // is 2 and the IAT type is not 255.
                formGen.AddOneLineItem(IATFailedBox1, "Error below voltage", "", 201);

                var IATFailedBox2 = new CaltaVex.LinkedNumericTextBox();
                IATFailedBox2.Link(settingsHandler["IAT Custom Failsafe Max Volt"]);
                formGen.AddOneLineItem(IATFailedBox2, "Error above voltage", "", 201);

                var IATFailedBox3 = new CaltaVex.LinkedNumericTextBox();
                IATFailedBox3.Link(settingsHandler["IAT Custom Failsafe Default"]);
                formGen.AddOneLineItem(IATFailedBox3, "Fail safe output value", "", 201);



                // Create the calibrate button
                CaltaVex.FormGenButton calibrateNTCbuttonIAT = new CaltaVex.FormGenButton();
                calibrateNTCbuttonIAT.BackColor = Color.Transparent;
                calibrateNTCbuttonIAT.Text = "NTC sensor setup";
                calibrateNTCbuttonIAT.Width = 160;
                calibrateNTCbuttonIAT.Height = 22;
                formGen.AddOneLineItem(calibrateNTCbuttonIAT, "NTC sensor calibration", "", 1);

                // The dialog's result replaces the whole IAT table only when it closes with OK.
                // Any other result leaves the settings untouched.
                calibrateNTCbuttonIAT.Click += delegate
                {
                    FenleLin.Dialogs.NTCCalDlg myForm = new FenleLin.Dialogs.NTCCalDlg();
                    DialogResult result = myForm.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        // Copies exactly 18 points, so both dialog lists and both setting lists
                        // must hold at least 18 entries.
                        for (int i = 0; i < 18; ++i)
                        {
                            settingsHandler["IATSensor Output Temperature"].GetList().SetValueNativeUnit(i, myForm.TempereatureList[i]);
                            // Temperatures are stored as given, but each resistance is first
                            // converted by ResistanceToVoltage. The input table therefore holds
                            // voltages even though the dialog supplies ohms.
                            settingsHandler["IATSensor Input Voltage"].GetList().SetValueNativeUnit(i, TelveFen.ECUStatic.ResistanceToVoltage(myForm.ResistanceList[i]));
                        }

                        // The loaded event is raised once per setting after all 18 points are in
                        // place, so controls linked to these settings, such as the table below,
                        // can pick up the new values.
                        settingsHandler["IATSensor Output Temperature"].SendLoadedEvent();
                        settingsHandler["IATSensor Input Voltage"].SendLoadedEvent();
                    }
                };          



                // Add the sensor table to display low-high points
                var IATSensorTable = new LinkedTableController();
                // The temperature setting feeds the X axis and the voltage setting feeds the table
                // data. XAxisDataSourceIndex ties in the live "Intake air temp" value.
                IATSensorTable.XAxisSettObj = settingsHandler["IATSensor Output Temperature"];
                IATSensorTable.DataTableSettObj = settingsHandler["IATSensor Input Voltage"];
                IATSensorTable.XAxisDataSourceIndex = realtimeDataHandler["Intake air temp"].Index;
                IATSensorTable.ResistanceSensor = true;
                IATSensorTable.RealtimeDataHandler = realtimeDataHandler;
                IATSensorTable.FormGenerator = formGen;
                IATSensorTable.SettingsHandler = settingsHandler;

                // The calibration button and this table both belong to group 1, so they show and
                // hide together, which happens only for a user-defined IAT sensor.
                formGen.AddTableController(IATSensorTable, "IAT sensor resistance table:", "Resistance (ohm)", "Temperature (°C)", 1);



                var IATSensorOffset = new CaltaVex.LinkedNumericTextBox();
                IATSensorOffset.Link(settingsHandler["IATSensor Offset"]);
                // Group 601 is shown whenever the IAT type is not 255.
                formGen.AddOneLineItem(IATSensorOffset, "IAT Offset", Units.TemperatureUnit(), 601);


                #endregion

                #region Coolant temperature sensor (CLT)

                // Label for categorizing
                formGen.AddGroupBox("Coolant temperature sensor (CLT)");

                var CLTSensorCombo = new LinkedComboBox();
                CLTSensorCombo.AddOption("User defined sensor", 0);
                // Unlike the IAT combo, this one gets no 255 option.
                CLTSensorCombo.AddOption("On EGT sensor input", 254);
                AddNTCSensorsToCombo(ref CLTSensorCombo);
                CLTSensorCombo.Link(settingsHandler["CLTSensor Predef"]);
                formGen.AddOneLineItem(CLTSensorCombo, "CLT sensor type");





                var CLTPullupCombo = new LinkedComboBox();
                CLTPullupCombo.AddOption("Internal pullup resistor (default)", 0);
                CLTPullupCombo.AddOption("External pullup resistor (piggyback)", 1);
                CLTPullupCombo.Link(settingsHandler["CLTSensor Pullup Enable"]);
                // Groups 401 and 402 mirror the IAT pullup rows. They are shown for a wired CLT
                // sensor on hardware revision 11 or higher, and the external value row appears
                // only when this combo is 1.
                formGen.AddOneLineItem(CLTPullupCombo, "Pullup resistor", "", 401);


                var CLTExtPullupBox = new CaltaVex.LinkedNumericTextBox();
                CLTExtPullupBox.Link(settingsHandler["CLTSensor External Pullup"]);
                formGen.AddOneLineItem(CLTExtPullupBox, "External pullup resistor", "ohm", 402);

               

                var CLTSensorFailsafe = new LinkedComboBox();
                CLTSensorFailsafe.AddOption("Disabled", 0);
                CLTSensorFailsafe.AddOption("Enabled, default values", 1);
                CLTSensorFailsafe.AddOption("Enabled, custom thresholds", 2);
                CLTSensorFailsafe.Link(settingsHandler["CLTSensor Failsafe"]);
                // Group 20 holds the failsafe mode. hideItems shows it for user-defined and
                // catalog CLT sensors but hides it for the EGT input (254).
                formGen.AddOneLineItem(CLTSensorFailsafe, "CLT failsafe/failure detection", "", 20);

                var CLTFailedBox1 = new CaltaVex.LinkedNumericTextBox();
                CLTFailedBox1.Link(settingsHandler["CLT Custom Failsafe Min Volt"]);
                // These three boxes share group 200, which is shown when the CLT failsafe mode is
                // 2.
                formGen.AddOneLineItem(CLTFailedBox1, "Error below voltage", "", 200);

                var CLTFailedBox2 = new CaltaVex.LinkedNumericTextBox();
                CLTFailedBox2.Link(settingsHandler["CLT Custom Failsafe Max Volt"]);
                formGen.AddOneLineItem(CLTFailedBox2, "Error above voltage", "", 200);

                var CLTFailedBox3 = new CaltaVex.LinkedNumericTextBox();
                CLTFailedBox3.Link(settingsHandler["CLT Custom Failsafe Default"]);
                formGen.AddOneLineItem(CLTFailedBox3, "Fail safe output value", "", 200);


                
                var CLTEGTSensorCH = new LinkedComboBox();
                CLTEGTSensorCH.AddOption("EGT 1", 0);
                CLTEGTSensorCH.AddOption("EGT 2", 1);
                CLTEGTSensorCH.AddOption("EGT 3", 2);
                CLTEGTSensorCH.AddOption("EGT 4", 3);
                CLTEGTSensorCH.AddOption("EGT 5", 4);
                CLTEGTSensorCH.AddOption("EGT 6", 5);
                CLTEGTSensorCH.AddOption("EGT 7", 6);
                CLTEGTSensorCH.AddOption("EGT 8", 7);
                CLTEGTSensorCH.AddOption("EGT 9", 8);
                CLTEGTSensorCH.AddOption("EGT 10", 9);
                CLTEGTSensorCH.AddOption("EGT 11", 10);
                CLTEGTSensorCH.AddOption("EGT 12", 11);
                CLTEGTSensorCH.Link(settingsHandler["CLT EGT Sensor CH"]);
                // Group 21 is shown only while the CLT type is 254.
                formGen.AddOneLineItem(CLTEGTSensorCH, "CLT on EGT input", "", 21);


                // Create the calibrate button
                CaltaVex.FormGenButton calibrateNTCbuttonCLT = new CaltaVex.FormGenButton();
                calibrateNTCbuttonCLT.BackColor = Color.Transparent;
                calibrateNTCbuttonCLT.Text = "NTC sensor setup";
                calibrateNTCbuttonCLT.Width = 160;
                calibrateNTCbuttonCLT.Height = 22;
                formGen.AddOneLineItem(calibrateNTCbuttonCLT, "NTC sensor calibration", "", 2);

                calibrateNTCbuttonCLT.Click += delegate
                {
                    // Follows the same flow as the IAT calibration button but writes into the CLT
                    // settings, again converting each resistance to a voltage before storing it.
                    FenleLin.Dialogs.NTCCalDlg myForm = new FenleLin.Dialogs.NTCCalDlg();
                    DialogResult result = myForm.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        for (int i = 0; i < 18; ++i)
                        {
                            settingsHandler["CLTSensor Output Temperature"].GetList().SetValueNativeUnit(i, myForm.TempereatureList[i]);
                            settingsHandler["CLTSensor Input Voltage"].GetList().SetValueNativeUnit(i, TelveFen.ECUStatic.ResistanceToVoltage(myForm.ResistanceList[i]));
                        }

                        settingsHandler["CLTSensor Output Temperature"].SendLoadedEvent();
                        settingsHandler["CLTSensor Input Voltage"].SendLoadedEvent();
                    }
                };


                // Add the sensor table to display low-high points
                var CLTSensorTable = new LinkedTableController();
                CLTSensorTable.XAxisSettObj = settingsHandler["CLTSensor Output Temperature"];
                CLTSensorTable.DataTableSettObj = settingsHandler["CLTSensor Input Voltage"];
                CLTSensorTable.XAxisDataSourceIndex = realtimeDataHandler["Coolant temp"].Index;
                CLTSensorTable.ResistanceSensor = true;
                CLTSensorTable.RealtimeDataHandler = realtimeDataHandler;
                CLTSensorTable.FormGenerator = formGen;
                CLTSensorTable.SettingsHandler = settingsHandler;

                // Group 2, holding the CLT table and its calibration button, is shown only for a
                // user-defined CLT sensor (type 0).
                formGen.AddTableController(CLTSensorTable, "CLT sensor resistance table:", "Resistance (ohm)", "Temperature (°C)", 2);



                var CLTSensorOffset = new CaltaVex.LinkedNumericTextBox();
                CLTSensorOffset.Link(settingsHandler["CLTSensor Offset"]);
                // Group 600 is shown whenever the CLT type is not 255.
                formGen.AddOneLineItem(CLTSensorOffset, "CLT Offset", Units.TemperatureUnit(), 600);


                #endregion

                #region Throttle Position Sensor (TPS)

                formGen.AddGroupBox("Throttle position sensor (TPS)");

                var TPSUsedCombo = new LinkedComboBox();
                TPSUsedCombo.AddOption("Use input as TPS sensor for mechanical throttle", 0);
                TPSUsedCombo.AddOption("Use input as other 0-5V function", 1);
                // A stored 0 selects the mechanical-throttle TPS. Only in that case does hideItems
                // show the group 1111 rows and the two capture buttons.
                TPSUsedCombo.Link(settingsHandler["TPS Used"]);
                formGen.AddOneLineItem(TPSUsedCombo, "TPS sensor used");





                var tpsLowEdit = new CaltaVex.LinkedNumericTextBox();
                tpsLowEdit.Link(settingsHandler["TPS Voltage Closed"]);
                formGen.AddOneLineItem(tpsLowEdit, "TPS closed voltage", "V", 1111);

                var tpsHighEdit = new CaltaVex.LinkedNumericTextBox();
                tpsHighEdit.Link(settingsHandler["TPS Voltage Open"]);
                // Both voltage rows and the failure-detection box share group 1111.
                formGen.AddOneLineItem(tpsHighEdit, "TPS open voltage", "V", 1111);

                var TPSFailureWarningEnable = new CaltaVex.LinkedCheckBox();
                TPSFailureWarningEnable.Link(settingsHandler["TPS Faildetect"]);
                formGen.AddOneLineItem(TPSFailureWarningEnable, "TPS Failure detection", "", 1111);



                // The capture buttons are added straight to the page instead of through formGen,
                // so item groups do not cover them. Their visibility is set by hand in hideItems,
                // and their position is set in the GUIUpdatedEvent handler.
                CaltaVex.FormGenButton getLowVoltageButton = new CaltaVex.FormGenButton();
                getLowVoltageButton.BackColor = Color.Transparent;
                getLowVoltageButton.Text = "Get current voltage";
                getLowVoltageButton.Width = 140;
                getLowVoltageButton.Height = 22;
                SettingsPage.Controls.Add(getLowVoltageButton);

                CaltaVex.FormGenButton getHighVoltageButton = new CaltaVex.FormGenButton();
                getHighVoltageButton.BackColor = Color.Transparent;
                getHighVoltageButton.Text = "Get current voltage";
                getHighVoltageButton.Width = 140;
                getHighVoltageButton.Height = 22;
                SettingsPage.Controls.Add(getHighVoltageButton);


                // Takes the live TPS input voltage as the closed point and raises the loaded event
                // so the linked box shows it. A warning appears when closed and open are within
                // 0.5 V of each other. For example, 0.62 and 0.95 differ by 0.33 and warn, while
                // 0.62 and 4.40 do not.
                getLowVoltageButton.Click += delegate
                {
                    settingsHandler["TPS Voltage Closed"].ValueDouble = realtimeDataHandler["TPS input voltage"].Value;
                    settingsHandler["TPS Voltage Closed"].SendLoadedEvent();
                    if (Math.Abs(settingsHandler["TPS Voltage Closed"].ValueDouble- settingsHandler["TPS Voltage Open"].ValueDouble) < 0.5)
                    {
                        MessageBox.Show("Warning!\nThe difference between high and low values are to small, please check wirings!");
                    }
                };

                getHighVoltageButton.Click += delegate
                {
                    // Mirrors the closed-point capture for the open point. The same 0.5 V check
                    // compares against the stored closed value.
                    settingsHandler["TPS Voltage Open"].ValueDouble = realtimeDataHandler["TPS input voltage"].Value;
                    settingsHandler["TPS Voltage Open"].SendLoadedEvent();
                    if (Math.Abs(settingsHandler["TPS Voltage Closed"].ValueDouble - settingsHandler["TPS Voltage Open"].ValueDouble) < 0.5)
                    {
                        MessageBox.Show("Warning!\nThe difference between high and low values are to small, please check wirings!");
                    }
                };

                formGen.GUIUpdatedEvent += delegate
                {
                    // Each time formGen raises GUIUpdatedEvent, each button is placed 50 pixels
                    // right of its edit box at the same top edge. The point is converted from the
                    // box's coordinates to panel coordinates, and the button is brought to front
                    // so generated controls do not cover it.
                    getLowVoltageButton.Location = formGen.CtrlPointToPanelPoint(new Point(tpsLowEdit.Right + 50, tpsLowEdit.Top), tpsLowEdit);
                    getLowVoltageButton.BringToFront();

                    getHighVoltageButton.Location = formGen.CtrlPointToPanelPoint(new Point(tpsHighEdit.Right + 50, tpsHighEdit.Top), tpsHighEdit);
                    getHighVoltageButton.BringToFront();
                };



                #endregion


                // Fill sensor selection on selection
                CLTSensorCombo.SelectionChangeCommitted += delegate
                {
                    // Choosing a catalog CLT sensor overwrites both CLT table settings with that
                    // sensor's 18 points. User-defined, EGT or none keep the current table.
                    // WinForms raises SelectionChangeCommitted for a user's pick, so loading
                    // settings into the combo does not refill the table.
                    if(CLTSensorCombo.GetCurrentlySelectedIndex() != 0 && CLTSensorCombo.GetCurrentlySelectedIndex() != 254 && CLTSensorCombo.GetCurrentlySelectedIndex() != 255) //User defined, EGT, none
                        FillPrefedNTCSensorTable(settingsHandler["CLTSensor Input Voltage"], settingsHandler["CLTSensor Output Temperature"], CLTSensorCombo.GetCurrentlySelectedIndex());
                };
                IATSensorCombo.SelectionChangeCommitted += delegate
                {
                    // Applies the same rule to IAT. Only a catalog entry refills the IAT table, so
                    // switching back to user-defined keeps the last loaded points for editing.
                    if (IATSensorCombo.GetCurrentlySelectedIndex() != 0 && IATSensorCombo.GetCurrentlySelectedIndex() != 254 && IATSensorCombo.GetCurrentlySelectedIndex() != 255) //User defined, EGT, none
                        FillPrefedNTCSensorTable(settingsHandler["IATSensor Input Voltage"], settingsHandler["IATSensor Output Temperature"], IATSensorCombo.GetCurrentlySelectedIndex());
                };
                


                // Recomputes the whole page's visibility from the current selections. Groups are
                // hidden first, then only those matching the current choices are shown, and the
                // layout is rebuilt at the end. Because it reads every combo afresh, running it
                // from any trigger, in any order, gives the same result.
                EventHandler hideItems = delegate
                {
                    formGen.HideItemGroup(20);
                    formGen.HideItemGroup(21);
                    formGen.HideItemGroup(2);

                    // For CLT, type 254 shows only the EGT channel (21). A catalog sensor shows
                    // the failsafe row (20) without the table. Type 0 shows the table and button
                    // (2) plus the failsafe row.
                    if (CLTSensorCombo.GetCurrentlySelectedIndex() == 254)
                    {
                        formGen.ShowItemGroup(21);
                    }
                    else if (CLTSensorCombo.GetCurrentlySelectedIndex() != 0)
                    {
                        formGen.ShowItemGroup(20);
                    }
                    else
                    {
                        formGen.ShowItemGroup(2);
                        formGen.ShowItemGroup(20);
                    }

                    //For IAT
                    if (IATSensorCombo.GetCurrentlySelectedIndex() == 0)
                    {
                        formGen.SetGroupHide(1, false);
                        formGen.SetGroupHide(3, false);
                        formGen.SetGroupHide(11, true);
                    }
                    else if (IATSensorCombo.GetCurrentlySelectedIndex() == 255)
                    {
                        formGen.SetGroupHide(1, true);
                        formGen.SetGroupHide(3, true);
                        formGen.SetGroupHide(11, true);
                    }
                    else if (IATSensorCombo.GetCurrentlySelectedIndex() == 254)
                    {
                        formGen.SetGroupHide(1, true);
                        formGen.SetGroupHide(3, false);
                        formGen.SetGroupHide(11, false);
                    }
                    else
                    {
                        formGen.SetGroupHide(1, true);
                        formGen.SetGroupHide(3, false);
                        formGen.SetGroupHide(11, true);
                    }



                    // Offset and custom-threshold groups start hidden and are reshown per sensor.
                    // The offset appears whenever the type is not 255, and the custom thresholds
                    // appear only when the failsafe mode is also 2.
                    formGen.HideItemGroup(200);
                    formGen.HideItemGroup(201);
                    formGen.HideItemGroup(600);
                    formGen.HideItemGroup(601);
                    
                    if (IATSensorCombo.GetCurrentlySelectedIndex() != 255)
                    {
                        formGen.ShowItemGroup(601);

                        if (IATSensorFailsafe.GetCurrentlySelectedIndex() == 2)
                            formGen.ShowItemGroup(201); //User
                    }
                    if (CLTSensorCombo.GetCurrentlySelectedIndex() != 255)
                    {
                        formGen.ShowItemGroup(600);

                        if (CLTSensorFailsafe.GetCurrentlySelectedIndex() == 2)
                            formGen.ShowItemGroup(200); //User
                    }
                    

                    // The pullup choice is shown only for a wired IAT sensor on hardware revision
                    // 11 or higher. Row 302 is hidden first and reshown only when the pullup
                    // setting stores 1.
                    if ((IATSensorCombo.GetCurrentlySelectedIndex() != 254) && (IATSensorCombo.GetCurrentlySelectedIndex() != 255) && settingsHandler.ecuVersion.hwRevision >= 11) //EGT, none
                    {
                        formGen.ShowItemGroup(301);
                        formGen.HideItemGroup(302);
                        if(IATPullupCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(302);//Show ext pullup resistor
                    }
                    else
                    {
                        formGen.HideItemGroup(301);
                        formGen.HideItemGroup(302);
                    }

                    // Applies the same pullup rule to CLT using groups 401 and 402 and the CLT
                    // pullup setting.
                    if ((CLTSensorCombo.GetCurrentlySelectedIndex() != 254) && (CLTSensorCombo.GetCurrentlySelectedIndex() != 255) && settingsHandler.ecuVersion.hwRevision >= 11) //EGT, none
                    {
                        formGen.ShowItemGroup(401);
                        formGen.HideItemGroup(402);
                        if (CLTPullupCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                            formGen.ShowItemGroup(402);//Show ext pullup resistor
                    }
                    else
                    {
                        formGen.HideItemGroup(401);
                        formGen.HideItemGroup(402);
                    }


                    // The capture buttons sit outside group 1111, so their Visible flag is
                    // switched here together with that group.
                    if (TPSUsedCombo.Setting.ValueIntNoScaleNativeUnit == 0) //Use mechanical throttle
                    {
                        formGen.ShowItemGroup(1111);
                        getHighVoltageButton.Visible = true;
                        getLowVoltageButton.Visible = true;
                    }
                    else
                    {
                        formGen.HideItemGroup(1111);
                        getHighVoltageButton.Visible = false;
                        getLowVoltageButton.Visible = false;
                    }



                    // Rebuilds the layout so row positions follow the visibility just set.
                    formGen.ArangeControls();
                };

                // Each driving combo runs hideItems both on a selection change and when its linked
                // setting is loaded. LoadingCompleted covers a full settings load, so the page
                // stays consistent whether values come from the user or from a load.
                CLTSensorCombo.SelectedIndexChanged += hideItems;
                CLTSensorCombo.Setting.SettingLoaded += hideItems;

                IATSensorCombo.SelectedIndexChanged += hideItems;
                IATSensorCombo.Setting.SettingLoaded += hideItems;

                TPSUsedCombo.SelectedIndexChanged += hideItems;
                TPSUsedCombo.Setting.SettingLoaded += hideItems;

                CLTSensorFailsafe.SelectedIndexChanged += hideItems;
                CLTSensorFailsafe.Setting.SettingLoaded += hideItems;

                IATSensorFailsafe.SelectedIndexChanged += hideItems;
                IATSensorFailsafe.Setting.SettingLoaded += hideItems;

                IATPullupCombo.SelectedIndexChanged += hideItems;
                IATPullupCombo.Setting.SettingLoaded += hideItems;

                CLTPullupCombo.SelectedIndexChanged += hideItems;
                CLTPullupCombo.Setting.SettingLoaded += hideItems;

                settingsHandler.LoadingCompleted += hideItems;

                formGen.ArangeControls();
                // Runs once right away so the first view matches the settings already held, before
                // any event fires.
                hideItems(this, EventArgs.Empty);
            };
        }




        /// <summary>
        /// Looks up the sensor by the combo's option number. If none is found, or the sensor is not
        /// resistance-type, it shows a message and leaves both settings untouched. Otherwise it
        /// copies 18 points and raises both loaded events.
        /// </summary>
        private void FillPrefedNTCSensorTable(ECUSetting voltageList, ECUSetting temperatureList, int sensorIndex)
        {
            TelveFen.SensorDef s = sensorHandler.GetSensorByIndex(sensorIndex);

            if (s == null)
                MessageBox.Show("Error! Could not find sensor with index " + sensorIndex.ToString());
            else if (s.IsResistanceSensor == false)
                MessageBox.Show("Error! Sensor not resistance-type! Index " + sensorIndex.ToString());
            else
            {
                for (int i = 0; i < 18; i++)
                {
                    // Temperatures go through SetValueNativeUnit, while catalog voltages are
                    // assigned directly through the list indexer. No resistance conversion happens
                    // here, unlike the calibration dialog path.
                    temperatureList.GetList().SetValueNativeUnit(i, s.OutputList[i]);
                    voltageList.GetList()[i] = s.InputList[i];
                }

                voltageList.SendLoadedEvent();
                temperatureList.SendLoadedEvent();
            }
        }

        /// <summary>
        /// Handles sensors whose IsResistanceSensor is false and rejects the rest with a message.
        /// It copies 18 output and input points through the list indexers and also sets the name,
        /// unit and converter, then raises all five loaded events.
        /// </summary>
        private void FillPrefedSensorTable(ECUSetting voltageList, //Input voltage
                                           ECUSetting outputList, //Output values
                                           ECUSetting sensorName, //Output value name
                                           ECUSetting sensorUnit, //Output unit
                                           ECUSetting sensorConverter, //Sensor converter == Unit-format
                                           int sensorIndex)
        {
            TelveFen.SensorDef s = sensorHandler.GetSensorByIndex(sensorIndex);

            if (s == null)
                MessageBox.Show("Error! Could not find sensor with index " + sensorIndex.ToString());
            else if (s.IsResistanceSensor == true)
                MessageBox.Show("Error! Sensor not resistance-type! Index " + sensorIndex.ToString());
            else
            {
                for (int i = 0; i < 18; i++)
                {
                    outputList.GetList()[i] = s.OutputList[i];
                    voltageList.GetList()[i] = s.InputList[i];
                }

                // An empty ShortName keeps the current name, while the unit and converter are
                // always overwritten.
                if (s.ShortName != "")
                    sensorName.ValueString = s.ShortName;
                sensorUnit.ValueString = s.UnitName;
                sensorConverter.ValueIntNoScaleNativeUnit = s.SensorConverter;

                voltageList.SendLoadedEvent();
                outputList.SendLoadedEvent();
                sensorName.SendLoadedEvent();
                sensorUnit.SendLoadedEvent();
                sensorConverter.SendLoadedEvent();
            }
        }




        /// <summary>
        /// Adds each analog-input function that fits inputType, using funct.Index as the option
        /// number and keeping the order of allFunctionsList. WIRED_TEMP and WIRED_05V each accept
        /// functions marked ANY or their own type. Any other inputType adds every function without
        /// filtering.
        /// </summary>
        private void AddSensorClass(LinkedComboBox combo, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes inputType)
        {
            foreach (var funct in AINFunctionsHandler.allFunctionsList)
            {
                if(inputType == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP)
                {
                    if (funct.PinRequrements == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.ANY || funct.PinRequrements == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_TEMP)
                    {

                    }
                    else
                        continue;

                }
                else if (inputType == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V)
                {
                    if (funct.PinRequrements == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.ANY || funct.PinRequrements == FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes.WIRED_05V)
                    {

                    }
                    else
                        continue;

                }


                combo.AddOption(funct.TextName, funct.Index);
            }
        }

        private void AddSensors(LinkedComboBox combo, bool isPullupInput)
        {
            // Option 0 always comes first, whatever else the list holds.
            combo.AddOption("User defined sensor", 0);

            // A pullup input lists only NTC sensors, in the handler's order. Any other input
            // merges pressure and temperature sensors and sorts them by SensorName.
            if(isPullupInput)
            {
                //Fetch temp-sensors
                List<TelveFen.SensorDef> list1 = sensorHandler.GetSensorList("NTC");

                //Add to combo
                foreach (var sens in list1)
                {
                    combo.AddOption(sens.SensorName, sens.SensorIndex);
                }
            }
            else
            {

                //Fetch pressure-sensors
                List<TelveFen.SensorDef> list1 = sensorHandler.GetSensorList("Pressure");

                //fetch temp-sensors
                List<TelveFen.SensorDef> list2 = sensorHandler.GetSensorList("Temperature");

                //combine
                list1.AddRange(list2);

                //Sort by name
                list1 = list1.OrderBy(o => o.SensorName).ToList();

                //Add to combo
                foreach (var sens in list1)
                {
                    combo.AddOption(sens.SensorName, sens.SensorIndex);
                }
            }
        }


        /// <summary>
        /// Forwards to the longer overload with null as the second argument and 0 as the last. All
        /// other arguments pass through unchanged.
        /// </summary>
        private void AddAINSensorPage(CaltaVex.AutoFormGenerator formGen, int sensorNr, FenleLin.Helpers.AINFunctions.AINSensorClassInputTypes inputType, string settBaseName, string descName, ECUSetting dinDependancySetting, int rawValueRTIndex)
        {
            AddAINSensorPage(formGen, null, sensorNr, inputType, settBaseName, descName, dinDependancySetting, rawValueRTIndex, 0);
        }
    }
}
