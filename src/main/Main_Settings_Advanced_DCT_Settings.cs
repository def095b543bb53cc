/*
 * Builds the DCT Settings page, which is registered with the tree node hide handler against two
 * DCT values of the powertrain CAN protocol setting. Inside CreatePageEvent it adds combo boxes
 * and numeric fields, each bound to a named setting, together with help labels. Dev builds add an
 * extra blip option and a test section with a button that sends a general ECU command and opens
 * the connection status window. A visibility handler shows group 100 only when clutch-slip cut is
 * 1 and shows group 101 only when the shifter type is 0; it runs on load, on edits and after
 * loading completes.
 */
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using CaltaVex;
using System;
using System.Linq;
using System.Windows.Forms;
using Helpers = FenleLin.Helpers;

namespace main
{
    partial class Main
    {
        private void AddSettingsPage_DCTSettings(TreeNode treeNodeParent)
        {
            // General settings
            SettingsPanelPage SettingsPage = new SettingsPanelPage("DCT Settings", this, "settings-dct_settings", 20);
            TreeNode treeNode = AddSettingsPage(SettingsPage, treeNodeParent);

            TabPageHideHandler cantx_tabpagehide = new TabPageHideHandler(treeNodeParent, treeNode);
            // The same setting is registered twice, once for each of the two DCT protocol values,
            // so the page is tied to both of them.
            cantx_tabpagehide.AddSettingDependency(settingsHandler["CAN Protocol Powertrain"],
                Helpers.CanProtocols.Powertrain.BMW_E92_DCT);
            cantx_tabpagehide.AddSettingDependency(settingsHandler["CAN Protocol Powertrain"],
                Helpers.CanProtocols.Powertrain.BMW_M4_DCT);

            // Create page event
            SettingsPage.CreatePageEvent += (a, b) =>
            {
                AutoFormGenerator formGen = new AutoFormGenerator(SettingsPage);
                formGen.AddGroupBox("Experimental support");
                Label experimental_label = new Label();
                experimental_label.ForeColor = System.Drawing.Color.Red;
                experimental_label.AutoSize = true;
                experimental_label.Text = "Experimental support, use with caution! Read help!!!";
                formGen.AddOneLineItem(experimental_label);

                formGen.AddGroupBox("DCT Settings");
                LinkedComboBox GearboxCombo = new LinkedComboBox();
                // Option values 0 and 1 are what get stored in the gearbox type setting; the
                // labels exist only for display.
                GearboxCombo.AddOption("BMW GS7D36SG (with 335 TCU)", 0);
                GearboxCombo.AddOption("BMW GS7D36SG (with M3 TCU with GTS based firmware)", 1);
                GearboxCombo.Link(settingsHandler["DCT Gearbox Type"]);
                formGen.AddOneLineItem(GearboxCombo, "Gearbox Type");

                LinkedComboBox ShifterTypeCombo = new LinkedComboBox();
                ShifterTypeCombo.AddOption("OEM BMW shifter and Drivelogic/SPORT", 0);
                ShifterTypeCombo.AddOption("Shifter emulation (use digital inputs)", 1);
                ShifterTypeCombo.Link(settingsHandler["DCT Shifter Type"]);
                formGen.AddOneLineItem(ShifterTypeCombo, "Shifter Type");

                LinkedComboBox SpeedSrcCombo = new LinkedComboBox();
                // The five speed source options store values 0 to 4, in the same order as they are
                // listed.
                SpeedSrcCombo.AddOption("Vehicle speed (using TCU OEM rear end diff ratio)", 0);
                SpeedSrcCombo.AddOption("Undriven wheel speed (rear end diff ratio setting - corr)", 1);
                SpeedSrcCombo.AddOption("Driven wheel speed (rear end diff ratio setting - corr)", 2);
                SpeedSrcCombo.AddOption("Undriven & Driven wheel speeds (rear end diff ratio setting - corr)", 3);
                SpeedSrcCombo.AddOption("Dyno Mode (using rpm & current gear) - corr", 4);
                SpeedSrcCombo.Link(settingsHandler["DCT SpeedSrc"]);
                formGen.AddOneLineItem(SpeedSrcCombo, "TCU Speed Source");

                LinkedNumericTextBox SpeedRatioAdjTextbox = new LinkedNumericTextBox();
                SpeedRatioAdjTextbox.Link(settingsHandler["DCT SpeedRatioAdjust"]);
                // Group 90 is never toggled by this page's handler, so these rows stay visible.
                formGen.AddOneLineItem(SpeedRatioAdjTextbox, "Speed gear ratio correction (to TCU)", "", 90);

                LinkedComboBox ClutchKickTimeCombo = new LinkedComboBox();
                ClutchKickTimeCombo.AddOption("Switch input (while input active)", 0);
                // Only value 0 is offered for this setting.
                ClutchKickTimeCombo.Link(settingsHandler["DCT ClutchKick Time"]);
                formGen.AddOneLineItem(ClutchKickTimeCombo, "Clutch kick time");

                formGen.AddGroupBox("DCT shifting options");
                Label ShiftOptionsHelpLabel = new Label();
                ShiftOptionsHelpLabel.ForeColor = System.Drawing.Color.Red;
                ShiftOptionsHelpLabel.AutoSize = true;
                // AutoSize together with the embedded line breaks lets the label grow to several
                // lines. The trailing blank lines leave space before the next control.
                ShiftOptionsHelpLabel.Text = "The shiftcut signal is always triggered upon a TCU UP/DOWN shift event, you need to set them up in FenleLin shiftcut settings.\n" +
                    "DCT downshift requires everything to be correctly set and a blip function is required for Drivelogic mode 4,5,6/SPORT modes.\n" +
                    "Read help for common issues and how to solve them.\n\n";
                formGen.AddOneLineItem(ShiftOptionsHelpLabel);

                LinkedComboBox ShiftCutSrcCombo = new LinkedComboBox();
                ShiftCutSrcCombo.AddOption("Torque request from TCU", 0);
                ShiftCutSrcCombo.AddOption("Shift signal from TCU (recommended)", 1);
                ShiftCutSrcCombo.Link(settingsHandler["DCT ShiftCut Src"]);
                formGen.AddOneLineItem(ShiftCutSrcCombo, "Shiftcut source");

                LinkedComboBox BlipDelayCombo = new LinkedComboBox();
                // Each stored value is the delay in tens of milliseconds. For example, value 4 is
                // labelled 40ms and value 10 is labelled 100ms.
                BlipDelayCombo.AddOption("No blip signal delay (not recommended)", 0);
                BlipDelayCombo.AddOption("10ms blip delay", 1);
                BlipDelayCombo.AddOption("20ms blip delay", 2);
                BlipDelayCombo.AddOption("30ms blip delay", 3);
                BlipDelayCombo.AddOption("40ms blip delay", 4);
                BlipDelayCombo.AddOption("50ms blip delay", 5);
                BlipDelayCombo.AddOption("60ms blip delay", 6);
                BlipDelayCombo.AddOption("70ms blip delay", 7);
                BlipDelayCombo.AddOption("80ms blip delay", 8);
                BlipDelayCombo.AddOption("90ms blip delay", 9);
                BlipDelayCombo.AddOption("100ms blip delay", 10);
                // Value 99 is offered only in dev builds, so in a normal build that value has no
                // matching option in this combo.
                if (IsDevBuild)
                    BlipDelayCombo.AddOption("Auto (clutch slip detection)", 99);
                BlipDelayCombo.Link(settingsHandler["DCT Blip Delay"]);
                formGen.AddOneLineItem(BlipDelayCombo, "Blip delay", "Recommended 40 - 80ms");

                formGen.AddGroupBox("DCT protection");
                LinkedComboBox SlipCutEnableCombo = new LinkedComboBox();
                SlipCutEnableCombo.AddOption("Disable", 0);
                SlipCutEnableCombo.AddOption("Enable", 1);
                SlipCutEnableCombo.Link(settingsHandler["DCT Slipcut Enable"]);
                // This combo drives group 100, and only a value of exactly 1 shows the slip limit
                // fields below it.
                formGen.AddOneLineItem(SlipCutEnableCombo, "Clutch slip engine cut", "Do not turn off unless you are 100% sure what you are doing.");

                LinkedNumericTextBox ClutchMaxSlipTorTextbox = new LinkedNumericTextBox();
                ClutchMaxSlipTorTextbox.Link(settingsHandler["DCT Max Clutch Slip On Load"]);
                // Both slip limits are in group 100, so they are hidden whenever slip cut is
                // anything other than 1.
                formGen.AddOneLineItem(ClutchMaxSlipTorTextbox, "Max clutch slip on load", "%", 100);

                LinkedNumericTextBox ClutchMaxSlipDuringShiftTextbox = new LinkedNumericTextBox();
                ClutchMaxSlipDuringShiftTextbox.Link(settingsHandler["DCT Max Clutch Slip During Shifting"]);
                formGen.AddOneLineItem(ClutchMaxSlipDuringShiftTextbox, "Max clutch slip during shifting", "%", 100);

                formGen.AddGroupBox("DCT Warnings");
                LinkedNumericTextBox MaxAllowedShiftUpLowLoadTextbox = new LinkedNumericTextBox();
                MaxAllowedShiftUpLowLoadTextbox.Link(settingsHandler["DCT Max Allowed Time Upshift Low Load"]);
                // The four shift-time warnings use group 90, which stays visible.
                formGen.AddOneLineItem(MaxAllowedShiftUpLowLoadTextbox, "Max allowed upshift time (low load)", "ms", 90);

                LinkedNumericTextBox MaxAllowedShiftUpNormalLoadTextbox = new LinkedNumericTextBox();
                MaxAllowedShiftUpNormalLoadTextbox.Link(settingsHandler["DCT Max Allowed Time Upshift Normal Load"]);
                formGen.AddOneLineItem(MaxAllowedShiftUpNormalLoadTextbox, "Max allowed upshift time (normal load)", "ms", 90);

                LinkedNumericTextBox MaxAllowedShiftUpHighLoadTextbox = new LinkedNumericTextBox();
                MaxAllowedShiftUpHighLoadTextbox.Link(settingsHandler["DCT Max Allowed Time Upshift High Load"]);
                formGen.AddOneLineItem(MaxAllowedShiftUpHighLoadTextbox, "Max allowed upshift time (high load)", "ms", 90);

                LinkedNumericTextBox MaxAllowedShiftDownTextbox = new LinkedNumericTextBox();
                MaxAllowedShiftDownTextbox.Link(settingsHandler["DCT Max Allowed Time DownShift"]);
                formGen.AddOneLineItem(MaxAllowedShiftDownTextbox, "Max allowed downshift time", "ms", 90);

                // The dev-only section is appended after the warnings, so the rows above keep the
                // same order in both kinds of build.
                if (IsDevBuild)
                {
                    formGen.AddGroupBox("TEST");
                    formGen.AddGroupBox("Error handling");
                    LinkedComboBox ClearErrorsCombo = new LinkedComboBox();
                    ClearErrorsCombo.AddOption("Disable", 0);
                    ClearErrorsCombo.AddOption("Enable", 1);
                    // The setting is looked up by this exact string, so it must match the key used
                    // by the settings handler character for character.
                    ClearErrorsCombo.Link(settingsHandler["DCT Clear Erros"]);
                    formGen.AddOneLineItem(ClearErrorsCombo, "Auto clear DCT errors");

                    FormGenButton ClearErrorsButton = new FormGenButton();
                    ClearErrorsButton.Visible = false;
                    ClearErrorsButton.BackColor = System.Drawing.Color.Transparent;
                    ClearErrorsButton.Text = "Reset DCT faults";
                    ClearErrorsButton.Width = 200;
                    formGen.AddOneLineItem(ClearErrorsButton);

                    FormGenButton ReadErrorsButton = new FormGenButton();
                    ReadErrorsButton.Visible = false;
                    ReadErrorsButton.BackColor = System.Drawing.Color.Transparent;
                    ReadErrorsButton.Text = "Read DCT faults";
                    ReadErrorsButton.Width = 200;
                    formGen.AddOneLineItem(ReadErrorsButton);
                    // The button clears the status list before opening the window, so the window
                    // starts empty and then fills with the result of the command just queued.
                    ReadErrorsButton.Click += (sender, e) =>
                    {
                        AddGeneralECUCommand(0x14B5, 0x0000, 0x0000);
                        ClearConnectionStatusList();
                        OpenConnectionStatusWindow();
                    };
                }

                // Both groups are hidden first and then shown only when their condition holds.
                // Example: slip cut 1 with shifter type 1 shows group 100 and leaves group 101
                // hidden.
                EventHandler EnableDisableUI = (sender, e) =>
                {
                    if (settingsHandler.IsLoading) return;

                    formGen.HideItemGroup(100);
                    formGen.HideItemGroup(101);
                    // The test is for exactly 1, so any other stored value hides group 100 in the
                    // same way 0 does.
                    if (SlipCutEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
                    {
                        formGen.ShowItemGroup(100);
                    }
                    if (ShifterTypeCombo.Setting.ValueIntNoScaleNativeUnit == 0)
                    {
                        formGen.ShowItemGroup(101);
                    }

                    // The layout is recomputed after the visibility flags change, so hidden rows
                    // leave no gaps.
                    formGen.ArangeControls();
                };

                // Edits and externally loaded values to either combo both re-run the handler.
                SlipCutEnableCombo.Setting.SettingLoaded += EnableDisableUI;
                SlipCutEnableCombo.SelectedIndexChanged += EnableDisableUI;
                ShifterTypeCombo.Setting.SettingLoaded += EnableDisableUI;
                ShifterTypeCombo.SelectedIndexChanged += EnableDisableUI;
                settingsHandler.LoadingCompleted += EnableDisableUI;
                // One direct call applies the starting visibility when the page is first created.
                EnableDisableUI(this, EventArgs.Empty);
            };
        }
    }
}
