/*
 * Defines the numeric codes for what an output pin can do, and builds the menu of function choices
 * offered for a given kind of pin. OutputPinFunctionsList starts a new list on each call. It adds
 * entries according to the pin class and the static dev-build flag, takes user-defined labels for
 * some entries from the settings handler, then sorts the list by Name before returning it. The
 * integers passed to each entry are GPOModes values, so the enum and the list have to be changed
 * together. SettingNameToDisplayName stands apart: a static string rewrite that shortens
 * pin-function setting names for display. Nothing is stored between calls.
 */
using System;
using System.Collections.Generic;
using FenleLin.ECUCom;

namespace FenleLin.Helpers
{
    /// <summary>
    /// Has no fields. An instance is only needed to call OutputPinFunctionsList, because the name
    /// conversion is static.
    /// </summary>
    public class OutputFunctions
    {

        /// <summary>
        /// Numeric codes for output pin functions. The builder below passes the numbers on, not the
        /// member order. Members are grouped by topic rather than by value: STARTER = 96 is
        /// declared after GPPWM6_INV = 99, and CLOSEDBOOSTINV = 224 sits with the boost codes. Some
        /// numbers have no member, for example 39 to 50, 94, 100 and 125 to 130.
        /// </summary>
        public enum GPOModes
        {
            /// <summary>
            /// Code 0 is offered as "Injector output" for fuel pins and "Ignition output" for
            /// ignition pins. The same number therefore means the pin's own primary role, whichever
            /// kind of pin it is.
            /// </summary>
            SPECIALFUNCTION = 0,

            /// <summary>
            /// Code 10 is the "Disabled" choice. The builder offers it for every pin class except
            /// SHOWALL.
            /// </summary>
            DISABLE = 10,
            ALWAYSON = 11,
            GPO7ASDIN3 = 12,
            AUXINJ1 = 13,
            AUXINJ2 = 14,
            AUXINJ3 = 15,
            AUXINJ4 = 16,
            AUXINJ5 = 17,
            AUXINJ6 = 18,
            AUXINJ7 = 19,
            AUXINJ8 = 20,

            /// <summary>
            /// These six have no explicit values, so C# numbers them on from AUXINJ8 = 20:
            /// TRAILINGIGN1 is 21 and TRAILINGIGN6 is 26. That matches the literals 21 to 26 in the
            /// builder. Inserting a member above them without a value, or changing AUXINJ8, would
            /// shift all six and break that match.
            /// </summary>
            TRAILINGIGN1,
            TRAILINGIGN2,
            TRAILINGIGN3,
            TRAILINGIGN4,
            TRAILINGIGN5,
            TRAILINGIGN6,

            /// <summary>
            /// Each cam has an advance/retard pair with consecutive codes. The builder labels the
            /// advance code as also serving a single-solenoid setup.
            /// </summary>
            VVT_IN1_ADVANCE = 31,
            VVT_IN1_RETARD = 32,
            VVT_IN2_ADVANCE = 33,
            VVT_IN2_RETARD = 34,
            VVT_EX1_ADVANCE = 35,
            VVT_EX1_RETARD = 36,
            VVT_EX2_ADVANCE = 37,
            VVT_EX2_RETARD = 38,

            /// <summary>
            /// Cylinder ignition codes run 51 to 60 for cylinders 1 to 10. Cylinders 11 and 12
            /// continue at 69 and 70, after the primary injector block.
            /// </summary>
            IGNMIRROR1 = 51,
            IGNMIRROR2 = 52,
            IGNMIRROR3 = 53,
            IGNMIRROR4 = 54,
            IGNMIRROR5 = 55,
            IGNMIRROR6 = 56,

