/*
 * Builds the catalogue of functions that an input pin can be given, plus display labels for the
 * setting keys that store those choices. The constructor fills two public tables once.
 * allFunctionsList pairs each numeric function code from INPUTPINModes with a long label, a short
 * label and a PinRequrements class. pinSettingNameToTextName maps setting keys to labels. The four
 * lookup methods only read these tables, so an instance must be constructed first, and any later
 * edit to either public table changes what every lookup returns. Function lookups scan the list
 * front to back and stop at the first match.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.DataVisualization;
using System.Drawing.Drawing2D;

namespace FenleLin.Helpers
{
    /// <summary>
    /// Each instance builds its own copies of both tables in its constructor, so edits made through
    /// one instance are not seen by another.
    /// </summary>
    public class DINFunctions
    {
        /// <summary>
        /// Pin class a function demands. DINFunction_CanHaveDuplicates treats only ANY as shareable
        /// between pins. In the list below, PULSE marks wheel and shaft speed, PWM, ethanol and
        /// turbo speed inputs. INTERNALPULSE marks vehicle speed, VVT cam, pedal PWM, steering
        /// button, trigger, cam and angle logger inputs. DIN1 and DIN2 are each used by exactly one
        /// SENT entry.
        /// </summary>
        public enum PinRequrements
        {
            ANY = 0,
            PULSE = 1,
            INTERNALPULSE = 2,
            DIN1 = 3,
            DIN2 = 4
        }

        /// <summary>
        /// Numeric function codes as stored in a pin setting. The codes are not contiguous: 3, 4,
        /// 12, 25 and 88, among others, have no member. The lookups compare plain ints with
        /// DINInputFunction.Index, so a code without a member is still a valid argument. Code 88 in
        /// fact has a list entry, written as a literal.
        /// </summary>
        public enum INPUTPINModes
        {
            /// <summary>
            /// 255 marks a slot with no function. DINFunction_CanHaveDuplicates and
            /// GetShortNameFromIndex return early for it (true and an empty string).
            /// GetNameFromIndex has no such case, and no list entry carries 255, so it returns
            /// "???" for this code.
            /// </summary>
            NOTUSED = 255,
            LANUCHSWITCH = 11,
            SHIFTCUT = 6,
            ACIDLEUP = 1,
            CLUTCHIDLEUP = 10,
            IGNKEY = 2,
            STARTLOG = 13,
            BOOSTSWITCHTBL2 = 5,
            BOOSTSWITCHTBL3 = 7,
            SECONDARYRPMLIMIT = 8,
            TABLESWITCH = 9,
            TIMER1_START = 14,
            TIMER1_STOP = 15,
            TIMER2_START = 16,
            TIMER2_STOP = 17,
            TIMER3_START = 18,
            TIMER3_STOP = 19,
            TRACTIONDISABLESWITCH = 20,
            AUTOTRANS_POS_A = 21,
            AUTOTRANS_POS_B = 22,
            AUTOTRANS_POS_C = 23,
            AUTOTRANS_POS_D = 24,
            AUTOTRANS_MANUALMODE = 26,
            BRAKEPEDAL = 27,
            TRANSMISSION_UPSHIFT = 28,
            TRANSMISSION_DOWNSHIFT = 29,
            N2OPURGE = 30,
            N2OENABLE = 31,
            ANTILAG = 32,
            MDASHPAGESWITCH = 33,
            STOPENGINE = 34,
            COUNTER1_UP = 35,
            COUNTER1_DOWN = 36,
            COUNTER1_RESET = 37,
            COUNTER2_UP = 38,
            COUNTER2_DOWN = 39,
            COUNTER2_RESET = 40,
            SPEEDLIMITSWITCH1 = 41,
            WHEELSELECT2 = 42,
            IDLEDISABLE = 43,
            LAUNCHCTRL_STAGE2 = 44,
            LAUNCHCTRL_STAGE3 = 45,
            ACDISABLE = 46,
            VIRTUALTANKRESET = 47,
            AVGFUELRESET = 48,
            TRANSBRAKEBUMP = 49,
            TRANSBRAKE = 50,
            SPEEDSENSOR = 51,
            VVT_INTAKE_1 = 52,
            VVT_EXHAUST_1 = 53,
            VVT_INTAKE_2 = 54,
            VVT_EXHAUST_2 = 55,
            PWRMGM_ENABLE = 56,
            PWRMGM_DISABLE = 57,
            ROLLINGLAUNCH_ENABLE = 58,
            TRIGTRIG = 60,
            VOLVOPEDAL_BACKUP = 61,
            BLIPINPUT = 62,
            DISABLEALPL = 63,
            SHIFTTABLESWITCH = 64,
            TABLESWITCH_FUEL1 = 65,
            TABLESWITCH_FUEL2 = 66,
            TABLESWITCH_FUEL3 = 67,
            TABLESWITCH_IGN1 = 68,
            TABLESWITCH_IGN2 = 69,
            TABLESWITCH_IGN3 = 70,
            TRIGHOME = 71,
            VOLVOPEDAL_MAIN = 72,
            ENABLERPMSHIFT = 73,
            N2OSTAGE1 = 74,
            N2OSTAGE2 = 75,
            N2OSTAGE3 = 76,
            N2OSTAGE4 = 77,
            N2OSTAGE5 = 78,
            N2OSTAGE6 = 79,
            ANGLELOGGER1 = 81,
            ANGLELOGGER2 = 82,
            ACTUATOR1STATE = 83,
            PULSEINPUTCTRL1 = 84,
            PULSEINPUTCTRL2 = 85,
            PULSEINPUTCTRL3 = 86,
            PULSEINPUTCTRL4 = 87,
            DUALMODEREVLIMIT = 89,
            CRUISECTRL_SET = 90,
            CRUISECTRL_ABORT = 91,
            GPLIMITER1_ENABLE = 92,
            GPLIMITER2_ENABLE = 93,
            GPLIMITER3_ENABLE = 94,
            CRUISECTRL_ACC = 95,
            CRUISECTRL_DEC = 96,
            CRUISECTRL_RESUME = 97,
            BMWSTEERINGWHEELBUTTONS = 98,
            DCTCLUTCHKICK = 99,
            AUDITRIGGER = 101,
            GPPID1_ENABLE = 102,
            GPPID2_ENABLE = 103,
            LAMBDA1_VALID = 104,
            LAMBDA1_ERROR = 105,
            LAMBDA2_VALID = 106,
            LAMBDA2_ERROR = 107,
            BOOSTCTRLENABLE = 108,
            STARTER = 109,
            PWMINPUT2 = 110,
            PWMINPUT1 = 111,
            ETHANOLSENSOR = 112,
            TURBOSPEED1 = 113,
            TURBOSPEED2 = 114,
            TRACTION_SPD_REAR_L = 121,
            TRACTION_SPD_REAR_R = 122,
            TRACTION_SPD_FRONT_L = 123,
            TRACTION_SPD_FRONT_R = 124,
            TRACTION_SPD_INPUTSHAFT = 125,
            TRACTION_SPD_DRIVESHAFT = 126,
            INPUTPIN_FUNC_DIRECTOUTPUTCTRL1 = 127,
            INPUTPIN_FUNC_DIRECTOUTPUTCTRL2 = 128,
            INPUTPIN_FUNC_DIRECTOUTPUTCTRL3 = 129,
            INPUTPIN_FUNC_DIRECTOUTPUTCTRL4 = 130,
            SENT1 = 131,
            SENT2 = 132,
            USERCUTTABLE1_ENABLE = 133,
            USERCUTTABLE2_ENABLE = 134,
            BLIPENABLE = 135,
            FANOVERRIDE = 136,
            EWPOVERRIDE = 137,
            FANANDEWPOVERRIDE = 138,
            BSD1 = 139,
            LOCKUPENABLE = 140,
            COUNTER3_UP = 141,
            COUNTER3_DOWN = 142,
            COUNTER3_RESET = 143,
            COUNTER4_UP = 144,
            COUNTER4_DOWN = 145,
            COUNTER4_RESET = 146,
            COUNTER5_UP = 147,
            COUNTER5_DOWN = 148,
            COUNTER5_RESET = 149,
            COUNTER6_UP = 150,
            COUNTER6_DOWN = 151,
            COUNTER6_RESET = 152,
            TIMER4_START = 153,
            TIMER4_STOP = 154,
            TIMER5_START = 155,
            TIMER5_STOP = 156,
            TIMER6_START = 157,
            TIMER6_STOP = 158,
            SPEEDLIMITSWITCH2 = 159,
            SPEEDLIMITSWITCH3 = 160,
            SPEEDLIMITSWITCH_RESET = 161,
            SHIFTCUT_ENABLE = 162,
            CANDISABLETX = 163,
            TACHOMONOTOR1 = 164,
            TACHOMONOTOR2 = 165,
            TACHOMONOTOR3 = 166,
            TRIPMETERRESET = 167,
            TRANSMISSION_NEUTRALSWITCH = 168,
            CRUISECTRL_ENABLE = 169,
            WHEELSELECT3 = 170,
            WHEELSELECT4 = 171,
            OVERRUN_DISABLE = 172,
            TRANSMISSION_MODE_SWITCH = 173,
            OEM_CAN_INPUT1 = 174,
            /// <summary>
            /// DCT_SHIFTER_SHIFT_DOWN (175), DCT_SHIFTER_NEUTRAL (176), DCT_PADDLE_UP (179) and
            /// DCT_PADDLE_DOWN (180) have no entry in allFunctionsList. For these codes
            /// GetNameFromIndex returns "???", GetShortNameFromIndex returns an empty string, and
            /// DINFunction_CanHaveDuplicates returns false.
            /// </summary>
            DCT_SHIFTER_SHIFT_DOWN = 175,
            DCT_SHIFTER_NEUTRAL = 176,
            TRANSMISSION_REVERSESWITCH = 177,
            DCT_DRIVELOGIC_UP = 178,
            DCT_PADDLE_UP = 179,
            DCT_PADDLE_DOWN = 180,
            ADVANCEDWARNINGENABLE = 181,
            LEANCUTENABLE = 182,
            EGTCUTENABLE = 183,
            ADVANCEDWARNINGENABLECUT = 184,
            FUELADAPTATIONENABLE = 185,
            DCT_DRIVELOGIC_DOWN = 186,
            FUELPUMPOVERRIDE = 187,
            GPPID3_ENABLE = 188,
            GPPID4_ENABLE = 189
        }

        /// <summary>
        /// One entry of the catalogue. All fields are public and writable, so a caller holding an
        /// entry taken from allFunctionsList can change what the lookups report for its code. Index
        /// is a plain int, which lets a code without an enum member, such as 88, be stored.
        /// </summary>
        public class DINInputFunction
        {
            /// <summary>
            /// Long label, returned by GetNameFromIndex. The constructor does not check it, so a
            /// null stored here would come back as null rather than "???".
            /// </summary>
            public string TextName;
            /// <summary>
            /// Compact label, returned by GetShortNameFromIndex. It is not required to be unique:
            /// codes 61 and 72 both carry "Throttle PWM".
            /// </summary>
            public string ShortName;
            /// <summary>
            /// Each code appears at most once in the list built below. If a second entry with the
            /// same code were added, GetNameFromIndex and GetShortNameFromIndex would still return
            /// the labels of the entry added first, because both scans stop at the first match.
            /// </summary>
            public int Index;
            /// <summary>
            /// Only ANY makes DINFunction_CanHaveDuplicates return true for a listed code. Every
            /// other class makes the code exclusive to one pin.
            /// </summary>
            public PinRequrements PinRequrements;

            /// <summary>
            /// Stores the four arguments as given. Nothing here checks that the index matches an
            /// INPUTPINModes member or that the labels are non-null.
            /// </summary>
            public DINInputFunction(string textName, string shortName, int index, PinRequrements pinRequrements)
            {
                ShortName = shortName;
                TextName = textName;
                Index = index;
                PinRequrements = pinRequrements;
            }
        };

        /// <summary>
        /// Filled once in the constructor, in insertion order, which follows topic groups rather
        /// than code order. Every lookup walks it linearly, so each call costs time in proportion
        /// to the list length. Because the list is public and mutable, adding, removing or
        /// reordering entries after construction changes lookup results directly.
        /// </summary>
        public List<DINInputFunction> allFunctionsList = new List<DINInputFunction>();

        /// <summary>
        /// Uses the default ordinal, case-sensitive comparer, so a key must match exactly, spacing
        /// and case included. The SwitchDecoder keys spell "Pinfunc" while the others spell
        /// "PinFunc". Different keys may share one label.
        /// </summary>
        public Dictionary<string, string> pinSettingNameToTextName = new Dictionary<string, string>();

        /// <summary>
        /// Fills both tables in a single pass. Dictionary.Add throws ArgumentException on a
        /// repeated key, so adding a key below that already exists would make construction fail.
        /// The list has no such check and would accept a repeated code without complaint.
        /// </summary>
        public DINFunctions()
        {
            // The entries grouped first all have requirement ANY, so any number of pins may share
            // them. Each Index is the enum member cast to int: LANUCHSWITCH gives 11, SHIFTCUT
            // gives 6.
            allFunctionsList.Add(new DINInputFunction("Launch control switch, enable stage 1", "Launch 1", (int)DINFunctions.INPUTPINModes.LANUCHSWITCH, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Shiftcut", "Shiftcut", (int)DINFunctions.INPUTPINModes.SHIFTCUT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Shiftcut Enable", "Shiftcut en", (int)DINFunctions.INPUTPINModes.SHIFTCUT_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("AC request/idle up", "Ac req", (int)DINFunctions.INPUTPINModes.ACIDLEUP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("AC clutch disable", "AC dis", (int)DINFunctions.INPUTPINModes.ACDISABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Clutch switch", "Clutch", (int)DINFunctions.INPUTPINModes.CLUTCHIDLEUP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Ignition key", "Ign key", (int)DINFunctions.INPUTPINModes.IGNKEY, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Logging, run", "Logging", (int)DINFunctions.INPUTPINModes.STARTLOG, PinRequrements.ANY));
            // This is the only entry whose code is a literal rather than an enum member.
            // GetNameFromIndex(88) returns "Logging, reset and start new file". Casting 88 to
            // INPUTPINModes gives an unnamed value whose ToString is "88".
            allFunctionsList.Add(new DINInputFunction("Logging, reset and start new file", "Log reset", 88, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Boost target switch (use table 2)", "Boost 2", (int)DINFunctions.INPUTPINModes.BOOSTSWITCHTBL2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Boost target switch (use table 3)", "Boost 3", (int)DINFunctions.INPUTPINModes.BOOSTSWITCHTBL3, PinRequrements.ANY));
            // The two RPM-limit variants have unrelated codes: SECONDARYRPMLIMIT is 8 and
            // DUALMODEREVLIMIT is 89. The GP limiters that follow are 92 to 94.
            allFunctionsList.Add(new DINInputFunction("RPM limit, use secondary limit RPM", "RPM limit 2", (int)DINFunctions.INPUTPINModes.SECONDARYRPMLIMIT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("RPM limit, use secondary mode", "RPM lim mode", (int)DINFunctions.INPUTPINModes.DUALMODEREVLIMIT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("RPM limit, enable GP limiter 1", "GP Lim 1", (int)DINFunctions.INPUTPINModes.GPLIMITER1_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("RPM limit, enable GP limiter 2", "GP Lim 2", (int)DINFunctions.INPUTPINModes.GPLIMITER2_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("RPM limit, enable GP limiter 3", "GP Lim 3", (int)DINFunctions.INPUTPINModes.GPLIMITER3_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("User Cut Table 1, enable", "Cut Table 1", (int)DINFunctions.INPUTPINModes.USERCUTTABLE1_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("User Cut Table 2, enable", "Cut Table 2", (int)DINFunctions.INPUTPINModes.USERCUTTABLE2_ENABLE, PinRequrements.ANY));

            // The combined table switch (code 9) and the per-table switches (codes 65 to 70) are
            // separate codes. Each has its own labels, and all are ANY, so one pin per code is not
            // enforced.
            allFunctionsList.Add(new DINInputFunction("Extra fuel/ign table activation switch (all selected tables)", "Ex. fuel/ign", (int)DINFunctions.INPUTPINModes.TABLESWITCH, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Extra fuel 1 table activation switch", "Ex. fuel 1", (int)DINFunctions.INPUTPINModes.TABLESWITCH_FUEL1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Extra fuel 2 table activation switch", "Ex. fuel 2", (int)DINFunctions.INPUTPINModes.TABLESWITCH_FUEL2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Extra fuel 3 table activation switch", "Ex. fuel 3", (int)DINFunctions.INPUTPINModes.TABLESWITCH_FUEL3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Extra ignition 1 table activation switch", "Ex. ign 1", (int)DINFunctions.INPUTPINModes.TABLESWITCH_IGN1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Extra ignition 2 table activation switch", "Ex. ign 2", (int)DINFunctions.INPUTPINModes.TABLESWITCH_IGN2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Extra ignition 3 table activation switch", "Ex. ign 3", (int)DINFunctions.INPUTPINModes.TABLESWITCH_IGN3, PinRequrements.ANY));

            // Each timer has a start code and a stop/reset code. Timers 1 to 3 use 14 to 19 and
            // timers 4 to 6 use 153 to 158, so a timer's codes cannot be derived from its number
            // by one formula.
            allFunctionsList.Add(new DINInputFunction("Timer 1 start", "Tim 1 start", (int)DINFunctions.INPUTPINModes.TIMER1_START, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 1 stop/reset", "Tim 1 stop", (int)DINFunctions.INPUTPINModes.TIMER1_STOP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 2 start", "Tim 2 start", (int)DINFunctions.INPUTPINModes.TIMER2_START, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 2 stop/reset", "Tim 2 stop", (int)DINFunctions.INPUTPINModes.TIMER2_STOP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 3 start", "Tim 3 start", (int)DINFunctions.INPUTPINModes.TIMER3_START, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 3 stop/reset", "Tim 3 stop", (int)DINFunctions.INPUTPINModes.TIMER3_STOP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 4 start", "Tim 4 start", (int)DINFunctions.INPUTPINModes.TIMER4_START, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 4 stop/reset", "Tim 4 stop", (int)DINFunctions.INPUTPINModes.TIMER4_STOP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 5 start", "Tim 5 start", (int)DINFunctions.INPUTPINModes.TIMER5_START, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 5 stop/reset", "Tim 5 stop", (int)DINFunctions.INPUTPINModes.TIMER5_STOP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 6 start", "Tim 6 start", (int)DINFunctions.INPUTPINModes.TIMER6_START, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Timer 6 stop/reset", "Tim 6 stop", (int)DINFunctions.INPUTPINModes.TIMER6_STOP, PinRequrements.ANY));

            // Fuel reset uses code 47 and average fuel reset uses 48. The transbrake uses hold 50
            // and bump 49, and CAN transmit disable uses 163.
            allFunctionsList.Add(new DINInputFunction("Virtual fuel tank reset level/Reset fuel used", "Fuel reset", (int)DINFunctions.INPUTPINModes.VIRTUALTANKRESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Avg fuel consumption reset", "Avg. reset", (int)DINFunctions.INPUTPINModes.AVGFUELRESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Transbrake hold button", "Transbrake", (int)DINFunctions.INPUTPINModes.TRANSBRAKE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Transbrake bump/creep button", "Bump", (int)DINFunctions.INPUTPINModes.TRANSBRAKEBUMP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("CAN, Disable TX", "CAN disable", (int)DINFunctions.INPUTPINModes.CANDISABLETX, PinRequrements.ANY));
            // Each counter has an up, down and reset code. Counters 1 and 2 use 35 to 40. Counters
            // 3 to 6 use 141 to 152, where counter n's up code is 141 + 3 × (n − 3). Worked
            // example: counter 5 up = 141 + 6 = 147, matching COUNTER5_UP.
            allFunctionsList.Add(new DINInputFunction("Counter 1 up", "Cnt 1 up", (int)DINFunctions.INPUTPINModes.COUNTER1_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 1 down", "Cnt 1 dn", (int)DINFunctions.INPUTPINModes.COUNTER1_DOWN, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 1 reset", "Cnt 1 res", (int)DINFunctions.INPUTPINModes.COUNTER1_RESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 2 up", "Cnt 2 up", (int)DINFunctions.INPUTPINModes.COUNTER2_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 2 down", "Cnt 2 dn", (int)DINFunctions.INPUTPINModes.COUNTER2_DOWN, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 2 reset", "Cnt 2 res", (int)DINFunctions.INPUTPINModes.COUNTER2_RESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 3 up", "Cnt 3 up", (int)DINFunctions.INPUTPINModes.COUNTER3_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 3 down", "Cnt 3 dn", (int)DINFunctions.INPUTPINModes.COUNTER3_DOWN, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 3 reset", "Cnt 3 res", (int)DINFunctions.INPUTPINModes.COUNTER3_RESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 4 up", "Cnt 4 up", (int)DINFunctions.INPUTPINModes.COUNTER4_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 4 down", "Cnt 4 dn", (int)DINFunctions.INPUTPINModes.COUNTER4_DOWN, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 4 reset", "Cnt 4 res", (int)DINFunctions.INPUTPINModes.COUNTER4_RESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 5 up", "Cnt 5 up", (int)DINFunctions.INPUTPINModes.COUNTER5_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 5 down", "Cnt 5 dn", (int)DINFunctions.INPUTPINModes.COUNTER5_DOWN, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 5 reset", "Cnt 5 res", (int)DINFunctions.INPUTPINModes.COUNTER5_RESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 6 up", "Cnt 6 up", (int)DINFunctions.INPUTPINModes.COUNTER6_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 6 down", "Cnt 6 dn", (int)DINFunctions.INPUTPINModes.COUNTER6_DOWN, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Counter 6 reset", "Cnt 6 res", (int)DINFunctions.INPUTPINModes.COUNTER6_RESET, PinRequrements.ANY));

            // Launch stages 2 and 3 are codes 44 and 45, while stage 1 is LANUCHSWITCH at 11,
            // added at the top of the list.
            allFunctionsList.Add(new DINInputFunction("Idle control disable", "Idle dis", (int)DINFunctions.INPUTPINModes.IDLEDISABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Launch control switch, enable stage 2", "Launch 2", (int)DINFunctions.INPUTPINModes.LAUNCHCTRL_STAGE2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Launch control switch, enable stage 3", "Launch 3", (int)DINFunctions.INPUTPINModes.LAUNCHCTRL_STAGE3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Anti-lag enable", "Antilag", (int)DINFunctions.INPUTPINModes.ANTILAG, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("MDash page/reset CEL (hold)", "MDash Page", (int)DINFunctions.INPUTPINModes.MDASHPAGESWITCH, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Stop engine/prevent start", "Stop engine", (int)DINFunctions.INPUTPINModes.STOPENGINE, PinRequrements.ANY));
            // Speed limit switch 1 is code 41. Switches 2 and 3 and the reset are 159, 160 and
            // 161.
            allFunctionsList.Add(new DINInputFunction("Speed limit 1 enable/set", "Spd lim 1", (int)DINFunctions.INPUTPINModes.SPEEDLIMITSWITCH1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Speed limit 2 enable/set", "Spd lim 2", (int)DINFunctions.INPUTPINModes.SPEEDLIMITSWITCH2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Speed limit 3 enable/set", "Spd lim 3", (int)DINFunctions.INPUTPINModes.SPEEDLIMITSWITCH3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Speed limit reset", "Spd lim reset", (int)DINFunctions.INPUTPINModes.SPEEDLIMITSWITCH_RESET, PinRequrements.ANY));
            // There is no member for wheel setup 1. Setup 2 is code 42, and setups 3 and 4 are 170
            // and 171.
            allFunctionsList.Add(new DINInputFunction("Wheel setup, use setup 2 when active", "Wheel 2", (int)DINFunctions.INPUTPINModes.WHEELSELECT2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Wheel setup, use setup 3 when active", "Wheel 3", (int)DINFunctions.INPUTPINModes.WHEELSELECT3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Wheel setup, use setup 4 when active", "Wheel 4", (int)DINFunctions.INPUTPINModes.WHEELSELECT4, PinRequrements.ANY));
            // Power management enable (56) and disable (57) are independent codes, each with its
            // own entry.
            allFunctionsList.Add(new DINInputFunction("Power management system enable", "Pwrmgm en", (int)DINFunctions.INPUTPINModes.PWRMGM_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Power management system disable", "Pwrmgm dis", (int)DINFunctions.INPUTPINModes.PWRMGM_DISABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Rolling launch control switch", "Rolling launch", (int)DINFunctions.INPUTPINModes.ROLLINGLAUNCH_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Disable Traction control", "Traction dis", (int)DINFunctions.INPUTPINModes.TRACTIONDISABLESWITCH, PinRequrements.ANY));
            // Selector positions A to D are the contiguous codes 21 to 24, manual mode is 26, and
            // lockup enable is 140. Code 25 has no member.
            allFunctionsList.Add(new DINInputFunction("Auto transmission gear selector A", "Trans A", (int)DINFunctions.INPUTPINModes.AUTOTRANS_POS_A, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Auto transmission gear selector B", "Trans B", (int)DINFunctions.INPUTPINModes.AUTOTRANS_POS_B, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Auto transmission gear selector C", "Trans C", (int)DINFunctions.INPUTPINModes.AUTOTRANS_POS_C, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Auto transmission gear selector D", "Trans D", (int)DINFunctions.INPUTPINModes.AUTOTRANS_POS_D, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Auto transmission manual mode switch", "Manual mode", (int)DINFunctions.INPUTPINModes.AUTOTRANS_MANUALMODE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Auto transmission lockup enable", "Lockup en", (int)DINFunctions.INPUTPINModes.LOCKUPENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Brake pedal/stop light active", "Brake", (int)DINFunctions.INPUTPINModes.BRAKEPEDAL, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Transmission Neutral switch", "Neutral", (int)DINFunctions.INPUTPINModes.TRANSMISSION_NEUTRALSWITCH, PinRequrements.ANY));

            // The nitrous enable is code 31 and the purge is 30. Stages 1 to 6 are the contiguous
            // codes 74 to 79, so stage n is 73 + n.
            allFunctionsList.Add(new DINInputFunction("Nitrous enable switch", "N2O en", (int)DINFunctions.INPUTPINModes.N2OENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous stage 1 activate", "N2O stage 1", (int)DINFunctions.INPUTPINModes.N2OSTAGE1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous stage 2 activate", "N2O stage 2", (int)DINFunctions.INPUTPINModes.N2OSTAGE2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous stage 3 activate", "N2O stage 3", (int)DINFunctions.INPUTPINModes.N2OSTAGE3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous stage 4 activate", "N2O stage 4", (int)DINFunctions.INPUTPINModes.N2OSTAGE4, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous stage 5 activate", "N2O stage 5", (int)DINFunctions.INPUTPINModes.N2OSTAGE5, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous stage 6 activate", "N2O stage 6", (int)DINFunctions.INPUTPINModes.N2OSTAGE6, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Nitrous purge input", "N2O purge", (int)DINFunctions.INPUTPINModes.N2OPURGE, PinRequrements.ANY));
            // The enum members are spelled TACHOMONOTOR; they map to codes 164 to 166.
            allFunctionsList.Add(new DINInputFunction("Tachometer, show monitor value 1", "Tach show 1", (int)DINFunctions.INPUTPINModes.TACHOMONOTOR1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Tachometer, show monitor value 2", "Tach show 2", (int)DINFunctions.INPUTPINModes.TACHOMONOTOR2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Tachometer, show monitor value 3", "Tach show 3", (int)DINFunctions.INPUTPINModes.TACHOMONOTOR3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Transmission UP shift", "Shift up", (int)DINFunctions.INPUTPINModes.TRANSMISSION_UPSHIFT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Transmission DOWN shift", "Shift dn", (int)DINFunctions.INPUTPINModes.TRANSMISSION_DOWNSHIFT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Tripmeter, reset", "Trip res", (int)DINFunctions.INPUTPINModes.TRIPMETERRESET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Throttle Blip Enable", "Blip en", (int)DINFunctions.INPUTPINModes.BLIPENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Throttle Blip Trigger", "Blip trig", (int)DINFunctions.INPUTPINModes.BLIPINPUT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("After launch power limit disable", "ALPL dis", (int)DINFunctions.INPUTPINModes.DISABLEALPL, PinRequrements.ANY));
            // SHIFTTABLESWITCH is 64 and ENABLERPMSHIFT is 73. Both are ANY, like the surrounding
            // manual inputs.
            allFunctionsList.Add(new DINInputFunction("Auto transmission, switch to 2nd shift table", "Autotrans table", (int)DINFunctions.INPUTPINModes.SHIFTTABLESWITCH, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Auto transmission, enable WOT RPM shift", "Autotrans RPM shift", (int)DINFunctions.INPUTPINModes.ENABLERPMSHIFT, PinRequrements.ANY));
            // The cruise control inputs are set 90, resume 97, abort 91, accelerate 95, decelerate
            // 96 and enable 169, so the group is not contiguous.
            allFunctionsList.Add(new DINInputFunction("Cruise control, Set", "Cruise set", (int)DINFunctions.INPUTPINModes.CRUISECTRL_SET, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Cruise control, Resume", "Cruise res", (int)DINFunctions.INPUTPINModes.CRUISECTRL_RESUME, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Cruise control, Abort", "Cruise abrt", (int)DINFunctions.INPUTPINModes.CRUISECTRL_ABORT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Cruise control, Accelerate", "Cruise acc", (int)DINFunctions.INPUTPINModes.CRUISECTRL_ACC, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Cruise control, Decelerate", "Cruise dec", (int)DINFunctions.INPUTPINModes.CRUISECTRL_DEC, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Cruise control, Enable Switch", "Cruise en", (int)DINFunctions.INPUTPINModes.CRUISECTRL_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Actuator 1 target state", "Act state", (int)DINFunctions.INPUTPINModes.ACTUATOR1STATE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("DCT clutchkick/burnout mode", "DCT clutch", (int)DINFunctions.INPUTPINModes.DCTCLUTCHKICK, PinRequrements.ANY));
            // Although labelled as pulse triggers, these four entries (codes 84 to 87) have
            // requirement ANY, not PULSE. DINFunction_CanHaveDuplicates therefore returns true for
            // them.
            allFunctionsList.Add(new DINInputFunction("Pulse output 1 trigger input", "Pulse 1", (int)DINFunctions.INPUTPINModes.PULSEINPUTCTRL1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Pulse output 2 trigger input", "Pulse 2", (int)DINFunctions.INPUTPINModes.PULSEINPUTCTRL2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Pulse output 3 trigger input", "Pulse 3", (int)DINFunctions.INPUTPINModes.PULSEINPUTCTRL3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Pulse output 4 trigger input", "Pulse 4", (int)DINFunctions.INPUTPINModes.PULSEINPUTCTRL4, PinRequrements.ANY));

            // User PID enables 1 and 2 are codes 102 and 103, while 3 and 4 are 188 and 189.
            allFunctionsList.Add(new DINInputFunction("User PID 1 enable control", "PID 1 en", (int)DINFunctions.INPUTPINModes.GPPID1_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("User PID 2 enable control", "PID 2 en", (int)DINFunctions.INPUTPINModes.GPPID2_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("User PID 3 enable control", "PID 3 en", (int)DINFunctions.INPUTPINModes.GPPID3_ENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("User PID 4 enable control", "PID 4 en", (int)DINFunctions.INPUTPINModes.GPPID4_ENABLE, PinRequrements.ANY));
            // External lambda status inputs use 104 to 107, alternating valid and error codes per
            // sensor.
            allFunctionsList.Add(new DINInputFunction("External Lambda 1, Valid", "Lambda 1 Valid", (int)DINFunctions.INPUTPINModes.LAMBDA1_VALID, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("External Lambda 1, Error", "Lambda 1 Error", (int)DINFunctions.INPUTPINModes.LAMBDA1_ERROR, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("External Lambda 2, Valid", "Lambda 2 Valid", (int)DINFunctions.INPUTPINModes.LAMBDA2_VALID, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("External Lambda 2, Error", "Lambda 2 Error", (int)DINFunctions.INPUTPINModes.LAMBDA2_ERROR, PinRequrements.ANY));

            // The warning system uses separate codes for enable (181) and enable cut (184). The
            // lean and EGT cuts are 182 and 183.
            allFunctionsList.Add(new DINInputFunction("Boost Control Enable", "Boost enable", (int)DINFunctions.INPUTPINModes.BOOSTCTRLENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Advanced Warning System, Enable", "Warning enable", (int)DINFunctions.INPUTPINModes.ADVANCEDWARNINGENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Advanced Warning System, Enable Cut", "Warning cut en", (int)DINFunctions.INPUTPINModes.ADVANCEDWARNINGENABLECUT, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Lean Power Cut, Enable", "Lean cut enable", (int)DINFunctions.INPUTPINModes.LEANCUTENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("EGT Power Cut, Enable", "EGT Cut enable", (int)DINFunctions.INPUTPINModes.EGTCUTENABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Fuel Adaptation, Enable Adaptation", "Fuel Trim en.", (int)DINFunctions.INPUTPINModes.FUELADAPTATIONENABLE, PinRequrements.ANY));

            // The cooling overrides use 136 (fan), 137 (waterpump) and 138 (both). The fuel pump
            // override is 187.
            allFunctionsList.Add(new DINInputFunction("Fuel Pump Override", "Fp. override", (int)DINFunctions.INPUTPINModes.FUELPUMPOVERRIDE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Fan Override", "Fan override", (int)DINFunctions.INPUTPINModes.FANOVERRIDE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Electric Waterpump Override", "Waterpump", (int)DINFunctions.INPUTPINModes.EWPOVERRIDE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Fan + Electric Waterpump Override", "Fan+Waterpump", (int)DINFunctions.INPUTPINModes.FANANDEWPOVERRIDE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Overrun fuel cut disable", "Overrun dis", (int)DINFunctions.INPUTPINModes.OVERRUN_DISABLE, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Starter motor input", "Starter in", (int)DINFunctions.INPUTPINModes.STARTER, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("BMW BSD bus 1 Input", "BSD 1", (int)DINFunctions.INPUTPINModes.BSD1, PinRequrements.ANY));

            // The enum members for these carry an INPUTPIN_FUNC_ prefix, and their codes are 127
            // to 130.
            allFunctionsList.Add(new DINInputFunction("Direct ECU Output control 1", "Direct out 1", (int)DINFunctions.INPUTPINModes.INPUTPIN_FUNC_DIRECTOUTPUTCTRL1, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Direct ECU Output control 2", "Direct out 2", (int)DINFunctions.INPUTPINModes.INPUTPIN_FUNC_DIRECTOUTPUTCTRL2, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Direct ECU Output control 3", "Direct out 3", (int)DINFunctions.INPUTPINModes.INPUTPIN_FUNC_DIRECTOUTPUTCTRL3, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Direct ECU Output control 4", "Direct out 4", (int)DINFunctions.INPUTPINModes.INPUTPIN_FUNC_DIRECTOUTPUTCTRL4, PinRequrements.ANY));


            // From here on, most entries need a particular pin class. INTERNALPULSE makes
            // DINFunction_CanHaveDuplicates return false: for VSS, code 51, the scan finds the
            // entry but its requirement is not ANY.
            allFunctionsList.Add(new DINInputFunction("Vehicle speed sensor VSS (simple)", "VSS", (int)DINFunctions.INPUTPINModes.SPEEDSENSOR, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("VVT Cam pos. intake 1", "VVT In 1", (int)DINFunctions.INPUTPINModes.VVT_INTAKE_1, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("VVT Cam pos. exhaust 1", "VVT Ex 1", (int)DINFunctions.INPUTPINModes.VVT_EXHAUST_1, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("VVT Cam pos. intake 2", "VVT In 2", (int)DINFunctions.INPUTPINModes.VVT_INTAKE_2, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("VVT Cam pos. exhaust 2", "VVT Ex 2", (int)DINFunctions.INPUTPINModes.VVT_EXHAUST_2, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("E-Throttle Volvo backup pedal position (PWM)", "Throttle PWM", (int)DINFunctions.INPUTPINModes.VOLVOPEDAL_BACKUP, PinRequrements.INTERNALPULSE));
            // This entry shares its short label "Throttle PWM" with the backup entry above (61).
            // GetShortNameFromIndex(72) and GetShortNameFromIndex(61) therefore return the same
            // text, and only the long labels differ.
            allFunctionsList.Add(new DINInputFunction("E-Throttle Volvo main and backup pedal position (PWM)", "Throttle PWM", (int)DINFunctions.INPUTPINModes.VOLVOPEDAL_MAIN, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("BMW MS43 Steering Wheel Buttons", "BMW Buttons", (int)DINFunctions.INPUTPINModes.BMWSTEERINGWHEELBUTTONS, PinRequrements.INTERNALPULSE));
            // These are the only entries that use DIN1 and DIN2. SENT 1 (131) requires DIN1 and
            // SENT 2 (132) requires DIN2, so both are exclusive to one pin.
            allFunctionsList.Add(new DINInputFunction("SENT Protocol Input 1", "SENT 1", (int)DINFunctions.INPUTPINModes.SENT1, PinRequrements.DIN1));
            allFunctionsList.Add(new DINInputFunction("SENT Protocol Input 2", "SENT 2", (int)DINFunctions.INPUTPINModes.SENT2, PinRequrements.DIN2));

            // The enum members TRIGTRIG (60), TRIGHOME (71) and AUDITRIGGER (101) are used as they
            // stand here. Their labels come from these entries only.
            allFunctionsList.Add(new DINInputFunction("Trigger, TRIGGER sensor", "Trigger", (int)DINFunctions.INPUTPINModes.TRIGTRIG, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("Trigger, CAM sensor", "CAM", (int)DINFunctions.INPUTPINModes.TRIGHOME, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("Trigger, CAM+HOME dual sensor, cam sensor", "CAM/HOME dual", (int)DINFunctions.INPUTPINModes.AUDITRIGGER, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("Angle logger 1", "Angle log 1", (int)DINFunctions.INPUTPINModes.ANGLELOGGER1, PinRequrements.INTERNALPULSE));
            allFunctionsList.Add(new DINInputFunction("Angle logger 2", "Angle log 2", (int)DINFunctions.INPUTPINModes.ANGLELOGGER2, PinRequrements.INTERNALPULSE));

            // Wheel, input shaft and drive shaft speeds are PULSE and use the contiguous codes 121
            // to 126. The short label for front right is "Spd, FR".
            allFunctionsList.Add(new DINInputFunction("Speedsensor wheelspeed rear left", "Spd RL", (int)DINFunctions.INPUTPINModes.TRACTION_SPD_REAR_L, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Speedsensor wheelspeed rear right", "Spd RR", (int)DINFunctions.INPUTPINModes.TRACTION_SPD_REAR_R, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Speedsensor wheelspeed front left", "Spd FL", (int)DINFunctions.INPUTPINModes.TRACTION_SPD_FRONT_L, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Speedsensor wheelspeed front right", "Spd, FR", (int)DINFunctions.INPUTPINModes.TRACTION_SPD_FRONT_R, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Speedsensor transmission input shaft RPM", "In rpm", (int)DINFunctions.INPUTPINModes.TRACTION_SPD_INPUTSHAFT, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Speedsensor drive shaft RPM", "Drvsht rpm", (int)DINFunctions.INPUTPINModes.TRACTION_SPD_DRIVESHAFT, PinRequrements.PULSE));

            // PWMINPUT1 is 111 and PWMINPUT2 is 110, so input number and code run in opposite
            // directions.
            allFunctionsList.Add(new DINInputFunction("PWM Input 1 Frequency+Duty", "PWM in 1", (int)DINFunctions.INPUTPINModes.PWMINPUT1, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("PWM Input 2 Frequency+Duty", "PWM in 2", (int)DINFunctions.INPUTPINModes.PWMINPUT2, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Ethanol sensor", "E85 sensor", (int)DINFunctions.INPUTPINModes.ETHANOLSENSOR, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Turbo speed sensor 1", "Turbo spd 1", (int)DINFunctions.INPUTPINModes.TURBOSPEED1, PinRequrements.PULSE));
            allFunctionsList.Add(new DINInputFunction("Turbo speed sensor 2", "Turbo spd 2", (int)DINFunctions.INPUTPINModes.TURBOSPEED2, PinRequrements.PULSE));
            // The last entries return to ANY, so the list is not sorted by requirement. Code that
            // needs, for example, every PULSE entry must filter on PinRequrements rather than rely
            // on position.
            allFunctionsList.Add(new DINInputFunction("Transmission Mode Switch (M/D)", "Trans Mode", (int)DINFunctions.INPUTPINModes.TRANSMISSION_MODE_SWITCH, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("Transmission Reverse switch", "Shift R", (int)DINFunctions.INPUTPINModes.TRANSMISSION_REVERSESWITCH, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("DCT Drivelogic UP", "DCT DRVLGC UP", (int)DINFunctions.INPUTPINModes.DCT_DRIVELOGIC_UP, PinRequrements.ANY));
            allFunctionsList.Add(new DINInputFunction("DCT Drivelogic DOWN", "DCT DRVLGC DN", (int)DINFunctions.INPUTPINModes.DCT_DRIVELOGIC_DOWN, PinRequrements.ANY));
            // Long and short labels are worded differently here: GetNameFromIndex(174) gives
            // "Chassis SPORT MODE" while GetShortNameFromIndex(174) gives "OEM CAN 1".
            allFunctionsList.Add(new DINInputFunction("Chassis SPORT MODE", "OEM CAN 1", (int)DINFunctions.INPUTPINModes.OEM_CAN_INPUT1, PinRequrements.ANY));


            // In "DIN PinFunc n", n is a setting number, not the pin number shown in the label.
            // Values 3 to 6 give AIN 1 to 4, 7 to 10 give CAN DIN 1 to 4, 11 to 16 give TracMod
            // DIN 1 to 6, 21 gives DIN 3 and 24 gives DIN 4.
            pinSettingNameToTextName.Add("DIN PinFunc 1", "DIN 1 function");
            pinSettingNameToTextName.Add("DIN PinFunc 2", "DIN 2 function");
            pinSettingNameToTextName.Add("DIN PinFunc 3", "AIN 1 function");
            pinSettingNameToTextName.Add("DIN PinFunc 4", "AIN 2 function");
            pinSettingNameToTextName.Add("DIN PinFunc 5", "AIN 3 function");
            pinSettingNameToTextName.Add("DIN PinFunc 6", "AIN 4 function");
            pinSettingNameToTextName.Add("DIN PinFunc 7", "CAN DIN 1 function");
            pinSettingNameToTextName.Add("DIN PinFunc 8", "CAN DIN 2 function");
            pinSettingNameToTextName.Add("DIN PinFunc 9", "CAN DIN 3 function");
            pinSettingNameToTextName.Add("DIN PinFunc 10", "CAN DIN 4 function");
            pinSettingNameToTextName.Add("DIN PinFunc 11", "TracMod DIN 1 function");
            pinSettingNameToTextName.Add("DIN PinFunc 12", "TracMod DIN 2 function");
            pinSettingNameToTextName.Add("DIN PinFunc 13", "TracMod DIN 3 function");
            pinSettingNameToTextName.Add("DIN PinFunc 14", "TracMod DIN 4 function");
            pinSettingNameToTextName.Add("DIN PinFunc 15", "TracMod DIN 5 function");
            pinSettingNameToTextName.Add("DIN PinFunc 16", "TracMod DIN 6 function");
            // Numbers 22, 23, 28 and 29 have no key, so GetNameFromSettingName("DIN PinFunc 22")
            // returns "???".
            pinSettingNameToTextName.Add("DIN PinFunc 24", "DIN 4 function");
            pinSettingNameToTextName.Add("DIN PinFunc 25", "DIN 5 function");
            pinSettingNameToTextName.Add("DIN PinFunc 26", "DIN 6 function");
            pinSettingNameToTextName.Add("DIN PinFunc 27", "DIN 7 function");
            pinSettingNameToTextName.Add("DIN PinFunc 30", "DIN 8 function");
            pinSettingNameToTextName.Add("DIN PinFunc 31", "DIN 9 function");
            pinSettingNameToTextName.Add("DIN PinFunc 32", "DIN 10 function");
            pinSettingNameToTextName.Add("DIN PinFunc 33", "DIN 11 function");
            pinSettingNameToTextName.Add("DIN PinFunc 34", "Key input function");
            // Keys 17 to 21 are added after 34. Insertion order has no effect on dictionary
            // lookup.
            pinSettingNameToTextName.Add("DIN PinFunc 17", "VR input 1 function");
            pinSettingNameToTextName.Add("DIN PinFunc 18", "VR input 2 function");
            pinSettingNameToTextName.Add("DIN PinFunc 19", "VR input 3 function");
            pinSettingNameToTextName.Add("DIN PinFunc 20", "VR input 4 function");
            pinSettingNameToTextName.Add("DIN PinFunc 21", "DIN 3 function");
            // The "PinFunc2" keys repeat the same numbers for a second function slot, with " 2"
            // appended to each label. Example: "DIN PinFunc2 34" gives "Key input function 2".
            pinSettingNameToTextName.Add("DIN PinFunc2 1", "DIN 1 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 2", "DIN 2 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 3", "AIN 1 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 4", "AIN 2 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 5", "AIN 3 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 6", "AIN 4 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 7", "CAN DIN 1 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 8", "CAN DIN 2 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 9", "CAN DIN 3 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 10", "CAN DIN 4 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 11", "TracMod DIN 1 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 12", "TracMod DIN 2 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 13", "TracMod DIN 3 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 14", "TracMod DIN 4 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 15", "TracMod DIN 5 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 16", "TracMod DIN 6 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 24", "DIN 4 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 25", "DIN 5 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 26", "DIN 6 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 27", "DIN 7 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 30", "DIN 8 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 31", "DIN 9 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 32", "DIN 10 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 33", "DIN 11 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 34", "Key input function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 17", "VR input 1 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 18", "VR input 2 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 19", "VR input 3 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 20", "VR input 4 function 2");
            pinSettingNameToTextName.Add("DIN PinFunc2 21", "DIN 3 function 2");

            // USERAIN 1 to 4 reuse the labels of "DIN PinFunc 3" to "DIN PinFunc 6", so two
            // different keys show the same text, such as "AIN 1 function". A label therefore
            // cannot be mapped back to a single key. USERAIN numbers run from 1 to 22.
            pinSettingNameToTextName.Add("USERAIN 1 UseInputAsDIN PinFunc", "AIN 1 function");
            pinSettingNameToTextName.Add("USERAIN 2 UseInputAsDIN PinFunc", "AIN 2 function");
            pinSettingNameToTextName.Add("USERAIN 3 UseInputAsDIN PinFunc", "AIN 3 function");
            pinSettingNameToTextName.Add("USERAIN 4 UseInputAsDIN PinFunc", "AIN 4 function");
            pinSettingNameToTextName.Add("USERAIN 5 UseInputAsDIN PinFunc", "AIN 5 function");
            pinSettingNameToTextName.Add("USERAIN 6 UseInputAsDIN PinFunc", "AIN 6 function");
            pinSettingNameToTextName.Add("USERAIN 7 UseInputAsDIN PinFunc", "AIN 7 function");
            pinSettingNameToTextName.Add("USERAIN 8 UseInputAsDIN PinFunc", "AIN 8 function");

            pinSettingNameToTextName.Add("USERAIN 9 UseInputAsDIN PinFunc", "AIN 9 function");
            pinSettingNameToTextName.Add("USERAIN 10 UseInputAsDIN PinFunc", "AIN 10 function");
            pinSettingNameToTextName.Add("USERAIN 11 UseInputAsDIN PinFunc", "AIN 11 function");
            pinSettingNameToTextName.Add("USERAIN 12 UseInputAsDIN PinFunc", "AIN 12 function");
            pinSettingNameToTextName.Add("USERAIN 13 UseInputAsDIN PinFunc", "AIN 13 function");
            pinSettingNameToTextName.Add("USERAIN 14 UseInputAsDIN PinFunc", "AIN 14 function");
            pinSettingNameToTextName.Add("USERAIN 15 UseInputAsDIN PinFunc", "AIN 15 function");
            pinSettingNameToTextName.Add("USERAIN 16 UseInputAsDIN PinFunc", "AIN 16 function");

            pinSettingNameToTextName.Add("USERAIN 17 UseInputAsDIN PinFunc", "AIN 17 function");
            pinSettingNameToTextName.Add("USERAIN 18 UseInputAsDIN PinFunc", "AIN 18 function");
            pinSettingNameToTextName.Add("USERAIN 19 UseInputAsDIN PinFunc", "AIN 19 function");
            pinSettingNameToTextName.Add("USERAIN 20 UseInputAsDIN PinFunc", "AIN 20 function");
            pinSettingNameToTextName.Add("USERAIN 21 UseInputAsDIN PinFunc", "AIN 21 function");
            pinSettingNameToTextName.Add("USERAIN 22 UseInputAsDIN PinFunc", "AIN 22 function");


            // These are second-slot counterparts of the USERAIN keys above. The key ends in
            // "PinFunc2" with no space, unlike "DIN PinFunc2 n", where the number follows a space.
            pinSettingNameToTextName.Add("USERAIN 1 UseInputAsDIN PinFunc2", "AIN 1 function 2");
            pinSettingNameToTextName.Add("USERAIN 2 UseInputAsDIN PinFunc2", "AIN 2 function 2");
            pinSettingNameToTextName.Add("USERAIN 3 UseInputAsDIN PinFunc2", "AIN 3 function 2");
            pinSettingNameToTextName.Add("USERAIN 4 UseInputAsDIN PinFunc2", "AIN 4 function 2");
            pinSettingNameToTextName.Add("USERAIN 5 UseInputAsDIN PinFunc2", "AIN 5 function 2");
            pinSettingNameToTextName.Add("USERAIN 6 UseInputAsDIN PinFunc2", "AIN 6 function 2");
            pinSettingNameToTextName.Add("USERAIN 7 UseInputAsDIN PinFunc2", "AIN 7 function 2");
            pinSettingNameToTextName.Add("USERAIN 8 UseInputAsDIN PinFunc2", "AIN 8 function 2");

            pinSettingNameToTextName.Add("USERAIN 9 UseInputAsDIN PinFunc2", "AIN 9 function 2");
            pinSettingNameToTextName.Add("USERAIN 10 UseInputAsDIN PinFunc2", "AIN 10 function 2");
            pinSettingNameToTextName.Add("USERAIN 11 UseInputAsDIN PinFunc2", "AIN 11 function 2");
            pinSettingNameToTextName.Add("USERAIN 12 UseInputAsDIN PinFunc2", "AIN 12 function 2");
            pinSettingNameToTextName.Add("USERAIN 13 UseInputAsDIN PinFunc2", "AIN 13 function 2");
            pinSettingNameToTextName.Add("USERAIN 14 UseInputAsDIN PinFunc2", "AIN 14 function 2");
            pinSettingNameToTextName.Add("USERAIN 15 UseInputAsDIN PinFunc2", "AIN 15 function 2");
            pinSettingNameToTextName.Add("USERAIN 16 UseInputAsDIN PinFunc2", "AIN 16 function 2");

            pinSettingNameToTextName.Add("USERAIN 17 UseInputAsDIN PinFunc2", "AIN 17 function 2");
            pinSettingNameToTextName.Add("USERAIN 18 UseInputAsDIN PinFunc2", "AIN 18 function 2");
            pinSettingNameToTextName.Add("USERAIN 19 UseInputAsDIN PinFunc2", "AIN 19 function 2");
            pinSettingNameToTextName.Add("USERAIN 20 UseInputAsDIN PinFunc2", "AIN 20 function 2");
            pinSettingNameToTextName.Add("USERAIN 21 UseInputAsDIN PinFunc2", "AIN 21 function 2");
            pinSettingNameToTextName.Add("USERAIN 22 UseInputAsDIN PinFunc2", "AIN 22 function 2");

            // These cover two decoders with four inputs each. Key "SwitchDecoder 2 In 3 Pinfunc"
            // gives "Switchmultiplexer 2 function 3". Because the comparer is case-sensitive, the
            // same key spelled with "PinFunc" would return "???".
            pinSettingNameToTextName.Add("SwitchDecoder 1 In 1 Pinfunc", "Switchmultiplexer 1 function 1");
            pinSettingNameToTextName.Add("SwitchDecoder 1 In 2 Pinfunc", "Switchmultiplexer 1 function 2");
            pinSettingNameToTextName.Add("SwitchDecoder 1 In 3 Pinfunc", "Switchmultiplexer 1 function 3");
            pinSettingNameToTextName.Add("SwitchDecoder 1 In 4 Pinfunc", "Switchmultiplexer 1 function 4");

            pinSettingNameToTextName.Add("SwitchDecoder 2 In 1 Pinfunc", "Switchmultiplexer 2 function 1");
            pinSettingNameToTextName.Add("SwitchDecoder 2 In 2 Pinfunc", "Switchmultiplexer 2 function 2");
            pinSettingNameToTextName.Add("SwitchDecoder 2 In 3 Pinfunc", "Switchmultiplexer 2 function 3");
            pinSettingNameToTextName.Add("SwitchDecoder 2 In 4 Pinfunc", "Switchmultiplexer 2 function 4");
        }

        /// <summary>
        /// Returns the label for an exact key match and "???" for any other string, including an
        /// empty one. Example: "DIN PinFunc 34" gives "Key input function". A null settName makes
        /// ContainsKey throw ArgumentNullException rather than return "???".
        /// </summary>
        public string GetNameFromSettingName(string settName)
        {
            if (pinSettingNameToTextName.ContainsKey(settName))
                return pinSettingNameToTextName[settName];
            else
                return "???";
        }

        /// <summary>
        /// Reports whether a function code may be given to more than one pin. Codes 255 and 0
        /// return true before the scan; 0 has neither an enum member nor a list entry and is
        /// handled like NOTUSED. Otherwise the result is true only if some entry has this code and
        /// requirement ANY. Examples: 6 gives true, 88 gives true, 51 (INTERNALPULSE) gives false,
        /// and 3 (unlisted) gives false.
        /// </summary>
        public bool DINFunction_CanHaveDuplicates(int index)
        {
            if (index == (int)INPUTPINModes.NOTUSED) return true;
            if (index == 0) return true;

            foreach (var e in allFunctionsList)
            {
                // Both conditions sit in one test, so an entry with the right code but a
                // restricted requirement is skipped and the scan goes on. Since codes are unique
                // in the list, that path ends in false.
                if (e.Index == index && e.PinRequrements == PinRequrements.ANY)
                    return true;
            }
            // Reached both for restricted codes and for codes with no entry, so a false result
            // alone cannot tell the two apart.
            return false;
        }

        /// <summary>
        /// Returns the TextName of the first entry carrying the code, or "???" when none does.
        /// There is no early exit for 255 or 0, so both give "???", whereas GetShortNameFromIndex
        /// gives an empty string for them. Examples: 13 gives "Logging, run" and 174 gives "Chassis
        /// SPORT MODE".
        /// </summary>
        public string GetNameFromIndex(int index)
        {
            foreach (var e in allFunctionsList)
            {
                if (e.Index == index)
                    return e.TextName;
            }
            return "???";
        }

        /// <summary>
        /// Returns the ShortName of the first entry with the code. An empty string comes back for
        /// 255, for 0 and for any code without an entry, so an empty result cannot distinguish an
        /// unassigned slot from an unknown code. Example: 121 gives "Spd RL".
        /// </summary>
        public string GetShortNameFromIndex(int index)
        {
            // No list entry carries 255 or 0, so these early returns produce the same empty string
            // the scan would. They only skip walking the list.
            if (index == (int)INPUTPINModes.NOTUSED) return "";
            if (index == 0) return "";

            foreach (var e in allFunctionsList)
            {
                if (e.Index == index)
                    return e.ShortName;
            }
            return "";
        }
    }

}
