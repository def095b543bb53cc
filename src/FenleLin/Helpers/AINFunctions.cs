/*
 * Builds a fixed catalogue of analog input functions and answers name lookups by function code.
 * Each entry pairs a display name and short label with a numeric code and the class of pin it
 * needs. The constructor fills the public list in a set order. Both lookup methods walk that list
 * from the start and return the first entry whose code matches, so insertion order decides which
 * entry answers when a code repeats. Many codes appear twice, once under WIRED_TEMP and once under
 * WIRED_05V, so filtering by pin class can offer a function for either wiring, while code lookups
 * only ever see the earlier entry.
 */
using FenleLin;
using System;
using System.Collections.Generic;
using System.Text;

namespace FenleLin.Helpers
{
    /// <summary>
    /// Holds the catalogue as instance state, so each new AINFunctions rebuilds the full list of 88
    /// entries in its constructor.
    /// </summary>
    public class AINFunctions
    {
        /// <summary>
        /// Pin classes an input function can be placed on; the explicit numbers fix each member's
        /// integer value, so reordering members does not change what a stored or cast value means.
        /// </summary>
        public enum AINSensorClassInputTypes
        {
            WIRED_TEMP = 0,
            WIRED_05V = 1,
            /// <summary>
            /// In the list below this class is carried by the engine RPM entry and the wheel,
            /// driveshaft and transmission speed entries.
            /// </summary>
            INTERNAL = 2,
            /// <summary>
            /// In the list below only the "Not used" entry carries this class.
            /// </summary>
            ANY = 3,
            /// <summary>
            /// A 0-5 V input with a pull-up resistor.
            /// </summary>
            WIRED_05V_PULLUP = 4,
            /// <summary>
            /// A flex fuel sensor's fuel temperature output at 50 Hz.
            /// </summary>
            FUELTEMP_50HZ = 5
        }

        /// <summary>
        /// One catalogue row; the fields are public and not readonly, so they can still be changed
        /// after the constructor sets them.
        /// </summary>
        public class AINInputFunction
        {
            public string TextName;
            public string ShortName;
            /// <summary>
            /// Function code used as the lookup key; it is neither unique nor the row's position,
            /// e.g. code 121 sits at list positions 2 and 31.
            /// </summary>
            public int Index;
            /// <summary>
            /// Pin class that may host this function; the same Index can appear on rows with
            /// different classes.
            /// </summary>
            public AINSensorClassInputTypes PinRequrements;

            public AINInputFunction(string textName, string shortName, int index, AINSensorClassInputTypes pinRequrements)
            {
                TextName = textName;
                ShortName = shortName;
                Index = index;
                PinRequrements = pinRequrements;
            }
        }

        /// <summary>
        /// Public and mutable; rows appended after construction are searched after the built-in
        /// ones, so they can never change the names returned for a code already present.
        /// </summary>
        public List<AINInputFunction> allFunctionsList = new List<AINInputFunction>();

