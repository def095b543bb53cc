/*
 * Scans the loaded tune settings for configuration problems and collects each one as a
 * TuneProblemItem in ErrorList. DoErrorCheck reads the pin setting lists and name lookups from
 * Parent and reads single settings and table memory state from SettingsHandler, so both fields
 * must be assigned before it is called. It runs its checks in a fixed order: duplicate digital
 * input functions, duplicate analog input classes, output functions on pins the current ECU type
 * lacks or on more than four pins, staged injection without secondary injector outputs, a cylinder
 * trim indicator, and table memory use. Two of the problems carry a Dismiss handler that writes a
 * setting so that check stops firing on later runs.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleLin.Helpers
{
    class TuneProblemsHelper
    {
        /// <summary>
        /// Supplies the ECU type, named settings and the dynamic memory handler; DoErrorCheck uses
        /// it without a null check.
        /// </summary>
        public ECUCom.ECUSettingsHandler SettingsHandler;
        /// <summary>
        /// Supplies the parallel pin setting lists, their name lists and the function name handlers
        /// that every check reads.
        /// </summary>
        public main.Main Parent;

        /// <summary>
        /// Rebuilds ErrorList from the current settings; a caller reads ErrorList after this
        /// returns.
        /// </summary>
        public void DoErrorCheck()
        {
            // Clearing first keeps problems found on an earlier run from being listed again after
            // they are solved.
            ErrorList.Clear(); 

            // Holds function values already reported, so a value shared by several pins produces
            // one entry rather than one for every ordered pair of pins.
            List<int> checkedFuncitons = new List<int>();
            for (int i = 0; i < Parent.allDINPinsSettingsList.Count; i++)
            {
                // Functions that the DIN handler says may repeat skip the pair search entirely.
                if (!Parent.DINFunctionsHandler.DINFunction_CanHaveDuplicates(Parent.allDINPinsSettingsList[i].ValueIntNoScaleNativeUnit))
                {
                    for (int j = 0; j < Parent.allDINPinsSettingsList.Count; j++)
                    {
                        if (i != j)
                        {
                            // With function 7 on pins 0, 2 and 5, the pass with i = 0 meets j = 2
                            // first and reports pins 0 and 2; every later pair with 7 is then
                            // skipped by the checked list.
                            if (Parent.allDINPinsSettingsList[i].ValueIntNoScaleNativeUnit == Parent.allDINPinsSettingsList[j].ValueIntNoScaleNativeUnit)
                            {
                                //Same function on 2 inputs
                                if (!checkedFuncitons.Contains(Parent.allDINPinsSettingsList[i].ValueIntNoScaleNativeUnit))
                                {
                                    string text = "Input function \""
                                        + Parent.DINFunctionsHandler.GetNameFromIndex(Parent.allDINPinsSettingsList[i].ValueIntNoScaleNativeUnit)
                                        + "\" used on 2 (or more) inputs"
                                        + Environment.NewLine
                                        + "\"" + Parent.DINFunctionsHandler.GetNameFromSettingName(Parent.allDINPinsSettingsList[i].Name) + "\" and \""
                                        + Parent.DINFunctionsHandler.GetNameFromSettingName(Parent.allDINPinsSettingsList[j].Name) + "\"";

                                    ErrorList.Add(new TuneProblemItem("Pulse function used on 2 inputs", text,
                                        "settings-diagnostics-tune_problems-pulse_function_used_on_2_inputs"));
                                    checkedFuncitons.Add(Parent.allDINPinsSettingsList[i].ValueIntNoScaleNativeUnit);
                                }
                            }
                        }
                    }
                }
            }

            // Emptied so a DIN function value reported above cannot hide an AIN class that has the
            // same number.
            checkedFuncitons.Clear();

            for (int i = 0; i < Parent.allAINClassSettingsList.Count; i++)
            {
                // NO_AIN_CLASS and TPS are allowed twice in the same ECU, other ain class are not!
                int current = Parent.allAINClassSettingsList[i].ValueIntNoScaleNativeUnit;
                // Class values 0, 1 and anything from 255 up never take part in the duplicate
                // search.
                if (current > 1 && 255 > current)
                {                    
                    for (int j = 0; j < Parent.allAINClassSettingsList.Count; j++)
                    {
                        if (i != j)
                        {
                            if (current == Parent.allAINClassSettingsList[j].ValueIntNoScaleNativeUnit)
                            {
                                //Same function on 2 inputs
                                if (!checkedFuncitons.Contains(current))
                                {
                                    // The names come from allAINClassSettingsNamesList at the same
                                    // indexes, so it must be kept in the same order as
                                    // allAINClassSettingsList.
                                    string text = "Input function \""
                                        + Parent.AINFunctionsHandler.GetNameFromIndex(current)
                                        + "\" used on 2 (or more) inputs"
                                        + Environment.NewLine
                                        + "\"" + Parent.allAINClassSettingsNamesList[i] + "\" and \""
                                        + Parent.allAINClassSettingsNamesList[j] + "\"";

                                    ErrorList.Add(new TuneProblemItem("AIN class used on 2 inputs", text,
                                        "settings-diagnostics-tune_problems-ain_class_used_on_2_inputs"));
                                    checkedFuncitons.Add(current);
                                }
                            }
                        }
                    }
                }
            }

            // Maps each output function value to the number of pins it has been seen on so far in
            // this pass.
            Dictionary<int, int> outputUseCounter = new Dictionary<int, int>();

            ECUCom.ECUSettingsHandler.ECUTypes currentType = SettingsHandler.ECUType;
            for (int i = 0; i < Parent.allOutputPinsSettingsList.Count; i++)
            {
                int currentOutputFunction = Parent.allOutputPinsSettingsList[i].ValueIntNoScaleNativeUnit;
                // Function values 0 to 10 and 255 and above are skipped by both the availability
                // check and the counter.
                if (currentOutputFunction > 10 && 255 > currentOutputFunction)
                {
                    //output set on unavailable output
                    if (!Parent.allOutputPinsECUAvailabilityList[i].HasFlag(currentType))
                    {
                        // These four pin and function pairs are accepted even when the pin is
                        // unavailable on the current ECU type.
                        if (!((i == 4 && currentOutputFunction == 101)
                            || (i == 5 && currentOutputFunction == 109)
                            || (i == 8 && currentOutputFunction == 91)
                            || (i == 10 && currentOutputFunction == 114)))
                        {
                            string cOutputFuncStr;
                            // A function value missing from the name dictionary is shown as "???"
                            // instead of failing.
                            if (!Parent.outputFunctionIndexToNameDictonary.TryGetValue(currentOutputFunction, out cOutputFuncStr))
                                cOutputFuncStr = "???";
                            string outputPinName = OutputFunctions.SettingNameToDisplayName(Parent.allOutputPinsSettingsList[i].Name);

                            string text = "Output function \"" + cOutputFuncStr + "\" " + Environment.NewLine + "assigned to an output (" + outputPinName + ") that's not available on the selected ECU.";

                            ErrorList.Add(new TuneProblemItem("Output set on unavailable output", text,
                                "settings-diagnostics-tune_problems-output_set_on_an_unavailable_output"));
                        }
                    }

                    //Check for Output use overflow
                    if (outputUseCounter.ContainsKey(currentOutputFunction))
                    {
                        outputUseCounter[currentOutputFunction] = outputUseCounter[currentOutputFunction] + 1;
                        // The fifth and every later pin with the same function each add their own
                        // entry naming that pin; with one function on six pins, pins five and six
                        // are reported.
                        if (outputUseCounter[currentOutputFunction] > 4)
                        {
                            string cOutputFuncStr;
                            if (!Parent.outputFunctionIndexToNameDictonary.TryGetValue(currentOutputFunction, out cOutputFuncStr))
                                cOutputFuncStr = "???";
                            string outputPinName = OutputFunctions.SettingNameToDisplayName(Parent.allOutputPinsSettingsList[i].Name);
                            string text = "Output function \"" + cOutputFuncStr + "\" used on more than 4 outputs." +
                                Environment.NewLine + "Last exessive\u00A0assignment to \"" + outputPinName + "\".";

                            ErrorList.Add(new TuneProblemItem("Output function used on more than 4 outputs", text,
                                "settings-diagnostics-tune_problems-output_function_used_on_more_than_4_outputs"));
                        }
                    }
                    else
                    {
                        // First sighting of a function starts its count at 1.
                        outputUseCounter[currentOutputFunction] = 1;
                    }
                }
            }

            //Staged injection enabled with no secondary injector outputs
            if (SettingsHandler["SecFuel Enable"].ValueIntNoScaleNativeUnit != 0)
            {
                // Despite its name, this flag becomes true when a secondary injector output is
                // found, and an error is added only while it stays false.
                bool noSecondaryFound = false;

                for (int i = 0; i < Parent.allOutputPinsSettingsList.Count; i++)
                {
                    int currentOutputFunction = Parent.allOutputPinsSettingsList[i].ValueIntNoScaleNativeUnit;
                    // Functions 71..82 count as secondary injector outputs; the first match is
                    // enough.
                    if (currentOutputFunction >= 71 && 83 > currentOutputFunction)
                    {
                        noSecondaryFound = true;
                        break;
                    }
                }

                if (!noSecondaryFound)
                {
                    ErrorList.Add(new TuneProblemItem("No secondary injector outputs",
                        "Staged injection enabled with no secondary injector outputs set.",
                        "settings-diagnostics-tune_problems-no_secondary_injector_outputs_set"));
                }
            }

            //Old ignition settings that are potentially messed up? Cylinder angle trim? Is it reversed? Try to determine.
            if (SettingsHandler["PotentialCylinderTrimProblemIndicatior"].ValueIntNoScaleNativeUnit == 204)
            {
                // Dismiss sets the indicator to 0, so the comparison with 204 fails on the next
                // check and the entry disappears.
                EventHandler resolveEvent = new EventHandler((sender, e) =>
                {
                    SettingsHandler["PotentialCylinderTrimProblemIndicatior"].ValueIntNoScaleNativeUnit = 0;
                });

                ErrorList.Add(new TuneProblemItem("A possible problem with \r\nthe \"Ignition Cylinder Angle Trim\" settings \r\nwas detected during the update.", 
                    "Please verify that your per cylinder ignition settings are correct, \r\nor send you tune-file to support@ecu-vendor.example\u00A0 for help. \r\nIf your settings appears\u00A0to be OK you can click Dismiss to remove this warning.", 
                    "settings-diagnostics-tune_problems-ignition_cylinder_angle_trim", "Dismiss", resolveEvent));
            }

            //Memory full check
            if (SettingsHandler["MemoryFullProblemIndicatior"].ValueIntNoScaleNativeUnit != 170)
            {
                // A usage above 0.93 or a failed request for a 1500-sized spot, returned as -1,
                // raises the warning.
                double memoryUsage = SettingsHandler.dynamicMemoryHandler.GetMemoryUsage();
                int newTableSpot = SettingsHandler.dynamicMemoryHandler.TryFindFreeSpot(1500);                

                if ((memoryUsage > 0.93) || newTableSpot == -1)
                {
                    // Dismiss stores 170, and the guard above skips this whole memory check while
                    // the setting holds that value.
                    EventHandler resolveEvent = new EventHandler((sender, e) =>
                    {
                        SettingsHandler["MemoryFullProblemIndicatior"].ValueIntNoScaleNativeUnit = 170;
                    });

                    ErrorList.Add(new TuneProblemItem("Less than 7% free table memory\r\nor fragmented memory.",
                        "This can cause problems fitting new tables when doing firmware updates.\r\nDefragment the memory or reduce the size of a few tables.\r\nClick Help for more info, or Dismiss to remove this warning.",
                        "settings-diagnostics-tune_problems-memory_almost_full_or_fragmented", "Dismiss", resolveEvent));
                }
            }
        }

        /// <summary>
        /// Public and replaced in full by each DoErrorCheck call, so a reader should not keep
        /// entries across runs.
        /// </summary>
        public List<TuneProblemItem> ErrorList = new List<TuneProblemItem>();

        /// <summary>
        /// A single problem entry: a short title, a longer description, a help key and an optional
        /// action with its button text.
        /// </summary>
        public class TuneProblemItem
        {
            public string TypeStr;
            public string DescStr;
            public string HelpLink;
            public string ResolveText = "";
            /// <summary>
            /// Stays null and ResolveText stays empty for entries built with the three-argument
            /// constructor, which marks an entry with no action.
            /// </summary>
            public EventHandler ResolveEvent = null;

            public TuneProblemItem(string typeStr, string descStr, string helpLink, string resolveText, EventHandler resolveEvent)
            {
                TypeStr = typeStr;
                DescStr = descStr;
                HelpLink = helpLink;
                ResolveText = resolveText;
                // The field starts as null, so adding the handler leaves it holding that one
                // handler.
                ResolveEvent += resolveEvent;
            }

            public TuneProblemItem(string typeStr, string descStr, string helpLink)
            {
                TypeStr = typeStr;
                DescStr = descStr;
                HelpLink = helpLink;
            }
        }
    }
}
