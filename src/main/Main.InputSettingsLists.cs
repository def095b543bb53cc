/*
 * Looks up setting objects in settingsHandler by text key and appends them to three collections.
 * allDINPinsSettingsList receives digital-input pin function settings. allAINClassSettingsList and
 * allAINClassSettingsNamesList receive analog class and destination settings together with a
 * display label for each. Keys are either built in loops that put a number into a fixed pattern or
 * written out in full, and each entry's position is set by the order of the adds. Any code that
 * reads these collections by index therefore depends on the order kept here. Nothing is cleared
 * first, so calling the method again appends a second copy of every entry.
 */
using System;
namespace main
{
	public partial class Main:System.Windows.Forms.Form
	{
	/// <summary>
	/// Appends 266 entries to allDINPinsSettingsList and 96 entries to each of
	/// allAINClassSettingsList and allAINClassSettingsNamesList, each value taken from the
	/// settingsHandler indexer. Every key string must therefore match a key that settingsHandler
	/// holds.
	/// </summary>
	private void FillInputSettingsLists()
	{
		//Digital inputs
	    for (int inputindex = 0; inputindex < 34; inputindex++)
	    {
	        // Turns the zero-based loop count into the one-based pin number used in the keys;
	        // inputindex runs 0 to 33, so pin_index runs 1 to 34.
	        int pin_index = (inputindex ) + 1;
	        // Both keys share the pin number and differ only in the PinFunc/PinFunc2 word, e.g.
	        // pin_index 7 gives "DIN PinFunc 7" and "DIN PinFunc2 7".
	        string setting_name = "DIN PinFunc " + pin_index.ToString();
	        string setting_name2 = "DIN PinFunc2 " + pin_index.ToString();
	        // The two functions of one pin are added back to back, so pin n sits at positions
	        // 2(n-1) and 2(n-1)+1. Pin 3, for example, lands at 4 and 5, and the loop as a whole
	        // fills positions 0 to 67.
	        allDINPinsSettingsList.Add(settingsHandler[setting_name]);
	        allDINPinsSettingsList.Add(settingsHandler[setting_name2]);
	    }
	    // Six virtual input functions follow the loop at positions 68 to 73.
	    allDINPinsSettingsList.Add(settingsHandler["Virtual inputs PinFunc 1"]);
	    allDINPinsSettingsList.Add(settingsHandler["Virtual inputs PinFunc 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["Virtual inputs PinFunc 3"]);
	    allDINPinsSettingsList.Add(settingsHandler["Virtual inputs PinFunc 4"]);
	    allDINPinsSettingsList.Add(settingsHandler["Virtual inputs PinFunc 5"]);
	    allDINPinsSettingsList.Add(settingsHandler["Virtual inputs PinFunc 6"]);
	    
	    // The first GPO block covers GPO 11 to 22 and then GPO 29 to 40, giving 24 entries at
	    // positions 74 to 97. GPO 1 to 10 and 23 to 28 get no "VDIN Func" key here.
	    allDINPinsSettingsList.Add(settingsHandler["GPO 11 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 12 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 13 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 14 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 15 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 16 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 17 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 18 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 19 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 20 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 21 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 22 VDIN Func"]);
	    // The numbering jumps from 22 straight to 29, so GPO 29 directly follows GPO 22 in the
	    // list (positions 85 and 86).
	    allDINPinsSettingsList.Add(settingsHandler["GPO 29 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 30 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 31 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 32 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 33 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 34 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 35 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 36 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 37 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 38 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 39 VDIN Func"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 40 VDIN Func"]);
	    
	    // The second GPO block starts at GPO 1 rather than 11 and still skips 23 to 28, giving 34
	    // entries at positions 98 to 131. Because the two GPO blocks differ in length, a GPO
	    // number does not sit at the same offset in both; GPO 11 is at 74 in the first block and
	    // 108 in the second.
	    allDINPinsSettingsList.Add(settingsHandler["GPO 1 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 2 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 3 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 4 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 5 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 6 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 7 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 8 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 9 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 10 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 11 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 12 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 13 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 14 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 15 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 16 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 17 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 18 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 19 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 20 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 21 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 22 VDIN Func 2"]);
	    // As in the first block, GPO 29 directly follows GPO 22, here at position 120.
	    allDINPinsSettingsList.Add(settingsHandler["GPO 29 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 30 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 31 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 32 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 33 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 34 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 35 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 36 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 37 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 38 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 39 VDIN Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["GPO 40 VDIN Func 2"]);
	    
	    // Keypad 1 first functions for keys 1 to 15 take positions 132 to 146.
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 1"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 3"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 4"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 5"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 6"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 7"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 8"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 9"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 10"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 11"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 12"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 13"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 14"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func 15"]);

	    // The second functions of the same 15 keys follow as a separate run at 147 to 161. Unlike
	    // the DIN loop, the two functions of one key are not adjacent; key n's pair is 15
	    // positions apart.
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 1"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 3"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 4"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 5"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 6"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 7"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 8"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 9"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 10"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 11"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 12"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 13"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 14"]);
	    allDINPinsSettingsList.Add(settingsHandler["CAN ECU Keypad 1 Func2 15"]);
	    
	    // OEMCAN entries are grouped by function, not interleaved: PinFunc 1 to 10 go to positions
	    // 162 to 171.
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 1"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 3"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 4"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 5"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 6"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 7"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 8"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 9"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc 10"]);
	    // PinFunc2 1 to 10 follow at 172 to 181, ten positions after their first-function
	    // partners.
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 1"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 2"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 3"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 4"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 5"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 6"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 7"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 8"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 9"]);
	    allDINPinsSettingsList.Add(settingsHandler["OEMCAN DIN PinFunc2 10"]);
	    

	    // Twenty-four CANInVal pin functions take positions 182 to 205. The same CANInVal numbers
	    // 1 to 24 appear again later, through their Destination keys, in the analog list.
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 1 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 2 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 3 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 4 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 5 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 6 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 7 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 8 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 9 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 10 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 11 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 12 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 13 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 14 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 15 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 16 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 17 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 18 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 19 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 20 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 21 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 22 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 23 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["CANInVal 24 Pinfunc"]);

	    // Eight BTSwitch pin functions take positions 206 to 213.
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 1 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 2 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 3 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 4 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 5 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 6 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 7 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["BTSwitch 8 Pinfunc"]);
	    

	    // USERAIN 1 to 22 used as digital inputs, first function at positions 214 to 235.
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 1 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 2 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 3 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 4 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 5 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 6 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 7 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 8 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 9 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 10 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 11 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 12 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 13 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 14 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 15 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 16 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 17 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 18 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 19 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 20 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 21 UseInputAsDIN PinFunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 22 UseInputAsDIN PinFunc"]);

	    // The second functions of USERAIN 1 to 22 take 236 to 257, so the two entries for USERAIN
	    // n are 22 positions apart.
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 1 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 2 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 3 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 4 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 5 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 6 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 7 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 8 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 9 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 10 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 11 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 12 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 13 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 14 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 15 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 16 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 17 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 18 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 19 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 20 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 21 UseInputAsDIN PinFunc2"]);
	    allDINPinsSettingsList.Add(settingsHandler["USERAIN 22 UseInputAsDIN PinFunc2"]);

	    // Two switch decoders with four inputs each are added decoder by decoder at positions 258
	    // to 265, the last of the 266 digital entries.
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 1 In 1 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 1 In 2 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 1 In 3 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 1 In 4 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 2 In 1 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 2 In 2 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 2 In 3 Pinfunc"]);
	    allDINPinsSettingsList.Add(settingsHandler["SwitchDecoder 2 In 4 Pinfunc"]);


		// From here on allAINClassSettingsList and allAINClassSettingsNamesList are kept parallel:
		// every block adds the same number of settings and labels in the same order, so index i in
		// one list gives the label for index i in the other. Adding a setting without its label,
		// or in a different order, shifts every later pairing.
		for (int inputindex = 0; inputindex < 22; inputindex++)
		{
	        // For inputindex 0 to 21 the remainder by 29 leaves the value unchanged, so
	        // input_index runs 1 to 22. Only a loop bound above 29 would make it wrap, for example
	        // inputindex 29 would give 1 again.
	        int input_index = ((inputindex) % 29) + 1;
	        // With input_index 5 the key is "USERAIN 5 Class"; these 22 settings fill positions 0
	        // to 21.
	        string setting_name = "USERAIN " + input_index.ToString() + " Class";
	        allAINClassSettingsList.Add(settingsHandler[setting_name]);
	        // The label is built separately from the key, so input_index 5 is shown as "AIN 5
	        // class" while the setting is looked up as "USERAIN 5 Class".
	        allAINClassSettingsNamesList.Add("AIN " + input_index.ToString() + " class");
		}
		// Twenty user table settings take positions 22 to 41. All 20 values are added before any
		// of their 20 labels, which still pairs correctly because both runs count 1 to 20 in the
		// same order.
		allAINClassSettingsList.Add(settingsHandler["UserTable1 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable2 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable3 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable4 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable5 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable6 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable7 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable8 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable9 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable10 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable11 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable12 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable13 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable14 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable15 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable16 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable17 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable18 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable19 AINClass"]);
		allAINClassSettingsList.Add(settingsHandler["UserTable20 AINClass"]);
		// The user table labels use the word "function" and the spelling "Usertable", which differ
		// from the keys above; pairing comes from position only, not from matching text.
		allAINClassSettingsNamesList.Add("Usertable 1 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 2 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 3 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 4 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 5 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 6 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 7 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 8 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 9 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 10 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 11 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 12 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 13 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 14 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 15 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 16 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 17 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 18 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 19 AIN function");
		allAINClassSettingsNamesList.Add("Usertable 20 AIN function");
		

		
		// The 24 CANInVal destination settings take positions 42 to 65.
		allAINClassSettingsList.Add(settingsHandler["CANInVal 1 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 2 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 3 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 4 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 5 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 6 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 7 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 8 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 9 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 10 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 11 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 12 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 13 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 14 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 15 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 16 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 17 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 18 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 19 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 20 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 21 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 22 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 23 Destination"]);
		allAINClassSettingsList.Add(settingsHandler["CANInVal 24 Destination"]);

		// These labels pair with the destinations above in the same 1 to 24 order, so "CAN Input 1
		// destination" sits at 42 in the names list.
		allAINClassSettingsNamesList.Add("CAN Input 1 destination");
		allAINClassSettingsNamesList.Add("CAN Input 2 destination");
		allAINClassSettingsNamesList.Add("CAN Input 3 destination");
		allAINClassSettingsNamesList.Add("CAN Input 4 destination");
		allAINClassSettingsNamesList.Add("CAN Input 5 destination");
		allAINClassSettingsNamesList.Add("CAN Input 6 destination");
		allAINClassSettingsNamesList.Add("CAN Input 7 destination");
		allAINClassSettingsNamesList.Add("CAN Input 8 destination");
		allAINClassSettingsNamesList.Add("CAN Input 9 destination");
		allAINClassSettingsNamesList.Add("CAN Input 10 destination");
		allAINClassSettingsNamesList.Add("CAN Input 11 destination");
		allAINClassSettingsNamesList.Add("CAN Input 12 destination");
		allAINClassSettingsNamesList.Add("CAN Input 13 destination");
		allAINClassSettingsNamesList.Add("CAN Input 14 destination");
		allAINClassSettingsNamesList.Add("CAN Input 15 destination");
		allAINClassSettingsNamesList.Add("CAN Input 16 destination");
		allAINClassSettingsNamesList.Add("CAN Input 17 destination");
		allAINClassSettingsNamesList.Add("CAN Input 18 destination");
		allAINClassSettingsNamesList.Add("CAN Input 19 destination");
		allAINClassSettingsNamesList.Add("CAN Input 20 destination");
		allAINClassSettingsNamesList.Add("CAN Input 21 destination");
		allAINClassSettingsNamesList.Add("CAN Input 22 destination");
		allAINClassSettingsNamesList.Add("CAN Input 23 destination");
		allAINClassSettingsNamesList.Add("CAN Input 24 destination");

		// SENT entries go channel by channel: SENT1 CH1, SENT2 CH1, SENT1 CH2, SENT2 CH2 at
		// positions 66 to 69.
		allAINClassSettingsList.Add(settingsHandler["SENT1 CH1 destination"]);
		allAINClassSettingsList.Add(settingsHandler["SENT2 CH1 destination"]);
		allAINClassSettingsList.Add(settingsHandler["SENT1 CH2 destination"]);
		allAINClassSettingsList.Add(settingsHandler["SENT2 CH2 destination"]);
		
		// The labels repeat the SENT key order exactly and must keep doing so for the pairing to
		// hold.
		allAINClassSettingsNamesList.Add("SENT1 CH1 destination");
		allAINClassSettingsNamesList.Add("SENT2 CH1 destination");
		allAINClassSettingsNamesList.Add("SENT1 CH2 destination");
		allAINClassSettingsNamesList.Add("SENT2 CH2 destination");

		// CANTEMP 1 to 4 take positions 70 to 73.
		allAINClassSettingsList.Add(settingsHandler["CANTEMP 1 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANTEMP 2 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANTEMP 3 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANTEMP 4 Class"]);
		
		// These labels say "destination" although the keys end in "Class"; only the order ties
		// each label to its setting.
		allAINClassSettingsNamesList.Add("CAN Module Temp 1 destination");
		allAINClassSettingsNamesList.Add("CAN Module Temp 2 destination");
		allAINClassSettingsNamesList.Add("CAN Module Temp 3 destination");
		allAINClassSettingsNamesList.Add("CAN Module Temp 4 destination");

		// CANAIN 1 to 5 take positions 74 to 78, paired with the five labels that follow in the
		// same order.
		allAINClassSettingsList.Add(settingsHandler["CANAIN 1 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANAIN 2 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANAIN 3 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANAIN 4 Class"]);
		allAINClassSettingsList.Add(settingsHandler["CANAIN 5 Class"]);
		
		allAINClassSettingsNamesList.Add("CAN Module AIN 1 destination");
		allAINClassSettingsNamesList.Add("CAN Module AIN 2 destination");
		allAINClassSettingsNamesList.Add("CAN Module AIN 3 destination");
		allAINClassSettingsNamesList.Add("CAN Module AIN 4 destination");
		allAINClassSettingsNamesList.Add("CAN Module AIN 5 destination");
		
		// Each remaining loop adds a setting and its label in the same pass, so they stay paired
		// by construction. This loop adds TracMod AIN 1 to 8 at positions 79 to 86.
		for (int inputindex = 0; inputindex < 8; inputindex++)
		{
	        int input_index = inputindex + 1;
	        string name = "TracMod AIN";
	        // The key is the name, a space, the number and " Class"; input_index 3 gives "TracMod
	        // AIN 3 Class", labelled "Traction Module AIN 3 class".
	        string setting_name = name+" " + input_index.ToString() + " Class";
	        allAINClassSettingsList.Add(settingsHandler[setting_name]);
        	allAINClassSettingsNamesList.Add("Traction Module AIN " + input_index.ToString() + " class");
		}
		
		// TracMod Temp 1 to 4 take positions 87 to 90, with keys such as "TracMod Temp 2 Class".
		for (int inputindex = 0; inputindex < 4; inputindex++)
		{
	        int input_index = inputindex + 1;
	        string name = "TracMod Temp";
	        string setting_name = name+" " + input_index.ToString() + " Class";
	        allAINClassSettingsList.Add(settingsHandler[setting_name]);
        	allAINClassSettingsNamesList.Add("Traction Module TEMP " + input_index.ToString() + " class");
		}
		
		// EThrottleModAIN 1 to 4 take positions 91 to 94. The name has no internal spaces, so
		// input_index 1 gives the key "EThrottleModAIN 1 Class" and the label "E-Throttle Module
		// AIN 1 class".
		for (int inputindex = 0; inputindex < 4; inputindex++)
		{
	        int input_index = inputindex + 1;
	        string name = "EThrottleModAIN";
	        string setting_name = name+" " + input_index.ToString() + " Class";
	        allAINClassSettingsList.Add(settingsHandler[setting_name]);
        	allAINClassSettingsNamesList.Add("E-Throttle Module AIN " + input_index.ToString() + " class");
		}
		// A single TPS AIN class setting closes both analog lists at position 95, making 96 paired
		// entries in total.
		allAINClassSettingsList.Add(settingsHandler["TPS AIN 1 Class"]);
		allAINClassSettingsNamesList.Add("TPS AIN class");
	}
	}
}
