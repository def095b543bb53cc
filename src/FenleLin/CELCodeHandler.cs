/*
 * Turns numeric CEL codes into readable description text, with separate lookup tables for codes
 * reported by the ECU and by the PDM. The constructor fills both tables, and the same number can
 * mean different things depending on the source: 11 is an IAT sensor error from the ECU but an
 * output 1 overload from the PDM. ECU codes 221 to 237 belong to the user warning system, and
 * their text carries a "{}" placeholder that GetDescTextForECUCELCode fills with a channel name
 * and a too low or too high suffix. That name only appears once both SettingsHandler and
 * DataHandler have been assigned through their properties. Codes missing from a table yield a
 * fixed fallback string rather than an exception.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FenleLin
{
    public class CELCodeHandler
    {
        /// <summary>
        /// ECU code to text table, filled once in the constructor and read only by
        /// GetDescTextForECUCELCode; the entries for 221 to 237 hold a "{}" placeholder instead of
        /// finished text.
        /// </summary>
        private Dictionary<Int32, string> errDescTextECU = new Dictionary<Int32, string>();
        /// <summary>
        /// PDM code to text table, a key space separate from the ECU table, read only by
        /// GetDescTextForPDMCELCode.
        /// </summary>
        private Dictionary<Int32, string> errDescTextPDM = new Dictionary<Int32, string>();

        private ECURealtimeDataHandler dataHandler = null;
        /// <summary>
        /// Realtime data source indexed by the integer stored in the "WarnSys CHn Index" setting;
        /// its entry's Name becomes the channel name in warning system texts. While it is null, the
        /// placeholder is replaced with nothing.
        /// </summary>
        public ECURealtimeDataHandler DataHandler
        {
            get { return dataHandler; }
            set { dataHandler = value; }
        }
        private ECUSettingsHandler settingsHandler = null;
        /// <summary>
        /// Settings source read with string keys of the form "WarnSys CHn Index" and "WarnSys CHn
        /// LowHigh"; it has to be set together with DataHandler for warning system texts to get a
        /// channel name.
        /// </summary>
        public ECUSettingsHandler SettingsHandler
        {
            get { return settingsHandler; }
            set { settingsHandler = value; }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a key that is already present, so reusing a
        /// code anywhere in this list makes construction fail. In the ECU table no code ends in 0
        /// (there is no 20, 30 or 230), and several other numbers are left out, such as 31 and 46.
        /// </summary>
        public CELCodeHandler()
        {
            // ECU DESCRIPTIONS
            errDescTextECU.Add(11, "IAT sensor error");
            errDescTextECU.Add(12, "CLT sensor error");
            errDescTextECU.Add(13, "TPS sensor error");
            errDescTextECU.Add(14, "E-Throttle overtemperature/short circuit");
            errDescTextECU.Add(15, "VVT sensor position error");
            errDescTextECU.Add(16, "VVT control error");
            errDescTextECU.Add(17, "5V output overload/short circuit");
            errDescTextECU.Add(18, "12V2 voltage missing");
            errDescTextECU.Add(19, "Electromagnetic interference detected");
            errDescTextECU.Add(21, "Configuration error: Invalid fuel/ignition-mode with current trigger system");
            errDescTextECU.Add(22, "Configuration error: Invalid cylinder count with current fuel/ignition-mode");
            errDescTextECU.Add(23, "O2 sensor: Invalid reference voltage");
            errDescTextECU.Add(24, "O2 sensor: Invalid pump signal");
            errDescTextECU.Add(25, "O2 sensor: Heating error");
            errDescTextECU.Add(26, "O2 sensor: Sensor too cold");
            errDescTextECU.Add(27, "O2 sensor: Sensor too hot");
            errDescTextECU.Add(28, "Flex fuel sensor error");
            errDescTextECU.Add(29, "MAP-sensor error");
            errDescTextECU.Add(32, "Triggererror: Timeout");
            errDescTextECU.Add(33, "Triggererror: Too few trigger-teeth before sync signal");
            errDescTextECU.Add(34, "Triggererror: Too many trigger-teeth before sync signal");
            errDescTextECU.Add(35, "Triggererror: Triggersignal too early");
            errDescTextECU.Add(36, "Triggererror: Triggersignal too late");
            errDescTextECU.Add(37, "Triggererror: Trigger/Cam Pattern Error");
            errDescTextECU.Add(38, "Triggererror: Trigger/Cam Pattern expected Error");
            errDescTextECU.Add(39, "Triggererror: No cam signal/Incorrect pattern");
            errDescTextECU.Add(41, "Protection: Boost limit activated");
            errDescTextECU.Add(42, "Protection: Lean power cut");
            errDescTextECU.Add(43, "Protection: EGT power cut");
            errDescTextECU.Add(44, "Protection: Warning system: Level 1 reached");
            errDescTextECU.Add(45, "Protection: Warning system: Level 2 reached");
            errDescTextECU.Add(47, "External lambda sensor error");
            errDescTextECU.Add(48, "Overvoltage protection cut");
            errDescTextECU.Add(51, "High load on injector output");
            errDescTextECU.Add(54, "O2 sensor: Invalid pump signal (sensor 2)");
            errDescTextECU.Add(55, "O2 sensor: Heating error (sensor 2)");
            errDescTextECU.Add(56, "O2 sensor: Sensor too cold (sensor 2)");
            errDescTextECU.Add(57, "O2 sensor: Sensor too hot (sensor 2)");
            errDescTextECU.Add(61, "E-Throttle: TPS 1 Error");
            errDescTextECU.Add(62, "E-Throttle: Pedal Error");
            errDescTextECU.Add(63, "E-Throttle: Position control error throttle 1");
            errDescTextECU.Add(64, "E-Throttle: TPS 2 Error");
            errDescTextECU.Add(65, "E-Throttle: Position control error throttle 2");
            errDescTextECU.Add(66, "EGT-sensor: Error detected on EGT-sensor 9");
            errDescTextECU.Add(67, "EGT-sensor: Error detected on EGT-sensor 10");
            errDescTextECU.Add(68, "EGT-sensor: Error detected on EGT-sensor 11");
            errDescTextECU.Add(69, "EGT-sensor: Error detected on EGT-sensor 12");

            errDescTextECU.Add(71, "EGT-sensor: Error detected on EGT-sensor 1");
            errDescTextECU.Add(72, "EGT-sensor: Error detected on EGT-sensor 2");
            errDescTextECU.Add(73, "EGT-sensor: Error detected on EGT-sensor 3");
            errDescTextECU.Add(74, "EGT-sensor: Error detected on EGT-sensor 4");
            errDescTextECU.Add(75, "EGT-sensor: Error detected on EGT-sensor 5");
            errDescTextECU.Add(76, "EGT-sensor: Error detected on EGT-sensor 6");
            errDescTextECU.Add(77, "EGT-sensor: Error detected on EGT-sensor 7");
            errDescTextECU.Add(78, "EGT-sensor: Error detected on EGT-sensor 8");
            errDescTextECU.Add(79, "EGT-sensor: Sensor shortcircuit to ground");

            errDescTextECU.Add(82, "CAN-bus: No connection with Input module");
            errDescTextECU.Add(83, "CAN-bus: No connection with PWM module");
            errDescTextECU.Add(84, "CAN-bus: PWM-modul, overtemperature or overcurrent");
            errDescTextECU.Add(85, "CAN-bus: No connection with DBW module");
            errDescTextECU.Add(86, "CAN-bus: No connection with Trac module");
            errDescTextECU.Add(87, "CAN-bus: No connection with PDM module");

            errDescTextECU.Add(91, "FenleLin internal error: I2C-error");
            errDescTextECU.Add(92, "FenleLin internal error: High internal temperature. Contact Support!");
            errDescTextECU.Add(93, "FenleLin internal error: Debugerror. Contact Support!");
            errDescTextECU.Add(94, "FenleLin internal error: Slave CPU. Contact Support!");
            errDescTextECU.Add(95, "Table CRC Error");
            errDescTextECU.Add(96, "Firmware restored to the default version");
            errDescTextECU.Add(97, "FenleLin internal error: Hard fault/Memory protection. Contact Support");
            errDescTextECU.Add(98, "FenleLin internal error: Watchdog reset. Contact Support");
            errDescTextECU.Add(99, "FenleLin internal error: Bootloader error. Contact Support!");

            errDescTextECU.Add(121, "AIN 1 Sensor Error");
            errDescTextECU.Add(122, "AIN 2 Sensor Error");
            errDescTextECU.Add(123, "AIN 3 Sensor Error");
            errDescTextECU.Add(124, "AIN 4 Sensor Error");
            errDescTextECU.Add(125, "Can Mod Temp 1 Sensor Error");
            errDescTextECU.Add(126, "Can Mod Temp 2 Sensor Error");
            errDescTextECU.Add(127, "Can Mod Temp 3 Sensor Error");
            errDescTextECU.Add(128, "Can Mod Temp 4 Sensor Error");
            errDescTextECU.Add(129, "Can Mod AIN 1 Sensor Error");

            errDescTextECU.Add(131, "Can Mod AIN 2 Sensor Error");
            errDescTextECU.Add(132, "Can Mod AIN 3 Sensor Error");
            errDescTextECU.Add(133, "Can Mod AIN 4 Sensor Error");
            errDescTextECU.Add(134, "Can Mod AIN 5 Sensor Error");
            errDescTextECU.Add(135, "Trac Mod AIN 1 Sensor Error");
            errDescTextECU.Add(136, "Trac Mod AIN 2 Sensor Error");
            errDescTextECU.Add(137, "Trac Mod AIN 3 Sensor Error");
            errDescTextECU.Add(138, "Trac Mod AIN 4 Sensor Error");
            errDescTextECU.Add(139, "Trac Mod AIN 5 Sensor Error");

            errDescTextECU.Add(141, "Trac Mod AIN 6 Sensor Error");
            errDescTextECU.Add(142, "Trac Mod AIN 7 Sensor Error");
            errDescTextECU.Add(143, "Trac Mod AIN 8 Sensor Error");
            errDescTextECU.Add(144, "Trac Mod AIN 9 Sensor Error");
            errDescTextECU.Add(145, "Trac Mod AIN 10 Sensor Error");
            errDescTextECU.Add(146, "Trac Mod AIN 11 Sensor Error");
            errDescTextECU.Add(147, "Trac Mod AIN 12 Sensor Error");
            errDescTextECU.Add(148, "AIN 5 Sensor Error");
            errDescTextECU.Add(149, "AIN 6 Sensor Error");

            errDescTextECU.Add(151, "AIN 7 Sensor Error");
            errDescTextECU.Add(152, "AIN 8 Sensor Error");
            errDescTextECU.Add(153, "AIN 9 Sensor Error");
            errDescTextECU.Add(154, "AIN 10 Sensor Error");
            errDescTextECU.Add(155, "AIN 11 Sensor Error");
            errDescTextECU.Add(156, "AIN 12 Sensor Error");
            errDescTextECU.Add(157, "AIN 13 Sensor Error");
            errDescTextECU.Add(158, "AIN 14 Sensor Error");
            errDescTextECU.Add(159, "AIN 15 Sensor Error");

            errDescTextECU.Add(161, "AIN 16 Sensor Error");
            errDescTextECU.Add(162, "AIN 17 Sensor Error");
            errDescTextECU.Add(163, "AIN 18 Sensor Error");
            errDescTextECU.Add(164, "AIN 19 Sensor Error");
            errDescTextECU.Add(165, "AIN 20 Sensor Error");
            errDescTextECU.Add(166, "AIN 21 Sensor Error");
            errDescTextECU.Add(167, "AIN 22 Sensor Error");
            errDescTextECU.Add(168, "TPS AIN Sensor Error");
            errDescTextECU.Add(169, "E-Throttle Module AIN 1 Sensor Error");

            errDescTextECU.Add(171, "E-Throttle Module AIN 2 Sensor Error");
            errDescTextECU.Add(172, "E-Throttle Module AIN 3 Sensor Error");
            errDescTextECU.Add(173, "E-Throttle Module AIN 4 Sensor Error");

            errDescTextECU.Add(181, "Wideband Lambda Module 1 Error");
            errDescTextECU.Add(182, "Wideband Lambda Module 2 Error");
            errDescTextECU.Add(183, "Wideband Lambda Module 3 Error");
            errDescTextECU.Add(184, "Wideband Lambda Module 4 Error");
            errDescTextECU.Add(185, "Wideband Lambda Module 5 Error");
            errDescTextECU.Add(186, "Wideband Lambda Module 6 Error");
            errDescTextECU.Add(187, "Wideband Lambda Module 7 Error");
            errDescTextECU.Add(188, "Wideband Lambda Module 8 Error");
            errDescTextECU.Add(189, "SENT Protocol Error");

            errDescTextECU.Add(191, "Lambda Module: Invalid reference voltage");
            errDescTextECU.Add(192, "Lambda Module: Invalid pump signal");
            errDescTextECU.Add(193, "Lambda Module: Heating error");
            errDescTextECU.Add(194, "Lambda Module: Sensor too cold");
            errDescTextECU.Add(195, "Lambda Module: Sensor too hot");
            errDescTextECU.Add(196, "Lambda Module: Communication error");


            // DCT Transmission errors
            errDescTextECU.Add(211, "DCT: Clutch slip engine cut");
            errDescTextECU.Add(212, "DCT: Upshifting took too long to complete");
            errDescTextECU.Add(213, "DCT: Downshifting took too long to complete");
            errDescTextECU.Add(214, "DCT: No response from TCU. Restart ECU");
            errDescTextECU.Add(215, "DCT: No response from shifter. Restart ECU");

            // The "{}" here is a literal marker replaced with String.Replace, not a composite
            // format item; passing these strings to String.Format would throw FormatException.
            errDescTextECU.Add(221, "Warning system CH 1, {}");
            errDescTextECU.Add(222, "Warning system CH 2, {}");
            errDescTextECU.Add(223, "Warning system CH 3, {}");
            errDescTextECU.Add(224, "Warning system CH 4, {}");
            errDescTextECU.Add(225, "Warning system CH 5, {}");
            errDescTextECU.Add(226, "Warning system CH 6, {}");
            errDescTextECU.Add(227, "Warning system CH 7, {}");
            errDescTextECU.Add(228, "Warning system CH 8, {}");
            errDescTextECU.Add(229, "Warning system CH 9, {}");
            // Channel numbering skips 230, so channel 10 is code 231 and channel 16 is code 237.
            errDescTextECU.Add(231, "Warning system CH 10, {}");
            errDescTextECU.Add(232, "Warning system CH 11, {}");
            errDescTextECU.Add(233, "Warning system CH 12, {}");
            errDescTextECU.Add(234, "Warning system CH 13, {}");
            errDescTextECU.Add(235, "Warning system CH 14, {}");
            errDescTextECU.Add(236, "Warning system CH 15, {}");
            errDescTextECU.Add(237, "Warning system CH 16, {}");

            // PDM DESCRIPTIONS
            errDescTextPDM.Add(11, "PDM Output 1 Overload/Short circuit");
            errDescTextPDM.Add(12, "PDM Output 2 Overload/Short circuit");
            errDescTextPDM.Add(13, "PDM Output 3 Overload/Short circuit");
            errDescTextPDM.Add(14, "PDM Output 4 Overload/Short circuit");
            errDescTextPDM.Add(15, "PDM Output 5 Overload/Short circuit");
            errDescTextPDM.Add(16, "PDM Output 6 Overload/Short circuit");
            errDescTextPDM.Add(17, "PDM Output 7 Overload/Short circuit");
            errDescTextPDM.Add(18, "PDM Output 8 Overload/Short circuit");
            errDescTextPDM.Add(19, "PDM Output 9 Overload/Short circuit");

            errDescTextPDM.Add(20, "PDM Output 10 Overload/Short circuit");
            errDescTextPDM.Add(21, "PDM Output 11 Overload/Short circuit");
            errDescTextPDM.Add(22, "PDM Output 12 Overload/Short circuit");
            errDescTextPDM.Add(23, "PDM Output 13 Overload/Short circuit");
            errDescTextPDM.Add(24, "PDM Output 14 Overload/Short circuit");
            errDescTextPDM.Add(25, "PDM Output 15 Overload/Short circuit");
            errDescTextPDM.Add(26, "PDM Output 16 Overload/Short circuit");
            errDescTextPDM.Add(27, "PDM Output 17 Overload/Short circuit");
            errDescTextPDM.Add(28, "PDM Output 18 Overload/Short circuit");
            errDescTextPDM.Add(29, "PDM Output 19 Overload/Short circuit");

            errDescTextPDM.Add(30, "PDM Output 20 Overload/Short circuit");
            errDescTextPDM.Add(31, "PDM Output 1 Current too low");
            errDescTextPDM.Add(32, "PDM Output 2 Current too low");
            errDescTextPDM.Add(33, "PDM Output 3 Current too low");
            errDescTextPDM.Add(34, "PDM Output 4 Current too low");
            errDescTextPDM.Add(35, "PDM Output 5 Current too low");
            errDescTextPDM.Add(36, "PDM Output 6 Current too low");
            errDescTextPDM.Add(37, "PDM Output 7 Current too low");
            errDescTextPDM.Add(38, "PDM Output 8 Current too low");
            errDescTextPDM.Add(39, "PDM Output 9 Current too low");

            errDescTextPDM.Add(40, "PDM Output 10 Current too low");
            errDescTextPDM.Add(41, "PDM Output 11 Current too low");
            errDescTextPDM.Add(42, "PDM Output 12 Current too low");
            errDescTextPDM.Add(43, "PDM Output 13 Current too low");
            errDescTextPDM.Add(44, "PDM Output 14 Current too low");
            errDescTextPDM.Add(45, "PDM Output 15 Current too low");
            errDescTextPDM.Add(46, "PDM Output 16 Current too low");
            errDescTextPDM.Add(47, "PDM Output 17 Current too low");
            errDescTextPDM.Add(48, "PDM Output 18 Current too low");
            errDescTextPDM.Add(49, "PDM Output 19 Current too low");

            errDescTextPDM.Add(50, "PDM Output 20 Current too low");
            errDescTextPDM.Add(91, "System shutdown from shutdown input");
        }

        /// <summary>
        /// Map CEL Code to the user warning system channel
        /// </summary>
        /// <param name="celCode"> the global cel code</param>
        /// <returns> Relative Channel 1 to 16 </returns>
        private int CelCodeToUserWarningSystemChannel(int celCode)
        {
            // This starting value is what comes back for any code the switch does not list.
            int rc = 1;
            switch(celCode)
            {
                case 221: rc = 1; break;
                case 222: rc = 2; break;
                case 223: rc = 3; break;
                case 224: rc = 4; break;
                case 225: rc = 5; break;
                case 226: rc = 6; break;
                case 227: rc = 7; break;
                case 228: rc = 8; break;
                case 229: rc = 9; break;
                case 231: rc = 10; break;
                case 232: rc = 11; break;
                case 233: rc = 12; break;
                case 234: rc = 13; break;
                case 235: rc = 14; break;
                case 236: rc = 15; break;
                case 237: rc = 16; break;
            }

            return rc;
        }

        /// <summary>
        /// Returns the description text for ECU CEL Code
        /// </summary>
        /// <param name="celCode"></param>
        /// <returns></returns>
        public String GetDescTextForECUCELCode(int celCode)
        {
            String rc;
            // A code with no entry gets the fallback text instead of an exception from the
            // dictionary.
            if (errDescTextECU.TryGetValue(celCode, out rc) == false)
            {
                rc = "Error code not defined.";
            }

            // This range includes 230, which has no entry; it maps to channel 1, but the fallback
            // text has no "{}", so the Replace leaves it unchanged.
            if((celCode >= 221) && (celCode <= 237))
            {
                String chName = "";
                // If either handler is still unassigned, chName stays empty, so code 221 yields
                // "Warning system CH 1, " with nothing after the comma.
                if(SettingsHandler != null && DataHandler != null)
                {
                    int chCelCode = CelCodeToUserWarningSystemChannel(celCode);
                    // Setting keys are built from the channel number: code 231 maps to 10, which
                    // reads "WarnSys CH10 Index" and "WarnSys CH10 LowHigh". The raw unscaled
                    // integer is used as the index into DataHandler.
                    Int32 index = SettingsHandler["WarnSys CH" + chCelCode + " Index"].ValueIntNoScaleNativeUnit;
                    Int32 lowHigh = SettingsHandler["WarnSys CH" + chCelCode + " LowHigh"].ValueIntNoScaleNativeUnit;
                    // Only bit 0 decides the direction: a stored 3 becomes 1 and gives "too high",
                    // while a stored 2 becomes 0 and gives "too low".
                    lowHigh &= 1;
                    // When DataHandler has nothing at this index, the name stays empty but the
                    // suffix is still added, giving "Warning system CH 10,  too low" with two
                    // spaces.
                    if (DataHandler[index] != null)
                    {
                        chName = DataHandler[index].Name;
                    }

                    if(lowHigh == 0)
                    {
                        chName += " too low";
                    }
                    else
                    {
                        chName += " too high";
                    }
                }
                // The Replace runs even when chName is empty, so the raw "{}" marker does not
                // reach the caller for any code from 221 to 237.
                rc = rc.Replace("{}", chName);
            }
            return rc;
        }

        /// <summary>
        /// Returns the description text for PDM CEL Code
        /// </summary>
        /// <param name="celCode"></param>
        /// <returns></returns>
        public String GetDescTextForPDMCELCode(int celCode)
        {
            String rc;
            if (errDescTextPDM.TryGetValue(celCode, out rc) == false)
            {
                rc = "Error code not defined.";
            }
            return rc;
        }
    }
}