            IGNMIRROR7 = 57,
            IGNMIRROR8 = 58,
            IGNMIRROR9 = 59,
            IGNMIRROR10 = 60,
            PRIMINJ1 = 61,
            PRIMINJ2 = 62,
            PRIMINJ3 = 63,
            PRIMINJ4 = 64,
            PRIMINJ5 = 65,
            PRIMINJ6 = 66,
            PRIMINJ7 = 67,
            PRIMINJ8 = 68,
            /// <summary>
            /// Cylinders 11 and 12 use 69 and 70 because 61 to 68 are already taken by primary
            /// injectors 1 to 8.
            /// </summary>
            IGNMIRROR11 = 69,
            IGNMIRROR12 = 70,

            SECINJ1 = 71,
            SECINJ2 = 72,
            SECINJ3 = 73,
            SECINJ4 = 74,
            SECINJ5 = 75,
            SECINJ6 = 76,
            SECINJ7 = 77,
            SECINJ8 = 78,
            SECINJ9 = 79,
            SECINJ10 = 80,
            SECINJ11 = 81,
            SECINJ12 = 82,
            /// <summary>
            /// Primary injectors 9 to 12 likewise sit at 83 to 86, after the secondary injector
            /// block 71 to 82. Injector numbering is therefore not one straight run per type.
            /// </summary>
            PRIMINJ9 = 83,
            PRIMINJ10 = 84,
            PRIMINJ11 = 85,
            PRIMINJ12 = 86,

            USERSTEPPER2_A = 87,
            USERSTEPPER2_B = 88,
            USERSTEPPER2_C = 89,
            USERSTEPPER2_D = 90,

            WBO2HEATER = 91,
            WBO2HEATER2 = 92,
            WBOMODULELRELAY = 93,

            N2OPURGE = 95,

            /// <summary>
            /// User PWM 5 inverted and user PWM 6 take 97 to 99, while GPPWM5 itself is 150. The
            /// builder reads these three through casts rather than literals.
            /// </summary>
            GPPWM5_INV = 97,
            GPPWM6 = 98,
            GPPWM6_INV = 99,

            /// <summary>
            /// Declared after 99 but valued 96, so it fills the slot between N2OPURGE = 95 and
            /// GPPWM5_INV = 97.
            /// </summary>
            STARTER = 96,

            FUELPUMPCTRL = 101,

            IDLESTEPPER_A = 102,
            IDLESTEPPER_B = 103,
            IDLESTEPPER_C = 104,
            IDLESTEPPER_D = 105,

            CEL = 106,

            BOOSTSOL = 107,
            BOOSTSOL_INV = 108,
            /// <summary>
            /// The closed-loop boost codes (162, 167, 224) are scattered away from the open-loop
            /// pair 107 and 108. Look them up by value, not by position.
            /// </summary>
            CLOSEDBOOST = 162,
            CLOSEDBOOSTNEG = 167,
            CLOSEDBOOSTINV = 224,

            FANCTRL1 = 109,

            IDLESOL = 110,
            IDLESOL_INV = 111,

            DEBUG_TRIGREPEAT = 112,
            DEBUG_TRIGGERROR = 113,

            TACH = 114,

            GPO1 = 115,
            GPO2 = 116,
            GPO3 = 117,
            GPO4 = 118,
            GPO5 = 119,
            GPO6 = 120,
            GPO7 = 121,
            GPO8 = 122,
            GPO9 = 123,
            GPO10 = 124,

            ECUPOWERHOLD = 131,

            WARNING = 132,
            LAUNCHACTIVE = 133,
            PWMWATERPUMP = 134,
            TRACTIONCTRLIND = 135,

            N2OSTAGE1 = 136,
            N2OSTAGE2 = 137,
            N2OSTAGE3 = 180,
            N2OSTAGE4 = 181,
            N2OSTAGE5 = 182,
            N2OSTAGE6 = 183,

            ONOFFWATERPUMP = 138,

            SEQTRANS_UPSHIFT = 139,
            SEQTRANS_DOWNSHIFT = 168,

            ANTILAGSOLENOID = 140,
            BLIPVALVE = 169,

            SHIFTLIGHT = 141,

