/*
 * Builds several settings pages of the main form: per-cylinder fuel and ignition trims, fuel
 * pressure sensors, switch decoders, multi-position switches and fuel usage. Each method creates a
 * SettingsPanelPage and registers it under a tree node, but defers building controls to the page's
 * CreatePageEvent. There an AutoFormGenerator lays out controls linked to named entries in
 * settingsHandler. Most pages tag rows with numeric item groups, and a closure shows or hides
 * those groups from current setting values. That closure skips while settingsHandler.IsLoading,
 * runs again on LoadingCompleted, and runs once right after the controls are built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using FenleLin.ECUCom;
using CaltaVex;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using static CaltaVex.AutoFormGenerator;
using static main.Main;

namespace main
{
  public partial class Main : Form
  {
    #region SETTINGS: Fuel / Cylinder Adjust
    /// <summary>
    /// Registers the page now, but builds its controls only when CreatePageEvent fires, so
    /// settingsHandler must hold every named setting by then.
    /// </summary>
    void AddSettingsPage_FuelCylinderAdjust(TreeNode treeNodeParent)
    {
      SettingsPanelPage SettingsPage = new SettingsPanelPage("Cylinder Adjustments", this, "settings-fuel-cylinder_adjustment", 99);
      AddSettingsPage(SettingsPage, treeNodeParent);
      //-----------------
      SettingsPage.CreatePageEvent += delegate (object o, EventArgs e)
      {
        // The generator instance is captured by the visibility handler below, so that handler only
        // ever toggles groups on this page.
        AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);

        AutoFormGen.AddGroupBox("Individual cylinder adjustments");

        // The option values 0, 1 and 2 are what the linked setting stores, and the handler
        // compares them as ValueIntNoScaleNativeUnit.
        LinkedComboBox CylAdjEnableCombo = new LinkedComboBox();
        CylAdjEnableCombo.AddOption("Disable", 0);
        CylAdjEnableCombo.AddOption("Enable, fixed values", 1);
        CylAdjEnableCombo.AddOption("Enable, tables", 2);
        CylAdjEnableCombo.Link(settingsHandler["Fuelcyladj Enable"]);
        AutoFormGen.AddOneLineItem(CylAdjEnableCombo, "Cylinder adjustments");


        // Group box id 1 is the whole fixed-value section, which is hidden when the mode is 0;
        // each row inside it also carries 100 + i, so gain and offset of output i are shown and
        // hidden together.
        AutoFormGen.AddGroupBox("Gain", 1);
        for (int i = 1; i <= 12; i++)
        {
          LinkedNumericTextBox tb = new LinkedNumericTextBox();
          tb.Link(settingsHandler["Fuelcyladj Gain " + i.ToString()]);
          AutoFormGen.AddOneLineItem(tb, "Output " + i.ToString() + " gain", "+/- %", 100 + i);
        }

        AutoFormGen.AddGroupBox("Offset", 1);
        for (int i = 1; i <= 12; i++)
        {
          LinkedNumericTextBox tb = new LinkedNumericTextBox();
          tb.Link(settingsHandler["Fuelcyladj Offset " + i.ToString()]);
          AutoFormGen.AddOneLineItem(tb, "Output " + i.ToString() + " offset", "+/- ms", 100 + i);
        }


        // Each cylinder's table box and table controller share group 200 + i, so group 201 covers
        // cylinder 1 and group 212 covers cylinder 12.
        for (int i = 1; i <= 12; i++)
        {
          AutoFormGen.AddGroupBox("Cylinder " + i.ToString() + " adjustment", 200 + i);
          // Table settings are looked up by name, so the text must match the settings list
          // exactly, e.g. "Cylinder Fuel Trim 3 Table".
          LinkedTableControllerDynamicTable linkTable = CreateLinkTableHelper("Cylinder Fuel Trim " + i.ToString() + " Table", AutoFormGen);
          AutoFormGen.AddTableController(linkTable, "Cylinder fuel adjustment", "% +/-", "X", "Y", 200 + i);
        }

        // Shows only the rows for cylinders that exist and the mode chosen. Example: 4 cylinders
        // and mode 2 hides 101-104, shows 201-204, then the tail loop starts at i = 4 and hides
        // 105-112 and 205-212.
        EventHandler handler = delegate (object sender, EventArgs e)
        {
          // During a bulk load, individual setting events would each relayout the page; they are
          // skipped and LoadingCompleted triggers one pass afterwards.
          if (settingsHandler.IsLoading) return;

          int cylCount = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
          // i is declared outside the loops so the tail loop knows where the first loop stopped;
          // with mode 0 it stays 0 and every per-cylinder group is hidden.
          int i = 0;
          if (CylAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
          {
            AutoFormGen.HideItemGroup(1);
          }
          else
          {
            AutoFormGen.ShowItemGroup(1);
            for (i = 0; i < cylCount; i++)
            {
              if (CylAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
              {
                AutoFormGen.ShowItemGroup(i + 101);
                AutoFormGen.HideItemGroup(i + 201);
              }
              if (CylAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
              {
                AutoFormGen.HideItemGroup(i + 101);
                AutoFormGen.ShowItemGroup(i + 201);
              }
            }
          }

          // Continues from the first unused cylinder index up to the fixed 12 outputs created
          // above.
          for (; i < 12; i++)
          {
            AutoFormGen.HideItemGroup(i + 101);
            AutoFormGen.HideItemGroup(i + 201);
          }
          // Relayout is needed after visibility changes, otherwise hidden rows would leave gaps.
          AutoFormGen.ArangeControls();
        };
        // Four triggers reach the same handler: the mode setting being loaded, the user changing
        // the combo, the cylinder count changing elsewhere, and a full load finishing.
        settingsHandler["Fuelcyladj Enable"].SettingLoaded += handler;
        CylAdjEnableCombo.SelectedIndexChanged += handler;

        settingsHandler["Engine Cylcount"].SettingChanged += handler;

        settingsHandler.LoadingCompleted += handler;
        // Applies the current values immediately, because the page may be created after the last
        // load event has already fired.
        handler(this, EventArgs.Empty);

      };
    }
    #endregion
    #region SETTINGS: Ignition Cylinder Angle Trim
    /// <summary>
    /// Same layout and visibility scheme as the fuel cylinder page, but with a single offset per
    /// cylinder and no gain section.
    /// </summary>
    void AddSettingsPage_IgnCylinderAdjust(TreeNode treeNodeParent)
    {
      SettingsPanelPage SettingsPage = new SettingsPanelPage("Cylinder Angle Trim", this, "settings-ignition-cylinder_angle_trim", 162);
      AddSettingsPage(SettingsPage, treeNodeParent);
      //-----------------
      SettingsPage.CreatePageEvent += delegate (object o, EventArgs e)
      {
        AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);

        AutoFormGen.AddGroupBox("Individual cylinder adjustments");

        LinkedComboBox CylAdjEnableCombo = new LinkedComboBox();
        CylAdjEnableCombo.AddOption("Disable", 0);
        CylAdjEnableCombo.AddOption("Enable, fixed values", 1);
        CylAdjEnableCombo.AddOption("Enable, tables", 2);
        CylAdjEnableCombo.Link(settingsHandler["IgnOffset Enable"]);
        AutoFormGen.AddOneLineItem(CylAdjEnableCombo, "Cylinder adjustments");

        // Offset rows for cylinders 1 to 12 sit in group box 1 and in groups 101 to 112, which the
        // handler toggles.
        AutoFormGen.AddGroupBox("Offset", 1);
        for (int i = 1; i < 13; i++)
        {
          LinkedNumericTextBox tb = new LinkedNumericTextBox();
          tb.Link(settingsHandler["IgnOffset Offset " + i.ToString()]);
          AutoFormGen.AddOneLineItem(tb, "Cylinder " + i.ToString() + " offset", "+/- degrees BTDC", 100 + i);
        }

        for (int i = 1; i <= 12; i++)
        {
          AutoFormGen.AddGroupBox("Cylinder " + i.ToString() + " Offset", 200 + i);

          LinkedTableControllerDynamicTable linkTable = CreateLinkTableHelper("Cylinder Ign Trim " + i.ToString() + " Table", AutoFormGen);
          AutoFormGen.AddTableController(linkTable, "Cylinder ignition angle adjustment", "+/- degrees BTDC", "X", "Y", 200 + i);
        }



        // Same rule as the fuel page: mode 1 shows fixed offsets, mode 2 shows tables, and
        // cylinders beyond Engine Cylcount are always hidden.
        EventHandler handler = delegate (object sender, EventArgs e)
        {
          if (settingsHandler.IsLoading) return;

          int cylCount = settingsHandler["Engine Cylcount"].ValueIntNoScaleNativeUnit;
          int i = 0;
          if (CylAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 0)
          {
            AutoFormGen.HideItemGroup(1);
          }
          else
          {
            AutoFormGen.ShowItemGroup(1);
            for (i = 0; i < cylCount; i++)
            {
              if (CylAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 1)
              {
                AutoFormGen.ShowItemGroup(i + 101);
                AutoFormGen.HideItemGroup(i + 201);
              }
              if (CylAdjEnableCombo.Setting.ValueIntNoScaleNativeUnit == 2)
              {
                AutoFormGen.HideItemGroup(i + 101);
                AutoFormGen.ShowItemGroup(i + 201);
              }
            }
          }

          for (; i < 12; i++)
          {
            AutoFormGen.HideItemGroup(i + 101);
            AutoFormGen.HideItemGroup(i + 201);
          }
          AutoFormGen.ArangeControls();
        };
        // Subscribes through the combo's linked Setting rather than a second indexer lookup of the
        // same name.
        CylAdjEnableCombo.Setting.SettingLoaded += handler;
        CylAdjEnableCombo.SelectedIndexChanged += handler;

        settingsHandler["Engine Cylcount"].SettingChanged += handler;

        settingsHandler.LoadingCompleted += handler;

        handler(this, EventArgs.Empty);
      };
    }
    #endregion
    #region SETTINGS: Fuel / Fuel pressure
    /// <summary>
    /// pinLogicNumber selects which "Fuelpressure N ..." settings the page edits, and it also goes
    /// into the page title.
    /// </summary>
    void AddSettingsPage_FuelPressure(TreeNode treeNodeParent, int pinLogicNumber)
    {
      SettingsPanelPage SettingsPage = new SettingsPanelPage("Fuel pressure sensor " + pinLogicNumber.ToString(), this, "settings-fuel-fuel-_pressure_sensor", 160 + pinLogicNumber);
      TreeNode newNode = AddSettingsPage(SettingsPage, treeNodeParent);

      // The tree node's visibility is tied to the analog input class list. Only sensors 1 and 2
      // get a dependency value (115, 116); any other number adds none.
      TabPageHideHandler HideNode = new TabPageHideHandler(treeNodeParent, newNode);
      if (pinLogicNumber == 1)
        HideNode.AddSettingDependency(allAINClassSettingsList, 115);
      else if (pinLogicNumber == 2)
        HideNode.AddSettingDependency(allAINClassSettingsList, 116);

      //-----------------
      SettingsPage.CreatePageEvent += delegate (object o, EventArgs e)
      {
        AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);

        AutoFormGen.AddGroupBox("Fuel pressure sensor " + pinLogicNumber.ToString());

        LinkedComboBox FuelPressureTypeCombo = new LinkedComboBox();
        FuelPressureTypeCombo.AddOption("Atmospheric pressure", 0);
        FuelPressureTypeCombo.AddOption("Manifold pressure (MAP)", 1);
        FuelPressureTypeCombo.Link(settingsHandler["Fuelpressure " + pinLogicNumber.ToString() + " Type"]);
        AutoFormGen.AddOneLineItem(FuelPressureTypeCombo, "Fuel pressure reference");

        LinkedNumericTextBox FuelPressureOffsetTB = new LinkedNumericTextBox();
        FuelPressureOffsetTB.Link(settingsHandler["Fuelpressure " + pinLogicNumber.ToString() + " Offset"]);
        // The unit label comes from Units.PressureUnit() when the page is built, so it reflects
        // the unit selected at that moment.
        AutoFormGen.AddOneLineItem(FuelPressureOffsetTB, "Offset adjustment", Units.PressureUnit());

        LinkedNumericTextBox FuelPressureTargetTB = new LinkedNumericTextBox();
        FuelPressureTargetTB.Link(settingsHandler["Fuelpressure " + pinLogicNumber.ToString() + " Target"]);
        AutoFormGen.AddOneLineItem(FuelPressureTargetTB, "Target pressure", Units.PressureUnit() + " (at atmospheric pressure)");

        // The page has no visibility handler, so the layout is arranged once.
        AutoFormGen.ArangeControls();

      };
    }
    #endregion
    #region SETTINGS: Inputs / Switch Decoder
    /// <summary>
    /// ecuIndex selects between the main ECU and Pdm1. That choice changes the page title, the hide
    /// dependency list, the setting name prefix and the function options.
    /// </summary>
    void AddSettingsPage_SwitchMultiplexer(TreeNode treeNodeParent, ECUSetting.ControllerId ecuIndex, int pinLogicNumber)
    {
      string functionNameStr = "Switch Decoder " + pinLogicNumber.ToString();
      // Only the display title gets "PDM "; the setting names use the separate "PDM1 " prefix set
      // below.
      if (ecuIndex == ECUSetting.ControllerId.Pdm1)
        functionNameStr = "PDM " + functionNameStr;

      SettingsPanelPage SettingsPage = new SettingsPanelPage(functionNameStr, this, "settings-inputs-switch_decoder", 164 + pinLogicNumber);
      TreeNode newNode = AddSettingsPage(SettingsPage, treeNodeParent);

      TabPageHideHandler HideNode = new TabPageHideHandler(treeNodeParent, newNode);
      // Pdm1 pages depend on pdmAllAINClassList values 2 and 3; other controllers use
      // allAINClassSettingsList values 229 and 230. Numbers other than 1 and 2 add no dependency.
      if (ecuIndex == ECUSetting.ControllerId.Pdm1)
      {
        if (pinLogicNumber == 1)
          HideNode.AddSettingDependency(pdmAllAINClassList, 2);
        else if (pinLogicNumber == 2)
          HideNode.AddSettingDependency(pdmAllAINClassList, 3);
      }
      else
      {
        if (pinLogicNumber == 1)
          HideNode.AddSettingDependency(allAINClassSettingsList, 229);
        else if (pinLogicNumber == 2)
          HideNode.AddSettingDependency(allAINClassSettingsList, 230);
      }



      // The empty prefix on non-PDM controllers leaves names as "SwitchDecoder N ...".
      string settPrefix = "";
      if (ecuIndex == ECUSetting.ControllerId.Pdm1)
        settPrefix = "PDM1 ";

      //-----------------
      SettingsPage.CreatePageEvent += delegate (object o, EventArgs e)
      {
        AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);

        AutoFormGen.AddGroupBox(functionNameStr);

        LinkedComboBox UsedInputsCombo = new LinkedComboBox();
        // The stored value encodes both input count and pullup voltage: 2 to 4 means a 5V pullup,
        // and 12 to 14 means the same count with a 12V pullup, offered only for Pdm1.
        UsedInputsCombo.AddOption("2 inputs, 5V pullup", 2);
        UsedInputsCombo.AddOption("3 inputs, 5V pullup", 3);
        UsedInputsCombo.AddOption("4 inputs, 5V pullup", 4);

        if (ecuIndex == ECUSetting.ControllerId.Pdm1)
        {
          UsedInputsCombo.AddOption("2 inputs, 12V pullup", 2 + 10);
          UsedInputsCombo.AddOption("3 inputs, 12V pullup", 3 + 10);
          UsedInputsCombo.AddOption("4 inputs, 12V pullup", 4 + 10);
        }

        UsedInputsCombo.Link(settingsHandler[settPrefix + "SwitchDecoder " + pinLogicNumber.ToString() + " Used Inputs"]);
        AutoFormGen.AddOneLineItem(UsedInputsCombo, "Used inputs");

        AutoFormGen.AddGroupBox("Resistors");

        LinkedNumericTextBox PullupTB = new LinkedNumericTextBox();
        PullupTB.Link(settingsHandler[settPrefix + "SwitchDecoder " + pinLogicNumber.ToString() + " Pullup Resistance"]);
        AutoFormGen.AddOneLineItem(PullupTB, "Pullup Resistor", "ohm");

        // Input resistor rows use groups 101 to 104, so the handler shows only as many as there
        // are used inputs.
        for (int i = 1; i <= 4; i++)
        {
          LinkedNumericTextBox tb = new LinkedNumericTextBox();
          tb.Link(settingsHandler[settPrefix + "SwitchDecoder " + pinLogicNumber.ToString() + " In " + i.ToString() + " Resistance"]);
          AutoFormGen.AddOneLineItem(tb, "Input " + i.ToString() + " Resistor", "ohm", 100 + i);
        }

        List<LinkedComboBox> FuncComboList = new List<LinkedComboBox>();

        // Each of the four function blocks puts its function combo in group 12000, which the
        // handler never toggles. The help buttons and active-state row share 100 + i with the
        // resistor row, and the latch row uses 200 + i.
        for (int i = 1; i <= 4; i++)
        {
          AutoFormGen.AddGroupBox("Function " + i.ToString());

          LinkedComboBox cb = new LinkedComboBox();
          // Only MAINECU gets the virtual DIN option list; every other ecuIndex gets the PDM
          // function list.
          if (ecuIndex == ECUSetting.ControllerId.MAINECU)
            AddDINOptions(cb, DinType.Virtual);
          else
            AddPDMDinFunctionsToCombo(cb);
          cb.Link(settingsHandler[settPrefix + "SwitchDecoder " + pinLogicNumber.ToString() + " In " + i.ToString() + " Pinfunc"]);
          AutoFormGen.AddOneLineItem(cb, "Function " + i.ToString(), "", 12000);
          AddDIN_CreateHelpButtons(cb, SettingsPage, AutoFormGen, 100 + i);

          // The list order matches input numbers, so index i in the handler refers to input i + 1.
          FuncComboList.Add(cb);

          LinkedComboBox PinActiveCombo = new LinkedComboBox();
          PinActiveCombo.AddOption("Active Closed", 0);
          PinActiveCombo.AddOption("Active Open", 1);
          PinActiveCombo.Link(settingsHandler[settPrefix + "SwitchDecoder " + pinLogicNumber.ToString() + " In " + i.ToString() + " PinActive"]);
          AutoFormGen.AddOneLineItem(PinActiveCombo, "Active State", "", 100 + i);

          LinkedComboBox PinLatchCombo = new LinkedComboBox();
          AddECUDinLatchOptions(PinLatchCombo, false);
          PinLatchCombo.Link(settingsHandler[settPrefix + "SwitchDecoder " + pinLogicNumber.ToString() + " In " + i.ToString() + " PinLatch"]);
          AutoFormGen.AddOneLineItem(PinLatchCombo, "Latch", "", 200 + i);
        }

        // Example: a stored value of 13 becomes 3 inputs. Groups 101-103 are shown, and latch
        // groups 201-203 stay hidden unless that input's function allows duplicates. The tail loop
        // then hides 104 and 204.
        EventHandler UserInputsHandler = delegate (object sender, EventArgs e)
        {
          if (settingsHandler.IsLoading) return;

          int usedInputsCount = UsedInputsCombo.Setting.ValueIntNoScaleNativeUnit;
          // Removes the 12V pullup encoding so only the input count remains.
          if (usedInputsCount > 10) // Check if 12V pullup is activated
            usedInputsCount -= 10;

          int i;
          for (i = 0; i < usedInputsCount; i++)
          {
            AutoFormGen.ShowItemGroup(i + 101);
            // The latch row is hidden first and shown again only if the function check below
            // passes, so a change of function hides a stale latch row.
            AutoFormGen.HideItemGroup(i + 201);

            // Guards FuncComboList[i] if the stored count is above 4, since the list holds only
            // four combos.
            if (i >= 4) break;

            int funcNum = FuncComboList[i].Setting.ValueIntNoScaleNativeUnit;
            // Function values 0 and 255 are excluded before DINFunctionsHandler is asked about
            // duplicates.
            if (funcNum != 0 && funcNum != 255 && DINFunctionsHandler.DINFunction_CanHaveDuplicates(funcNum))
              AutoFormGen.ShowItemGroup(i + 201);
          }
          for (; i < 4; i++)
          {
            AutoFormGen.HideItemGroup(i + 101);
            AutoFormGen.HideItemGroup(i + 201);
          }
          AutoFormGen.ArangeControls();
        };
        UsedInputsCombo.Setting.SettingLoaded += UserInputsHandler;
        UsedInputsCombo.SelectedIndexChanged += UserInputsHandler;
        // The handler also listens to every function combo, because the latch row depends on each
        // input's selected function, not only on the input count.
        foreach (LinkedComboBox cb in FuncComboList)
        {
          cb.Setting.SettingLoaded += UserInputsHandler;
          cb.SelectedIndexChanged += UserInputsHandler;
        }

        settingsHandler.LoadingCompleted += UserInputsHandler;
        UserInputsHandler(this, EventArgs.Empty);

      };
    }
    #endregion
    #region SETTINGS: Inputs / Multiposition pos switch
    /// <summary>
    /// pinLogicNumber picks both the title and the "SwitchMultiplex N ..." settings. Number 3 is
    /// the tune selector, and values outside 1 to 4 leave the title empty.
    /// </summary>
    void AddSettingsPage_MultipositionSwitch(TreeNode treeNodeParent, int pinLogicNumber)
    {
      string functionNameStr = "";
      if (pinLogicNumber == 1)
        functionNameStr = "Multi position switch 1";
      else if (pinLogicNumber == 2)
        functionNameStr = "Multi position switch 2";
      else if (pinLogicNumber == 3)
        functionNameStr = "Tune selector";
      else if (pinLogicNumber == 4)
        functionNameStr = "Multi position switch 3";

      SettingsPanelPage SettingsPage = new SettingsPanelPage(functionNameStr, this, "settings-inputs-multi_position_switch", 164 + pinLogicNumber);
      TreeNode newNode = AddSettingsPage(SettingsPage, treeNodeParent);
      // Each switch number is tied to its own analog input class value. The tune selector also
      // depends on "MDash Controlled Tune Selector" with value 1.
      TabPageHideHandler HideNode = new TabPageHideHandler(treeNodeParent, newNode);
      if (pinLogicNumber == 1)
        HideNode.AddSettingDependency(allAINClassSettingsList, 117);
      else if (pinLogicNumber == 2)
        HideNode.AddSettingDependency(allAINClassSettingsList, 118);
      else if (pinLogicNumber == 3)
      {
        HideNode.AddSettingDependency(allAINClassSettingsList, 119);
        HideNode.AddSettingDependency(settingsHandler["MDash Controlled Tune Selector"], 1);
      }
      else if (pinLogicNumber == 4)
        HideNode.AddSettingDependency(allAINClassSettingsList, 144);

      //-----------------
      SettingsPage.CreatePageEvent += delegate (object o, EventArgs e)
      {
        AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);

        AutoFormGen.AddGroupBox(functionNameStr);


        // Offers 3 to 16 positions; the stored number is used directly as the count of visible
        // position rows.
        LinkedComboBox UsedInputsCombo = new LinkedComboBox();
        UsedInputsCombo.AddOption("3", 3);
        UsedInputsCombo.AddOption("4", 4);
        UsedInputsCombo.AddOption("5", 5);
        UsedInputsCombo.AddOption("6", 6);
        UsedInputsCombo.AddOption("7", 7);
        UsedInputsCombo.AddOption("8", 8);
        UsedInputsCombo.AddOption("9", 9);
        UsedInputsCombo.AddOption("10", 10);
        UsedInputsCombo.AddOption("11", 11);
        UsedInputsCombo.AddOption("12", 12);
        UsedInputsCombo.AddOption("13", 13);
        UsedInputsCombo.AddOption("14", 14);
        UsedInputsCombo.AddOption("15", 15);
        UsedInputsCombo.AddOption("16", 16);
        UsedInputsCombo.Link(settingsHandler["SwitchMultiplex " + pinLogicNumber.ToString() + " Used Inputs"]);
        AutoFormGen.AddOneLineItem(UsedInputsCombo, "Used positions");

        LinkedNumericTextBox DelayTB = new LinkedNumericTextBox();
        DelayTB.Link(settingsHandler["SwitchMultiplex " + pinLogicNumber.ToString() + " Delay"]);
        AutoFormGen.AddOneLineItem(DelayTB, "Stabilization Time", "sec");



        // Only the tune selector gets name fields. They use groups 101 to 116, the same ids as the
        // voltage rows, so tune name i hides together with position i.
        if (pinLogicNumber == 3)
        {
          AutoFormGen.AddGroupBox("Tune Descriptions");
          for (int i = 1; i <= 16; i++)
          {
            LinkedTextBox tb = new LinkedTextBox();
            tb.Link(settingsHandler["Tune Selector Textname " + i.ToString()]);
            AutoFormGen.AddOneLineItem(tb, "Tune " + i.ToString() + " Name", "", 100 + i);
          }
        }


        AutoFormGen.AddGroupBox("Voltages");
        for (int i = 1; i <= 16; i++)
        {
          int itemGroup = 100 + i;

          // Built inside the loop so each button's click closure keeps its own position's setting
          // name.
          string voltageSettingName = "SwitchMultiplex " + pinLogicNumber.ToString() + " Voltage " + i.ToString();

          FormGenButton button = new FormGenButton();
          button.BackColor = Color.Transparent;
          button.Text = "Get current voltage";
          button.Width = 140;
          button.Height = 22;
          // Copies the live raw reading of this switch into the position's voltage setting, then
          // raises the setting's loaded event so SettingLoaded listeners see the new value.
          button.Click += delegate (Object sender, EventArgs e)
          {
            settingsHandler[voltageSettingName].ValueDouble = realtimeDataHandler["Multiposition Switch " + pinLogicNumber.ToString() + " Raw"].Value;
            settingsHandler[voltageSettingName].SendLoadedEvent();
          };
          LinkedNumericTextBox VoltageSelect = new LinkedNumericTextBox();
          VoltageSelect.Link(settingsHandler[voltageSettingName]);
          AutoFormGen.AddOneLineItem(VoltageSelect, "Position " + i.ToString() + " Voltage", "V", itemGroup, button);


        }


        // Example: 5 used positions shows groups 101-105 and hides 106-116. Only the position
        // count drives this handler.
        EventHandler handler = delegate (object sender, EventArgs e)
        {
          if (settingsHandler.IsLoading) return;

          int i;
          for (i = 0; i < UsedInputsCombo.Setting.ValueIntNoScaleNativeUnit; i++)
          {
            AutoFormGen.ShowItemGroup(i + 101);
          }
          for (; i < 16; i++)
          {
            AutoFormGen.HideItemGroup(i + 101);
          }
          AutoFormGen.ArangeControls();
        };
        UsedInputsCombo.Setting.SettingLoaded += handler;
        UsedInputsCombo.SelectedIndexChanged += handler;

        settingsHandler.LoadingCompleted += handler;
        handler(this, EventArgs.Empty);

      };
    }
    #endregion
    #region SETTINGS: Fuel / Virtual fuel tank
    /// <summary>
    /// Page for fuel flow corrections, virtual tank settings and two reset commands; it has no
    /// visibility handler.
    /// </summary>
    void AddSettingsPage_VirtualFuelTank(TreeNode treeNodeParent)
    {
      SettingsPanelPage SettingsPage = new SettingsPanelPage("Fuel usage", this, "settings-fuel-virtual_fuel_tank", 100);
      AddSettingsPage(SettingsPage, treeNodeParent);
      //-----------------
      SettingsPage.CreatePageEvent += delegate (object o, EventArgs e)
      {
        AutoFormGenerator AutoFormGen = new AutoFormGenerator(SettingsPage);

        AutoFormGen.AddGroupBox("Fuel flow correction");


        LinkedNumericTextBox VeCorr = new LinkedNumericTextBox();
        VeCorr.Link(settingsHandler["FuelCalc Correction"]);
        AutoFormGen.AddOneLineItem(VeCorr, "Flow correction", "%");

        LinkedNumericTextBox LowFlowCorr = new LinkedNumericTextBox();
        LowFlowCorr.Link(settingsHandler["FuelCalc LowFlowCorr"]);
        AutoFormGen.AddOneLineItem(LowFlowCorr, "Low load flow correction", "%");

        AutoFormGen.AddGroupBox("Virtual fuel tank");

        LinkedNumericTextBox TankSize = new LinkedNumericTextBox();
        TankSize.Link(settingsHandler["Virtual tank size"]);
        AutoFormGen.AddOneLineItem(TankSize, "Virtual tank volume", "L");

        // Option values 0 to 2 are what the linked "Virtual tank source" setting stores.
        LinkedComboBox tankSourceCombo = new LinkedComboBox();
        tankSourceCombo.AddOption("Primary+secondary fuel", 0);
        tankSourceCombo.AddOption("Primary fuel", 1);
        tankSourceCombo.AddOption("Secondary fuel", 2);
        tankSourceCombo.Link(settingsHandler["Virtual tank source"]);
        AutoFormGen.AddOneLineItem(tankSourceCombo, "Calculation source");

        AutoFormGen.AddGroupBox("Manual reset");
        FormGenButton ResetVirtualFuelTankButton = new FormGenButton();
        ResetVirtualFuelTankButton.Visible = true;
        ResetVirtualFuelTankButton.BackColor = Color.Transparent;
        ResetVirtualFuelTankButton.Text = "Reset fuel used";
        ResetVirtualFuelTankButton.Width = 160;
        AutoFormGen.AddOneLineItem(ResetVirtualFuelTankButton, "", "");
        // Queues general ECU command 67 only while ecuComOnline is true. A click while offline
        // does nothing and shows no message.
        ResetVirtualFuelTankButton.Click += delegate (Object sender, EventArgs e)
        {
          if (ecuComOnline)
          {
            AddGeneralECUCommand(67, 0, 0);
          }
        };

        FormGenButton ResetAverageFuelConsButton = new FormGenButton();
        ResetAverageFuelConsButton.Visible = true;
        ResetAverageFuelConsButton.BackColor = Color.Transparent;
        ResetAverageFuelConsButton.Text = "Reset average fuel consumption";
        ResetAverageFuelConsButton.Width = 160;
        AutoFormGen.AddOneLineItem(ResetAverageFuelConsButton, "", "");
        // Same pattern with command 68. The zeros passed alongside it are the command's two
        // remaining arguments.
        ResetAverageFuelConsButton.Click += delegate (Object sender, EventArgs e)
        {
          if (ecuComOnline)
          {
            AddGeneralECUCommand(68, 0, 0);
          }
        };



        // Arranged once, after all groups and both buttons are added.
        AutoFormGen.ArangeControls();

      };
    }
    #endregion
  }
}
