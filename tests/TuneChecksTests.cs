/*
 * Tests the tune checks and output-function catalogues by driving non-public members of main.Main
 * and the problems helper through reflection. TuneShell builds a window shell whose pin lists,
 * catalogues and function-name map are filled. ProblemsHelper joins a new helper to that shell and
 * its settings handler. Each test then changes settings through the handler and calls Check, which
 * runs DoErrorCheck and reads back the rows' TypeStr, DescStr, HelpLink, ResolveText and
 * ResolveEvent fields. The last test switches the static main.Main.IsDevBuild and puts it back in
 * a finally block, so other tests see its earlier value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using Xunit;
using ECUTypes = FenleLin.ECUCom.ECUSettingsHandler.ECUTypes;

// The tune checks of the "Tune problems" page and the function catalogues main.Main offers on its
// output and input pages: which tune conditions are reported, how they read, how they go away.
public class TuneChecksTests
{
    /// <summary>
    /// Instance members only, public or not; statics are not reached. If a name matches no field or
    /// method, GetField or GetMethod returns null and the helpers below throw
    /// NullReferenceException.
    /// </summary>
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The helper type is looked up by name in the assembly that holds main.Main. If that name is
    /// not found, GetType returns null and Activator.CreateInstance in ProblemsHelper throws.
    /// </summary>
    private static readonly Type HelperType = typeof(main.Main).Assembly.GetType("FenleLin.Helpers.TuneProblemsHelper");

    // A shell with the pin lists, catalogues and function
    // name map main.Main fills at start (AddSettingsPages, then the loaded tune's
    // UpdateOutputStateRTValueNames).
    private static main.Main TuneShell(ECUSettingsHandler handler)
    {
        main.Main shell = ControlsRulesTests.MainWindowShell(handler);
        // Each named list field gets a new empty list before the three fill calls at the end run
        // on these fields.
        foreach (string list in new[] { "auxPinsSettingsList", "ignPinsSettingsList", "injPinsSettingsList", "allVirtualPinsSettingsList",
            "canPinsSettingsList", "pdmPinsSettingsList", "allOutputPinsSettingsList", "allAINClassSettingsList", "allDINPinsSettingsList" })
            SetField(shell, list, new List<ECUSetting>());
        SetField(shell, "allOutputPinsECUAvailabilityList", new List<ECUTypes>());
        SetField(shell, "allAINClassSettingsNamesList", new List<string>());
        SetField(shell, "outputStateRTNumberAndNameDictonary", new Dictionary<int, string>());
        shell.DINFunctionsHandler = new DINFunctions();
        shell.AINFunctionsHandler = new AINFunctions();
        shell.OutputFunctionsHandler = new OutputFunctions();
        // The shell and the handler share one realtime data handler object.
        shell.realtimeDataHandler = handler.RTDataHandler;
        // The output lists are filled before the input lists. The function-name map comes last;
        // the final test checks that this map has one entry per full-list function.
        Call(shell, "FillOutputSettingsLists");
        Call(shell, "FillInputSettingsLists");
        Call(shell, "UpdateOutputStateRTValueNames");
        return shell;
    }

    private static void SetField(object owner, string name, object value)
    {
        owner.GetType().GetField(name, Members).SetValue(owner, value);
    }

    private static object Call(object owner, string method, params object[] args)
    {
        return owner.GetType().GetMethod(method, Members).Invoke(owner, args);
    }

    private static object Get(object owner, string field)
    {
        return owner.GetType().GetField(field, Members).GetValue(owner);
    }

    // As AddSettingsPage_TuneProblems joins main.Main's helper to the window and its settings.
    private static object ProblemsHelper(main.Main shell)
    {
        // Activator.CreateInstance(Type) needs a public parameterless constructor on the helper
        // type.
        object helper = Activator.CreateInstance(HelperType);
        SetField(helper, "Parent", shell);
        SetField(helper, "SettingsHandler", shell.settingsHandler);
        return helper;
    }

    // One tick of the page's timer: the check, then the rows as the grid shows them.
    private static List<object> Check(object helper)
    {
        // DoErrorCheck rebuilds ErrorList, and the rows are copied into a new List. A list
        // returned by an earlier call therefore keeps its rows when a later check rebuilds
        // ErrorList.
        Call(helper, "DoErrorCheck");
        return ((IList)Get(helper, "ErrorList")).Cast<object>().ToList();
    }

    private static string Type(object problem)
    {
        return (string)Get(problem, "TypeStr");
    }

    private static string Desc(object problem)
    {
        return (string)Get(problem, "DescStr");
    }

    [Fact]
    public void SingleUseInputFunctionOnSeveralInputsIsReportedOnceNamingTheFirstTwo()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = TuneShell(handler);
        object helper = ProblemsHelper(shell);
        // The fresh handler's default tune raises no row, so every row found later comes from the
        // settings changed in this test.
        Assert.Empty(Check(helper));

        // A wheel speed sensor needs a pulse input of its own; launch and unused inputs may repeat.
        int wheelSpeed = (int)DINFunctions.INPUTPINModes.TRACTION_SPD_REAR_L;
        // The same wheel-speed function goes on three inputs. One row is still expected, and its
        // text names only the first two inputs, not the USERAIN 3 digital use.
        handler["DIN PinFunc 17"].ValueIntNoScaleNativeUnit = wheelSpeed;
        handler["DIN PinFunc 18"].ValueIntNoScaleNativeUnit = wheelSpeed;
        handler["USERAIN 3 UseInputAsDIN PinFunc"].ValueIntNoScaleNativeUnit = wheelSpeed;
        // Launch switch twice and "not used" twice must add no rows, or Assert.Single below would
        // fail.
        handler["DIN PinFunc 24"].ValueIntNoScaleNativeUnit = (int)DINFunctions.INPUTPINModes.LANUCHSWITCH;
        handler["BTSwitch 1 Pinfunc"].ValueIntNoScaleNativeUnit = (int)DINFunctions.INPUTPINModes.LANUCHSWITCH;
        handler["DIN PinFunc 25"].ValueIntNoScaleNativeUnit = (int)DINFunctions.INPUTPINModes.NOTUSED;
        handler["DIN PinFunc 26"].ValueIntNoScaleNativeUnit = (int)DINFunctions.INPUTPINModes.NOTUSED;

        object problem = Assert.Single(Check(helper));
        Assert.Equal("Pulse function used on 2 inputs", Type(problem));
        Assert.Equal("Input function \"Speedsensor wheelspeed rear left\" used on 2 (or more) inputs" + Environment.NewLine +
            "\"VR input 1 function\" and \"VR input 2 function\"", Desc(problem));
        Assert.Equal("settings-diagnostics-tune_problems-pulse_function_used_on_2_inputs", Get(problem, "HelpLink"));
        // An empty ResolveText means this row has no resolve button.
        Assert.Equal("", Get(problem, "ResolveText"));

        // Each tick rebuilds the list: a fixed tune leaves none.
        handler["DIN PinFunc 18"].ValueIntNoScaleNativeUnit = 0;
        handler["USERAIN 3 UseInputAsDIN PinFunc"].ValueIntNoScaleNativeUnit = 0;
        Assert.Empty(Check(helper));
    }

    [Fact]
    public void AnalogClassOnSeveralInputsIsReportedEvenWhenADigitalFunctionWithTheSameNumberIs()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = TuneShell(handler);
        // Coolant temperature (121) on three analog inputs, while rear left wheel speed (also 121)
        // sits on two digital ones.
        handler["USERAIN 1 Class"].ValueIntNoScaleNativeUnit = 121;
        handler["CANInVal 3 Destination"].ValueIntNoScaleNativeUnit = 121;
        handler["TPS AIN 1 Class"].ValueIntNoScaleNativeUnit = 121;
        handler["DIN PinFunc 17"].ValueIntNoScaleNativeUnit = 121;
        handler["DIN PinFunc 18"].ValueIntNoScaleNativeUnit = 121;
        // "Not used", user-defined and the classes from 255 up may repeat.
        foreach (string input in new[] { "USERAIN 2 Class", "USERAIN 3 Class" })
            handler[input].ValueIntNoScaleNativeUnit = 0;
        foreach (string input in new[] { "USERAIN 4 Class", "UserTable2 AINClass", "SENT2 CH2 destination" })
            handler[input].ValueIntNoScaleNativeUnit = 1;
        foreach (string input in new[] { "CANAIN 5 Class", "TracMod AIN 8 Class" })
            handler[input].ValueIntNoScaleNativeUnit = 255;

        List<object> problems = Check(ProblemsHelper(shell));
        // Row order: the pulse row comes before the AIN class row.
        Assert.Equal(new[] { "Pulse function used on 2 inputs", "AIN class used on 2 inputs" }, problems.Select(Type));
        Assert.Equal("Input function \"Coolant temperature sensor\" used on 2 (or more) inputs" + Environment.NewLine +
            "\"AIN 1 class\" and \"CAN Input 3 destination\"", Desc(problems[1]));
        Assert.Equal("settings-diagnostics-tune_problems-ain_class_used_on_2_inputs", Get(problems[1], "HelpLink"));

        // The last class setting carries the last label.
        handler["USERAIN 1 Class"].ValueIntNoScaleNativeUnit = 0;
        Assert.EndsWith("\"CAN Input 3 destination\" and \"TPS AIN class\"", Desc(Check(ProblemsHelper(shell))[1]));
    }

    [Fact]
    public void OutputFunctionOnAPinTheUnitLacksIsReportedUnlessItIsOneOfTheAcceptedPinFunctionPairs()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        // The unit type is set before the shell is built.
        handler.ECUType = ECUTypes.STREET;
        main.Main shell = TuneShell(handler);
        object helper = ProblemsHelper(shell);
        // None of these pins is on a STREET unit.
        handler["GPO PinFunc AUX 17"].ValueIntNoScaleNativeUnit = 107;
        handler["GPO PinFunc IGN 7"].ValueIntNoScaleNativeUnit = 57;
        // Function 250 shows as "???" in the expected text, so it has no name in the shell's
        // function-name map.
        handler["GPO PinFunc INJ 9"].ValueIntNoScaleNativeUnit = 250;
        // Fuel pump on AUX 5 is accepted, on AUX 6 it is not; "Disabled" is never reported.
        handler["GPO PinFunc AUX 5"].ValueIntNoScaleNativeUnit = 101;
        // The same function, 101, is accepted on AUX 5 but reported on AUX 6. This shows the
        // accepted pairs are per pin, not per function.
        handler["GPO PinFunc AUX 6"].ValueIntNoScaleNativeUnit = 101;
        handler["GPO PinFunc AUX 7"].ValueIntNoScaleNativeUnit = 10;

        List<object> problems = Check(helper);
        Assert.All(problems, p => Assert.Equal("Output set on unavailable output", Type(p)));
        // Expected order: the GPO pins first, then IGN, then INJ, with each group in pin-number
        // order. AUX 5 and AUX 7 give no row.
        Assert.Equal(new[]
        {
            "Output function \"Fuel pump relay\" " + Environment.NewLine + "assigned to an output (GPO out 6) that's not available on the selected ECU.",
            "Output function \"Boost solenoid (simple/open loop)\" " + Environment.NewLine + "assigned to an output (GPO out 17) that's not available on the selected ECU.",
            "Output function \"Ignition output cylinder 7\" " + Environment.NewLine + "assigned to an output (IGN out 7) that's not available on the selected ECU.",
            "Output function \"???\" " + Environment.NewLine + "assigned to an output (INJ out 9) that's not available on the selected ECU.",
        }, problems.Select(Desc));

        // The same tune on a unit with all those pins.
        handler.ECUType = ECUTypes.PRO;
        Assert.Empty(Check(helper));
    }

    [Fact]
    public void OutputFunctionIsReportedForEachPinPastTheFourthUsingIt()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = TuneShell(handler);
        object helper = ProblemsHelper(shell);
        // Four local AUX pins and two PDM outputs, so the fifth and sixth users of a function are
        // CAN-side pins.
        string[] pins = { "GPO PinFunc AUX 1", "GPO PinFunc AUX 2", "GPO PinFunc AUX 3", "GPO PinFunc AUX 4", "CANMOD PDM1 Output Func 2", "CANMOD PDM1 Output Func 7" };
        // "Disabled" may be on any number of pins.
        foreach (string pin in pins)
            handler[pin].ValueIntNoScaleNativeUnit = 10;
        Assert.Empty(Check(helper));

        // "Always on", the lowest function counted.
        for (int i = 0; i < 4; i++)
            handler[pins[i]].ValueIntNoScaleNativeUnit = 11;
        Assert.Empty(Check(helper));

        // The fifth and sixth pins each get their own row. The row names the setting ("CANMOD PDM1
        // Output Func 2"), not a pin label.
        handler[pins[4]].ValueIntNoScaleNativeUnit = 11;
        handler[pins[5]].ValueIntNoScaleNativeUnit = 11;
        List<object> problems = Check(helper);
        Assert.All(problems, p => Assert.Equal("Output function used on more than 4 outputs", Type(p)));
        Assert.Equal(new[]
        {
            "Output function \"Always on\" used on more than 4 outputs." + Environment.NewLine + "Last exessive\u00A0assignment to \"CANMOD PDM1 Output Func 2\".",
            "Output function \"Always on\" used on more than 4 outputs." + Environment.NewLine + "Last exessive\u00A0assignment to \"CANMOD PDM1 Output Func 7\".",
        }, problems.Select(Desc));
    }

    [Fact]
    public void StagedInjectionIsReportedUntilASecondaryInjectorIsOnAnOutput()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = TuneShell(handler);
        object helper = ProblemsHelper(shell);
        // Staged injection is turned on with no secondary injector assigned yet.
        handler["SecFuel Enable"].ValueIntNoScaleNativeUnit = 1;
        // Ignition cylinder 12 (70) and primary injector 9 (83) sit either side of the secondary
        // injectors 1..12 (71..82).
        handler["GPO PinFunc INJ 1"].ValueIntNoScaleNativeUnit = 70;
        handler["GPO PinFunc INJ 2"].ValueIntNoScaleNativeUnit = 83;
        object problem = Assert.Single(Check(helper));
        Assert.Equal("No secondary injector outputs", Type(problem));
        Assert.Equal("Staged injection enabled with no secondary injector outputs set.", Desc(problem));

        // Both ends of the range, 71 and 82, clear the row. This pins the bounds as inclusive.
        foreach (int secondary in new[] { 71, 82 })
        {
            handler["GPO PinFunc INJ 3"].ValueIntNoScaleNativeUnit = secondary;
            Assert.Empty(Check(helper));
        }

        // With staging off and no secondary output, no row appears, so the row needs SecFuel
        // Enable to be nonzero.
        handler["GPO PinFunc INJ 3"].ValueIntNoScaleNativeUnit = 0;
        handler["SecFuel Enable"].ValueIntNoScaleNativeUnit = 0;
        Assert.Empty(Check(helper));
    }

    [Fact]
    public void UpdateAndMemoryWarningsStayAwayOnceDismissed()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        main.Main shell = TuneShell(handler);
        object helper = ProblemsHelper(shell);
        // Only the marker an update leaves raises the trim warning.
        handler["PotentialCylinderTrimProblemIndicatior"].ValueIntNoScaleNativeUnit = 203;
        Assert.Empty(Check(helper));
        handler["PotentialCylinderTrimProblemIndicatior"].ValueIntNoScaleNativeUnit = 204;

        // Tables spread over the table memory with no 1500-byte gap left between them.
        List<TableSetting> tables = handler.SettingsList
            .Where(s => s.VariableType == ECUSetting.SettingType.DynamicTable && !s.DynamicTable.IsNotLoaded())
            .Select(s => s.DynamicTable).ToList();
        int total = handler.DynamicMemoryHandler.TotalDynamicMemorySize;
        // The loop below indexes tables 0..total/1400, so at least total/1400 + 1 tables must
        // exist.
        Assert.True(tables.Count > total / 1400);
        // Table i starts at 1400*i + 700, so i=0 is at 700 and i=1 at 2100. Start addresses are
        // 1400 bytes apart across the whole table memory, which leaves no 1500-byte gap.
        for (int i = 0; i <= total / 1400; i++)
            tables[i].AxisPageMemAddr = 1400 * i + 700;

        List<object> problems = Check(helper);
        Assert.Equal(2, problems.Count);
        Assert.StartsWith("A possible problem with", Type(problems[0]));
        // This type string holds a literal "\r\n", not Environment.NewLine.
        Assert.Equal("Less than 7% free table memory\r\nor fragmented memory.", Type(problems[1]));
        Assert.Equal(new[] { "Dismiss", "Dismiss" }, problems.Select(p => Get(p, "ResolveText")));

        // As the grid's Dismiss button of each row does.
        foreach (object problem in problems)
            ((EventHandler)Get(problem, "ResolveEvent")).Invoke(shell, EventArgs.Empty);
        // Dismissing writes 0 to the trim marker and 170 to the memory marker. The following check
        // stays empty even though the tables are still spread out.
        Assert.Equal(0, handler["PotentialCylinderTrimProblemIndicatior"].ValueIntNoScaleNativeUnit);
        Assert.Equal(170, handler["MemoryFullProblemIndicatior"].ValueIntNoScaleNativeUnit);
        Assert.Empty(Check(helper));
    }

    [Fact]
    public void EachPinClassIsOfferedOnlyTheFunctionsItsDriverCanRunSortedByName()
    {
        ECUSettingsHandler handler = SettingsTests.NewHandler();
        OutputFunctions functions = new OutputFunctions();
        // IsDevBuild is static and shared with every test. Its value is saved here and restored in
        // the finally block.
        bool devBuild = main.Main.IsDevBuild;
        main.Main.IsDevBuild = false;
        try
        {
            // Each call builds the list anew, so a changed IsDevBuild shows on the next call.
            Func<OutputFunctions.OutputPinClass, List<int>> offered = pinClass => functions.OutputPinFunctionsList(pinClass, handler).Select(f => f.Index).ToList();
            List<int> fuel = offered(OutputFunctions.OutputPinClass.FUEL), ign = offered(OutputFunctions.OutputPinClass.IGN),
                gpo = offered(OutputFunctions.OutputPinClass.LOCALGPO), can = offered(OutputFunctions.OutputPinClass.CANGPO),
                bipolar = offered(OutputFunctions.OutputPinClass.BIPOLAR), all = offered(OutputFunctions.OutputPinClass.SHOWALL);

            // The pin's own job (0) only on injector and ignition pins; "Disabled" (10) everywhere
            // but in the full list.
            Assert.Equal(new[] { true, true, false, false, false, false }, new[] { fuel, ign, gpo, can, bipolar, all }.Select(l => l.Contains(0)));
            Assert.Equal(new[] { true, true, true, true, true, false }, new[] { fuel, ign, gpo, can, bipolar, all }.Select(l => l.Contains(10)));
            Assert.Equal("Injector output", functions.OutputPinFunctionsList(OutputFunctions.OutputPinClass.FUEL, handler).Single(f => f.Index == 0).Name);
            Assert.Equal("Ignition output", functions.OutputPinFunctionsList(OutputFunctions.OutputPinClass.IGN, handler).Single(f => f.Index == 0).Name);
            // Injectors, coils and "Always on" need a local driver; the throttle motor a bipolar one.
            Assert.Contains(61, gpo);
            Assert.DoesNotContain(61, can);
            Assert.DoesNotContain(51, bipolar);
            Assert.Contains(11, gpo);
            Assert.DoesNotContain(11, fuel);
            Assert.Contains(158, bipolar);
            Assert.DoesNotContain(158, gpo);
            Assert.Contains(160, bipolar);
            Assert.DoesNotContain(160, can);
            // Debug outputs only in the full list outside a dev build; e-wastegates only in a dev build.
            Assert.Contains(112, all);
            Assert.DoesNotContain(112, gpo);
            Assert.DoesNotContain(214, all);
            // The dev flag is reset at once, so the later catalogue and the shell map are built as
            // a non-dev build, like "all".
            main.Main.IsDevBuild = true;
            Assert.Contains(112, offered(OutputFunctions.OutputPinClass.LOCALGPO));
            Assert.Contains(214, offered(OutputFunctions.OutputPinClass.CANGPO));
            main.Main.IsDevBuild = false;

            List<string> names = functions.OutputPinFunctionsList(OutputFunctions.OutputPinClass.LOCALGPO, handler).Select(f => f.Name).ToList();
            // Names must already be in current-culture order.
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);

            // The selection shows a user output's own name, read from its text setting when shown.
            List<OutputFunctionTextIndex> list = functions.OutputPinFunctionsList(OutputFunctions.OutputPinClass.CANGPO, handler);
            handler["GPPWM1 Textname"].ValueString = "Water spray";
            handler["GPO 23 Textname"].ValueString = "IC fan";
            Assert.Equal("User PWM 1 inverted (Water spray)", list.Single(f => f.Index == 143).NameWithUserText);
            Assert.Equal("User Output 11 (IC fan)", list.Single(f => f.Index == 218).NameWithUserText);
            // User Output 1 gets no text here, so its name has no parenthesised part.
            Assert.Equal("User Output 1", list.Single(f => f.Index == 115).NameWithUserText);

            // main.Main's function-name map for the problem texts takes every full-list entry once.
            main.Main shell = TuneShell(handler);
            // One map entry per full-list function, with no duplicate indices dropped or added.
            Assert.Equal(all.Count, shell.outputFunctionIndexToNameDictonary.Count);
            Assert.Equal("Speedometer output", shell.outputFunctionIndexToNameDictonary[160]);
        }
        finally
        {
            // Runs even when an assertion fails, so later tests see the original dev-build flag.
            main.Main.IsDevBuild = devBuild;
        }
    }
}
