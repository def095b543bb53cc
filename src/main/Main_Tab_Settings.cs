/*
 * Builds four settings pages on the Main form: accelerometer orientation and calibration, virtual
 * digital inputs, transmission general settings and transmission shift points. Each Add method
 * creates a SettingsPanelPage and registers it under the given tree node. Three of them also
 * attach a TabPageHideHandler whose dependencies control when that node appears. The controls are
 * built only inside each page's CreatePageEvent handler, where an AutoFormGenerator lays out group
 * boxes and linked combo boxes or text boxes bound to entries of settingsHandler. Pages whose
 * layout depends on a value share one pattern: a handler skips work while
 * settingsHandler.IsLoading is true, shows or hides numbered item groups and calls ArangeControls;
 * it is hooked to change, SettingLoaded and LoadingCompleted events and also called once right
 * away.
 */
using FenleLin;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using System;
using System.Drawing;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace main
{
    public partial class Main
    {
        /// <summary>
        /// Registers the accelerometer page and the conditions for its tree node to be listed. The
        /// form body itself is deferred until the page raises CreatePageEvent.
        /// </summary>
        private void AddSettingsPage_TracModAccelerometerSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Accelerometer", this, "settings-inputs-accelerometer", 14);
            TreeNode newTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            // The hide handler governs newTreeNode under treeNodeParent. Each Add call below adds
            // one condition: a setting or setting list paired with a value array, an ECU type
            // mask, or a realtime group link. The arrays and numbers are passed to
            // TabPageHideHandler exactly as written.
            TabPageHideHandler TabPageHideHandler = new TabPageHideHandler(treeNodeParent, newTreeNode);
            TabPageHideHandler.AddSettingDependency(settingsHandler["HaveCAN TracMod"], new int[] { 1, 2, 172, 255 });
            TabPageHideHandler.AddVersionDependency(settingsHandler, FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.GEN2_RACE | FenleLin.ECUCom.ECUSettingsHandler.ECUTypes.PRO);
            TabPageHideHandler.AddSettingDependency(allAINClassSettingsList, new int[] { 123, 124, 125 });
            TabPageHideHandler.AddRTGroupLink(realtimeDataHandler, 27);

            // Nothing inside this delegate runs until the page is created. formGen and every combo
            // declared here are captured by the nested handlers below, so they stay alive as long
            // as those handlers stay subscribed.
            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Accelerometer Orientation");

                // The stored value of this combo decides the layout. A value of 0 shows the three
                // axis-source combos in item group 100. Any other value shows the quaternion
                // controls in item group 200 (see RotationModeSelectionChanged).
                LinkedComboBox OrientationModeCombo = new LinkedComboBox();
                OrientationModeCombo.AddOption("Right angles", 0);
                OrientationModeCombo.AddOption("Free rotation", 1);
                OrientationModeCombo.Link(settingsHandler["Acc RotaionMode"]);

                formGen.AddOneLineItem(OrientationModeCombo, "Rotation mode");

                // The Forward, Right and Up combos offer the same seven values. Values 0 to 5
                // select a signed sensor axis, and 6 means the direction is not used. Each combo
                // is linked to its own setting, so each direction is chosen independently.
                LinkedComboBox ForwardSrcCombo = new LinkedComboBox();
                ForwardSrcCombo.AddOption("X+", 0);
                ForwardSrcCombo.AddOption("X-", 1);
                ForwardSrcCombo.AddOption("Y+", 2);
                ForwardSrcCombo.AddOption("Y-", 3);
                ForwardSrcCombo.AddOption("Z+", 4);
                ForwardSrcCombo.AddOption("Z-", 5);
                ForwardSrcCombo.AddOption("Not used", 6);
                ForwardSrcCombo.Link(settingsHandler["Trac Accelermeter Forward Src"]);

                // The trailing 100 places this row in item group 100, which the mode handler shows
                // only when the rotation mode is 0.
                formGen.AddOneLineItem(ForwardSrcCombo, "Forward", "", 100);

                LinkedComboBox RightSrcCombo = new LinkedComboBox();
                RightSrcCombo.AddOption("X+", 0);
                RightSrcCombo.AddOption("X-", 1);
                RightSrcCombo.AddOption("Y+", 2);
                RightSrcCombo.AddOption("Y-", 3);
                RightSrcCombo.AddOption("Z+", 4);
                RightSrcCombo.AddOption("Z-", 5);
                RightSrcCombo.AddOption("Not used", 6);
                RightSrcCombo.Link(settingsHandler["Trac Accelermeter Right Src"]);

                formGen.AddOneLineItem(RightSrcCombo, "Right", "", 100);

                LinkedComboBox UPSrcCombo = new LinkedComboBox();
                UPSrcCombo.AddOption("X+", 0);
                UPSrcCombo.AddOption("X-", 1);
                UPSrcCombo.AddOption("Y+", 2);
                UPSrcCombo.AddOption("Y-", 3);
                UPSrcCombo.AddOption("Z+", 4);
                UPSrcCombo.AddOption("Z-", 5);
                UPSrcCombo.AddOption("Not used", 6);
                UPSrcCombo.Link(settingsHandler["Trac Accelermeter Up Src"]);

                formGen.AddOneLineItem(UPSrcCombo, "Up", "", 100);

                // The button starts hidden and belongs to item group 200. It appears only after
                // the mode handler shows that group for a non-zero rotation mode.
                FormGenButton show3dSetup = new FormGenButton();
                show3dSetup.Visible = false;
                show3dSetup.BackColor = Color.Transparent;
                show3dSetup.Text = "Rotation setup...";
                show3dSetup.Width = 200;
                formGen.AddOneLineItem(show3dSetup, "", "", 200);

                show3dSetup.Click += (object sender, EventArgs e) =>
                {
                    // The dialog is seeded with the four stored components, each converted from
                    // double to float, so it opens at the rotation currently held in the settings.
                    FenleLin.Dialogs.ECU3DRotationDialog dialog = new FenleLin.Dialogs.ECU3DRotationDialog();

                    dialog.SetFromQuaternation((float)settingsHandler["Acc Quaternation X"].ValueDouble,
                                               (float)settingsHandler["Acc Quaternation Y"].ValueDouble,
                                               (float)settingsHandler["Acc Quaternation Z"].ValueDouble,
                                               (float)settingsHandler["Acc Quaternation W"].ValueDouble);

                    // Only an OK result writes anything back. Cancelling leaves all four
                    // quaternion settings unchanged.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        Quaternion currentSet = dialog.GetQuaternation();

                        // The components the dialog returns are floats and are widened back into
                        // the double setting values.
                        settingsHandler["Acc Quaternation X"].ValueDouble = currentSet.X;
                        settingsHandler["Acc Quaternation Y"].ValueDouble = currentSet.Y;
                        settingsHandler["Acc Quaternation Z"].ValueDouble = currentSet.Z;
                        settingsHandler["Acc Quaternation W"].ValueDouble = currentSet.W;

                        // The loaded events are raised only after all four values have been
                        // written. A listener reacting to any one component therefore already sees
                        // the other three updated. The linked text boxes below are bound to these
                        // same settings.
                        settingsHandler["Acc Quaternation X"].SendLoadedEvent();
                        settingsHandler["Acc Quaternation Y"].SendLoadedEvent();
                        settingsHandler["Acc Quaternation Z"].SendLoadedEvent();
                        settingsHandler["Acc Quaternation W"].SendLoadedEvent();
                    }
                };

                // The label is added with item group 200, so it is shown and hidden together with
                // the setup button and the quaternion fields.
                Label label = new Label();
                label.ForeColor = Color.White;
                label.AutoSize = true;
                label.Text = "Use the setup tool to enter the quaternation unless you know how to calculate it manually\u00A0:)";

                formGen.AddOneLineItem(label, "", "", 200);

                // The four quaternion boxes sit in group 200 and edit the same four settings that
                // the setup dialog writes. Typing values by hand and using the dialog therefore
                // change the same data.
                LinkedNumericTextBox quatXedit = new LinkedNumericTextBox();
                quatXedit.Link(settingsHandler["Acc Quaternation X"]);

                formGen.AddOneLineItem(quatXedit, "Quaternation X", "", 200);

                LinkedNumericTextBox quatYedit = new LinkedNumericTextBox();
                quatYedit.Link(settingsHandler["Acc Quaternation Y"]);

                formGen.AddOneLineItem(quatYedit, "Quaternation Y", "", 200);

                LinkedNumericTextBox quatZedit = new LinkedNumericTextBox();
                quatZedit.Link(settingsHandler["Acc Quaternation Z"]);

                formGen.AddOneLineItem(quatZedit, "Quaternation Z", "", 200);

                LinkedNumericTextBox quatWedit = new LinkedNumericTextBox();
                quatWedit.Link(settingsHandler["Acc Quaternation W"]);

                formGen.AddOneLineItem(quatWedit, "Quaternation W", "", 200);

                // The filter and calibration rows use item group 10. This page's handler only
                // toggles groups 100 and 200, so these rows stay visible in both rotation modes.
                formGen.AddGroupBox("Accelerometer Filter");

                LinkedNumericTextBox accFilterEdit = new LinkedNumericTextBox();
                accFilterEdit.Link(settingsHandler["Trac Accelermeter Filter"]);

                formGen.AddOneLineItem(accFilterEdit, "Filter level", "", 10);

                LinkedNumericTextBox accFilterAlphaEdit = new LinkedNumericTextBox();
                accFilterAlphaEdit.Link(settingsHandler["AccFilter Alpha"]);

                formGen.AddOneLineItem(accFilterAlphaEdit, "Exponential smoothing alpha", "", 10);

                formGen.AddGroupBox("Accelerometer Calibration Forward");

                // The suffixes 1, 2 and 3 of the AccCal settings pair with the Forward, Right and
                // Up group boxes. Each axis has an offset in g and a gain in percent.
                LinkedNumericTextBox accCal1OffEdit = new LinkedNumericTextBox();
                accCal1OffEdit.Link(settingsHandler["AccCal Offset 1"]);

                formGen.AddOneLineItem(accCal1OffEdit, "Forward Offset adjustment", "+/- g", 10);

                LinkedNumericTextBox accCal1GainEdit = new LinkedNumericTextBox();
                accCal1GainEdit.Link(settingsHandler["AccCal Gain 1"]);

                formGen.AddOneLineItem(accCal1GainEdit, "Forward Gain adjustment", "+/- %", 10);

                formGen.AddGroupBox("Accelerometer Calibration Right");

                LinkedNumericTextBox accCal2OffEdit = new LinkedNumericTextBox();
                accCal2OffEdit.Link(settingsHandler["AccCal Offset 2"]);

                formGen.AddOneLineItem(accCal2OffEdit, "Right Offset adjustment", "+/- g", 10);

                LinkedNumericTextBox accCal2GainEdit = new LinkedNumericTextBox();
                accCal2GainEdit.Link(settingsHandler["AccCal Gain 2"]);

                formGen.AddOneLineItem(accCal2GainEdit, "Right Gain adjustment", "+/- %", 10);

                formGen.AddGroupBox("Accelerometer Calibration Up");

                LinkedNumericTextBox accCal3OffEdit = new LinkedNumericTextBox();
                accCal3OffEdit.Link(settingsHandler["AccCal Offset 3"]);

                formGen.AddOneLineItem(accCal3OffEdit, "Up Offset adjustment", "+/- g", 10);

                LinkedNumericTextBox accCal3GainEdit = new LinkedNumericTextBox(); ;
                accCal3GainEdit.Link(settingsHandler["AccCal Gain 3"]);

                formGen.AddOneLineItem(accCal3GainEdit, "Up Gain adjustment", "+/- %", 10);

                // For example, a stored mode of 1 hides group 100 and shows group 200, leaving
                // only the setup button, label and quaternion fields visible. Returning early
                // while settingsHandler.IsLoading is true skips intermediate states during a bulk
                // load.
                EventHandler RotationModeSelectionChanged = (object sender, EventArgs e) =>
                {
                    if (settingsHandler.IsLoading)
                        return;

                    // Both groups are hidden first so that exactly one of them ends up visible.
                    // Without this, switching from 0 to 1 would leave the axis combos on screen
                    // next to the quaternion fields.
                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(200);

                    if (OrientationModeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(100);
                    }
                    else
                    {
                        formGen.ShowItemGroup(200);
                    }

                    // The layout is rearranged after the visibility changes so that it matches the
                    // new set of shown items.
                    formGen.ArangeControls();
                };

                // The handler runs when this one setting is loaded, when the user picks another
                // option, and when a whole load completes. Calls that arrive while loading is in
                // progress are skipped by the guard, and LoadingCompleted then applies the final
                // state.
                OrientationModeCombo.Setting.SettingLoaded += RotationModeSelectionChanged;
                OrientationModeCombo.SelectedIndexChanged += RotationModeSelectionChanged;

                settingsHandler.LoadingCompleted += RotationModeSelectionChanged;
                // This call sets the initial visibility for whatever value the setting already
                // holds when the page is created.
                RotationModeSelectionChanged(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// This page has no TabPageHideHandler, so its node is always listed. It builds six
        /// identical blocks, one per virtual input.
        /// </summary>
        private void AddSettingsPage_VirtualDINPinSettings(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Virtual digital inputs", this, "settings-advanced-virtual_digital_inputs", 15);

            AddSettingsPage(SettingsPage, treeNodeParent);

            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Deprecated function.");

                Label label = new Label();
                label.ForeColor = Color.Red;
                label.AutoSize = true;
                label.Text = "Use \"Internal Outputs\" instead.";

                formGen.AddOneLineItem(label, "", "");

                // Each of the six iterations builds one block. For i = 2, thisIndex is 3, the
                // settings used are "Virtual inputs OutpFunc 3" and "Virtual inputs PinFunc 3",
                // and the block uses item group 12. Because each block has its own group, toggling
                // one block leaves the others untouched.
                for (int i = 0; i < 6; i++)
                {
                    // The loop variable i is shared across iterations of a C# for loop when
                    // closures capture it. Copying it into locals declared inside the loop gives
                    // each updatePinSettings handler its own index and group. Capturing i directly
                    // would make every handler see the value 6 after the loop ends.
                    int thisIndex = i + 1;
                    int hideGrp = i + 10;

                    formGen.AddGroupBox("Virtual Input " + thisIndex);

                    LinkedComboBox PinFunctionCombo = new LinkedComboBox();
                    LinkedComboBox GPOFuncCombo = new LinkedComboBox();

                    // Option n stores the value n - 1, so "User output function 3" stores 2.
                    // "Disabled" stores 255, which the handler below treats as off.
                    int[] allowedGF = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };

                    GPOFuncCombo.AddOption("Disabled", 255);
                    GPOFuncCombo.AddOption("User output function 1", allowedGF[0]);
                    GPOFuncCombo.AddOption("User output function 2", allowedGF[1]);
                    GPOFuncCombo.AddOption("User output function 3", allowedGF[2]);
                    GPOFuncCombo.AddOption("User output function 4", allowedGF[3]);
                    GPOFuncCombo.AddOption("User output function 5", allowedGF[4]);
                    GPOFuncCombo.AddOption("User output function 6", allowedGF[5]);
                    GPOFuncCombo.AddOption("User output function 7", allowedGF[6]);
                    GPOFuncCombo.AddOption("User output function 8", allowedGF[7]);
                    GPOFuncCombo.AddOption("User output function 9", allowedGF[8]);
                    GPOFuncCombo.AddOption("User output function 10", allowedGF[9]);
                    GPOFuncCombo.Link(settingsHandler["Virtual inputs OutpFunc " + thisIndex]);

                    // This row has no item group, so the output-function choice stays visible at
                    // all times. Only the input-function row and its help buttons follow hideGrp.
                    formGen.AddOneLineItem(GPOFuncCombo, "User output function", "");

                    // The input-function options come from AddDINOptions for the virtual input
                    // type.
                    AddDINOptions(PinFunctionCombo, DinType.Virtual);
                    PinFunctionCombo.Link(settingsHandler["Virtual inputs PinFunc " + thisIndex]);

                    formGen.AddOneLineItem(PinFunctionCombo, "Input function", "", hideGrp);

                    // The help buttons are given the same hideGrp, so they hide and show with the
                    // input-function combo.
                    AddDIN_CreateHelpButtons(PinFunctionCombo, SettingsPage, formGen, hideGrp);

                    EventHandler updatePinSettings = (object sender, EventArgs e) =>
                    {
                        if (settingsHandler.IsLoading)
                            return;

                        // The value 255 ("Disabled") hides this block's input function. Any of the
                        // values 0 to 9 shows it.
                        if (GPOFuncCombo.Setting.ValueIntNoScaleNativeUnit == 255)
                        {
                            formGen.HideItemGroup(hideGrp);
                        }
                        else
                        {
                            formGen.ShowItemGroup(hideGrp);
                        }

                        formGen.ArangeControls();
                    };

                    // This subscribes through a settingsHandler lookup of the same name that
                    // GPOFuncCombo is linked to, so it reacts to loads of that same setting.
                    settingsHandler["Virtual inputs OutpFunc " + thisIndex].SettingLoaded += updatePinSettings;
                    GPOFuncCombo.SelectedIndexChanged += updatePinSettings;

                    settingsHandler.LoadingCompleted += updatePinSettings;
                    updatePinSettings(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Registers the transmission general page. Its node's visibility depends on
        /// allOutputPinsSettingsList together with the listed values, which are passed as written.
        /// </summary>
        private void AddSettingsPage_AutoTrans_General(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("General settings", this, "settings-transmission_control-general_settings", 16);

            TreeNode newTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler TabPageHideHandler = new TabPageHideHandler(treeNodeParent, newTreeNode);
            TabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 170, 171, 172, 170 });

            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("General settings");

                LinkedComboBox transStypeCombo = new LinkedComboBox();
                transStypeCombo.AddOption("GM 4L80E/4L85E", 0);
                transStypeCombo.AddOption("GM 4L60E/4L65E", 1);
                transStypeCombo.AddOption("Toyota A340E", 2);
                transStypeCombo.AddOption("Toyota A341E", 3);
                transStypeCombo.AddOption("Toyota A650E", 4);
                transStypeCombo.Link(settingsHandler["TransCtrl Trans Type"]);

                formGen.AddOneLineItem(transStypeCombo, "Transmission");

                LinkedComboBox modeCombo = new LinkedComboBox();
                modeCombo.AddOption("Manual (transmission selector/buttons)", 0);
                modeCombo.AddOption("Automatic", 1); ;
                modeCombo.Link(settingsHandler["TransCtrl ShiftMode"]);

                formGen.AddOneLineItem(modeCombo, "Shift mode");

                // Item group 10 (final gear and circumference) is shown only when the speed source
                // value is 0; see updateSettings.
                formGen.AddGroupBox("Speed sensor");

                LinkedComboBox TransSpeedSourceCombo = new LinkedComboBox();
                TransSpeedSourceCombo.AddOption("Independent calculation (driveshaft speed)", 0);
                TransSpeedSourceCombo.AddOption("Driven wheels average speed", 1);
                TransSpeedSourceCombo.Link(settingsHandler["TransCtrl Speedsource"]);

                formGen.AddOneLineItem(TransSpeedSourceCombo, "Speed source");

                // Axle ratio
                LinkedNumericTextBox finalGearEdit = new LinkedNumericTextBox(); ;
                finalGearEdit.Link(settingsHandler["TransCtrl FinalGear"]);

                formGen.AddOneLineItem(finalGearEdit, "Axle final gear ratio", "", 10);

                // Drivewheels circumference
                LinkedNumericTextBox CirumferenceEdit = new LinkedNumericTextBox();
                CirumferenceEdit.Link(settingsHandler["TransCtrl WheelCirumference"]);

                formGen.AddOneLineItem(CirumferenceEdit, "Driven wheel circumference", "mm", 10);

                // This button is added straight to SettingsPage.Controls instead of through
                // formGen, so formGen does not place it. The GUIUpdatedEvent handler below
                // positions it, and updateSettings sets its Visible flag together with item group
                // 10.
                FormGenButton calcCircButton = new FormGenButton();
                calcCircButton.BackColor = Color.Transparent;
                calcCircButton.Text = "Calculate...";
                calcCircButton.Width = 120;
                calcCircButton.Height = 22;

                SettingsPage.Controls.Add(calcCircButton);

                calcCircButton.Click += delegate (object sender, EventArgs e)
                {
                    WheelCircumferenceDialog dialog = new WheelCircumferenceDialog();

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The dialog's circumference is written to the setting, then the loaded
                        // event is raised so that CirumferenceEdit and other listeners pick up the
                        // new value.
                        settingsHandler["TransCtrl WheelCirumference"].ValueDouble = dialog.WheelCircumference;
                        settingsHandler["TransCtrl WheelCirumference"].SendLoadedEvent();
                    }
                };

                formGen.GUIUpdatedEvent += delegate (object sender, EventArgs e) 
                {
                    // The button is placed 50 pixels to the right of the circumference box, level
                    // with its top. For example, Right 300 and Top 12 give the point (350, 12),
                    // which CtrlPointToPanelPoint then converts from CirumferenceEdit's
                    // coordinates to panel coordinates. BringToFront keeps the button above the
                    // generated controls that it overlaps.
                    calcCircButton.Location = formGen.CtrlPointToPanelPoint(new Point(CirumferenceEdit.Right + 50, CirumferenceEdit.Top), CirumferenceEdit);
                    calcCircButton.BringToFront();
                };

                // Transmission speed sensor
                LinkedComboBox transInputSpeedCombo = new LinkedComboBox();
                transInputSpeedCombo.AddOption("Sensor", 0);
                transInputSpeedCombo.AddOption("Calculated", 1);
                transInputSpeedCombo.Link(settingsHandler["TransCtrl InputSensor Mode"]);

                formGen.AddOneLineItem(transInputSpeedCombo, "Input speed sensor");

                formGen.AddGroupBox("Gear ratios");

                // Ratio mode
                LinkedComboBox RatioCombo = new LinkedComboBox();
                RatioCombo.AddOption("Stock", 0);
                RatioCombo.AddOption("Custom", 1);
                RatioCombo.Link(settingsHandler["TransCtrl GearRatio Mode"]);

                formGen.AddOneLineItem(RatioCombo, "Gear ratios");

                // Ratios
                for (int i = 1; i < 7; i++)
                {
                    LinkedNumericTextBox ratioEdit = new LinkedNumericTextBox();
                    ratioEdit.Link(settingsHandler["TransCtrl GearRatio " + i]);

                    formGen.AddOneLineItem(ratioEdit, "Gear " + i + " ratio", "", 20);
                }

                formGen.AddGroupBox("Launch control gear");

                LinkedComboBox LaunchCtrlGearEnableCombo = new LinkedComboBox();
                LaunchCtrlGearEnableCombo.AddOption("Disable", 0);
                LaunchCtrlGearEnableCombo.AddOption("Enabled by the launch control input", 1);
                LaunchCtrlGearEnableCombo.Link(settingsHandler["TransCtrl Launch Gear Enable"]);
                formGen.AddOneLineItem(LaunchCtrlGearEnableCombo, "Different gear on launch control");

                LinkedComboBox LaunchCtrlGearSelCombo = new LinkedComboBox();
                LaunchCtrlGearSelCombo.AddOption("1", 1);
                LaunchCtrlGearSelCombo.AddOption("2", 2);
                LaunchCtrlGearSelCombo.AddOption("3", 3);
                LaunchCtrlGearSelCombo.AddOption("4", 4);
                LaunchCtrlGearSelCombo.Link(settingsHandler["TransCtrl Launch Gear"]);
                // Item group 30 holds only the launch gear choice and is shown when the launch
                // gear feature is enabled.
                formGen.AddOneLineItem(LaunchCtrlGearSelCombo, "Launch gear", "", 30);

                // The three decisions are independent of each other. For example, speed source 1,
                // ratio mode 0 and launch enable 1 hide groups 10 and 20 and the calculate button,
                // and show group 30.
                EventHandler updateSettings = delegate
                {
                    if (settingsHandler.IsLoading)
                        return;

                    if (TransSpeedSourceCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(10);
                        calcCircButton.Visible = true;
                    }
                    else
                    {
                        formGen.HideItemGroup(10);
                        calcCircButton.Visible = false;
                    }

                    if (RatioCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(20);
                    }
                    else
                    {
                        formGen.HideItemGroup(20);
                    }

                    // Hiding first and then showing on a non-zero value has the same effect as an
                    // if/else on the enable value.
                    formGen.HideItemGroup(30);

                    if (LaunchCtrlGearEnableCombo.Setting.ValueIntNoScaleNativeUnit != 0)
                    {
                        formGen.ShowItemGroup(30);
                    }

                    formGen.ArangeControls();
                };

                // Each combo that drives the layout is wired both to user selection changes and to
                // loads of its setting, so the layout follows either source.
                TransSpeedSourceCombo.SelectedIndexChanged += updateSettings;
                TransSpeedSourceCombo.Setting.SettingLoaded += updateSettings;

                RatioCombo.SelectedIndexChanged += updateSettings;
                RatioCombo.Setting.SettingLoaded += updateSettings;

                LaunchCtrlGearEnableCombo.SelectedIndexChanged += updateSettings;
                LaunchCtrlGearEnableCombo.Setting.SettingLoaded += updateSettings;

                settingsHandler.LoadingCompleted += updateSettings;
                updateSettings(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Registers the shift points page with the same tree visibility condition as the general
        /// transmission page.
        /// </summary>
        private void AddSettingsPage_AutoTrans_ShiftPoints(TreeNode treeNodeParent)
        {
            SettingsPanelPage SettingsPage = new SettingsPanelPage("Shift points", this, "settings-transmission_control-shift_points", 17);

            TreeNode newTreeNode = AddSettingsPage(SettingsPage, treeNodeParent);
            TabPageHideHandler TabPageHideHandler = new TabPageHideHandler(treeNodeParent, newTreeNode);
            TabPageHideHandler.AddSettingDependency(allOutputPinsSettingsList, new int[] { 170, 171, 172, 170 });

            SettingsPage.CreatePageEvent += delegate
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);

                formGen.AddGroupBox("Automatic mode shift points");

                // The lowest gear can be 1 to 3 and the highest 1 to 4. Both rows use item group
                // 10, but no handler on this page toggles that group, so they are always visible.
                LinkedComboBox minGearCombo = new LinkedComboBox();
                minGearCombo.AddOption("1", 1);
                minGearCombo.AddOption("2", 2);
                minGearCombo.AddOption("3", 3);
                minGearCombo.Link(settingsHandler["TransCtrl FirstTable MinGear"]);

                formGen.AddOneLineItem(minGearCombo, "Lowest used gear", "", 10);

                LinkedComboBox maxGearCombo = new LinkedComboBox();
                maxGearCombo.AddOption("1", 1);
                maxGearCombo.AddOption("2", 2);
                maxGearCombo.AddOption("3", 3);
                maxGearCombo.AddOption("4", 4);
                maxGearCombo.Link(settingsHandler["TransCtrl FirstTable MaxGear"]);

                formGen.AddOneLineItem(maxGearCombo, "Highest used gear", "", 10);

                // shift points
                formGen.AddGroupBox("Shift points");

                FenleLin.Controls.FenleLinShiftControl shiftGraph = new FenleLin.Controls.FenleLinShiftControl();
                shiftGraph.Width = 750;
                shiftGraph.Height = 400;

                shiftGraph.RealtimeDataHandler = realtimeDataHandler;
                shiftGraph.FreezeFrameHandler = freezeFrameHandler;

                // In imperial units the speed axis runs to 200 in 10 divisions, 20 per division.
                // In metric units it runs to 300 in 12 divisions, 25 per division.
                if (Units.ImperialUnits)
                {
                    shiftGraph.speedRangeHigh = 200.0;
                    shiftGraph.xDivs = 10;
                }
                else
                {
                    shiftGraph.speedRangeHigh = 300.0;
                    shiftGraph.xDivs = 12;
                }
                
                // rtDataHandler and RealtimeDataHandler both receive the same realtimeDataHandler.
                // The load data index 19 is passed as written, and the speed index is looked up by
                // the "Transmission speed" name.
                shiftGraph.rtDataHandler = realtimeDataHandler;
                shiftGraph.loadDataIndex = 19;
                shiftGraph.speedDataIndex = realtimeDataHandler["Transmission speed"].Index;

                // LoadSettings, SpeedSettings and GraphNames are parallel lists: entry n of each
                // describes one shift line, so the three must stay in step. Six lines are added, a
                // downshift then an upshift for each gear pair. For example, entry 0 pairs "Shift
                // 1 Dn TPS" and "Shift 1 Dn Speed" with the name "2 -> 1".
                shiftGraph.LoadSettings.Add(settingsHandler["Shift 1 Dn TPS"]);
                shiftGraph.SpeedSettings.Add(settingsHandler["Shift 1 Dn Speed"]);
                shiftGraph.GraphNames.Add("2 -> 1");

                shiftGraph.LoadSettings.Add(settingsHandler["Shift 1 Up TPS"]);
                shiftGraph.SpeedSettings.Add(settingsHandler["Shift 1 Up Speed"]);
                shiftGraph.GraphNames.Add("1 -> 2");

                shiftGraph.LoadSettings.Add(settingsHandler["Shift 2 Dn TPS"]);
                shiftGraph.SpeedSettings.Add(settingsHandler["Shift 2 Dn Speed"]);
                shiftGraph.GraphNames.Add("3 -> 2");

                shiftGraph.LoadSettings.Add(settingsHandler["Shift 2 Up TPS"]);
                shiftGraph.SpeedSettings.Add(settingsHandler["Shift 2 Up Speed"]);
                shiftGraph.GraphNames.Add("2 -> 3");

                shiftGraph.LoadSettings.Add(settingsHandler["Shift 3 Dn TPS"]);
                shiftGraph.SpeedSettings.Add(settingsHandler["Shift 3 Dn Speed"]);
                shiftGraph.GraphNames.Add("4 -> 3");

                shiftGraph.LoadSettings.Add(settingsHandler["Shift 3 Up TPS"]);
                shiftGraph.SpeedSettings.Add(settingsHandler["Shift 3 Up Speed"]);
                shiftGraph.GraphNames.Add("3 -> 4");

                // The graph is added with no item group. This page has no visibility handler, so
                // ArangeControls is called once after all rows exist.
                formGen.AddOneLineItem(shiftGraph, "");

                formGen.ArangeControls();
            };
        }
    }
}
