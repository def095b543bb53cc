/*
 * Builds two settings pages, keeps two layout groups in step with their selectors, and runs a live
 * diagnostic log grid. ImportLog parses fixed 17-byte records from the owner's shared buffer under
 * its lock and appends them to the owner's logged list. It then merges each record into a grid row
 * matched on column 0 and column 2, and marks changed cells in columns 6–13 with a fade level that
 * FadeCellColors counts down on a timer. The format selectors rewrite cells already in the grid
 * from the applied format to the newly selected one. Hidden codes live in SelectedCodes and are
 * mirrored into numbered settings as 16-bit halves, which LoadSelectedCodes reads back.
 */
using FenleLin.ECUCom;
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form {
	private sealed partial class DeferredInitState {
		/// <summary>
		/// Does nothing while the settings are still loading. Otherwise it decides the visibility
		/// of groups 2 and 3 from the current values of their selectors.
		/// </summary>
		internal void OnSettingsLoaded(object sender, EventArgs e) {
			if (this.Host.Form.SettingsHandler.IsLoading) {
				return;
			}

			// Hiding both groups first matters: a group shown for an earlier non-zero value is
			// hidden again once its value returns to zero.
			this.Layout.HideGroup(2);
			this.Layout.HideGroup(3);

			if (this.NativeUnitSelector.GetSetting().ValueIntNoScaleNativeUnit != 0) {
				this.Layout.ShowGroup(2);
			}

			if (this.ScaleSelector.GetSetting().ValueIntNoScaleNativeUnit != 0) {
				this.Layout.ShowGroup(3);
			}

			// Relayout comes after the show and hide calls so positions are recalculated for the
			// final set of visible groups.
			this.Layout.Relayout();
		}
	}

	private sealed class LoadingPanelBuilder {
		public DataPanel Page;

		public SettingsForm2 Owner;

		/// <summary>
		/// Fills Page with a red warning label, two two-item selectors, one input and five setting
		/// tables, each bound to an owner setting looked up by key.
		/// </summary>
		internal void BuildLoadingPanel(object sender, EventArgs e) {
			// The context carries the same SettingsLayout that this method fills, so the reload
			// handler acts on the controls added here.
			var context = new DialogContext3();
			context.Owner = this;
			context.Writer = new SettingsLayout(this.Page);

			var layout = context.Writer;
			layout.AddGroup(StringLookup.GetString(-766257118), false, false);

			var warningLabel = new Label();
			warningLabel.ForeColor = Color.Red;
			warningLabel.AutoSize = true;
			warningLabel.Text = StringLookup.GetString(-766256947);
			layout.AddOneLineControl(warningLabel, string.Empty, string.Empty, Array.Empty<Control>());

			layout.AddGroup(StringLookup.GetString(-766263795), false, false);

			var firstSelector = new SettingComboBox2();
			// The item values 0 and 1 are the integers written to the bound setting when an item
			// is chosen.
			firstSelector.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766299448), 1, (ParameterSlot)null);
			firstSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766263767)]);
			layout.AddOneLineControl(firstSelector, StringLookup.GetString(-766263602), StringLookup.GetString(-766263582), Array.Empty<Control>());

			var firstTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766263650), layout);
			layout.AddTableControl(firstTable, StringLookup.GetString(-766263629), StringLookup.GetString(-766263458), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 1);

			layout.AddGroup(StringLookup.GetString(-766263465), false, false);

			var secondTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766263436), layout);
			layout.AddTableControl(secondTable, StringLookup.GetString(-766263536), StringLookup.GetString(-766299934), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 1);

			var settingInput = new EcuSettingInput();
			settingInput.Bind(this.Owner.SettingsHandler[StringLookup.GetString(-766263518)]);
			layout.AddOneLineControl(settingInput, StringLookup.GetString(-766263360), StringLookup.GetString(-766263322), Array.Empty<Control>());

			var secondSelector = new SettingComboBox2();
			secondSelector.AddItem(StringLookup.GetString(-766279604), 0, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766279573), 1, (ParameterSlot)null);
			secondSelector.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766279670)]);
			layout.AddOneLineControl(secondSelector, StringLookup.GetString(-766279634), StringLookup.GetString(-766279457), Array.Empty<Control>());

			layout.AddGroup(StringLookup.GetString(-766255611), false, false);

			var thirdTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766279436), layout);
			layout.AddTableControl(thirdTable, StringLookup.GetString(-766279525), StringLookup.GetString(-766255422), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 1);

			var fourthTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766279508), layout);
			layout.AddTableControl(fourthTable, StringLookup.GetString(-766279504), StringLookup.GetString(-766279342), string.Empty, string.Empty, 1);

			var fifthTable = this.Owner.CreateSettingBinding(StringLookup.GetString(-766279322), layout);
			layout.AddTableControl(fifthTable, StringLookup.GetString(-766279410), StringLookup.GetString(-766266727), StringLookup.GetString(-766088011), StringLookup.GetString(-766310330), 1);

			EventHandler reloadHandler = context.OnReload;
			this.Owner.SettingsHandler.LoadingCompleted += reloadHandler;
			// Calling the handler once right away brings the page in line with settings that may
			// already be loaded, rather than waiting for the next LoadingCompleted.
			reloadHandler.Invoke(this.Owner, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Holds the state shared by the log grid's event handlers: the grid, its selectors, the list
	/// of hidden codes, the fade timer and the owning session.
	/// </summary>
	private sealed class LogViewState {
		public SourceGrid.Grid LogGrid;

		public DynSettingsGroupBox GroupBox;

		/// <summary>
		/// Each Selected/Applied pair separates the format just chosen from the format the grid
		/// cells currently hold, so a conversion always knows its source.
		/// </summary>
		public DisplayFormat SelectedUnit;

		public StringSettingItem SelectedUnitSelector;

		public DisplayFormat AppliedUnit;

		public DisplayFormat SelectedTarget;

		public StringSettingItem TargetUnitSelector;

		public DisplayFormat AppliedTarget;

		/// <summary>
		/// Caches the last realtime value so the value label is reformatted only when that value
		/// changes.
		/// </summary>
		public double LastValue;

		public Label ValueLabel;

		public Label CountLabel;

		/// <summary>
		/// Hidden codes. Rows whose column 2 value is in this list are never added to the grid.
		/// </summary>
		public List<uint> SelectedCodes;

		public Timer FadeTimer;

		public Stopwatch FadeWatch;

		public ColorRamp ColorMap;

		public Action OnComplete;

		public CellEventController CellController;

		public GridBuilderHandler Session;

		internal void ResizeGridToFit(object sender, EventArgs e) {
			// Keeps the grid 25 pixels narrower than its group box whenever the box resizes.
			this.LogGrid.Width = this.GroupBox.Width - 25;
		}

		/// <summary>
		/// Rewrites columns 6–13 of every data row from AppliedUnit into the newly selected unit.
		/// Row 0 is the header and is skipped. When the two formats are equal no branch matches,
		/// and the cells stay as they are.
		/// </summary>
		internal void ApplyUnitConversion(object sender, EventArgs e) {
			this.SelectedUnit = (DisplayFormat)this.SelectedUnitSelector.GetSelectedValue();

			foreach (var row in this.LogGrid.Rows.Skip(1)) {
				for (var col = 6; col <= 13; col++) {
					// Binary text is longer, so each of the eight columns is widened to 60 pixels
					// for Binary and set to 40 for the other formats.
					var width = this.SelectedUnit == DisplayFormat.Binary ? 60 : 40;
					if (this.LogGrid.Columns[col].Width != width) {
						this.LogGrid.Columns[col].Width = width;
					}

					// Empty cells hold null and are skipped before ToString is called on them.
					if (this.LogGrid[row.Index, col].Value == null) {
						continue;
					}

					var value = this.LogGrid[row.Index, col].Value.ToString();

					if (this.AppliedUnit == DisplayFormat.Binary) {
						if (this.SelectedUnit == DisplayFormat.Hex) {
							this.LogGrid[row.Index, col].Value = ChannelEntry.BinaryToByteText(value);
						}

						if (this.SelectedUnit == DisplayFormat.Decimal) {
							this.LogGrid[row.Index, col].Value = ChannelEntry.BinaryToDecimal(value);
						}
					}

					if (this.AppliedUnit == DisplayFormat.Hex) {
						if (this.SelectedUnit == DisplayFormat.Binary) {
							this.LogGrid[row.Index, col].Value = ChannelEntry.HexToBinary(value);
						}

						if (this.SelectedUnit == DisplayFormat.Decimal) {
							this.LogGrid[row.Index, col].Value = ChannelEntry.ParseHex(value);
						}
					}

					if (this.AppliedUnit == DisplayFormat.Decimal) {
						if (this.SelectedUnit == DisplayFormat.Binary) {
							this.LogGrid[row.Index, col].Value = ChannelEntry.DecimalToByteBinary(value);
						}

						if (this.SelectedUnit == DisplayFormat.Hex) {
							this.LogGrid[row.Index, col].Value = ChannelEntry.NormalizeUnsigned(value);
						}
					}
				}
			}

			for (var col = 6; col <= 13; col++) {
				this.LogGrid.Columns[col].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSizeView;
			}

			// Recording the applied unit is required: without it, the next switch would treat the
			// cells as still being in the old format and convert them from the wrong base.
			this.AppliedUnit = this.SelectedUnit;
			// The width ends 23 pixels below the group box width, set in two steps so the grid
			// gets a size change even when that final width equals its old width.
			this.LogGrid.Width = this.GroupBox.Width - 24;
			this.LogGrid.Width += 1;
		}

		internal void ApplyTargetConversion(object sender, EventArgs e) {
			// Works like ApplyUnitConversion, but only on column 2. That column is also read when
			// rows are matched in ImportLog and when codes are hidden.
			this.SelectedTarget = (DisplayFormat)this.TargetUnitSelector.GetSelectedValue();

			foreach (var row in this.LogGrid.Rows.Skip(1)) {
				const int col = 2;
				var value = this.LogGrid[row.Index, col].Value.ToString();

				if (this.AppliedTarget == DisplayFormat.Hex) {
					if (this.SelectedTarget == DisplayFormat.Binary) {
						this.LogGrid[row.Index, col].Value = ChannelEntry.HexToBinary(value);
					}

					if (this.SelectedTarget == DisplayFormat.Decimal) {
						this.LogGrid[row.Index, col].Value = ChannelEntry.ParseHex(value);
					}
				}

				if (this.AppliedTarget == DisplayFormat.Decimal) {
					if (this.SelectedTarget == DisplayFormat.Binary) {
						this.LogGrid[row.Index, col].Value = ChannelEntry.DecimalToByteBinary(value);
					}

					if (this.SelectedTarget == DisplayFormat.Hex) {
						this.LogGrid[row.Index, col].Value = ChannelEntry.NormalizeNumber(value);
					}
				}
			}

			this.AppliedTarget = this.SelectedTarget;
		}

		internal void UpdateStatusLabels(object sender, EventArgs e) {
			// The value label is redrawn only when realtime entry 1245 has changed since the last
			// call. The count label is rewritten every time with the number of logged entries.
			if (this.LastValue != this.Session.Owner.RealtimeData[1245].GetValue()) {
				this.ValueLabel.Text = string.Format(StringLookup.GetString(-766348780), this.Session.Owner.RealtimeData[1245].GetValue());
			}

			this.LastValue = this.Session.Owner.RealtimeData[1245].GetValue();
			this.CountLabel.Text = string.Format(StringLookup.GetString(-766348668), this.Session.Owner.LoggedChannels.Count);
		}

		internal void ResetSettings(object sender, EventArgs e) {
			// Clears the hidden codes and zeroes the count setting and all 128 numbered slots:
			// 1–64 hold low halves and 65–128 hold high halves.
			this.SelectedCodes.Clear();
			this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348634)].ValueIntNoScaleNativeUnit = 0;

			for (var i = 0; i < 64; i++) {
				this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 1).ToString()].ValueIntNoScaleNativeUnit = 0;
				this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 65).ToString()].ValueIntNoScaleNativeUnit = 0;
			}
		}

		internal void ShowContextMenu(object sender, MouseEventArgs e) {
			// Builds a new menu on each click. The hide item is always present; the submenu
			// listing hidden codes is added only when at least one code is hidden.
			var menu = new ContextMenuStrip();

			var hideItem = new ToolStripMenuItem(StringLookup.GetString(-766348462), ImageResources.GetBitmap21(), (s, args) => {
				// Indices are read from the end of the selection array towards its start. For each
				// one, the code is read from column 2 and the row is removed from the grid.
				var rows = this.LogGrid.Selection.GetSelectionRegion().GetRowsIndex();
				var index = rows.Length;
				while (index-- > 0) {
					var value = this.LogGrid[rows[index], 2].Value.ToString();
					// In Decimal mode the cell text is converted to hex first, because
					// AppUtilities.ParseHex expects hex text.
					if (this.SelectedTarget == DisplayFormat.Decimal) {
						value = ChannelEntry.NormalizeNumber(value);
					}

					this.SelectedCodes.Add(AppUtilities.ParseHex(value));
					this.LogGrid.Rows.Remove(rows[index]);
				}

				// The stored count is capped at 64. Each code is split across two slots: for
				// example, code 0x00123456 stores 0x3456 in slot i+1 and 0x0012 in slot i+65.
				this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348634)].ValueIntNoScaleNativeUnit = Math.Min(64, this.SelectedCodes.Count);
				for (var i = 0; i < Math.Min(64, this.SelectedCodes.Count); i++) {
					var code = this.SelectedCodes[i];
					this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 1).ToString()].ValueIntNoScaleNativeUnit = (int)(code & 0xFFFF);
					this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 65).ToString()].ValueIntNoScaleNativeUnit = (int)((code >> 16) & 0xFFFF);
				}
			});

			var hiddenItem = new ToolStripMenuItem(StringLookup.GetString(-766348526), ImageResources.GetBitmap22(), (s, args) => { });
			foreach (var code in this.SelectedCodes) {
				hiddenItem.DropDownItems.Add(new ToolStripMenuItem(string.Format(StringLookup.GetString(-766348509), code)));
			}

			menu.Items.Add(hideItem);
			if (this.SelectedCodes.Count > 0) {
				menu.Items.Add(hiddenItem);
			}

			menu.Show(this.LogGrid, new Point(e.X, e.Y));
		}

		internal void ResetSettingsFromMenu(object sender, EventArgs e) {
			this.SelectedCodes.Clear();
			this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348634)].ValueIntNoScaleNativeUnit = 0;

			for (var i = 0; i < 64; i++) {
				this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 1).ToString()].ValueIntNoScaleNativeUnit = 0;
				this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 65).ToString()].ValueIntNoScaleNativeUnit = 0;
			}
		}

		internal void LoadSelectedCodes(object sender, EventArgs e) {
			// Skipped during loading. Once loading is done, the list is rebuilt from the stored
			// slots.
			if (this.Session.Owner.SettingsHandler.IsLoading) {
				return;
			}

			this.SelectedCodes.Clear();
			// Reads at most 64 codes, or fewer if the stored count is smaller.
			for (var i = 0; i < Math.Min(64, this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348634)].ValueIntNoScaleNativeUnit); i++) {
				var code = (uint)this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 1).ToString()].ValueIntNoScaleNativeUnit;
				// Recombines the halves: low 0x3456 plus high 0x0012 shifted left by 16 gives
				// 0x00123456, which reverses the split done in ShowContextMenu.
				code += (uint)(this.Session.Owner.SettingsHandler[StringLookup.GetString(-766348467) + (i + 65).ToString()].ValueIntNoScaleNativeUnit << 16);
				this.SelectedCodes.Add(code);
			}
		}

		internal void ClearRows(object sender, EventArgs e) {
			// Removes rows from the bottom up to index 1, so the header row 0 stays. Counting down
			// also keeps each remaining index valid.
			for (var row = this.LogGrid.Rows.Count - 1; row >= 1; row--) {
				this.LogGrid.Rows.Remove(row);
			}

			this.ValueLabel.Text = string.Empty;
			// Clearing the logged list as well means a later export writes only the header line.
			this.Session.Owner.LoggedChannels.Clear();
		}

		internal void ExportCsv(object sender, EventArgs e) {
			var fileDialog = new SaveFileDialog() {
				Filter = "CSV|*.csv",
				Title = "Export ECU diagnostics",
			};

			var now = System.DateTime.Now;
			// The default file name is built from the current date and time parts, none of them
			// zero-padded.
			fileDialog.FileName = $"FenleLin_Diagnostics_{now.Year}-{now.Month}-{now.Day}_{now.Hour}{now.Minute}{now.Second}";

			var dialogResult = fileDialog.ShowDialog();
			// A file is written only when a name is present and the dialog returned OK. The file
			// is overwritten, not appended to.
			if (fileDialog.FileName != string.Empty) {
				if (dialogResult == DialogResult.OK) {
					using (var sw = new StreamWriter(fileDialog.FileName, append: false)) {
						var firstLine = string.Empty;
						for (var i = 0; i < this.LogGrid.ColumnsCount; i++) {
							// The header line is taken from grid row 0, one value per column,
							// joined with commas.
							firstLine += this.LogGrid[0, i].Value.ToString();
							if (i != this.LogGrid.ColumnsCount - 1) {
								firstLine += ",";
							}
						}

						sw.WriteLine(firstLine);

						var displayFormat = DisplayFormat.Hex;

						// Data lines come from the logged list, not from the grid. Entries for
						// hidden codes and entries merged into one grid row are each exported as a
						// separate line.
						foreach (var warningMessage in this.Session.Owner.LoggedChannels) {
							var line = string.Empty;
							for (var i = 0; i < this.LogGrid.ColumnsCount; i++) {
								if (i >= 6 && i <= 13) {
									displayFormat = this.SelectedUnit;
								}

								if (i == 2) {
									displayFormat = this.SelectedTarget;
								}

								line += warningMessage.Format(i, displayFormat);
								if (i != this.LogGrid.ColumnsCount - 1) {
									line += ",";
								}
							}

							sw.WriteLine(line);
						}

						sw.Flush();
						sw.Close();
					}
				}
			}
		}

		/// <summary>
		/// Stops the timer and measures the seconds since the last tick. It then paints every
		/// tagged cell in columns 6–13 from the color ramp at its current level, and lowers that
		/// level by the elapsed time.
		/// </summary>
		internal void FadeCellColors() {
			var anyActive = false;
			this.FadeTimer.Enabled = false;
			this.FadeWatch.Stop();
			var elapsedSeconds = this.FadeWatch.ElapsedMilliseconds / 1000f;
			this.FadeWatch.Restart();

			for (var row = 1; row < this.LogGrid.RowsCount; row++) {
				for (var col = 6; col <= 13; col++) {
					var tag = this.LogGrid[row, col].Tag;
					// Only cells that were given a float tag in ImportLog take part in fading; all
					// other cells are left alone.
					if (tag is float) {
						var level = (float)tag;
						this.LogGrid[row, col].View.BackColor = this.ColorMap.GetColorAt(level);
						this.LogGrid.InvalidateCell(this.LogGrid[row, col]);
						if (level > 0f) {
							anyActive = true;
						}

						// Math.Min keeps the level from going below zero. A level of 0.05 with 0.1
						// seconds elapsed loses only 0.05, leaving 0. A fresh 0.5 at 100 ms ticks
						// fades out in about five ticks.
						level -= Math.Min(level, elapsedSeconds);
						this.LogGrid[row, col].Tag = level;
					}
				}
			}

			// The timer restarts at 100 ms only while some cell had a positive level. A cell that
			// reached zero is painted once more at level 0 before the timer stops.
			if (anyActive) {
				this.FadeTimer.Interval = 100;
				this.FadeTimer.Enabled = true;
			}
		}

		internal void RaiseOnComplete(object sender, EventArgs e) {
			this.OnComplete.Invoke();
		}

		internal void ImportLog(object sender, EventArgs e) {
			// The matcher holds the parsed batch, and its Index field points at the entry being
			// processed. Its MatchesChannel predicate is passed to FindLastIndex.
			var matcher = new ChannelIdMatcher();
			matcher.Channels = new List<ChannelEntry>();

			// Parsing happens only when the buffer length is a whole number of 17-byte records.
			// For example, 34 bytes gives two records, while 35 bytes parses nothing on this call.
			if (this.Session.Owner.ecuBlock56.Length % 17 == 0) {
				lock (this.Session.Owner.ioLock) {
					var nDiagnostics = this.Session.Owner.ecuBlock56.Length / 17;
					for (var i = 0; i < nDiagnostics; i++) {
						matcher.Channels.Add(ParseStatusPacket(ref this.Session.Owner.ecuBlock56, i * 17));
					}
				}
			}

			for (matcher.Index = 0; matcher.Index < matcher.Channels.Count; matcher.Index++) {
				var entry = matcher.Channels[matcher.Index];
				// Looks for the most recent logged entry that matches, so the new entry is
				// compared with its latest predecessor.
				var ind = this.Session.Owner.LoggedChannels.FindLastIndex(matcher.MatchesChannel);

				if (ind >= 0) {
					// With a previous Scale of 10 and a new Scale of 12, Ratio becomes 2 and Count
					// becomes the previous count plus one. An entry with no predecessor gets Ratio
					// 0 and Count 1.
					entry.Ratio = entry.Scale - this.Session.Owner.LoggedChannels[ind].Scale;
					entry.Count = this.Session.Owner.LoggedChannels[ind].Count + 1;
				} else {
					entry.Ratio = 0;
					entry.Count = 1;
				}

				this.Session.Owner.LoggedChannels.Add(entry);

				// eventExistsInList stays true when no grid row matches; in that case a new row is
				// appended at the end.
				var eventExistsInList = true;
				var gridRowToInsert = 1;
				var eventDescr = entry.Format(0, DisplayFormat.Hex);
				var eventSource = entry.Format(2, this.SelectedTarget);

				// Hidden codes are still added to the logged list above, but they never reach the
				// grid.
				if (this.SelectedCodes.Contains(entry.Offset) == false) {
					for (var row = 1; row < this.LogGrid.RowsCount; row++) {
						var eventExistsInGrid = false;
						var gridEventSource = this.LogGrid[row, 2].Value.ToString();

						if (this.SelectedTarget == DisplayFormat.Decimal) {
							// In Decimal mode, grid text that starts with the looked-up prefix is
							// treated as hex and converted with ParseHex before comparing. Any
							// other text is compared as it stands.
							if (gridEventSource.StartsWith(StringLookup.GetString(-766055151))) {
								eventExistsInGrid = ChannelEntry.ParseHex(gridEventSource) == eventSource;
							} else {
								eventExistsInGrid = gridEventSource == eventSource;
							}
						} else if (this.SelectedTarget == DisplayFormat.Hex) {
							eventExistsInGrid = ChannelEntry.NormalizeNumber(gridEventSource) == eventSource;
						}

						// A row matches only when column 0 equals the hex-formatted description
						// and column 2 equals the source value.
						if (this.LogGrid[row, 0].Value.ToString() == eventDescr && eventExistsInGrid) {
							gridRowToInsert = row;
							eventExistsInList = false;
							break;
						}
					}

					if (eventExistsInList) {
						gridRowToInsert = this.LogGrid.RowsCount;
						this.LogGrid.Rows.Insert(gridRowToInsert);
					}

					for (var j = 0; j < this.LogGrid.ColumnsCount; j++) {
						// A new row gets a fresh cell, the shared cell controller and its own view
						// in every column. Its cells in columns 6–13 that have text are shown in
						// SelectedUnit and start fading at 0.5.
						if (eventExistsInList) {
							var recentString = entry.Format(j, DisplayFormat.Hex);

							this.LogGrid[gridRowToInsert, j] = new SourceGrid.Cells.Cell(recentString);
							this.LogGrid[gridRowToInsert, j].AddController(this.CellController);
							this.LogGrid[gridRowToInsert, j].View = new SourceGrid.Cells.Views.Cell();

							if (j >= 6 && 13 >= j && recentString != string.Empty) {
								this.LogGrid[gridRowToInsert, j].Value = entry.Format(j, this.SelectedUnit);
								this.LogGrid[gridRowToInsert, j].Tag = 0.5f;
							} else if (j == 2) {
								this.LogGrid[gridRowToInsert, j].Value = entry.Format(j, this.SelectedTarget);
							}
						} else {
							// For an existing row, the old text is kept so that only cells in
							// columns 6–13 whose text actually changed are marked to fade.
							var column = this.LogGrid[gridRowToInsert, j].Value as string;
							var recentString = entry.Format(j, DisplayFormat.Hex);
							if (j == 2 && !string.IsNullOrEmpty(recentString)) {
								recentString = entry.Format(j, this.SelectedTarget);
							}

							if (j >= 6 && j <= 13 && !string.IsNullOrEmpty(recentString)) {
								recentString = entry.Format(j, this.SelectedUnit);
							}

							this.LogGrid[gridRowToInsert, j].Value = recentString;

							if (column != recentString && j >= 6 && 13 >= j && recentString != string.Empty) {
								this.LogGrid[gridRowToInsert, j].Tag = 0.5f;
							}
						}
					}
				}
			}

			// clean up additional rows, keeps max amount of rows at 200k
			const int MAX_EVENT_DATA_ROWS = 200000;

			// Only the logged list is trimmed, 2000 entries at a time. Grid rows stay, and later
			// exports leave out the dropped entries.
			if (this.Session.Owner.LoggedChannels.Count > MAX_EVENT_DATA_ROWS) {
				// remove the oldest entries
				this.Session.Owner.LoggedChannels.RemoveRange(0, 2000);
			}

			// Runs the completion callback only after the grid and the logged list are both
			// updated.
			this.OnComplete.Invoke();
		}
	}

	private sealed class NotesDialogBuilder {
		public DataPanel Page;

		public SettingsForm2 Owner;

		/// <summary>
		/// Adds one group holding a 400×300 multiline text box bound to a setting. The box takes
		/// Enter as a new line and scrolls both ways.
		/// </summary>
		internal void BuildNotesDialog(object sender, EventArgs e) {
			var layout = new SettingsLayout(this.Page);
			layout.AddGroup(StringLookup.GetString(-766385372), false, false);

			var notesTextBox = new SettingTextBox();
			notesTextBox.BindSetting(this.Owner.SettingsHandler[StringLookup.GetString(-766385213)]);
			notesTextBox.Width = 400;
			notesTextBox.Multiline = true;
			notesTextBox.AcceptsReturn = true;
			notesTextBox.Height = 300;
			notesTextBox.ScrollBars = ScrollBars.Both;
			layout.AddOneLineControl(notesTextBox, string.Empty, string.Empty, Array.Empty<Control>());
			layout.Relayout();
		}
	}

	private sealed partial class ChannelContext7 {
		public DataPanel Page;

		public SettingsForm2 Owner;

		public int Index;

		public ECUSetting.ControllerId Mode;

		public string Prefix;

		internal void ApplySetting(object sender, EventArgs e) {
			// Renames the page with a label built from this channel's Index and Mode, so the page
			// title follows the setting.
			this.Page.Rename(this.Owner.BuildChannelLabel(this.Index, this.Mode));
		}
	}
}
