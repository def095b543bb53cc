/*
 * Turns numeric data-category ids into display labels using two fixed id-to-text tables that the
 * constructor fills once. GetChannelLabel reads the first table and GetShortChannelLabel reads the
 * second, and each returns "Undefined Data Category" for an unknown id. For ids 221 to 236 the
 * long label can also take text built from the two ECU handlers, which callers attach through the
 * setters before asking for labels. Without both handlers that text stays empty. The two tables
 * are separate id spaces, so the same number names different things in each.
 */
using System;
using System.Collections.Generic;

public sealed class EcuDataLabels
{
    /// <summary>
    /// Indexed by the engine index that GetChannelLabel reads from settings. It is null until
    /// SetRealtimeHandler is called, and while it is null the injector text is left empty.
    /// </summary>
    private FenleLin.ECUCom.ECURealtimeDataHandler mECURealtimeDataHandler;
    /// <summary>
    /// Queried by string key for the per-channel engine index and mode. It is null until
    /// SetSettingsHandler is called, with the same effect on the injector text.
    /// </summary>
    private FenleLin.ECUCom.ECUSettingsHandler mECUSettingsHandler;
    /// <summary>
    /// Long labels keyed by data-category id and read by GetChannelLabel. Its ids 221 to 236 are
    /// the ones whose range check triggers the extra handler lookups.
    /// </summary>
    private Dictionary<int, string> mRealtimeCategoriesOne = new Dictionary<int, string>();
    /// <summary>
    /// Short labels read only by GetShortChannelLabel. Keys are unique, but some labels repeat
    /// under different ids, such as "Boost Cut" under 16 and 27, so a label cannot be mapped back
    /// to a single id.
    /// </summary>
    private Dictionary<int, string> mRealtimeCategoriesTwo = new Dictionary<int, string>();
    /// <summary>
    /// Dictionary.Add throws ArgumentException for a key already present, so a new entry needs an
    /// id not yet used in its table. Nothing else in the class changes the tables after this.
    /// </summary>
    public EcuDataLabels()
    {
        // Ids come in blocks with gaps, for example 11 to 19 and then 21 to 29. A skipped id such
        // as 20, 30 or 31 is not a key and yields the fallback label.
        mRealtimeCategoriesOne.Add(11, "Voltage, External A/D 0");
        mRealtimeCategoriesOne.Add(12, "Voltage, External A/D 1");
        mRealtimeCategoriesOne.Add(13, "Voltage, External A/D 2");
        mRealtimeCategoriesOne.Add(14, "Voltage, External A/D 3");
        mRealtimeCategoriesOne.Add(15, "Voltage, External A/D 4");
        mRealtimeCategoriesOne.Add(16, "Voltage, External A/D 5");
        mRealtimeCategoriesOne.Add(17, "Voltage, External A/D 6");
        mRealtimeCategoriesOne.Add(18, "Voltage, External A/D 7");
        mRealtimeCategoriesOne.Add(19, "Voltage, External A/D 8");
        mRealtimeCategoriesOne.Add(21, "Temperature, External A/D 0");
        mRealtimeCategoriesOne.Add(22, "Temperature, External A/D 1");
        mRealtimeCategoriesOne.Add(23, "Temperature, External A/D 2");
        mRealtimeCategoriesOne.Add(24, "Temperature, External A/D 3");
        mRealtimeCategoriesOne.Add(25, "Temperature, External A/D 4");
        mRealtimeCategoriesOne.Add(26, "Temperature, External A/D 5");
        mRealtimeCategoriesOne.Add(27, "Temperature, External A/D 6");
        mRealtimeCategoriesOne.Add(28, "Temperature, External A/D 7");
        mRealtimeCategoriesOne.Add(29, "Temperature, External A/D 8");
        mRealtimeCategoriesOne.Add(32, "External Frequency 0");
        mRealtimeCategoriesOne.Add(33, "External Frequency 1");
        mRealtimeCategoriesOne.Add(34, "Engine Cycle Sensor 0");
        mRealtimeCategoriesOne.Add(35, "Engine Cycle Sensor 1");
        mRealtimeCategoriesOne.Add(36, "Eth Tubing Pressure Diff");
        mRealtimeCategoriesOne.Add(37, "Eth Tubing Equalization Factor");
        mRealtimeCategoriesOne.Add(38, "Par Tubing Pressure Diff");
        mRealtimeCategoriesOne.Add(39, "Par Tubing Equalization Factor");
        mRealtimeCategoriesOne.Add(41, "External Frequency 0, Raw");
        mRealtimeCategoriesOne.Add(42, "External Frequency 1, Raw");
        mRealtimeCategoriesOne.Add(43, "MAF Back Flow Pulsation, 0");
        mRealtimeCategoriesOne.Add(44, "MAF Back Flow Pulsation, 1");
        mRealtimeCategoriesOne.Add(45, "Air Intake Absolute Pressure");
        mRealtimeCategoriesOne.Add(46, "Air Intake Mass Flow, Amplitude");
        mRealtimeCategoriesOne.Add(47, "Angle Domain Peak Filter, @10 deg");
        mRealtimeCategoriesOne.Add(48, "Angle Domain Peak Filter, @PlugShort");
        mRealtimeCategoriesOne.Add(51, "Early Cam, Counter");
        mRealtimeCategoriesOne.Add(54, "Early Cam, Switch ECU is On");
        mRealtimeCategoriesOne.Add(55, "Late Angle Cam, Switch Previous ECU is On");
        mRealtimeCategoriesOne.Add(56, "Late Angle Cam, Late Angle");
        mRealtimeCategoriesOne.Add(57, "Early Cam, End Angle");
        mRealtimeCategoriesOne.Add(61, "Cam Timing, Southbend 1 ToothID");
        mRealtimeCategoriesOne.Add(62, "Cam Timing, Southbend 1 Last Angle (0.1 deg)");
        mRealtimeCategoriesOne.Add(63, "Cam Timing, Southbend 1 CylinderID");
        mRealtimeCategoriesOne.Add(64, "Cam Timing, Southbend 1 Raw Cam Cycle Length");
        mRealtimeCategoriesOne.Add(65, "Cam Timing, Southbend 1 Raw Cam Angle Length");
        mRealtimeCategoriesOne.Add(66, "Cam Timing, Southbend 2 ToothID");
        mRealtimeCategoriesOne.Add(67, "Cam Timing, Southbend 2 Last Angle (0.1 deg)");
        mRealtimeCategoriesOne.Add(68, "Cam Timing, Southbend 2 CylinderID");
        mRealtimeCategoriesOne.Add(69, "Cam Timing, Southbend 2 Raw Cam Cycle Length");
        mRealtimeCategoriesOne.Add(71, "Cam Timing, Southbend 2 Raw Cam Angle Length");
        mRealtimeCategoriesOne.Add(72, "Cam Timing, Southbend 3 ToothID");
        mRealtimeCategoriesOne.Add(73, "Cam Timing, Southbend 3 Last Angle (0.1 deg)");
        mRealtimeCategoriesOne.Add(74, "Cam Timing, Southbend 3 CylinderID");
        mRealtimeCategoriesOne.Add(75, "Cam Timing, Southbend 3 Raw Cam Cycle Length");
        mRealtimeCategoriesOne.Add(76, "Cam Timing, Southbend 3 Raw Cam Angle Length");
        mRealtimeCategoriesOne.Add(77, "Cam Timing, Southbend 4 ToothID");
        mRealtimeCategoriesOne.Add(78, "Cam Timing, Southbend 4 Last Angle (0.1 deg)");
        mRealtimeCategoriesOne.Add(79, "Cam Timing, Southbend 4 CylinderID");
        mRealtimeCategoriesOne.Add(81, "Cam Timing, Southbend 0 Raw Cam Cycle Length");
        mRealtimeCategoriesOne.Add(82, "Cam Timing, Southbend 0 Raw Cam Angle Length");
        mRealtimeCategoriesOne.Add(83, "Cam Timing, Southbend 4 Raw Cam Cycle Length");
        mRealtimeCategoriesOne.Add(84, "Cam Timing, Southbend 4 Raw Cam Angle Length");
        mRealtimeCategoriesOne.Add(85, "Cam Timing, Crank Triggers Reached, Alltime");
        mRealtimeCategoriesOne.Add(86, "Cam Timing, Trailing Edge Trigger Error");
        mRealtimeCategoriesOne.Add(87, "Missed/Double Cam Triggers, Alltime");
        mRealtimeCategoriesOne.Add(91, "VSB, hz");
        mRealtimeCategoriesOne.Add(92, "VSB, Pulse Width (us)");
        mRealtimeCategoriesOne.Add(93, "VSB, DutyCycle (0.1%)");
        mRealtimeCategoriesOne.Add(94, "VSB, VSB Pit LaunchControlRetard (0.1 Deg)");
        mRealtimeCategoriesOne.Add(95, "VSB, VES ECU Signals, Ignitioncut+Retard Factor");
        mRealtimeCategoriesOne.Add(96, "VSB, Tracted Wheel Revolutions (0.1Rev./s)");
        mRealtimeCategoriesOne.Add(97, "VSB, Un-Synced Slip(0.1%)");
        mRealtimeCategoriesOne.Add(98, "VSB, True Track Vehicle Speed (0.1Km/H)");
        mRealtimeCategoriesOne.Add(99, "VSB, True Track Vehicle Speed (0.1mph)");
        mRealtimeCategoriesOne.Add(111, "Secondary Ignition Input Voltage");
        mRealtimeCategoriesOne.Add(112, "Converting Domain ADC Voltage");
        mRealtimeCategoriesOne.Add(113, "Ethanol Tubing, Normal Pressure");
        mRealtimeCategoriesOne.Add(114, "Gasoline Tubing, Normal Pressure");
        mRealtimeCategoriesOne.Add(115, "Time Domain ADC Voltage");
        mRealtimeCategoriesOne.Add(121, "No Lock Resets Alltime, VarCam 0");
        mRealtimeCategoriesOne.Add(122, "Pin Output Duty Cycle, VarCam 0");
        mRealtimeCategoriesOne.Add(123, "Controller Pulsewidth, VarCam 0");
        mRealtimeCategoriesOne.Add(124, "Cam Angle Target Delta, VarCam 0");
        mRealtimeCategoriesOne.Add(125, "No Lock Resets Alltime, VarCam 2");
        mRealtimeCategoriesOne.Add(126, "Pin Output Duty Cycle, VarCam 2");
        mRealtimeCategoriesOne.Add(127, "Controller Pulsewidth, VarCam 2");
        mRealtimeCategoriesOne.Add(128, "Cam Angle Target Delta, VarCam 2");
        mRealtimeCategoriesOne.Add(129, "No Lock Resets Alltime, VarCam 1");
        mRealtimeCategoriesOne.Add(131, "Pin Output Duty Cycle, VarCam 1");
        mRealtimeCategoriesOne.Add(132, "Controller Pulsewidth, VarCam 1");
        mRealtimeCategoriesOne.Add(133, "Cam Angle Target Delta, VarCam 1");
        mRealtimeCategoriesOne.Add(134, "No Lock Resets Alltime, VarCam 3");
        mRealtimeCategoriesOne.Add(135, "Pin Output Duty Cycle, VarCam 3");
        mRealtimeCategoriesOne.Add(136, "Controller Pulsewidth, VarCam 3");
        mRealtimeCategoriesOne.Add(137, "Cam Angle Target Delta, VarCam 3");
        mRealtimeCategoriesOne.Add(138, "No Lock Resets Alltime, VarCam 4");
        mRealtimeCategoriesOne.Add(139, "Pin Output Duty Cycle, VarCam 4");
        mRealtimeCategoriesOne.Add(141, "Controller Pulsewidth, VarCam 4");
        mRealtimeCategoriesOne.Add(142, "Controller Pulsewidth, VarCam 5");
        mRealtimeCategoriesOne.Add(143, "Cam Angle Target Delta, VarCam 4");
        mRealtimeCategoriesOne.Add(144, "Cam Angle Target Delta, VarCam 5");
        mRealtimeCategoriesOne.Add(145, "No Lock Resets Alltime, VarCam 5");
        mRealtimeCategoriesOne.Add(146, "Pin Output Duty Cycle, VarCam 5");
        mRealtimeCategoriesOne.Add(147, "No Lock Resets Alltime, VarCam 6");
        mRealtimeCategoriesOne.Add(148, "Pin Output Duty Cycle, VarCam 6");
        mRealtimeCategoriesOne.Add(149, "Controller Pulsewidth, VarCam 6");
        mRealtimeCategoriesOne.Add(151, "Cam Angle Target Delta, VarCam 6");
        mRealtimeCategoriesOne.Add(152, "No Lock Resets Alltime, VarCam 7");
        mRealtimeCategoriesOne.Add(153, "Pin Output Duty Cycle, VarCam 7");
        mRealtimeCategoriesOne.Add(154, "Controller Pulsewidth, VarCam 7");
        mRealtimeCategoriesOne.Add(155, "Cam Angle Target Delta, VarCam 7");
        mRealtimeCategoriesOne.Add(156, "No Lock Resets Alltime, VarCam 8");
        mRealtimeCategoriesOne.Add(157, "Pin Output Duty Cycle, VarCam 8");
        mRealtimeCategoriesOne.Add(158, "Controller Pulsewidth, VarCam 8");
        mRealtimeCategoriesOne.Add(159, "Cam Angle Target Delta, VarCam 8");
        mRealtimeCategoriesOne.Add(161, "No Lock Resets Alltime, VarCam 9");
        mRealtimeCategoriesOne.Add(162, "Pin Output Duty Cycle, VarCam 9");
        mRealtimeCategoriesOne.Add(163, "Controller Pulsewidth, VarCam 9");
        mRealtimeCategoriesOne.Add(164, "Cam Angle Target Delta, VarCam 9");
        mRealtimeCategoriesOne.Add(165, "No Lock Resets Alltime, VarCam 10");
        mRealtimeCategoriesOne.Add(166, "Pin Out. Duty Cycle, VarCam 10");
        mRealtimeCategoriesOne.Add(167, "Controller Meanwidth, VarCam 10");
        mRealtimeCategoriesOne.Add(168, "Cam Ang. Target Delta, VarCam 10");
        mRealtimeCategoriesOne.Add(169, "Cam Ang. Target Delta Raw, VarCam 10");
        mRealtimeCategoriesOne.Add(171, "No Lock Resets Alltime, VarCam 11");
        mRealtimeCategoriesOne.Add(172, "Cam Ang. Target Delta Raw, VarCam 11");
        mRealtimeCategoriesOne.Add(173, "Pin Out. Duty Cycle, VarCam 11");
        mRealtimeCategoriesOne.Add(174, "Controller Meanwidth, VarCam 11");
        mRealtimeCategoriesOne.Add(175, "Cam Ang. Target Delta Raw, VarCam 11");
        mRealtimeCategoriesOne.Add(181, "VarCam Target Angle");
        mRealtimeCategoriesOne.Add(182, "Cocoa Port 0, RPM");
        mRealtimeCategoriesOne.Add(183, "Cocoa Port 0, Stepper Position");
        mRealtimeCategoriesOne.Add(184, "Cocoa Port 0, Throttle Pedal");
        mRealtimeCategoriesOne.Add(185, "Cocoa Port 0, Brake Pedal");
        mRealtimeCategoriesOne.Add(186, "Cocoa Port 0, External ADC 0 Voltage");
        mRealtimeCategoriesOne.Add(187, "Cocoa Port 0, External ADC 1 Voltage");
        mRealtimeCategoriesOne.Add(188, "Cocoa Port 0, External ADC 2 Voltage");
        mRealtimeCategoriesOne.Add(189, "Cocoa Port 0, External ADC 3 Voltage");
        mRealtimeCategoriesOne.Add(191, "Cocoa Port 0, External Frequency 0 Freq.");
        mRealtimeCategoriesOne.Add(192, "Cocoa Port 0, External Frequency 0 Ang.");
        mRealtimeCategoriesOne.Add(193, "Cocoa Port 0, External Frequency 1 Freq.");
        mRealtimeCategoriesOne.Add(194, "Cocoa Port 0, External Frequency 1 Ang.");
        mRealtimeCategoriesOne.Add(195, "Cocoa Port 0, TunePoint");
        mRealtimeCategoriesOne.Add(196, "Cocoa Port 0, TunePoint Current");
        mRealtimeCategoriesOne.Add(211, "Cocoa Port 3, Voltage Ext.ADC 0");
        mRealtimeCategoriesOne.Add(212, "Cocoa Port 3, Voltage Ext.ADC 1");
        mRealtimeCategoriesOne.Add(213, "Cocoa Port 3, Voltage Ext.ADC 2");
        mRealtimeCategoriesOne.Add(214, "Cocoa Port 3, Voltage Ext.ADC 3");
        mRealtimeCategoriesOne.Add(215, "Cocoa Port 3, Voltage Ext.ADC 4");
        // GetChannelLabel treats 221 to 236 as injector ids. Entry 237 is listed too but falls
        // outside its range check, so its text comes back unchanged.
        mRealtimeCategoriesOne.Add(221, "Cocoa Port 0, Inj #1 Index/PW");
        mRealtimeCategoriesOne.Add(222, "Cocoa Port 0, Inj #2 Index/PW");
        mRealtimeCategoriesOne.Add(223, "Cocoa Port 0, Inj #3 Index/PW");
        mRealtimeCategoriesOne.Add(224, "Cocoa Port 0, Inj #4 Index/PW");
        mRealtimeCategoriesOne.Add(225, "Cocoa Port 0, Inj #5 Index/PW");
        mRealtimeCategoriesOne.Add(226, "Cocoa Port 0, Inj #6 Index/PW");
        mRealtimeCategoriesOne.Add(227, "Cocoa Port 0, Inj #7 Index/PW");
        mRealtimeCategoriesOne.Add(228, "Cocoa Port 0, Inj #8 Index/PW");
        mRealtimeCategoriesOne.Add(229, "Cocoa Port 0, Inj #9 Index/PW");
        mRealtimeCategoriesOne.Add(231, "Cocoa Port 0, Inj #10 Index/PW");
        mRealtimeCategoriesOne.Add(232, "Cocoa Port 0, Inj #11 Index/PW");
        mRealtimeCategoriesOne.Add(233, "Cocoa Port 0, Inj #12 Index/PW");
        mRealtimeCategoriesOne.Add(234, "Cocoa Port 0, Inj #13 Index/PW");
        mRealtimeCategoriesOne.Add(235, "Cocoa Port 0, Inj #14 Index/PW");
        mRealtimeCategoriesOne.Add(236, "Cocoa Port 0, Inj #15 Index/PW");
        mRealtimeCategoriesOne.Add(237, "Cocoa Port 0, Inj #16 Index/PW");
        mRealtimeCategoriesOne.Add(238, "Cocoa Port 0, Inj #17 Index/PW");
        mRealtimeCategoriesOne.Add(239, "Cocoa Port 0, CranktriggersReached");
        mRealtimeCategoriesOne.Add(240, "Cocoa Port 0, TrailingEdgeTrigger");
        mRealtimeCategoriesOne.Add(241, "Cocoa Port 0, Driven Wheel Circumference");
        // The second table starts its own numbering at 11, and these ids are unrelated to the
        // first table's keys.
        mRealtimeCategoriesTwo.Add(11, "Shift Light Rev limit");
        mRealtimeCategoriesTwo.Add(12, "Launch Control Rev limit");
        mRealtimeCategoriesTwo.Add(13, "RevlimitA");
        mRealtimeCategoriesTwo.Add(14, "Per Gear RevLimit");
        mRealtimeCategoriesTwo.Add(15, "Generic RevLimit #3");
        mRealtimeCategoriesTwo.Add(16, "Boost Cut");
        mRealtimeCategoriesTwo.Add(17, "Injector Fuel Cut");
        mRealtimeCategoriesTwo.Add(18, "Main Relay Cut");
        mRealtimeCategoriesTwo.Add(19, "Ignition Cut");
        // Id 20 is present with "---" as its label, so looking it up returns that text rather than
        // the undefined-category fallback.
        mRealtimeCategoriesTwo.Add(20, "---");
        mRealtimeCategoriesTwo.Add(21, "TriggerRotation RevLimit");
        mRealtimeCategoriesTwo.Add(22, "Actual Gear (-2: N, -1: R)");
        mRealtimeCategoriesTwo.Add(23, "Shift Light Speed Limit");
        mRealtimeCategoriesTwo.Add(24, "Launch Control Speed Limit");
        mRealtimeCategoriesTwo.Add(25, "Per Gear SpeedLimit");
        mRealtimeCategoriesTwo.Add(26, "Speed Limit #3");
        mRealtimeCategoriesTwo.Add(27, "Boost Cut");
        mRealtimeCategoriesTwo.Add(28, "Injector Fuel Cut");
        mRealtimeCategoriesTwo.Add(29, "Main Relay Cut");
        mRealtimeCategoriesTwo.Add(30, "Ignition Cut");
        mRealtimeCategoriesTwo.Add(31, "VarCam Controller");
        mRealtimeCategoriesTwo.Add(32, "VarCam Controller Enabled");
        mRealtimeCategoriesTwo.Add(33, "Triggerrotation RevLimit");
        mRealtimeCategoriesTwo.Add(34, "AnalogInput 0");
        mRealtimeCategoriesTwo.Add(35, "AnalogInput 1");
        mRealtimeCategoriesTwo.Add(36, "AnalogInput 2");
        mRealtimeCategoriesTwo.Add(37, "AnalogInput 3");
        mRealtimeCategoriesTwo.Add(38, "AnalogInput 4");
        mRealtimeCategoriesTwo.Add(39, "AnalogInput 5");
        mRealtimeCategoriesTwo.Add(40, "AnalogInput 6");
        mRealtimeCategoriesTwo.Add(41, "MAF Backflow Pulsation-Airflow Correction");
        mRealtimeCategoriesTwo.Add(42, "Anti Lag");
        mRealtimeCategoriesTwo.Add(43, "Speed Sensor 0");
        mRealtimeCategoriesTwo.Add(44, "Speed Sensor 1");
        mRealtimeCategoriesTwo.Add(45, "Early Cam Detection");
        mRealtimeCategoriesTwo.Add(46, "Late Angle Cam Detection");
        mRealtimeCategoriesTwo.Add(47, "Early Cam Phase");
        mRealtimeCategoriesTwo.Add(48, "Trailing Edge Trigger Protection");
        mRealtimeCategoriesTwo.Add(49, "Crank Trigger Pattern Validation");
        mRealtimeCategoriesTwo.Add(50, "Cam Tooth Ambiguity Handling");
        // Id 91 follows the block that ends at 50, so ids 51 to 90 are absent and return the
        // fallback.
        mRealtimeCategoriesTwo.Add(91, "VES ECU Link (using VSB Pin)");
    }
    /// <summary>
    /// Returns whatever was last passed to SetSettingsHandler, or null if nothing was.
    /// GetChannelLabel calls this on each use instead of keeping its own copy of the reference.
    /// </summary>
    public FenleLin.ECUCom.ECUSettingsHandler GetSettingsHandler()
    {
        return mECUSettingsHandler;
    }

