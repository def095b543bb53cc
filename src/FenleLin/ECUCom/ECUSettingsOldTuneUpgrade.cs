/*
 * Converts a settings save file in the older layout, where each table is a set of separate axis,
 * size, data-item and mode settings, into the current target handler's dynamic tables.
 * ImportSettings builds a temporary handler that shares the target's realtime data handler. It
 * seeds that handler from the defaults save file beside the executable and reads the import file
 * over it. It then copies each old table or list into the target's "<name> data" dynamic table.
 * Two-dimensional tables pass through private overloads that resolve names to indices, clamp sizes
 * and then write. Lists go through the static ConvertOldListToDynamicTable.
 */
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace FenleLin.ECUCom
{
    /// <summary>
    /// Holds no state of its own besides NewSettingsHandler, so nothing from one ImportSettings
    /// call is kept on the instance for the next.
    /// </summary>
    public class ECUSettingsOldTuneUpgrade
    {
        /// <summary>
        /// Leaves NewSettingsHandler null; callers assign it through the property before calling
        /// ImportSettings or reading RTDataHandler, since both dereference it.
        /// </summary>
        public ECUSettingsOldTuneUpgrade()
        {
        }

        /// <summary>
        /// Target of the import. Every destination lookup uses its indexer with the table name plus
        /// " data", and ImportSettings sets its IsLoading flag and raises its loading-completed
        /// event. It is also the source of the realtime data handler that the temporary old handler
        /// is given.
        /// </summary>
        public ECUSettingsHandler NewSettingsHandler { set; get; }

        /// <summary>
        /// Forwards to the target's realtime data handler rather than keeping one, so the axis
        /// links made in the core copy and the link set up in ImportSettings refer to the same
        /// instance. Reading it while NewSettingsHandler is null throws a NullReferenceException.
        /// </summary>
        public ECURealtimeDataHandler RTDataHandler
        {
            get
            {
                return NewSettingsHandler.RTDataHandler;
            }
        }

        /// <summary>
        /// The steps run in a fixed order: link realtime data, load item definitions, load
        /// defaults, raise loaded events, save as defaults, load importPath, reload defaults with
        /// the imported version, then copy tables into the target. Every copy reads values from the
        /// temporary handler, so all loads finish before the first copy. The idle and ALPL branches
        /// choose, for the same destination tables, either a two-dimensional copy or a list
        /// conversion, never both.
        /// </summary>
        public void ImportSettings(string importPath)
        {
            /* INITALIZE SETTINGS FROM DEFAULT AND THEN LOAD THEM INTO HANDLER 2*/
            ECUSettingsHandler ECUSettingsOldHandler = new ECUSettingsHandler();
            //Link the two solution handlers
            ECUSettingsOldHandler.RTDataHandler = NewSettingsHandler.RTDataHandler;
            //Initialize dynamic tables of old settings with defaults
            ECUSettingsOldHandler.LoadItemsFromXMLFile(true);
            //Import settings
            ECUSettingsOldHandler.LoadSettingsFromFile(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\" + "default_v108.FenleLin-save", false);

            // Runs after the defaults file is loaded and before the import file is read, so these
            // events and whatever the next call records reflect the defaults file rather than the
            // imported values.
            ECUSettingsOldHandler.SendLoadedEventForAllUpdatedSettings();
            ECUSettingsOldHandler.SaveCurrentAsDefaultSettings();

            
            //Import old work copy from path
            ECUSettingsOldHandler.LoadSettingsFromFile(importPath, false);
            // The version recorded here is the one read from the imported file. The following
            // reload of the defaults file passes it along with ControllerId.ANY and true, so that
            // reload is tied to the imported file's version rather than the current one.
            Debug.WriteLine("Import verison: " + ECUSettingsOldHandler.loadedFileSoftwareVersion.ToString());

            //Delete any custom fields                      
            ECUSettingsOldHandler.LoadSettingsFromFile(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\" + "default_v108.FenleLin-save", ECUSettingsOldHandler.loadedFileSoftwareVersion, ECUSetting.ControllerId.ANY, true);            

            // Set on the target before the first table write and cleared only after the last, so
            // every destination change below happens while the target reports that it is loading.
            NewSettingsHandler.IsLoading = true;

            /* Import the normal variable axis tables */
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "VE Table 1", "VE Table 1 RPM axis", "VE Table 1 Load axis", "VE Table 1", "VE Table 1 X size", "VE Table 1 Y size", "VE Table 1 X dataitem", "VE Table 1 Y dataitem", "VE Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Lambda Table 1", "Lambda Table 1 RPM axis", "Lambda Table 1 Load axis", "Lambda Table 1", "Lambda Table 1 X size", "Lambda Table 1 Y size", "Lambda Table 1 X dataitem", "Lambda Table 1 Y dataitem", "Lambda Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "IgnAdv Table 1", "IgnAdv Table 1 RPM axis", "IgnAdv Table 1 Load axis", "IgnAdv Table 1", "IgnAdv Table 1 X size", "IgnAdv Table 1 Y size", "IgnAdv Table 1 X dataitem", "IgnAdv Table 1 Y dataitem", "IgnAdv Table 1 InterpolateMode");
            // Here the data setting is the table name plus " data", so the old values come from
            // "ShiftLockout Max RPM data". The destination is found under that same name in the
            // target handler.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ShiftLockout Max RPM", "ShiftLockout Max RPM X axis", "ShiftLockout Max RPM Y axis", "ShiftLockout Max RPM data", "ShiftLockout Max RPM X size", "ShiftLockout Max RPM Y size", "ShiftLockout Max RPM X dataitem", "ShiftLockout Max RPM Y dataitem", "ShiftLockout Max RPM InterpolateMode");

            // The knock control tables follow the same pattern. Each call is independent of the
            // others, so their order only changes the order in which the target's tables are
            // written.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "KnockCtrl RetRange", "KnockCtrl RetRange X axis", "KnockCtrl RetRange Y axis", "KnockCtrl RetRange data", "KnockCtrl RetRange X size", "KnockCtrl RetRange Y size", "KnockCtrl RetRange X dataitem", "KnockCtrl RetRange Y dataitem", "KnockCtrl RetRange InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "KnockCtrl AdvRate", "KnockCtrl AdvRate X axis", "KnockCtrl AdvRate Y axis", "KnockCtrl AdvRate data", "KnockCtrl AdvRate X size", "KnockCtrl AdvRate Y size", "KnockCtrl AdvRate X dataitem", "KnockCtrl AdvRate Y dataitem", "KnockCtrl AdvRate InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "KnockCtrl Sens", "KnockCtrl Sens X axis", "KnockCtrl Sens Y axis", "KnockCtrl Sens data", "KnockCtrl Sens X size", "KnockCtrl Sens Y size", "KnockCtrl Sens X dataitem", "KnockCtrl Sens Y dataitem", "KnockCtrl Sens InterpolateMode");

            // Trace for "Extra Fuel Table 1": the X and Y dataitem settings are read as integers.
            // The X and Y size settings are read and capped at the array size of "Extra Fuel Table
            // 1 data". The capped sizes decide how many axis points and cells reach
            // NewSettingsHandler["Extra Fuel Table 1 data"].
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Extra Fuel Table 1", "Extra Fuel Table 1 X axis", "Extra Fuel Table 1 Y axis", "Extra Fuel Table 1 data", "Extra Fuel Table 1 X size", "Extra Fuel Table 1 Y size", "Extra Fuel Table 1 X dataitem", "Extra Fuel Table 1 Y dataitem", "Extra Fuel Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Extra Fuel Table 2", "Extra Fuel Table 2 X axis", "Extra Fuel Table 2 Y axis", "Extra Fuel Table 2 data", "Extra Fuel Table 2 X size", "Extra Fuel Table 2 Y size", "Extra Fuel Table 2 X dataitem", "Extra Fuel Table 2 Y dataitem", "Extra Fuel Table 2 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Extra Fuel Table 3", "Extra Fuel Table 3 X axis", "Extra Fuel Table 3 Y axis", "Extra Fuel Table 3 data", "Extra Fuel Table 3 X size", "Extra Fuel Table 3 Y size", "Extra Fuel Table 3 X dataitem", "Extra Fuel Table 3 Y dataitem", "Extra Fuel Table 3 InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Extra Ign Table 1", "Extra Ign Table 1 X axis", "Extra Ign Table 1 Y axis", "Extra Ign Table 1 data", "Extra Ign Table 1 X size", "Extra Ign Table 1 Y size", "Extra Ign Table 1 X dataitem", "Extra Ign Table 1 Y dataitem", "Extra Ign Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Extra Ign Table 2", "Extra Ign Table 2 X axis", "Extra Ign Table 2 Y axis", "Extra Ign Table 2 data", "Extra Ign Table 2 X size", "Extra Ign Table 2 Y size", "Extra Ign Table 2 X dataitem", "Extra Ign Table 2 Y dataitem", "Extra Ign Table 2 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Extra Ign Table 3", "Extra Ign Table 3 X axis", "Extra Ign Table 3 Y axis", "Extra Ign Table 3 data", "Extra Ign Table 3 X size", "Extra Ign Table 3 Y size", "Extra Ign Table 3 X dataitem", "Extra Ign Table 3 Y dataitem", "Extra Ign Table 3 InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ShiftCut TimeTable", "ShiftCut TimeTable X axis", "ShiftCut TimeTable Y axis", "ShiftCut TimeTable data", "ShiftCut TimeTable X size", "ShiftCut TimeTable Y size", "ShiftCut TimeTable X dataitem", "ShiftCut TimeTable Y dataitem", "ShiftCut TimeTable InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "DownShiftCut TimeTable", "DownShiftCut TimeTable X axis", "DownShiftCut TimeTable Y axis", "DownShiftCut TimeTable data", "DownShiftCut TimeTable X size", "DownShiftCut TimeTable Y size", "DownShiftCut TimeTable X dataitem", "DownShiftCut TimeTable Y dataitem", "DownShiftCut TimeTable InterpolateMode");

            // The user tables are copied with the data sources stored in the old file, so whatever
            // realtime item each old axis used becomes the new axis source unchanged.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "UserTable1", "UserTable1 X axis", "UserTable1 Y axis", "UserTable1 data", "UserTable1 X size", "UserTable1 Y size", "UserTable1 X dataitem", "UserTable1 Y dataitem", "UserTable1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "UserTable2", "UserTable2 X axis", "UserTable2 Y axis", "UserTable2 data", "UserTable2 X size", "UserTable2 Y size", "UserTable2 X dataitem", "UserTable2 Y dataitem", "UserTable2 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "UserTable3", "UserTable3 X axis", "UserTable3 Y axis", "UserTable3 data", "UserTable3 X size", "UserTable3 Y size", "UserTable3 X dataitem", "UserTable3 Y dataitem", "UserTable3 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "UserTable4", "UserTable4 X axis", "UserTable4 Y axis", "UserTable4 data", "UserTable4 X size", "UserTable4 Y size", "UserTable4 X dataitem", "UserTable4 Y dataitem", "UserTable4 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "UserTable5", "UserTable5 X axis", "UserTable5 Y axis", "UserTable5 data", "UserTable5 X size", "UserTable5 Y size", "UserTable5 X dataitem", "UserTable5 Y dataitem", "UserTable5 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "UserTable6", "UserTable6 X axis", "UserTable6 Y axis", "UserTable6 data", "UserTable6 X size", "UserTable6 Y size", "UserTable6 X dataitem", "UserTable6 Y dataitem", "UserTable6 InterpolateMode");

            // The three GPPWM tables are separate old settings and are written to three separate
            // destinations; nothing ties them together during import.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPPWM1 Table 1", "GPPWM1 Table 1 X axis", "GPPWM1 Table 1 Y axis", "GPPWM1 Table 1 data", "GPPWM1 Table 1 X size", "GPPWM1 Table 1 Y size", "GPPWM1 Table 1 X dataitem", "GPPWM1 Table 1 Y dataitem", "GPPWM1 Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPPWM2 Table 1", "GPPWM2 Table 1 X axis", "GPPWM2 Table 1 Y axis", "GPPWM2 Table 1 data", "GPPWM2 Table 1 X size", "GPPWM2 Table 1 Y size", "GPPWM2 Table 1 X dataitem", "GPPWM2 Table 1 Y dataitem", "GPPWM2 Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPPWM3 Table 1", "GPPWM3 Table 1 X axis", "GPPWM3 Table 1 Y axis", "GPPWM3 Table 1 data", "GPPWM3 Table 1 X size", "GPPWM3 Table 1 Y size", "GPPWM3 Table 1 X dataitem", "GPPWM3 Table 1 Y dataitem", "GPPWM3 Table 1 InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Speedlimiter SpeedTable", "Speedlimiter SpeedTable X axis", "Speedlimiter SpeedTable Y axis", "Speedlimiter SpeedTable data", "Speedlimiter SpeedTable X size", "Speedlimiter SpeedTable Y size", "Speedlimiter SpeedTable X dataitem", "Speedlimiter SpeedTable Y dataitem", "Speedlimiter SpeedTable InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Shiftcut Retard Angle", "Shiftcut Retard Angle X axis", "Shiftcut Retard Angle Y axis", "Shiftcut Retard Angle data", "Shiftcut Retard Angle X size", "Shiftcut Retard Angle Y size", "Shiftcut Retard Angle X dataitem", "Shiftcut Retard Angle Y dataitem", "Shiftcut Retard Angle InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Shiftcut Retard Time", "Shiftcut Retard Time X axis", "Shiftcut Retard Time Y axis", "Shiftcut Retard Time data", "Shiftcut Retard Time X size", "Shiftcut Retard Time Y size", "Shiftcut Retard Time X dataitem", "Shiftcut Retard Time Y dataitem", "Shiftcut Retard Time InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Shiftcut Retard BackTime", "Shiftcut Retard BackTime X axis", "Shiftcut Retard BackTime Y axis", "Shiftcut Retard BackTime data", "Shiftcut Retard BackTime X size", "Shiftcut Retard BackTime Y size", "Shiftcut Retard BackTime X dataitem", "Shiftcut Retard BackTime Y dataitem", "Shiftcut Retard BackTime InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ThrottleBlip Time", "ThrottleBlip Time X axis", "ThrottleBlip Time Y axis", "ThrottleBlip Time data", "ThrottleBlip Time X size", "ThrottleBlip Time Y size", "ThrottleBlip Time X dataitem", "ThrottleBlip Time Y dataitem", "ThrottleBlip Time InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ThrottleBlip Air", "ThrottleBlip Air X axis", "ThrottleBlip Air Y axis", "ThrottleBlip Air data", "ThrottleBlip Air X size", "ThrottleBlip Air Y size", "ThrottleBlip Air X dataitem", "ThrottleBlip Air Y dataitem", "ThrottleBlip Air InterpolateMode");

            // Every call from here to the afterstart table uses the same name-based form. Each of
            // the nine names is looked up in the old handler, and the target's dynamic table is
            // looked up under the first argument plus " data".
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "IgnitionSplit Table", "IgnitionSplit Table X axis", "IgnitionSplit Table Y axis", "IgnitionSplit Table data", "IgnitionSplit Table X size", "IgnitionSplit Table Y size", "IgnitionSplit Table X dataitem", "IgnitionSplit Table Y dataitem", "IgnitionSplit Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "VVT Intake Target Table", "VVT Intake Target Table X axis", "VVT Intake Target Table Y axis", "VVT Intake Target Table data", "VVT Intake Target Table X size", "VVT Intake Target Table Y size", "VVT Intake Target Table X dataitem", "VVT Intake Target Table Y dataitem", "VVT Intake Target Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "VVT Exhaust Target Table", "VVT Exhaust Target Table X axis", "VVT Exhaust Target Table Y axis", "VVT Exhaust Target Table data", "VVT Exhaust Target Table X size", "VVT Exhaust Target Table Y size", "VVT Exhaust Target Table X dataitem", "VVT Exhaust Target Table Y dataitem", "VVT Exhaust Target Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Boost Extra 1 Table", "Boost Extra 1 Table X axis", "Boost Extra 1 Table Y axis", "Boost Extra 1 Table data", "Boost Extra 1 Table X size", "Boost Extra 1 Table Y size", "Boost Extra 1 Table X dataitem", "Boost Extra 1 Table Y dataitem", "Boost Extra 1 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Boost Extra 2 Table", "Boost Extra 2 Table X axis", "Boost Extra 2 Table Y axis", "Boost Extra 2 Table data", "Boost Extra 2 Table X size", "Boost Extra 2 Table Y size", "Boost Extra 2 Table X dataitem", "Boost Extra 2 Table Y dataitem", "Boost Extra 2 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Boost Extra 3 Table", "Boost Extra 3 Table X axis", "Boost Extra 3 Table Y axis", "Boost Extra 3 Table data", "Boost Extra 3 Table X size", "Boost Extra 3 Table Y size", "Boost Extra 3 Table X dataitem", "Boost Extra 3 Table Y dataitem", "Boost Extra 3 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "RevLimit Table", "RevLimit Table X axis", "RevLimit Table Y axis", "RevLimit Table data", "RevLimit Table X size", "RevLimit Table Y size", "RevLimit Table X dataitem", "RevLimit Table Y dataitem", "RevLimit Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TracMod AOUT 1 Table", "TracMod AOUT 1 Table X axis", "TracMod AOUT 1 Table Y axis", "TracMod AOUT 1 Table data", "TracMod AOUT 1 Table X size", "TracMod AOUT 1 Table Y size", "TracMod AOUT 1 Table X dataitem", "TracMod AOUT 1 Table Y dataitem", "TracMod AOUT 1 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TracMod AOUT 2 Table", "TracMod AOUT 2 Table X axis", "TracMod AOUT 2 Table Y axis", "TracMod AOUT 2 Table data", "TracMod AOUT 2 Table X size", "TracMod AOUT 2 Table Y size", "TracMod AOUT 2 Table X dataitem", "TracMod AOUT 2 Table Y dataitem", "TracMod AOUT 2 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Pro AOUT 1 Table", "Pro AOUT 1 Table X axis", "Pro AOUT 1 Table Y axis", "Pro AOUT 1 Table data", "Pro AOUT 1 Table X size", "Pro AOUT 1 Table Y size", "Pro AOUT 1 Table X dataitem", "Pro AOUT 1 Table Y dataitem", "Pro AOUT 1 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Pro AOUT 2 Table", "Pro AOUT 2 Table X axis", "Pro AOUT 2 Table Y axis", "Pro AOUT 2 Table data", "Pro AOUT 2 Table X size", "Pro AOUT 2 Table Y size", "Pro AOUT 2 Table X dataitem", "Pro AOUT 2 Table Y dataitem", "Pro AOUT 2 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Pro AOUT 3 Table", "Pro AOUT 3 Table X axis", "Pro AOUT 3 Table Y axis", "Pro AOUT 3 Table data", "Pro AOUT 3 Table X size", "Pro AOUT 3 Table Y size", "Pro AOUT 3 Table X dataitem", "Pro AOUT 3 Table Y dataitem", "Pro AOUT 3 Table InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Trac Target Slip Table", "Trac Target Slip Table X axis", "Trac Target Slip Table Y axis", "Trac Target Slip Table data", "Trac Target Slip Table X size", "Trac Target Slip Table Y size", "Trac Target Slip Table X dataitem", "Trac Target Slip Table Y dataitem", "Trac Target Slip Table InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TransCtrl TCC Enable RPM", "TransCtrl TCC Enable RPM X axis", "TransCtrl TCC Enable RPM Y axis", "TransCtrl TCC Enable RPM data", "TransCtrl TCC Enable RPM X size", "TransCtrl TCC Enable RPM Y size", "TransCtrl TCC Enable RPM X dataitem", "TransCtrl TCC Enable RPM Y dataitem", "TransCtrl TCC Enable RPM InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TransCtrl TCC Enable Spd", "TransCtrl TCC Enable Spd X axis", "TransCtrl TCC Enable Spd Y axis", "TransCtrl TCC Enable Spd data", "TransCtrl TCC Enable Spd X size", "TransCtrl TCC Enable Spd Y size", "TransCtrl TCC Enable Spd X dataitem", "TransCtrl TCC Enable Spd Y dataitem", "TransCtrl TCC Enable Spd InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TransCtrl LineP Table", "TransCtrl LineP Table X axis", "TransCtrl LineP Table Y axis", "TransCtrl LineP Table data", "TransCtrl LineP Table X size", "TransCtrl LineP Table Y size", "TransCtrl LineP Table X dataitem", "TransCtrl LineP Table Y dataitem", "TransCtrl LineP Table InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ClosedBoost Target1 Table", "ClosedBoost Target1 Table X axis", "ClosedBoost Target1 Table Y axis", "ClosedBoost Target1 Table data", "ClosedBoost Target1 Table X size", "ClosedBoost Target1 Table Y size", "ClosedBoost Target1 Table X dataitem", "ClosedBoost Target1 Table Y dataitem", "ClosedBoost Target1 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ClosedBoost Target2 Table", "ClosedBoost Target2 Table X axis", "ClosedBoost Target2 Table Y axis", "ClosedBoost Target2 Table data", "ClosedBoost Target2 Table X size", "ClosedBoost Target2 Table Y size", "ClosedBoost Target2 Table X dataitem", "ClosedBoost Target2 Table Y dataitem", "ClosedBoost Target2 Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ClosedBoost Target3 Table", "ClosedBoost Target3 Table X axis", "ClosedBoost Target3 Table Y axis", "ClosedBoost Target3 Table data", "ClosedBoost Target3 Table X size", "ClosedBoost Target3 Table Y size", "ClosedBoost Target3 Table X dataitem", "ClosedBoost Target3 Table Y dataitem", "ClosedBoost Target3 Table InterpolateMode");

            // The frequency and duty tables of each GPFreq output are imported as two unrelated
            // tables, each with its own sizes, data sources and mode read from the old file.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPFreq1 FreqTable 1", "GPFreq1 FreqTable 1 X axis", "GPFreq1 FreqTable 1 Y axis", "GPFreq1 FreqTable 1 data", "GPFreq1 FreqTable 1 X size", "GPFreq1 FreqTable 1 Y size", "GPFreq1 FreqTable 1 X dataitem", "GPFreq1 FreqTable 1 Y dataitem", "GPFreq1 FreqTable 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPFreq1 DutyTable 1", "GPFreq1 DutyTable 1 X axis", "GPFreq1 DutyTable 1 Y axis", "GPFreq1 DutyTable 1 data", "GPFreq1 DutyTable 1 X size", "GPFreq1 DutyTable 1 Y size", "GPFreq1 DutyTable 1 X dataitem", "GPFreq1 DutyTable 1 Y dataitem", "GPFreq1 DutyTable 1 InterpolateMode");

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPFreq2 FreqTable 1", "GPFreq2 FreqTable 1 X axis", "GPFreq2 FreqTable 1 Y axis", "GPFreq2 FreqTable 1 data", "GPFreq2 FreqTable 1 X size", "GPFreq2 FreqTable 1 Y size", "GPFreq2 FreqTable 1 X dataitem", "GPFreq2 FreqTable 1 Y dataitem", "GPFreq2 FreqTable 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "GPFreq2 DutyTable 1", "GPFreq2 DutyTable 1 X axis", "GPFreq2 DutyTable 1 Y axis", "GPFreq2 DutyTable 1 data", "GPFreq2 DutyTable 1 X size", "GPFreq2 DutyTable 1 Y size", "GPFreq2 DutyTable 1 X dataitem", "GPFreq2 DutyTable 1 Y dataitem", "GPFreq2 DutyTable 1 InterpolateMode");

            // The four antilag tables are always copied as two-dimensional tables, unlike the idle
            // and open-loop torque tables further down, whose import path depends on an old
            // setting.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Antilag IgnAdjust", "Antilag IgnAdjust X axis", "Antilag IgnAdjust Y axis", "Antilag IgnAdjust data", "Antilag IgnAdjust X size", "Antilag IgnAdjust Y size", "Antilag IgnAdjust X dataitem", "Antilag IgnAdjust Y dataitem", "Antilag IgnAdjust InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Antilag IgnDrop", "Antilag IgnDrop X axis", "Antilag IgnDrop Y axis", "Antilag IgnDrop data", "Antilag IgnDrop X size", "Antilag IgnDrop Y size", "Antilag IgnDrop X dataitem", "Antilag IgnDrop Y dataitem", "Antilag IgnDrop InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Antilag FuelAdjust", "Antilag FuelAdjust X axis", "Antilag FuelAdjust Y axis", "Antilag FuelAdjust data", "Antilag FuelAdjust X size", "Antilag FuelAdjust Y size", "Antilag FuelAdjust X dataitem", "Antilag FuelAdjust Y dataitem", "Antilag FuelAdjust InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Antilag AirTable", "Antilag AirTable X axis", "Antilag AirTable Y axis", "Antilag AirTable data", "Antilag AirTable X size", "Antilag AirTable Y size", "Antilag AirTable X dataitem", "Antilag AirTable Y dataitem", "Antilag AirTable InterpolateMode");

            // Afterstart idle duty is always imported as a full table; only the two idle tables
            // below depend on the old mode setting.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Afterstart IdleDutyTable", "Afterstart IdleDutyTable X axis", "Afterstart IdleDutyTable Y axis", "Afterstart IdleDutyTable data", "Afterstart IdleDutyTable X size", "Afterstart IdleDutyTable Y size", "Afterstart IdleDutyTable X dataitem", "Afterstart IdleDutyTable Y dataitem", "Afterstart IdleDutyTable InterpolateMode");
            // Only a value of exactly 1 selects the two-dimensional copies. Any other value,
            // including 0, treats the old file as holding eight-point lists against MAINTABLE_CLT
            // and converts those into the same two destination tables.
            if (ECUSettingsOldHandler["Idle UseTablesAsTarget"].ValueIntNoScaleNativeUnit == 1)
            {
                ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Idle OpenloopDutyTable", "Idle OpenloopDutyTable X axis", "Idle OpenloopDutyTable Y axis", "Idle OpenloopDutyTable data", "Idle OpenloopDutyTable X size", "Idle OpenloopDutyTable Y size", "Idle OpenloopDutyTable X dataitem", "Idle OpenloopDutyTable Y dataitem", "Idle OpenloopDutyTable InterpolateMode");
                ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Idle ClosedloopTargetTable", "Idle ClosedloopTargetTable X axis", "Idle ClosedloopTargetTable Y axis", "Idle ClosedloopTargetTable data", "Idle ClosedloopTargetTable X size", "Idle ClosedloopTargetTable Y size", "Idle ClosedloopTargetTable X dataitem", "Idle ClosedloopTargetTable Y dataitem", "Idle ClosedloopTargetTable InterpolateMode");
            }
            else
            {
                // The list path fixes the point count at 8 and the axis source at MAINTABLE_CLT
                // instead of reading them from the old handler. It sets no interpolation mode and
                // no scale link.
                ImportOldListToDynamicTable(ECUSettingsOldHandler, "Idle OpenloopDutyTable", "Idle Openloop Pos CLTPt", "Idle Openloop Pos PosPt", 8, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
                ImportOldListToDynamicTable(ECUSettingsOldHandler, "Idle ClosedloopTargetTable", "Idle closedloop RPM CLTPt", "Idle closedloop RPM PRMPt", 8, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
            }

            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "BoostLimiter Table", "BoostLimiter Table X axis", "BoostLimiter Table Y axis", "BoostLimiter Table data", "BoostLimiter Table X size", "BoostLimiter Table Y size", "BoostLimiter Table X dataitem", "BoostLimiter Table Y dataitem", "BoostLimiter Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Dwell Table", "Dwell Table X axis", "Dwell Table Y axis", "Dwell Table data", "Dwell Table X size", "Dwell Table Y size", "Dwell Table X dataitem", "Dwell Table Y dataitem", "Dwell Table InterpolateMode");

            // The primary and secondary dead-time tables are copied the same way. Sizes are capped
            // per table, so the two can end up with different cell counts.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "InjDeadTime Primary Table", "InjDeadTime Primary Table X axis", "InjDeadTime Primary Table Y axis", "InjDeadTime Primary Table data", "InjDeadTime Primary Table X size", "InjDeadTime Primary Table Y size", "InjDeadTime Primary Table X dataitem", "InjDeadTime Primary Table Y dataitem", "InjDeadTime Primary Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "InjDeadTime Secondary Table", "InjDeadTime Secondary Table X axis", "InjDeadTime Secondary Table Y axis", "InjDeadTime Secondary Table data", "InjDeadTime Secondary Table X size", "InjDeadTime Secondary Table Y size", "InjDeadTime Secondary Table X dataitem", "InjDeadTime Secondary Table Y dataitem", "InjDeadTime Secondary Table InterpolateMode");

            // These three torque tables are always imported as tables; only the open-loop cut and
            // retard tables below depend on ALPL Enable.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TrqMgm Target Table", "TrqMgm Target Table X axis", "TrqMgm Target Table Y axis", "TrqMgm Target Table data", "TrqMgm Target Table X size", "TrqMgm Target Table Y size", "TrqMgm Target Table X dataitem", "TrqMgm Target Table Y dataitem", "TrqMgm Target Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TrqMgm Cut Table", "TrqMgm Cut Table X axis", "TrqMgm Cut Table Y axis", "TrqMgm Cut Table data", "TrqMgm Cut Table X size", "TrqMgm Cut Table Y size", "TrqMgm Cut Table X dataitem", "TrqMgm Cut Table Y dataitem", "TrqMgm Cut Table InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TrqMgm Retard Table", "TrqMgm Retard Table X axis", "TrqMgm Retard Table Y axis", "TrqMgm Retard Table data", "TrqMgm Retard Table X size", "TrqMgm Retard Table Y size", "TrqMgm Retard Table X dataitem", "TrqMgm Retard Table Y dataitem", "TrqMgm Retard Table InterpolateMode");

            // This is the idle branch with the sense reversed: 0 takes the two-dimensional copies,
            // and any nonzero value converts twelve-point ALPL lists instead. Both arms write
            // "TrqMgm Openloop Cut Table data" and "TrqMgm Openloop Retard Table data", so exactly
            // one source fills each.
            if (ECUSettingsOldHandler["ALPL Enable"].ValueIntNoScaleNativeUnit == 0)
            {
                /* TRQ model unist to time and retard tables */
                ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TrqMgm Openloop Cut Table", "TrqMgm Openloop Cut Table X axis", "TrqMgm Openloop Cut Table Y axis", "TrqMgm Openloop Cut Table data", "TrqMgm Openloop Cut Table X size", "TrqMgm Openloop Cut Table Y size", "TrqMgm Openloop Cut Table X dataitem", "TrqMgm Openloop Cut Table Y dataitem", "TrqMgm Openloop Cut Table InterpolateMode");
                ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "TrqMgm Openloop Retard Table", "TrqMgm Openloop Retard Table X axis", "TrqMgm Openloop Retard Table Y axis", "TrqMgm Openloop Retard Table data", "TrqMgm Openloop Retard Table X size", "TrqMgm Openloop Retard Table Y size", "TrqMgm Openloop Retard Table X dataitem", "TrqMgm Openloop Retard Table Y dataitem", "TrqMgm Openloop Retard Table InterpolateMode");
            }
            else
            {
                /* ALPL model units to time and retard tables*/
                ImportOldListToDynamicTable(ECUSettingsOldHandler, "TrqMgm Openloop Retard Table", "ALPL Retard TimePt", "ALPL Retard RetardPt", 12, (int)ECURealtimeDataHandler.RTDataItems.ALPLMOD_TIME);
                // Each list call writes a separate destination, so the order of these two lines
                // does not matter. Both use 12 points with the X axis sourced from ALPLMOD_TIME.
                ImportOldListToDynamicTable(ECUSettingsOldHandler, "TrqMgm Openloop Cut Table", "ALPL Drop TimePt", "ALPL Drop DropPt", 12, (int)ECURealtimeDataHandler.RTDataItems.ALPLMOD_TIME);
            }

            /* BCTL stuff */
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "BoostCtrl New DC Table 1", "BoostCtrl New DC Table 1 X axis", "BoostCtrl New DC Table 1 Y axis", "BoostCtrl New DC Table 1 data", "BoostCtrl New DC Table 1 X size", "BoostCtrl New DC Table 1 Y size", (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.MAP, "BoostCtrl New DC Table 1 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "BoostCtrl New DC Table 2", "BoostCtrl New DC Table 2 X axis", "BoostCtrl New DC Table 2 Y axis", "BoostCtrl New DC Table 2 data", "BoostCtrl New DC Table 2 X size", "BoostCtrl New DC Table 2 Y size", (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.MAP, "BoostCtrl New DC Table 2 InterpolateMode");
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "BoostCtrl New DC Table 3", "BoostCtrl New DC Table 3 X axis", "BoostCtrl New DC Table 3 Y axis", "BoostCtrl New DC Table 3 data", "BoostCtrl New DC Table 3 X size", "BoostCtrl New DC Table 3 Y size", (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.MAP, "BoostCtrl New DC Table 3 InterpolateMode");

            /* Tables that are not variable but might contain new dynamic data */
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Fuel ASE Table", "Fuel ASE RuntimePt", "Fuel ASE CLTPt", "Fuel ASE GainPt", 6, 6, (int)ECURealtimeDataHandler.RTDataItems.RUNTIME, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT, 0);
            // The data setting and the table share the name "AccEnrichment Table", and the
            // destination is "AccEnrichment Table data". The Y axis is sourced from
            // MAINTABLE_TPS_SLOPE.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "AccEnrichment Table", "AccEnrichment Table RPM Pt", "AccEnrichment Table TPSDot Pt", "AccEnrichment Table", 6, 6, (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_TPS_SLOPE, 0);
            // The minimum and maximum lambda correction tables both use fixed 6 by 6 sizes and RPM
            // and MAP sources. Their data setting has the same name as the table.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Lambda min corr Table", "Lambda min corr RPM axis", "Lambda min corr MAP axis", "Lambda min corr Table", 6, 6, (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.MAP, 0);
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "Lambda max corr Table", "Lambda max corr RPM axis", "Lambda max corr MAP axis", "Lambda max corr Table", 6, 6, (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.MAP, 0);
            // Eight by eight, with the Y axis sourced from CLOSEDB1_TARGET, so the imported duty
            // table is indexed by RPM and that item.
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "ClosedBoost Duty Table", "ClosedBoost Duty RPM axis", "ClosedBoost Duty TargetMAP axis", "ClosedBoost Duty Table", 8, 8, (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.CLOSEDB1_TARGET, 0);
            ImportOldVariableAxisTableToDynamicTable(ECUSettingsOldHandler, "DBW PedalToThrottleTable Table", "DBW PedalToThrottleTable RPMPt", "DBW PedalToThrottleTable FPSPt", "DBW PedalToThrottleTable Table", 8, 8, (int)ECURealtimeDataHandler.RTDataItems.RPM, (int)ECURealtimeDataHandler.RTDataItems.FPEDALPOSMAX, 0);

            // Lists become one-row tables. Point counts are fixed per call: 12 for Fuel IATCorr,
            // Ign CLTCorr and Ign IATCorr, and 8 for the rest. The X axis source is the realtime
            // item given last.
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Fuel Injangle Angle Table", "Fuel Injangle RPMPt", "Fuel Injangle AnglePt", 8, (int)ECURealtimeDataHandler.RTDataItems.RPM);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Fuel Crank Table", "Fuel Crank CLTPt", "Fuel Crank GainPt", 8, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Fuel Warmup Table", "Fuel Warmup CLTPt", "Fuel Warmup GainPt", 8, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Primepulse Fuel Table", "Primepulse CLTPt", "Primepulse FuelPt", 8, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Fuel IATCorr Table", "Fuel IATCorr IATPt", "Fuel IATCorr TrimPt", 12, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_IAT);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "AccEnrichment CLTCorr Table", "AccEnrichment CLTCorr CLTPt", "AccEnrichment CLTCorr GainPt", 8, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Ign CLTCorr Offset Table", "Ign CLTCorr CLTPt", "Ign CLTCorr OffsetPt", 12, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_CLT);
            ImportOldListToDynamicTable(ECUSettingsOldHandler, "Ign IATCorr Offset Table", "Ign IATCorr IATPt", "Ign IATCorr OffsetPt", 12, (int)ECURealtimeDataHandler.RTDataItems.MAINTABLE_IAT);

            // The flag is cleared before the completed event is raised, so anything that reacts to
            // the event already sees the target as not loading.
            NewSettingsHandler.IsLoading = false;
            NewSettingsHandler.SendLoadingCompletedEvent();
        }

        /// <summary>
        /// First stage for name-sized tables. It reads the X size, Y size and mode from the old
        /// handler and caps each size at the data setting's array dimension. It then passes the
        /// integers to the core copy. Only the upper bound is enforced, so a stored size of zero or
        /// a negative one passes through unchanged.
        /// </summary>
        private void ImportOldVariableAxisTableToDynamicTable(ECUSettingsHandler oldHandler, string newDynTableName, string xAxisName, string yAxisName, string dataName, string xSizeName, string ySizeName, int oldXDataItem, int oldYDataItem, string interpolModeName)
        {
            /* Not sure all tables contains correct XY sizes, so limit them to the data size */
            int cXSize = oldHandler[xSizeName].ValueIntNoScaleNativeUnit;
            int cYSize = oldHandler[ySizeName].ValueIntNoScaleNativeUnit;
            // The mode is read as a raw integer and passed on untouched; the core copy only
            // compares it with 161.
            int cInterpolationMode = oldHandler[interpolModeName].ValueIntNoScaleNativeUnit;

            // Example: an X size setting of 20 with ArraySizeX 16 becomes 16, while a setting of
            // 10 stays 10. This path therefore never asks the core copy for more columns or rows
            // than the old array holds.
            if (cXSize > oldHandler[dataName].ArraySizeX)
                cXSize = oldHandler[dataName].ArraySizeX;
            if (cYSize > oldHandler[dataName].ArraySizeY)
                cYSize = oldHandler[dataName].ArraySizeY;

            // Resolves to the core overload because sizes and mode are now int values rather than
            // setting names.
            ImportOldVariableAxisTableToDynamicTable(oldHandler, newDynTableName, xAxisName, yAxisName, dataName, cXSize, cYSize, oldXDataItem, oldYDataItem, cInterpolationMode);
        }

        /// <summary>
        /// Entry point for most calls. It resolves the X and Y dataitem settings to integer indices
        /// and hands off to the size-capping overload, which then calls the core copy. The chain
        /// runs from names, to indices, to capped sizes, to the write.
        /// </summary>
        private void ImportOldVariableAxisTableToDynamicTable(ECUSettingsHandler oldHandler, string newDynTableName, string xAxisName, string yAxisName, string dataName, string xSizeName, string ySizeName, string xDataItemName, string yDataItemName, string interpolModeName)
        {
            // These integers are used both to index RTDataHandler for the scale link and as the
            // destination AxisDataSource, so the index stored in the old file carries through
            // unchanged.
            int cOldXDataItem = oldHandler[xDataItemName].ValueIntNoScaleNativeUnit;
            int cOldYDataItem = oldHandler[yDataItemName].ValueIntNoScaleNativeUnit;
            ImportOldVariableAxisTableToDynamicTable(oldHandler, newDynTableName, xAxisName, yAxisName, dataName, xSizeName, ySizeName, cOldXDataItem, cOldYDataItem, interpolModeName);

        }

        /// <summary>
        /// Core copy. oldXSize and oldYSize decide how many axis points and table cells are taken.
        /// The data items become the destination axis sources, and oldInterpolationMode sets the
        /// step mode of both destination axes.
        /// </summary>
        private void ImportOldVariableAxisTableToDynamicTable(ECUSettingsHandler oldHandler, string newDynTableName, string xAxisName, string yAxisName, string dataName, int oldXSize, int oldYSize, int oldXDataItem, int oldYDataItem, int oldInterpolationMode)
        {
            SettingListInt16 cOldXAxis = oldHandler[xAxisName].GetList();
            SettingListInt16 cOldYAxis = oldHandler[yAxisName].GetList();
            MapTable cOldTable = oldHandler[dataName].GetTable();

            /* insert the linkages */
            oldHandler[xAxisName].LinkScaleAndRangeToRTDataItem(RTDataHandler[oldXDataItem]);
            // Links each old axis setting's scale and range to the realtime item its table used.
            // These calls act on the temporary old handler, not on the destination, and index the
            // shared RTDataHandler with the old data-item number.
            oldHandler[yAxisName].LinkScaleAndRangeToRTDataItem(RTDataHandler[oldYDataItem]);

            // The destination is looked up, not created; this method only resizes and fills the
            // table found under the table name plus " data".
            ECUSettingDynamicTable cDestination = NewSettingsHandler[newDynTableName + " data"].DynamicTable;
            // Z gets a single cell, and X and Y take the old sizes. Example: an old table of 16 by
            // 12 becomes X 16 cells, Y 12 cells and Z 1.
            cDestination.ZAxis.AxisCellCount = 1;
            cDestination.XAxis.AxisCellCount = oldXSize;
            cDestination.YAxis.AxisCellCount = oldYSize;
            // Source indices come straight from the caller: read from the old file on the
            // name-based path, or fixed constants in the BoostCtrl and fixed-size calls.
            cDestination.XAxis.AxisDataSource = oldXDataItem;
            cDestination.YAxis.AxisDataSource = oldYDataItem;
            // The old mode is stepped at 161 and interpolated otherwise, as ValueTableGrid reads it.
            cDestination.StepModeXAxis = oldInterpolationMode == 161;
            // Both flags are set from the one old mode value, so X and Y always get the same step
            // mode here.
            cDestination.StepModeYAxis = oldInterpolationMode == 161;

            // Axis points and table values are copied with the same sizes written to AxisCellCount
            // above, so the axis lengths match the grid dimensions.
            cDestination.XAxis.SetFromOldECUSettingsList(cOldXAxis, oldXSize);
            cDestination.YAxis.SetFromOldECUSettingsList(cOldYAxis, oldYSize);
            // Only the first table page is filled, with values from GetDisplayValues limited to
            // oldXSize by oldYSize.
            cDestination.TablePages[0].SetTableDataAndSize(cOldTable.GetDisplayValues(oldXSize, oldYSize));
        }

        /// <summary>
        /// Instance wrapper that supplies NewSettingsHandler as the target of the static list
        /// conversion.
        /// </summary>
        private void ImportOldListToDynamicTable(ECUSettingsHandler oldHandler, string newDynTableName, string xAxisName, string dataName, int oldXSize, int oldXDataItem)
        {
            ConvertOldListToDynamicTable(oldHandler, NewSettingsHandler, newDynTableName, xAxisName, dataName, oldXSize, oldXDataItem);
        }

        /// <summary>
        /// Converts an old pair of lists, axis points and values, into a dynamic table with
        /// oldXSize X cells and a single Y and Z cell. Because it is static and takes both
        /// handlers, it needs no instance and does not touch RTDataHandler. Unlike the
        /// two-dimensional path, it sets neither scale links nor step mode.
        /// </summary>
        public static void ConvertOldListToDynamicTable(ECUSettingsHandler oldHandler, ECUSettingsHandler newHandler, string newDynTableName, string xAxisName, string dataName, int oldXSize, int oldXDataItem)
        {
            // The axis points and the values are two separate old lists, each read from the old
            // handler by name.
            SettingListInt16 cOldXAxis = oldHandler[xAxisName].GetList();
            SettingListInt16 cOldData = oldHandler[dataName].GetList();

            ECUSettingDynamicTable cDestination = newHandler[newDynTableName + " data"].DynamicTable;
            // Z and Y both get one cell, so the result is a single row of oldXSize values along X.
            cDestination.ZAxis.AxisCellCount = 1;
            cDestination.XAxis.AxisCellCount = oldXSize;
            cDestination.YAxis.AxisCellCount = 1;
            cDestination.XAxis.AxisDataSource = oldXDataItem;
            // The Y axis has one cell, and its source is set to RPM whatever list is being
            // converted.
            cDestination.YAxis.AxisDataSource = (int)ECURealtimeDataHandler.RTDataItems.RPM;

            cDestination.XAxis.SetFromOldECUSettingsList(cOldXAxis, oldXSize);
            // Example: an 8-point list becomes an X axis of 8 points and a table shaped 8 by 1
            // through get2DArrayCopy, matching the cell counts set above.
            cDestination.TablePages[0].SetTableDataAndSize(cOldData.get2DArrayCopy(oldXSize, 1));
        }

    }
}
