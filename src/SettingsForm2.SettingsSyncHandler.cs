/*
 * Nested handler classes of the settings form, each holding the references it needs in public
 * fields and acting as the target of event delegates. SettingsSyncHandler copies names, units,
 * converters and enabled flags from the settings handler into the realtime parameter table, then
 * queues a single availability update. Other handlers build editor pages on a panel, show or hide
 * numbered layout groups from combo-box values, or rebuild grids from logger and ECU data. Most
 * handlers that react to setting changes return at once while SettingsHandler.IsLoading is true.
 * The page builders wire their handler to change and load events, then call it once so the page
 * starts in step with the current settings.
 */
using FenleLin.ECUCom;
using SourceGrid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
    private sealed partial class SettingsSyncHandler
    {
        /// <summary>
        /// Runs on every setting change and rewrites the realtime parameter metadata as a whole
        /// rather than only the entry that changed, so any one call leaves the table fully
        /// consistent with the settings.
        /// </summary>
        internal void OnSettingsChanged(object sender, EventArgs e)
        {
            // While settings are still loading, the values are incomplete, so the handler leaves
            // the realtime table alone until a later call.
            if (Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Index counts the syncs actually applied; calls skipped during loading do not advance
            // it.
            Index++;
            var settings = Owner.SettingsHandler;
            var realtime = Owner.RealtimeData;

            // First block of 24 numbered parameters, numbered 1 to 24: each takes its display
            // name, unit and converter from the setting group with the same number.
            for (int i = 0; i < 24; i++)
            {
                string number = (i + 1).ToString();
                string settingPrefix = StringLookup.GetString(-766482962) + number;
                EcuParameter parameter = realtime[StringLookup.GetString(-766482977) + number + StringLookup.GetString(-766197880)];
                parameter.SetTextValue(settings[settingPrefix + StringLookup.GetString(-766429165)].ValueString);
                parameter.SetUnitName(settings[settingPrefix + StringLookup.GetString(-766349633)].ValueString);
                // The converter is chosen by the integer stored in the setting, read without
                // scaling, and looked up by index in ConverterRegistry.
                parameter.SetConverter(ConverterRegistry.ConverterByIndex(settings[settingPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit));
            }
            // Eight numbered entries only get a text label here, with no unit or converter.
            for (int i = 0; i < 8; i++)
            {
                string number = (i + 1).ToString();
                realtime[StringLookup.GetString(-766000783) + number + StringLookup.GetString(-766482947)].SetTextValue(settings[StringLookup.GetString(-766000783) + number + StringLookup.GetString(-766000347)].ValueString);
            }
            // Four parameters take a name and unit but keep whatever converter they already had.
            for (int i = 0; i < 4; i++)
            {
                string number = (i + 1).ToString();
                string settingPrefix = StringLookup.GetString(-766483042) + number;
                EcuParameter parameter = realtime[StringLookup.GetString(-766483057) + number + StringLookup.GetString(-766197880)];
                parameter.SetTextValue(settings[settingPrefix + StringLookup.GetString(-766429165)].ValueString);
                parameter.SetUnitName(settings[settingPrefix + StringLookup.GetString(-766349633)].ValueString);
            }
            // Five parameters take name, unit and converter, in the same way as the 24-entry
            // block.
            for (int i = 0; i < 5; i++)
            {
                string number = (i + 1).ToString();
                string settingPrefix = StringLookup.GetString(-766483013) + number;
                EcuParameter parameter = realtime[StringLookup.GetString(-766483027) + number + StringLookup.GetString(-766197880)];
                parameter.SetTextValue(settings[settingPrefix + StringLookup.GetString(-766429165)].ValueString);
                parameter.SetUnitName(settings[settingPrefix + StringLookup.GetString(-766349633)].ValueString);
                parameter.SetConverter(ConverterRegistry.ConverterByIndex(settings[settingPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit));
            }

            // One standalone parameter is also enabled or disabled by whether its source id, read
            // from a separate setting, is editable.
            EcuParameter singleParameter = realtime[StringLookup.GetString(-766482871)];
            singleParameter.SetTextValue(settings[StringLookup.GetString(-766482863)].ValueString);
            singleParameter.SetUnitName(settings[StringLookup.GetString(-766482842)].ValueString);
            singleParameter.SetConverter(ConverterRegistry.ConverterByIndex(settings[StringLookup.GetString(-766482933)].ValueIntNoScaleNativeUnit));
            singleParameter.SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766079633)].ValueIntNoScaleNativeUnit));

            // masterEnabled is true for any nonzero value of its switch setting; it gates the next
            // nine parameters, while the four after them depend only on their own source id.
            bool masterEnabled = false;
            if (settings[StringLookup.GetString(-766482923)].ValueIntNoScaleNativeUnit != 0)
            {
                masterEnabled = true;
            }
            realtime[StringLookup.GetString(-766482886)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766083049)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482738)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082863)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482734)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082917)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482714)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082747)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482806)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082801)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482787)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082761)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482784)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082561)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482765)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082649)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482618)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766082449)].ValueIntNoScaleNativeUnit) && masterEnabled);
            realtime[StringLookup.GetString(-766482583)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766071475)].ValueIntNoScaleNativeUnit));
            realtime[StringLookup.GetString(-766482563)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766071451)].ValueIntNoScaleNativeUnit));
            realtime[StringLookup.GetString(-766482687)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766071523)].ValueIntNoScaleNativeUnit));
            realtime[StringLookup.GetString(-766482667)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766071499)].ValueIntNoScaleNativeUnit));

            // Parameters numbered 5 to 8 of the 24-entry block are enabled when their source id is
            // editable and the ECU is PRO, RACE, SPORT or GEN2.
            for (int i = 4; i < 8; i++)
            {
                string number = (i + 1).ToString();
                realtime[StringLookup.GetString(-766482977) + number + StringLookup.GetString(-766197880)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766482962) + number + StringLookup.GetString(-766417900)].ValueIntNoScaleNativeUnit) && (settings.isPRO || settings.isRACE || settings.isSPORT || settings.isGEN2));
            }
            // Numbers 9 to 22 need PRO or GEN2 on top of an editable source id.
            for (int i = 8; i < 22; i++)
            {
                string number = (i + 1).ToString();
                EcuParameter parameter = realtime[StringLookup.GetString(-766482977) + number + StringLookup.GetString(-766197880)];
                bool enabled = Owner.IsEditableId(settings[StringLookup.GetString(-766482962) + number + StringLookup.GetString(-766417900)].ValueIntNoScaleNativeUnit) && (settings.isPRO || settings.isGEN2);
                parameter.SetEnabled(enabled);
            }
            // This loop uses i itself as the number, so it covers 23 and 24, which need GEN2;
            // numbers 1 to 4 get no enabled update in these loops.
            for (int i = 23; i <= 24; i++)
            {
                string number = i.ToString();
                realtime[StringLookup.GetString(-766482977) + number + StringLookup.GetString(-766197880)].SetEnabled(Owner.IsEditableId(settings[StringLookup.GetString(-766482962) + number + StringLookup.GetString(-766417900)].ValueIntNoScaleNativeUnit) && settings.isGEN2);
            }

            // Four controllers, each with 12 rows and 4 axes; a zero in a controller's switch
            // setting disables all of its rows.
            for (int controller = 1; controller <= 4; controller++)
            {
                bool controllerEnabled = settings[string.Format(StringLookup.GetString(-766482631), controller)].ValueIntNoScaleNativeUnit != 0;
                for (int row = 0; row < 12; row++)
                {
                    string rowNumber = (row + 1).ToString();
                    string settingPrefix = StringLookup.GetString(-766482481) + controller.ToString() + StringLookup.GetString(-766482467) + rowNumber;
                    string parameterPrefix = StringLookup.GetString(-766482443) + controller.ToString() + StringLookup.GetString(-766348188) + rowNumber;
                    ECUSetting nameSetting = settings[settingPrefix + StringLookup.GetString(-766429165)];
                    ECUSetting unitSetting = settings[settingPrefix + StringLookup.GetString(-766349633)];
                    ECUSetting sourceSetting = settings[settingPrefix + StringLookup.GetString(-766417900)];
                    ECUSetting modeSetting = settings[settingPrefix + StringLookup.GetString(-766482455)];
                    EcuParameter valueParameter = realtime[parameterPrefix + StringLookup.GetString(-766197880)];
                    EcuParameter labelParameter = realtime[parameterPrefix + StringLookup.GetString(-766482947)];
                    labelParameter.SetTextValue(nameSetting.ValueString);
                    // The label is enabled only when the row's mode value is exactly 2 and the
                    // controller is on; the non-short-circuit & evaluates both sides every time.
                    labelParameter.SetEnabled(modeSetting.ValueIntNoScaleNativeUnit == 2 & controllerEnabled);
                    valueParameter.SetTextValue(nameSetting.ValueString);
                    valueParameter.SetUnitName(unitSetting.ValueString);
                    valueParameter.SetConverter(ConverterRegistry.ConverterByIndex(settings[settingPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit));
                    // The value parameter follows the source id instead of the mode, so a row can
                    // show its value while its label is disabled.
                    valueParameter.SetEnabled(Owner.IsEditableId(sourceSetting.ValueIntNoScaleNativeUnit) & controllerEnabled);
                }
                // Each controller's four axis names are copied to their label parameters as text
                // only.
                for (int axis = 0; axis < 4; axis++)
                {
                    string axisNumber = (axis + 1).ToString();
                    ECUSetting axisName = settings[StringLookup.GetString(-766482481) + controller.ToString() + StringLookup.GetString(-766482557) + axisNumber + StringLookup.GetString(-766000347)];
                    realtime[StringLookup.GetString(-766482443) + controller.ToString() + StringLookup.GetString(-766482543) + axisNumber + StringLookup.GetString(-766482947)].SetTextValue(axisName.ValueString);
                }
            }

            // Four more parameters take name, unit, converter and an enabled flag from their
            // source id.
            for (int i = 0; i < 4; i++)
            {
                string number = (i + 1).ToString();
                string settingPrefix = StringLookup.GetString(-766482505) + number;
                EcuParameter parameter = realtime[StringLookup.GetString(-766482514) + number + StringLookup.GetString(-766197880)];
                ECUSetting nameSetting = settings[settingPrefix + StringLookup.GetString(-766429165)];
                ECUSetting unitSetting = settings[settingPrefix + StringLookup.GetString(-766349633)];
                ECUSetting sourceSetting = settings[settingPrefix + StringLookup.GetString(-766417900)];
                parameter.SetTextValue(nameSetting.ValueString);
                parameter.SetUnitName(unitSetting.ValueString);
                parameter.SetConverter(ConverterRegistry.ConverterByIndex(settings[settingPrefix + StringLookup.GetString(-766483091)].ValueIntNoScaleNativeUnit));
                parameter.SetEnabled(Owner.IsEditableId(sourceSetting.ValueIntNoScaleNativeUnit));
            }

            // The count setting decides how many of the 12 numbered entries stay enabled; for
            // example, a count of 3 enables four parameters each for numbers 1 to 3 and disables
            // those for 4 to 12.
            int curveCount = settings[StringLookup.GetString(-766095579)].ValueIntNoScaleNativeUnit;
            for (int i = 0; i < 12; i++)
            {
                int number = i + 1;
                bool visible = curveCount >= number;
                realtime[StringLookup.GetString(-766482338) + number.ToString() + StringLookup.GetString(-766482332)].SetEnabled(visible);
                realtime[StringLookup.GetString(-766482338) + number.ToString() + StringLookup.GetString(-766482320)].SetEnabled(visible);
                realtime[StringLookup.GetString(-766482420) + number.ToString() + StringLookup.GetString(-766482425)].SetEnabled(visible);
                realtime[StringLookup.GetString(-766482420) + number.ToString() + StringLookup.GetString(-766482409)].SetEnabled(visible);
            }
            // Queued once, after every parameter has been updated, so listeners see a single
            // availability change per sync.
            realtime.QueSendItemAvailabilityUpdateEvent();
        }
    }

    /// <summary>
    /// Per-row state for one channel panel, combining the row number, the owning form and the panel
    /// that the handlers rename or fill.
    /// </summary>
    private sealed class ChannelNodeState
    {
        public int rowIndex;
        public SettingsForm2 owner;
        public DataPanel panel;

        /// <summary>
        /// Builds the panel title from a fixed prefix and rowIndex; when the row's name setting is
        /// not empty, it appends the name between two fixed pieces of text, and otherwise the title
        /// is just prefix and number.
        /// </summary>
        internal void UpdateStatusText(object sender, EventArgs e)
        {
            string title = StringLookup.GetString(-766271764) + rowIndex.ToString();
            if (owner.SettingsHandler[StringLookup.GetString(-766271758) + rowIndex.ToString() + StringLookup.GetString(-766000347)].ValueString != string.Empty)
            {
                title = title + StringLookup.GetString(-765987775) + owner.SettingsHandler[StringLookup.GetString(-766271758) + rowIndex.ToString() + StringLookup.GetString(-766000347)].ValueString + StringLookup.GetString(-766025061);
            }
            panel.Rename(title);
        }

        /// <summary>
        /// Fills the row's panel with a group holding a selector, a name box, a mode box, three
        /// numeric inputs and a table, each bound to a setting whose key starts with the same
        /// prefix plus rowIndex.
        /// </summary>
        internal void BuildRowEditor(object sender, EventArgs e)
        {
            EditorDialogContext editor = new EditorDialogContext();
            editor.Owner = this;
            editor.Panel = new SettingsLayout(panel);
            editor.Panel.AddGroup(StringLookup.GetString(-766271764) + rowIndex.ToString(), false, false);

            // The selector stores 0, 1 or 2 in its bound setting; its first AddOneLineControl call
            // passes no group id, unlike the controls after it, which pass 1.
            editor.Selector = new SettingComboBox2();
            editor.Selector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
            editor.Selector.AddItem(StringLookup.GetString(-766271869), 1, (ParameterSlot)null);
            editor.Selector.AddItem(StringLookup.GetString(-766308403), 2, (ParameterSlot)null);
            editor.Selector.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766271677) + rowIndex.ToString() + StringLookup.GetString(-766299450)]);
            editor.Panel.AddOneLineControl(editor.Selector, StringLookup.GetString(-766271657), string.Empty, Array.Empty<Control>());

            SettingTextBox nameBox = new SettingTextBox();
            nameBox.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766271758) + rowIndex.ToString() + StringLookup.GetString(-766000347)]);
            editor.Panel.CreateOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, 1, Array.Empty<Control>());

            SettingComboBox2 modeBox = new SettingComboBox2();
            modeBox.AddItem(StringLookup.GetString(-766271617), 0, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766271742), 1, (ParameterSlot)null);
            modeBox.AddItem(StringLookup.GetString(-766271727), 2, (ParameterSlot)null);
            modeBox.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766271677) + rowIndex.ToString() + StringLookup.GetString(-766271687)]);
            editor.Panel.CreateOneLineControl(modeBox, StringLookup.GetString(-766271544), string.Empty, 1, Array.Empty<Control>());

            EcuSettingInput firstInput = new EcuSettingInput();
            firstInput.Bind(owner.SettingsHandler[StringLookup.GetString(-766271677) + rowIndex.ToString() + StringLookup.GetString(-766271527)]);
            editor.Panel.CreateOneLineControl(firstInput, StringLookup.GetString(-766271508), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());

            EcuSettingInput secondInput = new EcuSettingInput();
            secondInput.Bind(owner.SettingsHandler[StringLookup.GetString(-766271677) + rowIndex.ToString() + StringLookup.GetString(-766271498)]);
            editor.Panel.CreateOneLineControl(secondInput, StringLookup.GetString(-766271613), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());

            EcuSettingInput thirdInput = new EcuSettingInput();
            thirdInput.Bind(owner.SettingsHandler[StringLookup.GetString(-766271677) + rowIndex.ToString() + StringLookup.GetString(-766271572)]);
            editor.Panel.CreateOneLineControl(thirdInput, StringLookup.GetString(-766271554), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());

            // The table is created by the owner form from a setting key, so the rows it shows come
            // from that setting.
            SettingsDisplayControl table = owner.CreateSettingBinding(StringLookup.GetString(-766271677) + rowIndex.ToString() + StringLookup.GetString(-766353337), editor.Panel);
            editor.Panel.AddTableControl(table, StringLookup.GetString(-766353324), StringLookup.GetString(-766353306), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914), 1);

            // One handler reacts to the selector's setting being loaded, to a committed selection
            // and to the end of loading, then runs once so the editor starts matching the current
            // value.
            EventHandler handler = new EventHandler(editor.OnSettingChanged);
            editor.Selector.GetSetting().SettingLoaded += handler;
            editor.Selector.AddSelectionCommitted(handler);
            owner.SettingsHandler.LoadingCompleted += handler;
            handler(owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Keeps a SourceGrid in step with the owner's logger list and tells the owner's refreshed
    /// subscribers when the grid was updated.
    /// </summary>
    private sealed class GridRefreshHandler
    {
        public SettingsForm2 owner;
        public Grid grid;

        /// <summary>
        /// Calls exf on the logger first, then raises the owner's refreshed event; copying the
        /// delegate to a local variable keeps the null check and the call on the same delegate.
        /// </summary>
        internal void NotifyGridUpdated()
        {
            owner.logger.exf();
            EventHandler handler = owner.refreshed;
            if (handler != null)
            {
                handler(owner, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both the row-refresh and grid-reset events end in the same notification.
        /// </summary>
        internal void HandleRowsRefresh(object sender, EventArgs e)
        {
            NotifyGridUpdated();
        }

        internal void HandleGridReset(object sender, EventArgs e)
        {
            NotifyGridUpdated();
        }

        /// <summary>
        /// Row i of eww goes to grid row i + 1, so row 0 is never written; cells are created only
        /// when a row is first added, and later passes update columns 0 and 1 only.
        /// </summary>
        internal void RebuildGridRows(object sender, EventArgs e)
        {
            for (int i = 0; i < owner.logger.eww.Count; i++)
            {
                GridRowContext row = new GridRowContext();
                row.Context = this;
                row.Index = i + 1;
                // Rows are filled in order, so when the row is missing the insert appends exactly
                // at row.Index.
                if (row.Index >= grid.RowsCount)
                {
                    grid.Rows.Insert(row.Index);
                    grid[row.Index, 0] = new SourceGrid.Cells.Cell();
                    grid[row.Index, 1] = new SourceGrid.Cells.Cell();
                    // Column 2 is a clickable button only when exu is non-empty; otherwise it
                    // stays a plain cell, and the button is not reconsidered if exu changes later.
                    if (owner.logger.eww[i].exu != string.Empty)
                    {
                        grid[row.Index, 2] = new SourceGrid.Cells.Button(owner.logger.eww[i].exu);
                        SourceGrid.Cells.Controllers.CustomEvents actionEvents = new SourceGrid.Cells.Controllers.CustomEvents();
                        actionEvents.Click += new EventHandler(row.RaiseRowEvent);
                        grid[row.Index, 2].AddController(actionEvents);
                    }
                    else
                    {
                        grid[row.Index, 2] = new SourceGrid.Cells.Cell();
                    }
                    // Column 3 always gets a button wired to the row's help handler.
                    grid[row.Index, 3] = new SourceGrid.Cells.Button(StringLookup.GetString(-766013323));
                    SourceGrid.Cells.Controllers.CustomEvents helpEvents = new SourceGrid.Cells.Controllers.CustomEvents();
                    helpEvents.Click += new EventHandler(row.ShowRowHelp);
                    grid[row.Index, 3].AddController(helpEvents);
                }
                grid[row.Index, 0].Value = owner.logger.eww[i].exr;
                grid[row.Index, 1].Value = owner.logger.eww[i].exs;
            }
            // Trims rows beyond the list: with 3 entries and 6 grid rows, rows 5 and 4 are
            // removed, which leaves row 0 plus rows 1 to 3.
            for (int i = grid.RowsCount - 1; i > owner.logger.eww.Count; i--)
            {
                grid.Rows.Remove(i);
            }
            grid.AutoSizeCells();
        }
    }

    /// <summary>
    /// Ties a combo box to layout group 102 so the group is shown only while the combo's setting is
    /// nonzero.
    /// </summary>
    private sealed class ButtonsContext
    {
        public SettingsLayout panel;
        public SettingComboBox2 control;
        public ButtonGroupBuilder context;

        internal void OnLoadCompleted(object sender, EventArgs e)
        {
            if (context.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Hiding first and then showing on a nonzero value always leaves group 102 in a
            // defined state, whatever it was before.
            panel.HideGroup(102);
            if (control.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                panel.ShowGroup(102);
            }
            // Relayout runs after the visibility change so the panel repositions its remaining
            // groups.
            panel.Relayout();
        }
    }

    /// <summary>
    /// Remembers which row it belongs to, so one shared method can open the script window for that
    /// row's prefix.
    /// </summary>
    private sealed class RowValueTrigger
    {
        public int rowIndex;
        public LoadingGuardUpdater context;

        internal void OnRowValueChanged(object sender, EventArgs e)
        {
            context.Holder.Owner.ShowScriptWindow(rowIndex, context.Holder.Prefix);
        }
    }

    /// <summary>
    /// Shows one channel row per ECU channel in a grid and pairs it with a refresh button that asks
    /// the ECU for new values.
    /// </summary>
    private sealed class InfoPanelContext
    {
        public SettingsForm2 owner;
        public Grid grid;
        public AutoSizeButton refreshButton;

        /// <summary>
        /// Chooses the channel count: 16 for PRO or GEN2_PRO, 6 for SPORT or GEN2_SPORT, else 8;
        /// the PRO test runs first and wins if both could match.
        /// </summary>
        internal void BuildPresetRows(object sender, EventArgs e)
        {
            int channelCount = 8;
            if (owner.SettingsHandler.isPRO | owner.SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_PRO)
            {
                channelCount = 16;
            }
            else if (owner.SettingsHandler.isSPORT | owner.SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_SPORT)
            {
                channelCount = 6;
            }
            // Everything after row 0 is removed, so repeated calls rebuild the list instead of
            // adding to it.
            if (grid.Rows.Count > 1)
            {
                grid.Rows.RemoveRange(1, grid.Rows.Count - 1);
            }
            for (int i = 0; i < channelCount; i++)
            {
                int rowIndex = grid.RowsCount;
                grid.Rows.Insert(rowIndex);
                grid[rowIndex, 0] = new SourceGrid.Cells.Cell(StringLookup.GetString(-766480518) + (i + 1).ToString());
                grid[rowIndex, 1] = new SourceGrid.Cells.Cell(string.Empty);
            }
            // Height is derived from row 0's height, for example 9 rows of 20 pixels plus 2 gives
            // 182, so the grid shows all rows without scrolling.
            grid.Height = grid.RowsCount * grid.Rows[0].Height + 2;
        }

        /// <summary>
        /// Decodes owner.ecuBlock48 as 16-bit values and writes one formatted reading per channel
        /// into column 1.
        /// </summary>
        internal void LoadPresetValues(object sender, EventArgs e)
        {
            ushort[] values = AppUtilities.ToUInt16Array(owner.ecuBlock48);
            int channelCount = 8;
            if (owner.SettingsHandler.isPRO | owner.SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_PRO)
            {
                channelCount = 16;
            }
            else if (owner.SettingsHandler.isSPORT | owner.SettingsHandler.ECUType == ECUSettingsHandler.ECUTypes.GEN2_SPORT)
            {
                channelCount = 6;
            }
            // Math.Min stops at the shorter of the decoded array and the channel count, so a short
            // block leaves the remaining rows unchanged.
            for (int i = 0; i < Math.Min(values.Length, channelCount); i++)
            {
                string text;
                // Zero and values above 4000 get fixed texts; anything else is divided by 100 and
                // rounded to one decimal, for example 1234 becomes 12.3 before the suffix.
                if (values[i] == 0)
                {
                    text = StringLookup.GetString(-766480523);
                }
                else if (values[i] > 4000)
                {
                    text = StringLookup.GetString(-766480637);
                }
                else
                {
                    text = Math.Round(values[i] / 100d, 1).ToString() + StringLookup.GetString(-766480617);
                }
                // Adds a row if the grid has not been built yet, so a value never indexes past the
                // last row.
                if (i + 1 >= grid.RowsCount)
                {
                    int rowIndex = grid.RowsCount;
                    grid.Rows.Insert(rowIndex);
                    grid[rowIndex, 0] = new SourceGrid.Cells.Cell(StringLookup.GetString(-766480518) + (i + 1).ToString());
                    grid[rowIndex, 1] = new SourceGrid.Cells.Cell(string.Empty);
                }
                grid[i + 1, 1].Value = text;
            }
            // Re-enables the refresh button, which SendPresetToEcu disables when it queues its
            // request.
            refreshButton.Enabled = true;
        }

        /// <summary>
        /// Does nothing unless polling is active; otherwise it queues command 2 for the main ECU
        /// and disables the button until values are loaded again.
        /// </summary>
        internal void SendPresetToEcu(object sender, EventArgs e)
        {
            if (owner.PollingActive)
            {
                owner.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 2, 0, 0, null);
                refreshButton.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Builds a report page on the given DataPanel and keeps its output state in sync with the
    /// owner's settings.
    /// </summary>
    private sealed class PageStateA10
    {
        public DataPanel reporter;
        public SettingsForm2 owner;

        internal void OnOpenReport(object sender, EventArgs e)
        {
            GridBindingState state = new GridBindingState();
            state.Context = this;
            // All groups and controls go through one SettingsLayout over the reporter panel; the
            // ids passed to CreateOneLineControl are 101 to 112, 1233, 1300, 1301 and 201 to 216.
            state.Controller = new SettingsLayout(reporter);
            state.Controller.AddGroup(StringLookup.GetString(-766332959), false, false);

            Label introLabel = new Label();
            introLabel.ForeColor = Color.White;
            introLabel.AutoSize = true;
            introLabel.Text = StringLookup.GetString(-766333043) + Environment.NewLine + StringLookup.GetString(-766332854) + Environment.NewLine + StringLookup.GetString(-766332879);
            state.Controller.AddOneLineControl(introLabel, string.Empty, string.Empty, Array.Empty<Control>());

            // Twelve two-choice combos, each bound to its own numbered setting and given id i +
            // 100.
            for (int i = 1; i <= 12; i++)
            {
                SettingComboBox2 combo = new SettingComboBox2();
                combo.AddItem(StringLookup.GetString(-766332760), 0, (ParameterSlot)null);
                combo.AddItem(StringLookup.GetString(-766332738), 1, (ParameterSlot)null);
                combo.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766332603) + i.ToString() + StringLookup.GetString(-766369740)]);
                state.Controller.CreateOneLineControl(combo, StringLookup.GetString(-766332589) + i.ToString() + StringLookup.GetString(-766332569), string.Empty, i + 100, Array.Empty<Control>());
            }

            state.Controller.AddGroup(StringLookup.GetString(-766332557), false, false);
            SettingComboBox2 optionBox = new SettingComboBox2();
            optionBox.AddItem(StringLookup.GetString(-766332655), 0, (ParameterSlot)null);
            optionBox.AddItem(StringLookup.GetString(-766332621), 1, (ParameterSlot)null);
            optionBox.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766206557)]);
            state.Controller.CreateOneLineControl(optionBox, StringLookup.GetString(-766332464), string.Empty, 1233, Array.Empty<Control>());
            // The layout is laid out once here, in the middle of building, and more groups are
            // added after it.
            state.Controller.Relayout();

            state.Controller.AddGroup(StringLookup.GetString(-766359259), false, false);
            // Both level combos offer values 1 to 5 and share one unit text; no 0 entry is added.
            SettingComboBox2 firstLevelBox = new SettingComboBox2();
            firstLevelBox.AddItem(StringLookup.GetString(-766359078), 1, (ParameterSlot)null);
            firstLevelBox.AddItem(StringLookup.GetString(-766359082), 2, (ParameterSlot)null);
            firstLevelBox.AddItem(StringLookup.GetString(-766359070), 3, (ParameterSlot)null);
            firstLevelBox.AddItem(StringLookup.GetString(-766359041), 4, (ParameterSlot)null);
            firstLevelBox.AddItem(StringLookup.GetString(-766359156), 5, (ParameterSlot)null);
            firstLevelBox.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766332421)]);
            state.Controller.CreateOneLineControl(firstLevelBox, StringLookup.GetString(-766332520), StringLookup.GetString(-766332495), 1300, Array.Empty<Control>());

            SettingComboBox2 secondLevelBox = new SettingComboBox2();
            secondLevelBox.AddItem(StringLookup.GetString(-766359078), 1, (ParameterSlot)null);
            secondLevelBox.AddItem(StringLookup.GetString(-766359082), 2, (ParameterSlot)null);
            secondLevelBox.AddItem(StringLookup.GetString(-766359070), 3, (ParameterSlot)null);
            secondLevelBox.AddItem(StringLookup.GetString(-766359041), 4, (ParameterSlot)null);
            secondLevelBox.AddItem(StringLookup.GetString(-766359156), 5, (ParameterSlot)null);
            secondLevelBox.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766332345)]);
            state.Controller.CreateOneLineControl(secondLevelBox, StringLookup.GetString(-766332316), StringLookup.GetString(-766332495), 1301, Array.Empty<Control>());

            state.Controller.AddGroup(StringLookup.GetString(-766332387), false, false);
            Label outputsLabel = new Label();
            outputsLabel.ForeColor = Color.White;
            outputsLabel.AutoSize = true;
            outputsLabel.Text = StringLookup.GetString(-766332365) + Environment.NewLine + StringLookup.GetString(-766332279) + Environment.NewLine + StringLookup.GetString(-766332234) + Environment.NewLine + StringLookup.GetString(-766332160);
            state.Controller.AddOneLineControl(outputsLabel, string.Empty, string.Empty, Array.Empty<Control>());

            // The 16 channel combos are kept in ChannelSwitches so UpdateOutputs can reach them
            // later.
            state.ChannelSwitches = new List<SettingComboBox2>();
            for (int i = 1; i <= 16; i++)
            {
                SettingComboBox2 channelBox = new SettingComboBox2();
                state.ChannelSwitches.Add(channelBox);
                channelBox.AddItem(StringLookup.GetString(-766331940), 0, (ParameterSlot)null);
                channelBox.AddItem(StringLookup.GetString(-766331911), 1, (ParameterSlot)null);
                channelBox.BindSetting(owner.SettingsHandler[StringLookup.GetString(-766332026) + i.ToString()]);
                state.Controller.CreateOneLineControl(channelBox, StringLookup.GetString(-766331997) + i.ToString() + StringLookup.GetString(-766331977), string.Empty, i + 200, Array.Empty<Control>());
            }

            // The candidate list is fetched once, from all setting scopes, when the page is built.
            state.CandidateList = owner.Converter.GetItemsByScope(SettingsCatalog.SettingScope.All);
            // UpdateOutputs runs when any of the 16 formatted settings changes, after loading and
            // after a version update, and once at the end so the page starts current.
            EventHandler handler = new EventHandler(state.UpdateOutputs);
            for (int i = 1; i <= 16; i++)
            {
                owner.SettingsHandler[string.Format(StringLookup.GetString(-766331810), i)].SettingChanged += handler;
            }
            owner.SettingsHandler.LoadingCompleted += handler;
            owner.SettingsHandler.VersionUpdated += handler;
            handler(owner, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows the numbered groups of an ignition layout according to the form's selected mode and a
    /// combo-box switch.
    /// </summary>
    private sealed class IgnitionMapHandler
    {
        public SettingsLayout panel;
        public SettingComboBox2 control;
        public GridPageBuilder context;

        internal void ConfigureIgnitionRows(object sender, EventArgs e)
        {
            if (context.Form.SettingsHandler.IsLoading)
            {
                return;
            }
            // Groups 3 to 7 are hidden, then groups 3 up to mode - 1 are shown; for example, mode
            // 5 shows groups 3 and 4, and any mode of 3 or less shows none.
            for (int group = 3; group < 8; group++)
            {
                panel.HideGroup(group);
            }
            int mode = context.Form.ComputeSelectedMode();
            for (int group = 3; group < mode; group++)
            {
                panel.ShowGroup(group);
            }
            // Groups 10 and 11 are exclusive: a nonzero combo value shows 10 and hides 11, and
            // zero does the reverse.
            if (control.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                panel.ShowGroup(10);
                panel.HideGroup(11);
            }
            else
            {
                panel.HideGroup(10);
                panel.ShowGroup(11);
            }
            panel.Relayout();
        }
    }

    /// <summary>
    /// Builds a status page on the reporter panel holding one group and one table bound to a
    /// setting.
    /// </summary>
    private sealed class CanNodeState
    {
        public DataPanel reporter;
        public SettingsForm2 owner;

        internal void RunStatusUpdate(object sender, EventArgs e)
        {
            // A fresh SettingsLayout is created over the reporter panel on each call.
            SettingsLayout layout = new SettingsLayout(reporter);
            layout.AddGroup(StringLookup.GetString(-766271980), false, false);
            SettingsDisplayControl table = owner.CreateSettingBinding(StringLookup.GetString(-766115089), layout);
            layout.AddTableControl(table, StringLookup.GetString(-766271945), StringLookup.GetString(-766271777), StringLookup.GetString(-766098938), StringLookup.GetString(-766098914));
            layout.Relayout();
        }
    }

    /// <summary>
    /// Shows an information message from a timer tick.
    /// </summary>
    private sealed class MessageBoxHandler
    {
        public Timer timer;

        internal void OnTimerTick(object sender, EventArgs e)
        {
            // The Windows Forms timer is stopped before the message box opens, so the message
            // appears once instead of once per tick while it is open.
            timer.Enabled = false;
            MessageBoxHelper.ShowMessage(StringLookup.GetString(-766380145), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information, string.Empty, string.Empty, string.Empty, null, null, null);
        }
    }

    /// <summary>
    /// Shows layout groups 10 and 20 according to two combo-box switches, each independent of the
    /// other.
    /// </summary>
    private sealed class BoostSyncHandler
    {
        public SettingsLayout panel;
        public SettingComboBox2 firstControl;
        public SettingComboBox2 secondControl;
        public ConnectionContext context;

        internal void ApplyBoostRows(object sender, EventArgs e)
        {
            if (context.Owner.SettingsHandler.IsLoading)
            {
                return;
            }
            // Each group is hidden first and shown only when its own combo's setting is nonzero,
            // so both end in a known state before Relayout.
            panel.HideGroup(10);
            if (firstControl.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                panel.ShowGroup(10);
            }
            panel.HideGroup(20);
            if (secondControl.GetSetting().ValueIntNoScaleNativeUnit != 0)
            {
                panel.ShowGroup(20);
            }
            panel.Relayout();
        }
    }

    private sealed partial class SectionHolder
    {
        /// <summary>
        /// The combo box whose setting this holder refers to.
        /// </summary>
        public SettingComboBox2 SourceSetting;
        public ButtonContext Host;
    }
}