    /// <summary>
    /// Later GetChannelLabel calls use the new handler. Passing null turns off the injector text
    /// lookup.
    /// </summary>
    public void SetSettingsHandler(FenleLin.ECUCom.ECUSettingsHandler value)
    {
        mECUSettingsHandler = value;
    }

    /// <summary>
    /// Returns whatever was last passed to SetRealtimeHandler, or null if nothing was.
    /// </summary>
    public FenleLin.ECUCom.ECURealtimeDataHandler GetRealtimeHandler()
    {
        return mECURealtimeDataHandler;
    }

    /// <summary>
    /// Passing null here also turns off the injector text lookup, even when a settings handler is
    /// set.
    /// </summary>
    public void SetRealtimeHandler(FenleLin.ECUCom.ECURealtimeDataHandler value)
    {
        mECURealtimeDataHandler = value;
    }

    /// <summary>
    /// Maps an injector id to its output channel number: 221 to 229 give 1 to 9, and 231 to 237
    /// give 10 to 16, so 231 gives 10. Any other id, including 230 and 238, returns 1, which means
    /// channel 1's settings keys are read for it.
    /// </summary>
    private int GetInjectorOutputChannel(int id)
    {
        switch (id)
        {
            // Case 221 shares this branch with default, so both return 1.
            case 221:
            default:
                return 1;
            case 222:
                return 2;
            case 223:
                return 3;
            case 224:
                return 4;
            case 225:
                return 5;
            case 226:
                return 6;
            case 227:
                return 7;
            case 228:
                return 8;
            case 229:
                return 9;
            case 231:
                return 10;
            case 232:
                return 11;
            case 233:
                return 12;
            case 234:
                return 13;
            case 235:
                return 14;
            case 236:
                return 15;
            case 237:
                return 16;
            // 230 gives 1, the same as default. GetChannelLabel can pass 230 because it lies
            // inside its 221 to 236 range, though the first table has no 230 entry.
            case 230:
                return 1;
        }
    }