            GPPWM1 = 142,
            GPPWM1_INV = 143,
            GPPWM2 = 144,
            GPPWM2_INV = 145,
            GPPWM3 = 146,
            GPPWM3_INV = 147,
            GPPWM4 = 148,
            GPPWM4_INV = 149,
            GPPWM5 = 150,

            SUPRAFPCTFL = 151,
            ACCLUTCH = 152,

            WARNSYSLIGHT1 = 153,
            WARNSYSLIGHT2 = 154,

            PWMTEST = 155,
            FANCTRL2 = 156,

            PWMFPCTRL = 157,
            PWMFPCTRLINV = 161,
            DBWPOSPWMCTRL = 158,
            DBWNEGPWMCTRL = 159,
            DBW2POSPWMCTRL = 175,
            DBW2NEGPWMCTRL = 176,

            SPDOUT = 160,

            GPFREQ1 = 163,
            GPFREQ1_INV = 164,
            GPFREQ2 = 165,
            GPFREQ2_INV = 166,

            AUTO_LINEPRESSURE = 170,
            AUTO_SHIFTSOL_A = 171,
            AUTO_SHIFTSOL_B = 172,
            AUTO_SHIFTSOL_TCC = 173,
            AUTO_SHIFTSOL_32ACC = 174,

            /// <summary>
            /// The four phases of user stepper 1 are 195 to 198. User stepper 2 uses 87 to 90
            /// instead.
            /// </summary>
            HONDAS2000CLT = 200,

            TRANSBRAKESOLENOID = 177,
            PATTERNGENERATOR_OUT1 = 178,
            PATTERNGENERATOR_OUT2 = 179,

            ACTUATOR1_POS = 184,
            ACTUATOR1_NEG = 185,

            PULSEOUTPUT1 = 186,
            PULSEOUTPUT2 = 187,
            PULSEOUTPUT3 = 188,
            PULSEOUTPUT4 = 189,
            ALTERNATORCONTROL = 190,

            GPPID_POS1 = 191,
            GPPID_POS2 = 192,
            GPPID_NEG1 = 193,
            GPPID_NEG2 = 194,
            GPPID_POS3 = 225,
            GPPID_POS4 = 226,
            GPPID_NEG3 = 227,
            GPPID_NEG4 = 228,

            USERSTEPPER_A = 195,
            USERSTEPPER_B = 196,
            USERSTEPPER_C = 197,
            USERSTEPPER_D = 198,

            BSD1 = 199,

            AUTO_SHIFTSOL_C = 201,
            AUTO_SHIFTSOL_D = 202,
            AUTO_ACCUMULATOR = 203,

            DIRECTOUTPUTCONTROL1 = 204,
            DIRECTOUTPUTCONTROL2 = 205,
            DIRECTOUTPUTCONTROL3 = 206,
            DIRECTOUTPUTCONTROL4 = 207,

            // Direct Output Control from PDM
            DIRECTPDMOUTPUTCONTROL1 = 208,
            DIRECTPDMOUTPUTCONTROL2 = 209,
            DIRECTPDMOUTPUTCONTROL3 = 210,
            DIRECTPDMOUTPUTCONTROL4 = 211,
            DIRECTPDMOUTPUTCONTROL5 = 212,
            DIRECTPDMOUTPUTCONTROL6 = 213,

            EWASTEGATE_POS1 = 214,
            EWASTEGATE_POS2 = 215,
            EWASTEGATE_NEG1 = 216,
            EWASTEGATE_NEG2 = 217,

            GPO11 = 218,
            GPO12 = 219,
            GPO13 = 220,
            GPO14 = 221,
            GPO15 = 222,
            GPO16 = 223,
        }

        /// <summary>
        /// The kind of physical pin a function menu is built for. SHOWALL is not a pin kind; it
        /// asks for the widest view, though it leaves out "Disabled" and the two code-0 entries.
        /// CANGPO is never tested by name in the builder, so it gets only the entries added for all
        /// classes, plus "Disabled" and, in dev builds, the debug entries.
        /// </summary>
        public enum OutputPinClass
        {
            /// <summary>
            /// FUEL is 0 and the rest follow in order (IGN 1 up to SHOWALL 5), in case these values
            /// are stored or compared as numbers.
            /// </summary>
            FUEL = 0,
            IGN,
            LOCALGPO,
            CANGPO,
            BIPOLAR,
            SHOWALL
        }

