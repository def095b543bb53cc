/*
 * Looks up output-pin function settings in settingsHandler by their string keys and sorts them
 * into group lists: AUX, IGN, INJ, virtual inputs, CAN module outputs and PDM1 pins. Each setting
 * except the PDM1 ones has an ECUSettingsHandler.ECUTypes mask added to
 * allOutputPinsECUAvailabilityList right after it, so that list grows in step with the groups. At
 * the end the AUX, IGN, INJ, virtual and CAN lists are concatenated into allOutputPinsSettingsList
 * in that order, the same order the masks were added in. If both lists start empty, index i of the
 * combined list and index i of the mask list describe the same pin. The PDM1 pin settings stay in
 * their own list and get no mask.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using FenleLin.ECUCom;

using SourceGrid;


namespace main
{
    public partial class Main : Form
    {
        /// <summary>
        /// Every step here only appends, and nothing in the method clears a list first. It
        /// therefore relies on the group lists, the mask list and the combined list being empty
        /// when it runs; a second call would add every setting and mask again. The index figures in
        /// the comments below assume that empty start.
        /// </summary>
        private void FillOutputSettingsLists()
        {
            // AUX comes first, so AUX 1 to AUX 30 take indices 0 to 29 in both the mask list and
            // the combined list. Each lookup is followed at once by its mask. Keep that pairing
            // when adding or removing a pin: a missing or extra mask shifts every later pin in
            // every later group onto its neighbour's mask.
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 1"]);
            // ALL is added as a single value. The narrower masks below are built with bitwise OR
            // of separate ECUTypes members, so each entry holds a set of types rather than one
            // type.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 4"]);
            // AUX 4 and AUX 5 get V1, PRO, RACE, SPORT and GEN2_RACE, which leaves out STREET. AUX
            // 9 further down does include STREET, so the masks do not narrow steadily from pin to
            // pin. Each pin's set has to be read from its own line.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 5"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 6"]);
            // AUX 6 and AUX 7 drop SPORT as well as STREET, leaving V1, PRO, RACE and GEN2_RACE.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 7"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 8"]);
            // AUX 8 returns to ALL even though the four pins before it are narrower. This shows
            // again that the order of pins says nothing about how wide their masks are.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 9"]);
            // AUX 9 carries the six named types V1, PRO, STREET, RACE, SPORT and GEN2_RACE. The
            // same six-member set reappears for IGN 5, IGN 6, INJ 5 and INJ 6.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.STREET | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 10"]);
            // AUX 10 is limited to PRO and GEN2_RACE. That is narrower than the masks of AUX 11
            // and AUX 12 that follow it.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 11"]);
            // AUX 11 and AUX 12 share PRO, RACE, SPORT and GEN2_RACE. Unlike AUX 4 and AUX 5, they
            // have no V1.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 12"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 13"]);
            // AUX 13 to AUX 16 share PRO, RACE and GEN2_RACE, at indices 12 to 15.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 14"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 15"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 16"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 17"]);
            // AUX 17 to AUX 30 are fourteen pins whose mask is PRO alone, at indices 16 to 29.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 18"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 19"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 20"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 21"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 22"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 23"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 24"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 25"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 26"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 27"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 28"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 29"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            auxPinsSettingsList.Add(settingsHandler["GPO PinFunc AUX 30"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO);
            // IGN follows AUX, so IGN 1 to IGN 12 take indices 30 to 41. IGN 1 to IGN 4 are marked
            // ALL.
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 5"]);
            // IGN 5 and IGN 6 use the six-type set that AUX 9 also uses, including STREET.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.STREET | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 6"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.STREET | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 7"]);
            // IGN 7 and IGN 8 use V1, PRO, RACE and GEN2_RACE, the same set as AUX 6 and AUX 7.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 8"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 9"]);
            // IGN 9 to IGN 12 use PRO with GEN2_RACE, the narrowest mask in this group.
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 10"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 11"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            ignPinsSettingsList.Add(settingsHandler["GPO PinFunc IGN 12"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            // INJ follows IGN, so INJ 1 to INJ 16 take indices 42 to 57. For INJ 1 to INJ 12 the
            // masks repeat the IGN pattern pin for pin: four ALL, two six-type, two four-type,
            // then PRO with GEN2_RACE.
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 5"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.STREET | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 6"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.STREET | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.SPORT | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 7"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 8"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 9"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 10"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 11"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 12"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            // INJ 13 to INJ 16 have no IGN counterpart. They continue the PRO with GEN2_RACE mask
            // of INJ 9 to INJ 12.
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 13"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 14"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 15"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            injPinsSettingsList.Add(settingsHandler["GPO PinFunc INJ 16"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE);
            // The six virtual-input output functions take indices 58 to 63. Every one of them is
            // marked ALL.
            allVirtualPinsSettingsList.Add(settingsHandler["Virtual inputs OutpFunc 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            allVirtualPinsSettingsList.Add(settingsHandler["Virtual inputs OutpFunc 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            allVirtualPinsSettingsList.Add(settingsHandler["Virtual inputs OutpFunc 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            allVirtualPinsSettingsList.Add(settingsHandler["Virtual inputs OutpFunc 4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            allVirtualPinsSettingsList.Add(settingsHandler["Virtual inputs OutpFunc 5"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            allVirtualPinsSettingsList.Add(settingsHandler["Virtual inputs OutpFunc 6"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            // The CAN module group adds 42 settings at indices 64 to 105, and every mask in it is
            // ALL. The key text varies in form. The first PWM key has no number, the next ones
            // append a digit with no space, and the other sub-groups put a space before the
            // number. A new key therefore has to be copied exactly rather than built from its
            // neighbours' pattern.
            canPinsSettingsList.Add(settingsHandler["CANMOD PWM Output Func"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PWM Output Func2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PWM Output Func3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PWM Output Func4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            // The two DBW output functions take indices 68 and 69, after the four PWM entries at
            // 64 to 67.
            canPinsSettingsList.Add(settingsHandler["CANMOD DBW Output Func 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD DBW Output Func 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            // The eight OUT8 output functions take indices 70 to 77.
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 5"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 6"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 7"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD OUT8 Output Func 8"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            // The eight Trac output functions take indices 78 to 85.
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 5"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 6"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 7"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD Trac Output Func 8"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            // The twenty "CANMOD PDM1 Output Func" keys take indices 86 to 105 and belong to the
            // CAN list. They are separate settings from the "PDM1 PinFunction" keys further down,
            // which go to pdmPinsSettingsList instead.
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 1"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 2"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 3"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 4"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 5"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 6"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 7"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 8"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 9"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 10"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 11"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 12"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 13"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 14"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 15"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 16"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 17"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 18"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 19"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            canPinsSettingsList.Add(settingsHandler["CANMOD PDM1 Output Func 20"]);
            allOutputPinsECUAvailabilityList.Add(ECUSettingsHandler.ECUTypes.ALL);
            // The twenty PDM1 pin functions get no mask and are never added to
            // allOutputPinsSettingsList. That is why the mask list stays the same length as the
            // combined list. Adding a mask here would shift nothing now, since PDM comes last, but
            // it would make the mask list one entry longer than the combined list for each such
            // mask.
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 1"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 2"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 3"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 4"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 5"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 6"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 7"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 8"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 9"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 10"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 11"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 12"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 13"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 14"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 15"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 16"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 17"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 18"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 19"]);
            pdmPinsSettingsList.Add(settingsHandler["PDM1 PinFunction 20"]);
            // The order of these AddRange calls must match the order in which the blocks above
            // added their masks: AUX, IGN, INJ, virtual, then CAN. Swapping two of these lines
            // without also moving the matching blocks would pair every pin in the swapped groups
            // with another pin's ECU mask.
            allOutputPinsSettingsList.AddRange(auxPinsSettingsList);
            allOutputPinsSettingsList.AddRange(ignPinsSettingsList);
            allOutputPinsSettingsList.AddRange(injPinsSettingsList);
            allOutputPinsSettingsList.AddRange(allVirtualPinsSettingsList);
            // CAN goes last. The combined list ends with 30 + 12 + 16 + 6 + 42 = 106 entries, the
            // same as the number of masks added above.
            allOutputPinsSettingsList.AddRange(canPinsSettingsList);
        }
    }
}