    public string GetChannelLabel(int id)
    {
        string defaultText;
        // On a miss, TryGetValue leaves defaultText null, so the fallback assignment is needed
        // before Replace is called on it below; calling Replace on null would throw
        // NullReferenceException.
        if (mRealtimeCategoriesOne.TryGetValue(id, out defaultText) == false)
        {
            defaultText = "Undefined Data Category";
        }

        // The upper bound is exclusive, so 221 to 236 take this path and 237 and above do not. For
        // example, 236 enters, while 237 returns its table label unchanged.
        if (id >= 221 && id < 237)
        {
            // Starts empty, so the Replace below removes the token when either handler is missing.
            string injectorText = string.Empty;
            // Both handlers are needed because the settings supply the index used into the
            // realtime data.
            if (GetSettingsHandler() != null)
            {
                if (GetRealtimeHandler() != null)
                {
                    // For example, id 224 gives channel 4 and 231 gives channel 10.
                    int injector_channel = GetInjectorOutputChannel(id);
                    // The settings key is built from the output channel, so injector 3 reads
                    // "FenleLin_Base_Calc_EngineIndex_3_Value" and uses its stored value as the
                    // index into the realtime handler.
                    int engine_index = GetSettingsHandler()["FenleLin_Base_Calc_EngineIndex_" + injector_channel.ToString() + "_Value"].ValueIntNoScaleNativeUnit;
                    // Only bit 0 of the mode value is kept, so a mode of 5 gives 1 and a mode of 4
                    // gives 0. The higher bits do not affect the label.
                    int injector_wideband_bits = GetSettingsHandler()["FenleLin_Base_Calc_EngineIndex_" + injector_channel.ToString() + "_Mode"].ValueIntNoScaleNativeUnit & 1;
                    // If the realtime handler has nothing at that index, the label part stays
                    // empty but a suffix is still appended below.
                    if (GetRealtimeHandler()[engine_index] != null)
                    {
                        injectorText = GetRealtimeHandler()[engine_index].GetFullLabel();
                    }
                    // A clear bit 0 appends " MAF cutoff" and a set bit appends " (60)". For
                    // example, channel 4 with mode 5 and a realtime entry labelled X yields "X
                    // (60)".
                    if (injector_wideband_bits == 0)
                    {
                        injectorText += " MAF cutoff";
                    }
                    else
                    {
                        injectorText += " (60)";
                    }
                }
            }
            // Replace puts injectorText at every occurrence of the token. A label without the
            // token is returned exactly as looked up.
            defaultText = defaultText.Replace("@BANK_CAN_BUS_OUTPUT@", injectorText);
        }
        return defaultText;
    }

    /// <summary>
    /// Returns the second table's label for id, or "Undefined Data Category" when id is not a key.
    /// It uses neither handler, so it works before any setter is called.
    /// </summary>
    public string GetShortChannelLabel(int id)
    {
        string description;
        // Same fallback pattern: on a miss TryGetValue sets description to null, and the next line
        // replaces it.
        if (mRealtimeCategoriesTwo.TryGetValue(id, out description) == false)
        {
            description = "Undefined Data Category";
        }
        return description;
    }
}
