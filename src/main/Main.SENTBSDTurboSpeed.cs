/*
 * Builds the settings-tree pages for PDM counters, turbo speed sensors, SENT inputs and BSD
 * inputs, and keeps the matching realtime items in step with user settings. Each AddSettingsPage_
 * method makes a SettingsPanelPage and adds it under the given tree node. Where the index calls
 * for it, the method also registers pin-list entries with a TabPageHideHandler. Building of the
 * page's controls waits until the page raises CreatePageEvent. SENTdRTNames and
 * CANUserInputHandleNames hook setting-change and LoadingCompleted events, so names, units and,
 * for CAN inputs, visibility are copied from settings to realtime items after a load and again on
 * each later change. All of these read and write the shared settingsHandler and
 * realtimeDataHandler of this Main form.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using static FenleLin.Helpers.AINFunctions;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Adds one PDM counter page under treeNodeParent. counterIndex is zero-based, while the
        /// setting keys and titles use the one-based number.
        /// </summary>
        void AddSettingsPage_PDMCountersSettings(TreeNode treeNodeParent, int counterIndex)
        {
            // The one-based number goes into every key, so counterIndex 0 reads the "PDM1 Counter1
            // ..." settings and counterIndex 1 reads "PDM1 Counter2 ...".
            int pinLogicNumber = counterIndex + 1;
            // The title comes from GetPDMCounterPageName, so it can include the user's counter
            // name. The fourth argument is 38 + counterIndex, so counter 1 passes 38 and counter 2
            // passes 39.
            var SettingsPage = new SettingsPanelPage(GetPDMCounterPageName(pinLogicNumber), this, "input_functions-counters", 38 + counterIndex);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var dependencies = new TabPageHideHandler(treeNodeParent, thisNode);
            // The page depends on three entries of pdmAllDINPinsList, spaced six apart and shifted
            // by the counter index. For example, counterIndex 1 gives 151, 157 and 163.
            dependencies.AddSettingDependency(pdmAllDINPinsList, new int[]{150+counterIndex,156+counterIndex,162+counterIndex});
            
            // This handler is attached when the page is registered, not inside CreatePageEvent. It
            // therefore retitles the node even if the page has never been opened.
            settingsHandler["PDM1 Counter" + pinLogicNumber.ToString() + " TextName"].SettingChanged += delegate (object a, EventArgs b)
            {
                //If this counterS name has changed, update the tree and the documentt with the title:
                thisNode.Tag = GetPDMCounterPageName(pinLogicNumber);
                // Tag is set first and the page Name is read back from it, so both hold the same
                // string before UpdateTreeNodeName is called with the node.
                SettingsPage.Name = thisNode.Tag as string;

                UpdateTreeNodeName(thisNode);
            };

            // The controls are created only when this event is raised, not when the page is
            // registered. The handler captures pinLogicNumber and SettingsPage from the enclosing
            // call.
            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                
                // The generator works on this one page: group boxes and one-line items are added
                // in order, and ArangeControls is called once after the last item.
                var designer = new AutoFormGenerator(SettingsPage);
                designer.AddGroupBox("Counter "+pinLogicNumber);
                
                var description = new LinkedTextBox();
                description.Link(settingsHandler["PDM1 Counter" + pinLogicNumber.ToString() + " Textname"]);
                designer.AddOneLineItem(description, "Description", "", new Control[0]);

                var timerMode = new LinkedComboBox();
                // AddOption pairs the shown text with the number kept in the linked setting: 0 is
                // "Count to limits" and 1 is "Reset at limits".
                timerMode.AddOption("Count to limits", 0);
                timerMode.AddOption("Reset at limits", 1);
                timerMode.Link(settingsHandler["PDM1 Counter" + pinLogicNumber.ToString() + " Mode"]);
                designer.AddOneLineItem(timerMode, "Timer mode", "", new Control[0]);

                var SaveWhenNotPowered = new LinkedComboBox();
                // The linked setting holds 0 when saving is disabled and 1 when it is enabled.
                SaveWhenNotPowered.AddOption("Disabled", 0);
                SaveWhenNotPowered.AddOption("Enable", 1);
                SaveWhenNotPowered.Link(settingsHandler["PDM1 Counter" + pinLogicNumber.ToString() + " Save"]);
                designer.AddOneLineItem(SaveWhenNotPowered, "Save when not powered", "", new Control[0]);
                
                var minVal = new LinkedNumericTextBox();
                minVal.Link(settingsHandler["PDM1 Counter" + pinLogicNumber.ToString() + " MinVal"]);
                // The min and max fields use the AddOneLineItem overload that takes an extra
                // argument of 1; the other items on this page do not pass it.
                designer.AddOneLineItem(minVal, "Min value", "", 1, new Control[0]);

                var maxVal = new LinkedNumericTextBox();
                maxVal.Link(settingsHandler["PDM1 Counter" + pinLogicNumber.ToString() + " MaxVal"]);
                designer.AddOneLineItem(maxVal, "Max value", "", 1, new Control[0]);

                designer.ArangeControls();
            };
        }


        /// <summary>
        /// Adds one turbo speed sensor page. Only turboIndex 0 and 1 get a pin dependency (entries
        /// 113 and 114); any other index adds the page with no dependency registered.
        /// </summary>
        void AddSettingsPage_TurboSpeedSettings(TreeNode treeNodeParent, int turboIndex)
        {
            int pinLogicNumber = turboIndex + 1;
            // The title is fixed text plus the one-based number and does not follow any user name,
            // so no SettingChanged handler is needed here.
            var SettingsPage = new SettingsPanelPage("Turbo speed sensor " + pinLogicNumber, this, "", 40 + turboIndex);
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var dependencies = new TabPageHideHandler(treeNodeParent, thisNode);
            if (turboIndex == 0)
                dependencies.AddSettingDependency(allDINPinsSettingsList, new int[] { 113 });
            else if (turboIndex == 1)
                dependencies.AddSettingDependency(allDINPinsSettingsList, new int[] { 114 });


            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                var designer = new AutoFormGenerator(SettingsPage);
                designer.AddGroupBox("Turbo speed sensor " + pinLogicNumber);

                var ddd = new LinkedNumericTextBox();
                // Keys put a space before the number, so the first sensor reads "TurbospeedDivider
                // 1" and "TurbospeedBladeCount 1".
                ddd.Link(settingsHandler["TurbospeedDivider " + pinLogicNumber.ToString()]);
                designer.AddOneLineItem(ddd, "Sensor output pulse divider", "", new Control[0]);


                var blades = new LinkedNumericTextBox();
                blades.Link(settingsHandler["TurbospeedBladeCount " + pinLogicNumber.ToString()]);
                designer.AddOneLineItem(blades, "Blade count", "(Number of sensed blades)", new Control[0]);

                designer.ArangeControls();
            };
        }

        /// <summary>
        /// Copies each SENT channel's user name and unit from settings onto its realtime item, and
        /// registers hiding of the SENT realtime items against pin settings. It always covers both
        /// SENT inputs and both channels of each, whatever chIndex the calling page has.
        /// </summary>
        void SENTdRTNames()
        {
            // These eight settings are collected only so the handler can be subscribed to each of
            // them; the list is not used after that.
            List<ECUSetting> settingNames = new List<ECUSetting>();
            settingNames.Add(settingsHandler["SENT1 CH1 UserName"]);
            settingNames.Add(settingsHandler["SENT2 CH1 UserName"]);
            settingNames.Add(settingsHandler["SENT1 CH2 UserName"]);
            settingNames.Add(settingsHandler["SENT2 CH2 UserName"]);

            settingNames.Add(settingsHandler["SENT1 CH1 UserUnit"]);
            settingNames.Add(settingsHandler["SENT2 CH1 UserUnit"]);
            settingNames.Add(settingsHandler["SENT1 CH2 UserUnit"]);
            settingNames.Add(settingsHandler["SENT2 CH2 UserUnit"]);

            // One shared handler rewrites all eight fields at once, so it does not matter which
            // setting raised the event.
            EventHandler ev = delegate (object sender, EventArgs e)
            {
                // While settings are loading, single changes are ignored. The LoadingCompleted
                // subscription below then runs this same handler once with the loaded values.
                if (settingsHandler.IsLoading)
                    return;

                // Realtime items are looked up with a literal "{x}" suffix. The setting "SENT1 CH1
                // UserName" feeds the item "SENT1 CH1 {x}", and the same pattern holds for each
                // input and channel.
                realtimeDataHandler["SENT1 CH1 {x}"].UserName = settingsHandler["SENT1 CH1 UserName"].ValueString;
                realtimeDataHandler["SENT1 CH2 {x}"].UserName = settingsHandler["SENT1 CH2 UserName"].ValueString;
                realtimeDataHandler["SENT2 CH1 {x}"].UserName = settingsHandler["SENT2 CH1 UserName"].ValueString;
                realtimeDataHandler["SENT2 CH2 {x}"].UserName = settingsHandler["SENT2 CH2 UserName"].ValueString;

                realtimeDataHandler["SENT1 CH1 {x}"].UserUnit = settingsHandler["SENT1 CH1 UserUnit"].ValueString;
                realtimeDataHandler["SENT1 CH2 {x}"].UserUnit = settingsHandler["SENT1 CH2 UserUnit"].ValueString;
                realtimeDataHandler["SENT2 CH1 {x}"].UserUnit = settingsHandler["SENT2 CH1 UserUnit"].ValueString;
                realtimeDataHandler["SENT2 CH2 {x}"].UserUnit = settingsHandler["SENT2 CH2 UserUnit"].ValueString;
                // Called once, after all eight name and unit fields have been written.
                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            };

            // This subscription pairs with the IsLoading guard, so values set during a bulk load
            // still reach the realtime items when loading ends.
            settingsHandler.LoadingCompleted += ev;
            foreach (ECUSetting s in settingNames)
            {
                s.SettingChanged += ev;
            }

            //"hide" selected set realtime names
            {
                // Each realtime item is given its own RtItemHideHandler. All SENT1 items, both the
                // {x} and data ones, use entry 131, and all SENT2 items use 132, the same entries
                // that gate the SENT pages.
                var hide1 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT1 CH1 {x}"].Index);
                hide1.AddSettingDependency(allDINPinsSettingsList, new int[] { 131 });
                var hide2 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT1 CH2 {x}"].Index);
                hide2.AddSettingDependency(allDINPinsSettingsList, new int[] { 131 });

                var hide3 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT2 CH1 {x}"].Index);
                hide3.AddSettingDependency(allDINPinsSettingsList, new int[] { 132 });
                var hide4 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT2 CH2 {x}"].Index);
                hide4.AddSettingDependency(allDINPinsSettingsList, new int[] { 132 });
                
                var hide5 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT1 CH1 data"].Index);
                hide5.AddSettingDependency(allDINPinsSettingsList, new int[] { 131 });
                var hide6 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT1 CH2 data"].Index);
                hide6.AddSettingDependency(allDINPinsSettingsList, new int[] { 131 });

                var hide7 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT2 CH1 data"].Index);
                hide7.AddSettingDependency(allDINPinsSettingsList, new int[] { 132 });
                var hide8 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["SENT2 CH2 data"].Index);
                hide8.AddSettingDependency(allDINPinsSettingsList, new int[] { 132 });
            }
        }

        /// <summary>
        /// Adds the page for one SENT input. chIndex 0 and 1 pick pin entries 131 and 132; any
        /// other index registers no dependency.
        /// </summary>
        void AddSettingsPage_SENTSettings(TreeNode treeNodeParent, int chIndex)
        {
            int pinLogicNumber = chIndex + 1;
            // The fourth argument is 40 + chIndex, as on the turbo and BSD pages, so SENT input 1
            // passes 40.
            var SettingsPage = new SettingsPanelPage("SENT Protocol Input " + pinLogicNumber, this, "settings-inputs_sent_protocol", 40 + chIndex);
            
            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var dependencies = new TabPageHideHandler(treeNodeParent, thisNode);

            if (chIndex == 0)
                dependencies.AddSettingDependency(allDINPinsSettingsList, new int[] { 131 });
            else if (chIndex == 1)
                dependencies.AddSettingDependency(allDINPinsSettingsList, new int[] { 132 });

            // Hooks the realtime name and unit updates and the item hiding at page registration,
            // before the page is ever opened.
            SENTdRTNames();

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                var designer = new AutoFormGenerator(SettingsPage);
                designer.AddGroupBox("SENT Protocol Input " + pinLogicNumber);

                var mode = new LinkedComboBox();
                // The mode list offers a single option, stored as 0.
                mode.AddOption("32-bit", 0);
                mode.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " Mode"]);
                designer.AddOneLineItem(mode, "SENT Mode", "", new Control[0]);

                var type = new LinkedComboBox();
                // Type values are 0 for the JAN2010 revision of SAE J2716 and 1 for the FEB2008
                // revision.
                type.AddOption("SAE J2716 JAN2010", 0);
                type.AddOption("SAE J2716 FEB2008 (legacy)", 1);
                type.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " Type"]);
                designer.AddOneLineItem(type, "SENT Type", "", new Control[0]);

                var tick = new LinkedNumericTextBox();
                tick.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " Tick"]);
                designer.AddOneLineItem(tick, "SENT tick", "µs", new Control[0]);


                // The channel 1 and channel 2 groups are built the same way and differ only in the
                // CH1 or CH2 part of each setting key.
                designer.AddGroupBox("Channel 1 data");

                var ch1order = new LinkedComboBox();
                ch1order.AddOption("MSB", 0);
                ch1order.AddOption("LSB", 1);
                ch1order.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 order"]);
                designer.AddOneLineItem(ch1order, "CH1 order", "", new Control[0]);

                var ch1inputminval = new LinkedNumericTextBox();
                // Each channel has four numeric fields: the "In" keys are labelled as Data limits
                // and the "Out" keys as Value limits.
                ch1inputminval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 In MinVal"]);
                designer.AddOneLineItem(ch1inputminval, "CH1 Min Data", "", new Control[0]);

                var ch1inputmaxval = new LinkedNumericTextBox();
                ch1inputmaxval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 In MaxVal"]);
                designer.AddOneLineItem(ch1inputmaxval, "CH1 Max Data", "", new Control[0]);

                var ch1minval = new LinkedNumericTextBox();
                ch1minval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 Out MinVal"]);
                designer.AddOneLineItem(ch1minval, "CH1 Min Value", "", new Control[0]);

                var ch1maxval = new LinkedNumericTextBox();
                ch1maxval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 Out MaxVal"]);
                designer.AddOneLineItem(ch1maxval, "CH1 Max Value", "", new Control[0]);

                var ch1name = new LinkedTextBox();
                // Editing this name, or the unit below, changes a setting that SENTdRTNames
                // watches, and that method copies the value to the channel's realtime item when no
                // load is in progress.
                ch1name.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 UserName"]);
                designer.AddOneLineItem(ch1name, "CH1 Name", "", new Control[0]);

                var ch1unit = new LinkedTextBox();
                ch1unit.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 UserUnit"]);
                designer.AddOneLineItem(ch1unit, "CH1 Unit", "", new Control[0]);

                var ch1destination = new LinkedComboBox();
                // AddSensorClass fills the option list for the INTERNAL input type before the
                // control is linked to its setting.
                AddSensorClass(ch1destination, AINSensorClassInputTypes.INTERNAL);
                ch1destination.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH1 destination"]);
                designer.AddOneLineItem(ch1destination, "Destination", "", new Control[0]);


                designer.AddGroupBox("Channel 2 data");

                var ch2order = new LinkedComboBox();
                ch2order.AddOption("MSB", 0);
                ch2order.AddOption("LSB", 1);
                ch2order.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 order"]);
                designer.AddOneLineItem(ch2order, "CH2 order", "", new Control[0]);

                var ch2inputminval = new LinkedNumericTextBox();
                ch2inputminval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 In MinVal"]);
                designer.AddOneLineItem(ch2inputminval, "CH2 Min Data", "", new Control[0]);

                var ch2inputmaxval = new LinkedNumericTextBox();
                ch2inputmaxval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 In MaxVal"]);
                designer.AddOneLineItem(ch2inputmaxval, "CH2 Max Data", "", new Control[0]);

                var ch2minval = new LinkedNumericTextBox();
                ch2minval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 Out MinVal"]);
                designer.AddOneLineItem(ch2minval, "CH2 Min Value", "", new Control[0]);

                var ch2maxval = new LinkedNumericTextBox();
                ch2maxval.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 Out MaxVal"]);
                designer.AddOneLineItem(ch2maxval, "CH2 Max Value", "", new Control[0]);

                var ch2name = new LinkedTextBox();
                ch2name.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 UserName"]);
                designer.AddOneLineItem(ch2name, "CH2 Name", "", new Control[0]);

                var ch2unit = new LinkedTextBox();
                ch2unit.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 UserUnit"]);
                designer.AddOneLineItem(ch2unit, "CH2 Unit", "", new Control[0]);

                var ch2destination = new LinkedComboBox();
                AddSensorClass(ch2destination, AINSensorClassInputTypes.INTERNAL);
                ch2destination.Link(settingsHandler["SENT" + pinLogicNumber.ToString() + " CH2 destination"]);
                designer.AddOneLineItem(ch2destination, "Destination", "", new Control[0]);

                designer.ArangeControls();
            };
        }

        /// <summary>
        /// Registers hiding of the six BSD realtime items, all tied to entry 139 of the DIN pin
        /// settings list, the same entry that gates the first BSD page. Unlike SENTdRTNames, it
        /// hooks no name or unit events.
        /// </summary>
        void BSDRTNames()
        {
            //"hide" selected set realtime names
            {
                RtItemHideHandler hidebsdcount = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["BSD Errors"].Index);
                hidebsdcount.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });

                RtItemHideHandler hidebsd1 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["BSD Oil Level"].Index);
                hidebsd1.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });

                RtItemHideHandler hidebsd2 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["BSD Alternator Load"].Index);
                hidebsd2.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });

                RtItemHideHandler hidebsd3 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["BSD Waterpump Speed"].Index);
                hidebsd3.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });

                RtItemHideHandler hidebsd4 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["BSD Waterpump Current"].Index);
                hidebsd4.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });

                RtItemHideHandler hidebsd5 = new RtItemHideHandler(realtimeDataHandler, realtimeDataHandler["BSD Waterpump Flags"].Index);
                hidebsd5.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });
             }
        }

        /// <summary>
        /// Adds one BSD input page. Only chIndex 0 gets a pin dependency (entry 139); other indexes
        /// add the page without one.
        /// </summary>
        void AddSettingsPage_BSDSettings(TreeNode treeNodeParent, int chIndex)
        {
            int pinLogicNumber = chIndex + 1;
            var SettingsPage = new SettingsPanelPage("BSD Protocol Input " + pinLogicNumber, this, "settings-inputs-bsd_protocol", 40 + chIndex);

            TreeNode thisNode = AddSettingsPage(SettingsPage, treeNodeParent);
            var dependencies = new TabPageHideHandler(treeNodeParent, thisNode);

            if (chIndex == 0)
                dependencies.AddSettingDependency(allDINPinsSettingsList, new int[] { 139 });

            // Sets up the BSD realtime item hiding when the page is registered, not when it is
            // opened.
            BSDRTNames();

            SettingsPage.CreatePageEvent += delegate (object a, EventArgs b)
            {
                var designer = new AutoFormGenerator(SettingsPage);
                designer.AddGroupBox("BSD Protocol Input " + pinLogicNumber);

                designer.AddGroupBox("Oil Level Sensor");

                var oilLevelSensor = new LinkedComboBox();
                oilLevelSensor.AddOption("Disabled", 0);
                oilLevelSensor.AddOption("Enabled", 1);
                // The oil and alternator enables are keyed with the one-based number, so chIndex 0
                // links "BSD1 Oil Enable" and "BSD1 Alt Enable".
                oilLevelSensor.Link(settingsHandler["BSD" + pinLogicNumber.ToString() + " Oil Enable"]);
                designer.AddOneLineItem(oilLevelSensor, "Oil Sensor Communication", "", new Control[0]);

                designer.AddGroupBox("Alternator");
                var alternator = new LinkedComboBox();
                alternator.AddOption("Disabled", 0);
                alternator.AddOption("Enabled", 1);
                alternator.Link(settingsHandler["BSD" + pinLogicNumber.ToString() + " Alt Enable"]);
                designer.AddOneLineItem(alternator, "Alternator Communication", "", new Control[0]);

                var target_voltage = new LinkedNumericTextBox();
                target_voltage.Link(settingsHandler["BSD1 Alt Voltage"]);
                designer.AddOneLineItem(target_voltage, "Target Voltage", "V", new Control[0]);

                designer.AddGroupBox("Waterpump");
                var waterpump = new LinkedComboBox();
                waterpump.AddOption("Disabled", 0);
                waterpump.AddOption("Enabled", 1);
                waterpump.Link(settingsHandler["BSD1 Waterpump Enable"]);
                designer.AddOneLineItem(waterpump, "Waterpump Communication", "", new Control[0]);



                designer.ArangeControls();
            };
        }

        /// <summary>
        /// Links 36 user CAN inputs and 12 PDM CAN inputs to their realtime items. Each channel has
        /// a name, a unit and an enable flag, which makes 144 watched settings in all.
        /// </summary>
        void CANUserInputHandleNames()
        {
            List<ECUSetting> settingNames = new List<ECUSetting>();

            // Setting keys are one-based: i from 0 to 35 gives "CANInVal 1 ..." up to "CANInVal 36
            // ...".
            for (int i = 0; i < 36; i++)
            {
                int index = i + 1;
                string name = "CANInVal ";
                settingNames.Add(settingsHandler[name + index + " TextName"]);
                settingNames.Add(settingsHandler[name + index + " TextUnit"]);
                settingNames.Add(settingsHandler[name + index + " Enable"]);
            }

            for (int i = 0; i < 12; i++)
            {
                int chNr = i + 1;
                string name = "PDM1 CANInVal ";
                settingNames.Add(settingsHandler[name + chNr + " TextName"]);
                settingNames.Add(settingsHandler[name + chNr + " TextUnit"]);
                settingNames.Add(settingsHandler[name + chNr + " Enable"]);
            }

            // As in SENTdRTNames, one handler refreshes every channel whichever setting changed,
            // and it returns at once while settings are loading.
            EventHandler ev = delegate (object sender, EventArgs e)
            {
                if (settingsHandler.IsLoading)
                    return;

                for (int i = 1; i <= 36; ++i)
                {
                    realtimeDataHandler["User CAN" + i + " {x}"].UserName = settingsHandler["CANInVal " + i + " TextName"].ValueString;
                    realtimeDataHandler["User CAN" + i + " {x}"].UserUnit = settingsHandler["CANInVal " + i + " TextUnit"].ValueString;
                    // An Enable value of 0 sets VisibleToUser to false; any other value, such as
                    // 1, makes the item visible.
                    realtimeDataHandler["User CAN" + i + " {x}"].VisibleToUser = settingsHandler["CANInVal " + i + " Enable"].ValueIntNoScaleNativeUnit != 0;
                }

                // Runs i from 1 to 12, matching the 12 PDM channels collected above.
                for (int i = 1; i < 13; i++)
                {
                    // PDM realtime items use "PDM User CAN" keys, while their settings put a "PDM1
                    // " prefix in front of "CANInVal".
                    realtimeDataHandler["PDM User CAN" + i + " {x}"].UserName = settingsHandler["PDM1 CANInVal " + i + " TextName"].ValueString;
                    realtimeDataHandler["PDM User CAN" + i + " {x}"].UserUnit = settingsHandler["PDM1 CANInVal " + i + " TextUnit"].ValueString;
                    realtimeDataHandler["PDM User CAN" + i + " {x}"].VisibleToUser = settingsHandler["PDM1 CANInVal " + i + " Enable"].ValueIntNoScaleNativeUnit != 0;
                }

                realtimeDataHandler.QueSendItemAvailabilityUpdateEvent();
            };

            foreach (ECUSetting s in settingNames)
            {
                s.SettingChanged += ev;
            }
            // LoadingCompleted runs the same handler, so loaded values are applied in one pass
            // once the IsLoading guard no longer blocks it.
            settingsHandler.LoadingCompleted += ev;
        }

        /// <summary>
        /// Builds a page title for one CAN input channel. Pdm1 selects the "PDM1 " setting prefix
        /// and the "PDM CAN input value" wording; any other controller id uses the plain prefix and
        /// wording.
        /// </summary>
        string GetUserCANPageName(int chNr, ECUSetting.ControllerId ecuIndex)
        {
            string item = "";
            string prefix = "";
            if (ecuIndex == ECUSetting.ControllerId.Pdm1)
                prefix = "PDM1 ";
            if (ecuIndex == ECUSetting.ControllerId.Pdm1)
                item = "PDM CAN input value " + chNr;
            else
                item = "CAN input value " + chNr;
            // The user's name is added only when it is not empty. For example, chNr 3 on Pdm1 with
            // TextName "Boost" gives "PDM CAN input value 3 (Boost)", and an empty name leaves
            // "PDM CAN input value 3".
            if (settingsHandler[prefix + "CANInVal " + chNr + " TextName"].ValueString != "")
            {
                item = item + " (" + settingsHandler[prefix + "CANInVal " + chNr + " TextName"].ValueString + ")";
            }
            return item;
        }

    }
}