        /// <summary>
        /// Adds rows in three runs: temperature-class rows, then 0-5 V rows, then a longer 0-5 V
        /// run mixed with INTERNAL rows; moving a row between runs can change which duplicate a
        /// lookup returns.
        /// </summary>
        public AINFunctions()
        {
            // Code 0 has an empty short name, so GetShortNameFromIndex(0) returns the same "" as
            // an unknown code.
            allFunctionsList.Add(new AINInputFunction("Not used", "", 0, AINSensorClassInputTypes.ANY));
            // Code 1 also appears later as the 0-5 V "User-defined input"; because this row comes
            // first, GetNameFromIndex(1) returns "User-defined temperature input".
            allFunctionsList.Add(new AINInputFunction("User-defined temperature input", "", 1, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Coolant temperature sensor", "CLT", 121, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Differential Temperature", "Diff Temp", 160, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Intake temperature sensor", "IAT", 122, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Engine Compartment temperature sensor", "Comp. Temp", 113, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Engine Oil Temperature", "Oil Temp", 154, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Gear position sensor", "Gear Pos", 103, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Multi position switch 1", "Multipos 1", 117, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Multi position switch 2", "Multipos 2", 118, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Multi position switch 3", "Multipos 3", 144, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Switch Decoder 1", "Decode 1", 229, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Switch Decoder 2", "Decode 2", 230, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Tune selector", "Tune sel", 119, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Transmission Temperature", "Trans temp", 159, AINSensorClassInputTypes.WIRED_TEMP));
            // Codes 151 and 152 are repeated in the 0-5 V run with identical names, so either copy
            // gives the same lookup result.
            allFunctionsList.Add(new AINInputFunction("Fuel Level 1 (0-100%)", "Fuel Lev 1", 151, AINSensorClassInputTypes.WIRED_TEMP));
            allFunctionsList.Add(new AINInputFunction("Fuel Level 2 (0-100%)", "Fuel Lev 2", 152, AINSensorClassInputTypes.WIRED_TEMP)); ;

            // Start of the 0-5 V run; rows here whose code already appeared above are reachable
            // only by filtering on PinRequrements, not through the index lookups.
            allFunctionsList.Add(new AINInputFunction("User-defined input", "", 1, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("AC pressure sensor", "AC Pres", 112, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Accelerometer, X", "Acc X", 123, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Accelerometer, Y", "Acc Y", 124, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Accelerometer, Z", "Acc Z", 125, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("CAN System Exhaust valve", "Ex flap", 153, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("CAN System Fuel Consumption Meter", "Fuel cons", 155, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("CAN System Torque Value", "Torque", 156, AINSensorClassInputTypes.WIRED_05V));
            // Codes 231 and 232 share the short name "duty", so a short label alone cannot be
            // mapped back to a single code.
            allFunctionsList.Add(new AINInputFunction("CAN System Power steering control (0-100%)", "duty", 231, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("CAN System EKP control (0-100%)", "duty", 232, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Fuel Level 1 (0-100%)", "Fuel Lev 1", 151, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Fuel Level 2 (0-100%)", "Fuel Lev 2", 152, AINSensorClassInputTypes.WIRED_05V)); ;

            // From here the list repeats several temperature-run codes (121, 160, 154, 113, 103,
            // 117, 118, 144, 122, 159, 229, 230, 119) under WIRED_05V.
            allFunctionsList.Add(new AINInputFunction("Crankcase Pressure", "Crankp.", 162, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Coolant Temperature Sensor", "CLT", 121, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Coolant Pressure", "Cool pres", 158, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Differential Temperature", "Diff Temp", 160, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("E-Throttle 1, position BACKUP", "Thr 1 back", 202, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("E-Throttle 1, position MAIN", "Thr 1 main", 201, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("E-Throttle 2, position BACKUP", "Thr 2 back", 206, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("E-Throttle 2, position MAIN", "Thr 2 main", 205, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("E-Throttle, pedal position BACKUP", "Pedal back", 204, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("E-Throttle, pedal position MAIN", "Pedal main", 203, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Wastegate Position 1", "Wgate 1", 210, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Wastegate Position 2", "Wgate 2", 211, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 1", "EGT 1", 130, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 2", "EGT 2", 131, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 3", "EGT 3", 132, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 4", "EGT 4", 133, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 5", "EGT 5", 134, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 6", "EGT 6", 135, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 7", "EGT 7", 136, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("EGT Sensor 8", "EGT 8", 137, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Engine Oil Pressure", "Oil pres", 150, AINSensorClassInputTypes.WIRED_05V));
            // Code 154 first appears as the WIRED_TEMP row with short name "Oil Temp", so
            // GetShortNameFromIndex(154) returns "Oil Temp" and never this row's "Oil temp".
            allFunctionsList.Add(new AINInputFunction("Engine Oil Temperature", "Oil temp", 154, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Engine compartment temperature sensor", "Comp temp", 113, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Ethanol % sensor (analog) (0-100%)", "E85 sens", 114, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("External BARO-sensor (kPa)", "Baro", 111, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("External MAP-sensor (kPa)", "MAP", 100, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("External MAP-sensor CAM reference (kPa)", "Cam MAP", 145, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("External wastegate pressure-sensor (kPa)", "WG pres", 110, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Fuel pressure sensor 1 (kPa)", "Fuel pres1", 115, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Fuel pressure sensor 2 (kPa)", "Fuel pres2", 116, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Gear position sensor", "Gear pos", 103, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Intake temperature sensor", "IAT", 122, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank A", "LambdaA", 101, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank B", "LambdaB", 102, AINSensorClassInputTypes.WIRED_05V));
            // Banks C to H use codes 94 to 99, below the 101 and 102 of banks A and B, so code
            // order does not follow bank letters.
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank C", "LambdaC", 94, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank D", "LambdaD", 95, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank E", "LambdaE", 96, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank F", "LambdaF", 97, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank G", "LambdaG", 98, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Lambda sensor bank H", "LambdaH", 99, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Multi position switch 1", "Multipos 1", 117, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Multi position switch 2", "Multipos 2", 118, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Multi position switch 3", "Multipos 3", 144, AINSensorClassInputTypes.WIRED_05V));
            // An INTERNAL row placed inside the 0-5 V run; the pin class comes from
            // PinRequrements, not from where a row sits in the list.
            allFunctionsList.Add(new AINInputFunction("RPM, Engine (not for fuel/ignition control)", "RPM", 228, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Throttle position sensor (0-100%)", "TPS", 126, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Transmission Temperature", "Trans temp", 159, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Pattern generator RPM", "Pat gen", 120, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Shift Force sensor", "Strain", 161, AINSensorClassInputTypes.WIRED_05V));
            // Codes 220 to 227 are all INTERNAL, and none of them also appears as a wired row.
            allFunctionsList.Add(new AINInputFunction("Speed, Driveshaft RPM", "Spd Drvsht", 225, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Front Left", "Spd FL", 222, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Front Right", "Spd FR", 223, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Front", "Spd F", 227, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Rear Left", "Spd RL", 220, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Rear Right", "Spd RR", 221, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Rear", "Spd R", 226, AINSensorClassInputTypes.INTERNAL));
            allFunctionsList.Add(new AINInputFunction("Speed, Transmission Input RPM", "Spd In", 224, AINSensorClassInputTypes.INTERNAL));
            // The earlier WIRED_TEMP row for code 229 has short name "Decode 1", so
            // GetShortNameFromIndex(229) returns that rather than "Decoder 1".
            allFunctionsList.Add(new AINInputFunction("Switch Decoder 1", "Decoder 1", 229, AINSensorClassInputTypes.WIRED_05V));
            allFunctionsList.Add(new AINInputFunction("Switch Decoder 2", "Decoder 2", 230, AINSensorClassInputTypes.WIRED_05V));
            // Code 119 first appears with short name "Tune sel", so that is what
            // GetShortNameFromIndex(119) returns, not "Tuen sel".
            allFunctionsList.Add(new AINInputFunction("Tune selector", "Tuen sel", 119, AINSensorClassInputTypes.WIRED_05V));
        }

        /// <summary>
        /// Linear scan over the list in insertion order that returns the first matching row's
        /// TextName; with no match, e.g. code 999, it falls through to "???".
        /// </summary>
        public string GetNameFromIndex(int index)
        {
            foreach (AINInputFunction inputFunction in allFunctionsList)
            {
                // Returning at the first hit is what makes earlier rows win for repeated codes
                // such as 1, 121 or 154.
                if (inputFunction.Index == index) return inputFunction.TextName;
            }
            // Returned only when no row carries the code, so a blank result never means an unknown
            // code here.
            return "???";
        }

        /// <summary>
        /// Same first-match scan as GetNameFromIndex, but returns ShortName.
        /// </summary>
        public string GetShortNameFromIndex(int index)
        {


            foreach (AINInputFunction inputFunction in allFunctionsList)
            {
                // For a repeated code this returns the earlier row's label, which can differ in
                // spelling from the later one (154, 229, 230, 119).
                if (inputFunction.Index == index) return inputFunction.ShortName;
            }
            // An unknown code gives "", which cannot be told apart from rows whose ShortName is
            // empty, such as codes 0 and 1.
            return "";
        }

    }
}