        /// <summary>
        /// Returns a new list on each call; the caller owns it and can change it freely. Entries
        /// are built from a group heading, display text and a GPOModes code, and some take a fourth
        /// argument: a user label read from settingsHandler. Because that indexer is used for every
        /// pin class, settingsHandler must not be null. Example: a LOCALGPO pin gets 52 entries
        /// more than a CANGPO pin (6 trailing ignition, 12 cylinder ignition, 32 injectors, "Always
        /// on" and "Speedometer output"). A FUEL pin gets the same count as LOCALGPO: "Injector
        /// output" replaces "Always on".
        /// </summary>
        public List<OutputFunctionTextIndex> OutputPinFunctionsList(OutputPinClass pinClass, ECUCom.ECUSettingsHandler settingsHandler)
        {
            // The list is filled in topic order here, but that order is discarded by the sort at
            // the end.
            List<OutputFunctionTextIndex> outputs = new List<OutputFunctionTextIndex>();

            // The code-0 entries appear only for FUEL and IGN pins. They have different labels but
            // carry the same number.
            if (pinClass == OutputPinClass.FUEL)
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Injector output", 0));

            if (pinClass == OutputPinClass.IGN)
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output", 0));

            // Every class but SHOWALL gets "Disabled", so a SHOWALL list has no entry with code
            // 10.
            if (pinClass != OutputPinClass.SHOWALL)
                outputs.Add(new OutputFunctionTextIndex("", "Disabled", 10));

            // This condition and the two identical ones below exclude only CANGPO and BIPOLAR.
            // Trailing ignition, cylinder ignition and injector functions are therefore offered on
            // local GPO, fuel and ignition pins, and in the SHOWALL view.
            if (pinClass == OutputPinClass.LOCALGPO || pinClass == OutputPinClass.FUEL || pinClass == OutputPinClass.IGN || pinClass == OutputPinClass.SHOWALL)
            {
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Trailing ignition output 1", 21));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Trailing ignition output 2", 22));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Trailing ignition output 3", 23));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Trailing ignition output 4", 24));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Trailing ignition output 5", 25));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Trailing ignition output 6", 26));
            }

            // The codes jump from 60 to 69 at cylinder 11, following the enum layout.
            if (pinClass == OutputPinClass.LOCALGPO || pinClass == OutputPinClass.FUEL || pinClass == OutputPinClass.IGN || pinClass == OutputPinClass.SHOWALL)
            {
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 1", 51));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 2", 52));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 3", 53));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 4", 54));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 5", 55));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 6", 56));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 7", 57));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 8", 58));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 9", 59));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 10", 60));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 11", 69));
                outputs.Add(new OutputFunctionTextIndex("Ignition", "Ignition output cylinder 12", 70));
            }

            // Primary, secondary and aux injectors: 12 + 12 + 8 = 32 entries, with codes following
            // the split ranges in GPOModes.
            if (pinClass == OutputPinClass.LOCALGPO || pinClass == OutputPinClass.FUEL || pinClass == OutputPinClass.IGN || pinClass == OutputPinClass.SHOWALL)
            {
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 1", 61));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 2", 62));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 3", 63));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 4", 64));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 5", 65));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 6", 66));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 7", 67));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 8", 68));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 9", 83));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 10", 84));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 11", 85));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Primary injector 12", 86));

                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 1", 71));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 2", 72));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 3", 73));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 4", 74));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 5", 75));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 6", 76));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 7", 77));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 8", 78));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 9", 79));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 10", 80));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 11", 81));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Secondary injector 12", 82));

                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 1", 13));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 2", 14));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 3", 15));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 4", 16));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 5", 17));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 6", 18));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 7", 19));
                outputs.Add(new OutputFunctionTextIndex("Fuel", "Aux injector 8", 20));
            }

            // "Always on" is limited to local GPO pins and the SHOWALL view; fuel, ignition, CAN
            // and bipolar pins never get code 11.
            if (pinClass == OutputPinClass.LOCALGPO || pinClass == OutputPinClass.SHOWALL)
            {
                outputs.Add(new OutputFunctionTextIndex("", "Always on", 11));
            }

            // From here on, entries without a condition are added for every pin class, including
            // CANGPO.
            outputs.Add(new OutputFunctionTextIndex("Fuel pump", "Fuel pump relay", 101));

            outputs.Add(new OutputFunctionTextIndex("Internal lambda sensor", "Lambda sensor 1 heater", 91));
            outputs.Add(new OutputFunctionTextIndex("Internal lambda sensor", "Lambda sensor 2 heater", 92));
            outputs.Add(new OutputFunctionTextIndex("Misc", "Lambda module relay", 93));

            outputs.Add(new OutputFunctionTextIndex("Idle control", "Idle stepper motor A", 102));
            outputs.Add(new OutputFunctionTextIndex("Idle control", "Idle stepper motor B", 103));
            outputs.Add(new OutputFunctionTextIndex("Idle control", "Idle stepper motor C", 104));
            outputs.Add(new OutputFunctionTextIndex("Idle control", "Idle stepper motor D", 105));

            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Check engine light", 106));

            outputs.Add(new OutputFunctionTextIndex("Boost control", "Boost solenoid (simple/open loop)", 107));
            outputs.Add(new OutputFunctionTextIndex("Boost control", "Boost solenoid (simple/open loop) inverted", 108));
            outputs.Add(new OutputFunctionTextIndex("Boost control", "Boost solenoid (closed loop)", 162));
            outputs.Add(new OutputFunctionTextIndex("Boost control", "Boost solenoid (closed loop) inverted", 224));
            outputs.Add(new OutputFunctionTextIndex("Boost control", "Boost solenoid (closed loop) decrease solenoid", 167));

            // These entries depend only on the build flag, not on pinClass, so even SHOWALL leaves
            // them out in a non-dev build. Motor 1 + and − are 214 and 216, and motor 2 + and −
            // are 215 and 217, following the enum's POS1, POS2, NEG1, NEG2 layout.
            if (main.Main.IsDevBuild == true)
            {
                outputs.Add(new OutputFunctionTextIndex("Boost control", "E-Wastegate 1 Motor +", 214));
                outputs.Add(new OutputFunctionTextIndex("Boost control", "E-Wastegate 1 Motor -", 216));
                outputs.Add(new OutputFunctionTextIndex("Boost control", "E-Wastegate 2 Motor +", 215));
                outputs.Add(new OutputFunctionTextIndex("Boost control", "E-Wastegate 2 Motor -", 217));
            }
            outputs.Add(new OutputFunctionTextIndex("Fans", "Radiator Fan 1", 109));
            outputs.Add(new OutputFunctionTextIndex("Fans", "Radiator Fan 2", 156));

            outputs.Add(new OutputFunctionTextIndex("Idle control", "Idle PWM solenoid", 110));
            outputs.Add(new OutputFunctionTextIndex("Idle control", "Idle PWM solenoid inverted", 111));

            outputs.Add(new OutputFunctionTextIndex("", "Tach output", 114));

            // The fourth argument is the label stored in settingsHandler under the named key. It
            // is read on every call, so the list reflects the settings at the time it is built.
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 1", 115, settingsHandler["GPO 1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 2", 116, settingsHandler["GPO 2 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 3", 117, settingsHandler["GPO 3 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 4", 118, settingsHandler["GPO 4 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 5", 119, settingsHandler["GPO 5 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 6", 120, settingsHandler["GPO 6 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 7", 121, settingsHandler["GPO 7 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 8", 122, settingsHandler["GPO 8 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 9", 123, settingsHandler["GPO 9 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 10", 124, settingsHandler["GPO 10 Textname"]));

            // User Outputs 11 to 16 take their labels from the keys "GPO 23 Textname" to "GPO 28
            // Textname", not "GPO 11" to "GPO 16". Their codes are 218 to 223.
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 11", 218, settingsHandler["GPO 23 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 12", 219, settingsHandler["GPO 24 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 13", 220, settingsHandler["GPO 25 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 14", 221, settingsHandler["GPO 26 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 15", 222, settingsHandler["GPO 27 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User outputs", "User Output 16", 223, settingsHandler["GPO 28 Textname"]));

            // Direct control entries carry no user label, unlike the user output entries above.
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct ECU Output control 1", 204));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct ECU Output control 2", 205));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct ECU Output control 3", 206));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct ECU Output control 4", 207));

            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct Output control 1 from PDM1", 208));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct Output control 2 from PDM1", 209));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct Output control 3 from PDM1", 210));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct Output control 4 from PDM1", 211));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct Output control 5 from PDM1", 212));
            outputs.Add(new OutputFunctionTextIndex("User direct outputs", "Direct Output control 6 from PDM1", 213));

            // Each inverted variant reads the same label key as its plain counterpart. Both
            // entries therefore show the same user label, and only the text and the code tell them
            // apart.
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 1", 142, settingsHandler["GPPWM1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 1 inverted", 143, settingsHandler["GPPWM1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 2", 144, settingsHandler["GPPWM2 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 2 inverted", 145, settingsHandler["GPPWM2 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 3", 146, settingsHandler["GPPWM3 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 3 inverted", 147, settingsHandler["GPPWM3 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 4", 148, settingsHandler["GPPWM4 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 4 inverted", 149, settingsHandler["GPPWM4 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 5", 150, settingsHandler["GPPWM5 Textname"]));
            // These three casts give 97, 98 and 99. Unlike PWM 1 to 5, whose codes run 142 to 150,
            // they come from the separate enum range.
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 5 inverted", (int)GPOModes.GPPWM5_INV, settingsHandler["GPPWM5 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 6", (int)GPOModes.GPPWM6, settingsHandler["GPPWM6 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User PWM 6 inverted", (int)GPOModes.GPPWM6_INV, settingsHandler["GPPWM6 Textname"]));

            // The frequency/duty entries follow the same sharing of label keys between plain and
            // inverted variants, with codes 163 to 166.
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User frequency/duty 1", 163, settingsHandler["GPFreq1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User frequency/duty 1 inverted", 164, settingsHandler["GPFreq1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User frequency/duty 2", 165, settingsHandler["GPFreq2 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PWM outputs", "User frequency/duty 2 inverted", 166, settingsHandler["GPFreq2 Textname"]));

            outputs.Add(new OutputFunctionTextIndex("Misc", "Engine starter motor", 96));
            outputs.Add(new OutputFunctionTextIndex("Misc", "ECU power hold relay", 131));

            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Warning light", 132));
            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Launch control light", 133));
            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Shift light", 141));

            outputs.Add(new OutputFunctionTextIndex("OEM Functions", "Supra 2JZ-GTE fuel pump control", 151));
            outputs.Add(new OutputFunctionTextIndex("Misc", "AC magnetic clutch", 152));
            outputs.Add(new OutputFunctionTextIndex("Misc", "BMW BSD Bus 1 Output", 199));

            outputs.Add(new OutputFunctionTextIndex("Fuel pump", "PWM fuel pump control", 157));
            outputs.Add(new OutputFunctionTextIndex("Fuel pump", "PWM fuel pump control inverted", 161));
            outputs.Add(new OutputFunctionTextIndex("Misc", "Electric waterpump control (PWM)", 134));
            outputs.Add(new OutputFunctionTextIndex("Misc", "Electric waterpump control (on/off)", 138));
            outputs.Add(new OutputFunctionTextIndex("Transmission", "Sequential transmission UP shift solenoid", 139));
            outputs.Add(new OutputFunctionTextIndex("Transmission", "Sequential transmission DOWN shift solenoid", 168));
            outputs.Add(new OutputFunctionTextIndex("Misc", "Anti-lag air solenoid", 140));
            outputs.Add(new OutputFunctionTextIndex("Misc", "Throttle blip solenoid", 169));
            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Traction control light", 135));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous stage 1 Solenoid", 136));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous stage 2 Solenoid", 137));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous stage 3 Solenoid", 180));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous stage 4 Solenoid", 181));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous stage 5 Solenoid", 182));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous stage 6 Solenoid", 183));
            outputs.Add(new OutputFunctionTextIndex("Nitrous", "Nitrous purge solenoid", 95));
            // The positive and negative outputs of one user PID share a label key. Positive codes
            // are 191, 192, 225 and 226; negative codes are 193, 194, 227 and 228.
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 1 Positive", 191, settingsHandler["GPPID1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 2 Positive", 192, settingsHandler["GPPID2 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 3 Positive", 225, settingsHandler["GPPID3 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 4 Positive", 226, settingsHandler["GPPID4 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 1 Negative", 193, settingsHandler["GPPID1 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 2 Negative", 194, settingsHandler["GPPID2 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 3 Negative", 227, settingsHandler["GPPID3 Textname"]));
            outputs.Add(new OutputFunctionTextIndex("User PID", "User PID 4 Negative", 228, settingsHandler["GPPID4 Textname"]));

            // User stepper 1 uses codes 195 to 198, and user stepper 2 below uses 87 to 90; the
            // enum places the two blocks in different ranges.
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 1 A (microstepping)", 195));
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 1 B (microstepping)", 196));
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 1 C (microstepping)", 197));
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 1 D (microstepping)", 198));

            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 2 A (high speed)", 87));
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 2 B (high speed)", 88));
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 2 C (high speed)", 89));
            outputs.Add(new OutputFunctionTextIndex("Stepper motor control", "User Stepper 2 D (high speed)", 90));

            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, line pressure solenoid", 170));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, shift solenoid A", 171));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, shift solenoid B", 172));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, shift solenoid C", 201));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, shift solenoid D", 202));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, TCC/lockup solenoid", 173));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, 4L60E 3-2 acc solenoid", 174));
            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transmission, shift accumulator solenoid", 203));

            outputs.Add(new OutputFunctionTextIndex("Transmission/Automatic", "Transbrake solenoid", 177));

            outputs.Add(new OutputFunctionTextIndex("OEM Functions", "Honda S2000 CLT Signal", 200));

            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Warning system light level 1 ", 153));
            outputs.Add(new OutputFunctionTextIndex("Diagnostics/Warnings", "Warning system light level 2", 154));

            outputs.Add(new OutputFunctionTextIndex("Misc", "PWM test (20Hz 50%)", 155));
            // The debug entries appear in dev builds or for SHOWALL. The e-wastegate entries
            // above, by contrast, ignore SHOWALL and depend only on the build flag.
            if (main.Main.IsDevBuild == true || pinClass == OutputPinClass.SHOWALL)
            {
                outputs.Add(new OutputFunctionTextIndex("DEVELOPMENT", "DEBUG_TRIGREP", 112));
                outputs.Add(new OutputFunctionTextIndex("DEVELOPMENT", "DEBUG_TRIGGERROR", 113));
            }

            // The trigger pattern generator outputs use codes 178 and 179, the
            // PATTERNGENERATOR_OUT1 and OUT2 members.
            outputs.Add(new OutputFunctionTextIndex("Trigger Pattern Generator", "Trigger Pattern Generator, Trigger", 178));
            outputs.Add(new OutputFunctionTextIndex("Trigger Pattern Generator", "Trigger Pattern Generator, Cam 1", 179));
            outputs.Add(new OutputFunctionTextIndex("Misc", "Alternator voltage control", 190));

            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT intake cam 1 advance / single solenoid", 31));
            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT intake cam 1 retard", 32));
            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT intake cam 2 advance / single solenoid", 33));
            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT intake cam 2 retard", 34));

            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT exhaust cam 1 advance / single solenoid", 35));
            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT exhaust cam 1 retard", 36));
            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT exhaust cam 2 advance / single solenoid", 37));
            outputs.Add(new OutputFunctionTextIndex("VVT", "VVT exhaust cam 2 retard", 38));

            // Electronic throttle motor drives appear only for bipolar pins and in the SHOWALL
            // view. Motor 1 uses 158 and 159; motor 2 uses 175 and 176.
            if (pinClass == OutputPinClass.BIPOLAR || pinClass == OutputPinClass.SHOWALL)
            {
                outputs.Add(new OutputFunctionTextIndex("E-throttle", "E-Throttle motor 1 +", 158));
                outputs.Add(new OutputFunctionTextIndex("E-throttle", "E-Throttle motor 1 -", 159));
                outputs.Add(new OutputFunctionTextIndex("E-throttle", "E-Throttle motor 2 +", 175));
                outputs.Add(new OutputFunctionTextIndex("E-throttle", "E-Throttle motor 2 -", 176));
            }

            // This list names every class except CANGPO, so the speedometer output is offered
            // everywhere but on CAN pins.
            if (pinClass == OutputPinClass.LOCALGPO || pinClass == OutputPinClass.BIPOLAR || pinClass == OutputPinClass.IGN || pinClass == OutputPinClass.FUEL || pinClass == OutputPinClass.SHOWALL)
                outputs.Add(new OutputFunctionTextIndex("Misc", "Speedometer output", 160));

            // These casts give 184 and 185. The open/positive and close/negative sides are
            // separate functions assigned to separate pins.
            outputs.Add(new OutputFunctionTextIndex("Actuator Control", "Actuator 1 Open/Positive/+", (int)GPOModes.ACTUATOR1_POS));
            outputs.Add(new OutputFunctionTextIndex("Actuator Control", "Actuator 1 Close/Negative/-", (int)GPOModes.ACTUATOR1_NEG));

            outputs.Add(new OutputFunctionTextIndex("Pulse output", "Pulse output 1", 186));
            outputs.Add(new OutputFunctionTextIndex("Pulse output", "Pulse output 2", 187));
            outputs.Add(new OutputFunctionTextIndex("Pulse output", "Pulse output 3", 188));
            outputs.Add(new OutputFunctionTextIndex("Pulse output", "Pulse output 4", 189));

            // Sorts by each entry's Name using string.CompareTo, which compares under the current
            // culture. The final order therefore does not depend on where an entry was added
            // above. List.Sort is not stable, so entries whose Names compare equal may come out in
            // either relative order.
            outputs.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));

            // The returned list also reflects main.Main.IsDevBuild at the time of the call, so
            // calling again after that flag changes can give a different set.
            return outputs;
        }

        /// <summary>
        /// Rewrites a pin-function setting name into a shorter label; despite its name, the
        /// parameter holds the setting name on entry. Example: "GPO PinFunc IGN3" becomes "IGN
        /// out3", and "GPO PinFunc AUX5" becomes "GPO out5". string.Replace is case-sensitive and
        /// replaces every occurrence; input containing none of the prefixes comes back unchanged. A
        /// null argument throws NullReferenceException at the first Replace.
        /// </summary>
        public static string SettingNameToDisplayName(string displayName)
        {
            // The three patterns share "GPO PinFunc " but end differently, and no replacement text
            // contains another pattern. The order of these three calls therefore does not change
            // the result.
            displayName = displayName.Replace("GPO PinFunc AUX", "GPO out");
            displayName = displayName.Replace("GPO PinFunc IGN", "IGN out");
            displayName = displayName.Replace("GPO PinFunc INJ", "INJ out");

            // Returns the rewritten string. The method uses no settings or instance state, so the
            // same input always gives the same output.
            return displayName;
        }
    }
}
