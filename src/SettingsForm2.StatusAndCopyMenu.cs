/*
 * Copies ECU settings into realtime display items, keeps the status label and several panels in
 * step with the form, and rebuilds a grid of logged channels. Most copy handlers share one shape.
 * They do nothing while SettingsHandler.IsLoading is true. Otherwise they build keys from a
 * prefix, a one-based index and a suffix, read each setting from SettingsHandler and push its
 * text, unit or enabled state into the matching RealtimeData item. Each pass ends with a single
 * QueSendItemAvailabilityUpdateEvent call. Other members prompt for firmware updates, move
 * progress and error reports onto the UI thread, and provide static helpers for table endpoints
 * and evenly spaced axis values.
 */
using FenleLin.ECUCom;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

public sealed partial class SettingsForm2 : global::System.Windows.Forms.Form
{
/// <summary>
/// Puts lowerSplitterPanel to the right of the last rectangle in bounds, with a scaled 7-pixel gap,
/// and lowers it by leftPanel2's height. An empty list yields a default Rectangle, so the panel
/// lands at (margin, leftPanel2.Height).
/// </summary>
private void PositionRightPanel(object sender, List<Rectangle> bounds)
{
	int margin = ScaleManager.ScaleInt(7);
	Rectangle last = bounds.LastOrDefault<Rectangle>();
	Point point = last.Location;
	this.lowerSplitterPanel.Location = new System.Drawing.Point(last.Right + margin, point.Y + this.leftPanel2.Height);
}

/// <summary>
/// Places leftPanel2 the same way, then makes the first layout column wide enough to reach past it.
/// The minimum width is the panel's right edge plus 50 scaled pixels. At 100% scale with last.Right
/// 200 and a panel width of 300, the panel starts at 207 and the minimum becomes 207 + 300 + 50 =
/// 557.
/// </summary>
private void LayoutLeftPanel(object sender, List<Rectangle> bounds)
{
	Rectangle last = bounds.LastOrDefault<Rectangle>();
	int margin = ScaleManager.ScaleInt(7);
	Point point = last.Location;
	this.leftPanel2.Location = new System.Drawing.Point(last.Right + margin, point.Y + this.leftPanel2.Height);
	point = this.leftPanel2.Location;
	int item = point.X + this.leftPanel2.Width + ScaleManager.ScaleInt(50);
	this.SetMinimumGaugeWidth(item);
	// The column is only ever widened here, never narrowed, so a user-widened column keeps its
	// width.
	if (this.mainLayout.ColumnStyles[0].Width < this.GetMinimumGaugeWidth())
	{
		this.mainLayout.ColumnStyles[0].Width = this.GetMinimumGaugeWidth();
	}
}

/// <summary>
/// The three colour methods map idle to gray, warning to orange and error to red. Each changes only
/// the gradient and leaves the label text alone.
/// </summary>
private void ShowIdleStatus()
{
	this.StatusLabel.SetGradientColor(Color.Gray);
}

private void ShowWarningStatus()
{
	this.StatusLabel.SetGradientColor(Color.Orange);
}

/// <summary>
/// Appends a fixed suffix to the status text from GetPdmStatusText. ShowDisconnectedText replaces
/// the whole text instead.
/// </summary>
private void ShowStatusText()
{
	this.StatusLabel.Text = this.GetPdmStatusText() + StringLookup.GetString(-765500408);
}

private void ShowErrorStatus()
{
	this.StatusLabel.SetGradientColor(Color.Red);
}

private void ShowDisconnectedText()
{
	this.StatusLabel.Text = StringLookup.GetString(-765500412);
}

/// <summary>
/// Control.Update repaints already invalidated regions at once rather than waiting for the message
/// loop.
/// </summary>
private void RefreshDisplay()
{
	this.Update();
}

/// <summary>
/// Writes the current settings through SettingsHandler to the static settingsFilePath shared by
/// every instance of the form.
/// </summary>
private void OnSaveSettingsClick(object sender, EventArgs e)
{
	string oldValue = this.SettingsHandler.SaveSettingsToFile(SettingsForm2.settingsFilePath, true);
}

/// <summary>
/// Closing the drop-down cancels any load still running in the connection panel.
/// </summary>
private void OnMenuDropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
{
	this.connectionPanel.CancelLoad();
}

private void ShowActionButton()
{
	this.actionButton.Visible = true;
}

/// <summary>
/// Offers a firmware update when the session's format version has a higher build number than the
/// controller's. For example, a session build of 12 against a controller build of 10 prompts, while
/// a controller build of 12 or higher returns quietly. What happens next depends on the answer.
/// Choosing update either opens a connection dialog or shows a message, depending on the session
/// title. Choosing later only logs. Any other answer records the module name so that module is not
/// prompted again.
/// </summary>
private void CheckFirmwareVersion(ECUSetting.ControllerId controller, Version version, int index)
{
	// System.Version reports Build as -1 when no build component was given, so there is nothing to
	// compare.
	if (version.Build == -1)
	{
		return;
	}
	// Returns when the controller is already at or above the session's build, or reports 65535.
	if (this.ecuSession.GetFormatVersion().Build <= version.Build || Math.Abs(this.ecuSession.GetFormatVersion().Build - version.Build) <= 0 || version.Build == 65535)
	{
		return;
	}
	string moduleName = this.GetExpModuleName(controller);
	// A module the user has already dismissed is never prompted again.
	if (this.promptedSerials.Contains(moduleName))
	{
		return;
	}
	this.promptDialog = new MessageDialog(StringLookup.GetString(-765500359) + moduleName, controller);
	DialogShadowHelper.ShowShadowedDialog(this.promptDialog, this, 15, 0.5, 2, null, true);
	// Result is read only after ShowShadowedDialog returns, so the branch reflects the user's
	// choice in that dialog.
	if (this.promptDialog.Result == MessageDialog.PromptResult.Update)
	{
		if (this.ecuSession.GetTitle() == StringLookup.GetString(-766358572))
		{
			// The connection target uses a one-based index, so the controller at index 0 is
			// addressed as 1.
			this.ShowConnectionDialog(this.ecuSession, new ECUConnection.EcuTarget(true, (uint)(index + 1)), controller);
			return;
		}
		MessageBoxHelper.ShowMessage(StringLookup.GetString(-766347999), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, null, null, null);
		return;
	}
	else if (this.promptDialog.Result == MessageDialog.PromptResult.Later)
	{
		// Later does not record the module, so the next check prompts again.
		Console.WriteLine(StringLookup.GetString(-766490428));
		return;
	}
	else
	{
		// The Contains guard stops the same module name from being added twice.
		if (!this.promptedSerials.Contains(moduleName))
		{
			this.promptedSerials.Add(moduleName);
		}
		return;
	}
}

/// <summary>
/// Only clears the dialog-suppressed flag through SetDialogSuppressed; nothing is reloaded here.
/// </summary>
private void ReloadSettings()
{
	this.SetDialogSuppressed(false);
}

/// <summary>
/// BackgroundWorker.ReportProgress raises ProgressChanged for the worker. It throws if the worker
/// was not set to report progress.
/// </summary>
private void ReportWorkerProgress(int progress)
{
	this.backgroundRefreshWorker.ReportProgress(progress);
}

/// <summary>
/// When SendSettingsFlag returns true, selects the root node and then restores the previous node,
/// so selection-change handlers run again for the current page. If the root was already selected,
/// neither assignment changes the selection.
/// </summary>
private void RefreshTreeSelection(object sender, EventArgs e)
{
	if (this.SendSettingsFlag(this.SettingsHandler, true))
	{
		TreeNode selectedNode = this.navigationTree.SelectedNode;
		this.navigationTree.SelectedNode = this.navigationTree.Nodes[0];
		this.navigationTree.SelectedNode = selectedNode;
	}
}

/// <summary>
/// Stretches ContentPanel so its right edge meets the parent's client width. A parent 800 wide with
/// the panel at Left 150 gives a width of 650. A zero width is left alone.
/// </summary>
private void ResizeHeaderPanel(object sender, EventArgs e)
{
	if (this.ContentPanel.Width == 0)
	{
		return;
	}
	if (this.ContentPanel.Right != this.ContentPanel.Parent.ClientRectangle.Width)
	{
		Panel panel = this.ContentPanel;
		Rectangle clientRectangle = this.ContentPanel.Parent.ClientRectangle;
		panel.Width = clientRectangle.Width - this.ContentPanel.Left;
	}
}

/// <summary>
/// Turns the native codes of boost and fuel settings into four flags, then enables or disables six
/// realtime items. Flags start false and are only ever set to true, so one matching setting in
/// either list is enough. Boost code 112 sets A and B, boost 115 sets C and D, fuel 114 sets A,
/// fuel 165 sets B and fuel 127 sets C. With no boost match and only fuel 127, just the two items
/// tied to C are enabled.
/// </summary>
private void UpdateItemAvailability(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	bool groupA = false;
	bool groupB = false;
	bool groupC = false;
	bool groupD = false;
	using (List<ECUSetting>.Enumerator enumerator = this.BoostSettings.GetEnumerator())
	{
		while (enumerator.MoveNext())
		{
			ECUSetting boostSetting = enumerator.Current;
			if (boostSetting.ValueIntNoScaleNativeUnit == 112)
			{
				groupA = true;
				groupB = true;
			}
			if (boostSetting.ValueIntNoScaleNativeUnit == 115)
			{
				groupC = true;
				groupD = true;
			}
		}
	}
	using (List<ECUSetting>.Enumerator enumerator = this.FuelSettings.GetEnumerator())
	{
		while (enumerator.MoveNext())
		{
			ECUSetting fuelSetting = enumerator.Current;
			if (fuelSetting.ValueIntNoScaleNativeUnit == 114)
			{
				groupA = true;
			}
			if (fuelSetting.ValueIntNoScaleNativeUnit == 165)
			{
				groupB = true;
			}
			if (fuelSetting.ValueIntNoScaleNativeUnit == 127)
			{
				groupC = true;
			}
		}
	}
	// Flags A and C each control two items, and B and D one each.
	this.RealtimeData[StringLookup.GetString(-765500216)].SetEnabled(groupA);
	this.RealtimeData[StringLookup.GetString(-765500204)].SetEnabled(groupA);
	this.RealtimeData[StringLookup.GetString(-765500171)].SetEnabled(groupC);
	this.RealtimeData[StringLookup.GetString(-765500269)].SetEnabled(groupC);
	this.RealtimeData[StringLookup.GetString(-765500234)].SetEnabled(groupB);
	this.RealtimeData[StringLookup.GetString(-765500067)].SetEnabled(groupD);
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// When SendSettingsFlag returns false, jumps back to the first root node. Nodes[0] throws if the
/// tree has no root nodes.
/// </summary>
private void SelectRootNode(object sender, EventArgs e)
{
	if (!this.SendSettingsFlag(this.SettingsHandler, false))
	{
		this.navigationTree.SelectedNode = this.navigationTree.Nodes[0];
	}
}

/// <summary>
/// The four getters below hand back the form's collections as sequences for callers that only
/// enumerate them.
/// </summary>
private IEnumerable<EcuParameter> GetRealtimeItems()
{
	return this.RealtimeData.RealtimeDataItemsList;
}

/// <summary>
/// Uses the group name found for the parameter's offset, and falls back to a fixed label when that
/// name is null, empty or whitespace.
/// </summary>
private object GetGroupLabel(EcuParameter parameter)
{
	string groupName = this.RealtimeData.GetGroupName(parameter.GetOffset());
	if (!string.IsNullOrWhiteSpace(groupName))
	{
		return groupName;
	}
	return StringLookup.GetString(-765500058);
}

private IEnumerable<SettingDescriptor> GetPanelItems()
{
	return this.Converter.GetItemsByScope(SettingsCatalog.SettingScope.Display);
}

private IEnumerable<ActuatorTable.ActuatorEntry> GetMapItems()
{
	return this.mapDataSource.Entries;
}

private IEnumerable<ItemRegistry.RegistryEntry> GetTableItems()
{
	return this.PageCatalog.Entries;
}

/// <summary>
/// Display items 1–12 take settings 11–22, and items 13–24 take settings 29–40. For i = 0, item 1
/// reads setting 11 and item 13 reads setting 29.
/// </summary>
private void CopySettingsSet1(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 0; i < 12; i++)
	{
		this.RealtimeData[StringLookup.GetString(-765500046) + (i + 1).ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766299603) + (i + 11).ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765500046) + (i + 13).ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766299603) + (i + 29).ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Runs three passes. The first copies 11 items from settings with the same number. The second
/// copies 24 values and enables each item only when its mode setting's native code is exactly 2.
/// The third fills 12 items from keys that have no suffix.
/// </summary>
private void CopyAllSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 11; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766301262) + i.ToString() + StringLookup.GetString(-766482947)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766301262) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	for (int i = 1; i <= 24; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766301168) + i.ToString() + StringLookup.GetString(-766482947)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766482962) + i.ToString() + StringLookup.GetString(-766429165)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766301168) + i.ToString() + StringLookup.GetString(-766482947)].SetEnabled(this.SettingsHandler[StringLookup.GetString(-766482962) + i.ToString() + StringLookup.GetString(-766482455)].ValueIntNoScaleNativeUnit == 2);
	}
	for (int i = 1; i <= 12; i++)
	{
		this.RealtimeData[StringLookup.GetString(-765500154) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766385302) + i.ToString()].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Copies six values from settings to display items with the same number, sharing one prefix on
/// both sides.
/// </summary>
private void CopyMiscSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 6; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766353230) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766353230) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// For each index 1–15, six display items are filled. The first, third and fifth read one source
/// key, and the second, fourth and sixth read another. Four more index pairs follow.
/// </summary>
private void CopyTableSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 15; i++)
	{
		this.RealtimeData[StringLookup.GetString(-765500137) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458461) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765500098) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458446) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765499963) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458461) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765499935) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458446) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765500019) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458461) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765499991) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458446) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	for (int i = 1; i <= 4; i++)
	{
		this.RealtimeData[StringLookup.GetString(-765499979) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458303) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-765499811) + i.ToString() + StringLookup.GetString(-766348213)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766458264) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Copies six values whose display and setting keys use different prefixes but the same index.
/// </summary>
private void CopyCurveSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 6; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766369669) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766369782) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Copies four values and then sets their units from four separate unit settings.
/// </summary>
private void CopyConfigSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	this.RealtimeData[StringLookup.GetString(-766457075)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766457291)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766457071)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766457113)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766457051)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766457122)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766456887)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766457216)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766457075)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766457175)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766457071)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766456997)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766457051)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766457166)].ValueString);
	this.RealtimeData[StringLookup.GetString(-766456887)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766456988)].ValueString);
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Fills 36 items and then two sets of 12 (the loops run while i is below 13). Each item gets a
/// value, a unit, and is enabled only when its flag setting's native code is nonzero.
/// </summary>
private void CopyMapSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 36; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766365805) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766367955) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766365805) + i.ToString() + StringLookup.GetString(-766197880)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766367955) + i.ToString() + StringLookup.GetString(-766366137)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766365805) + i.ToString() + StringLookup.GetString(-766197880)].SetEnabled(this.SettingsHandler[StringLookup.GetString(-766367955) + i.ToString() + StringLookup.GetString(-766299450)].ValueIntNoScaleNativeUnit != 0);
	}
	for (int i = 1; i < 13; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766365701) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766456684) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766365701) + i.ToString() + StringLookup.GetString(-766197880)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766456684) + i.ToString() + StringLookup.GetString(-766366137)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766365701) + i.ToString() + StringLookup.GetString(-766197880)].SetEnabled(this.SettingsHandler[StringLookup.GetString(-766456684) + i.ToString() + StringLookup.GetString(-766299450)].ValueIntNoScaleNativeUnit != 0);
	}
	for (int i = 1; i < 13; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766365809) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766456647) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766365809) + i.ToString() + StringLookup.GetString(-766197880)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766456647) + i.ToString() + StringLookup.GetString(-766366137)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766365809) + i.ToString() + StringLookup.GetString(-766197880)].SetEnabled(this.SettingsHandler[StringLookup.GetString(-766456647) + i.ToString() + StringLookup.GetString(-766299450)].ValueIntNoScaleNativeUnit != 0);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Copies nine values under one prefix and six under another.
/// </summary>
private void CopyTrimSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 9; i++)
	{
		this.RealtimeData[StringLookup.GetString(-765499803) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766456042) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	for (int i = 1; i <= 6; i++)
	{
		this.RealtimeData[StringLookup.GetString(-765499891) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766456004) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Copies 20 values together with their units.
/// </summary>
private void CopyLookupSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	for (int i = 1; i <= 20; i++)
	{
		this.RealtimeData[StringLookup.GetString(-766377959) + i.ToString() + StringLookup.GetString(-766197880)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-766377924) + i.ToString() + StringLookup.GetString(-766000347)].ValueString);
		this.RealtimeData[StringLookup.GetString(-766377959) + i.ToString() + StringLookup.GetString(-766197880)].SetUnitName(this.SettingsHandler[StringLookup.GetString(-766377924) + i.ToString() + StringLookup.GetString(-766366137)].ValueString);
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Copies three fixed value pairs with no index loop.
/// </summary>
private void CopyBoostSettings(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	this.RealtimeData[StringLookup.GetString(-765499863)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-765499702)].ValueString);
	this.RealtimeData[StringLookup.GetString(-765499669)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-765499764)].ValueString);
	this.RealtimeData[StringLookup.GetString(-765499731)].SetTextValue(this.SettingsHandler[StringLookup.GetString(-765499570)].ValueString);
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Labels up to 16 realtime items according to the signal-type setting. Id200 names the first five
/// slots, Id43 the first two, and any other value names none. Named slots get that name and unit
/// and stay enabled. The rest get prefix plus index, an empty unit, and are disabled. With Id43,
/// items 1–2 are named and items 3–16 show defaults and are disabled.
/// </summary>
private void ApplyLabelsA(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	string[] names = new string[16];
	string[] units = new string[16];
	int signalType = this.SettingsHandler[StringLookup.GetString(-766120687)].ValueIntNoScaleNativeUnit;
	if (signalType == LookupTables.SignalIds.Id200)
	{
		names[0] = StringLookup.GetString(-765499537);
		units[0] = StringLookup.GetString(-766265288);
		names[1] = StringLookup.GetString(-765499532);
		units[1] = StringLookup.GetString(-765499623);
		names[2] = StringLookup.GetString(-765988682);
		units[2] = StringLookup.GetString(-766119314);
		names[3] = StringLookup.GetString(-765499631);
		// An empty unit still counts as named, because only the names array decides whether a slot
		// is disabled.
		units[3] = string.Empty;
		names[4] = StringLookup.GetString(-765499591);
		units[4] = StringLookup.GetString(-766000775);
	}
	else if (signalType == LookupTables.SignalIds.Id43)
	{
		names[0] = StringLookup.GetString(-765499447);
		units[0] = StringLookup.GetString(-766265288);
		names[1] = StringLookup.GetString(-765499436);
		units[1] = StringLookup.GetString(-766000775);
	}
	for (int i = 1; i <= 16; i++)
	{
		EcuParameter parameter = this.RealtimeData[StringLookup.GetString(-765499394) + i.ToString() + StringLookup.GetString(-765499511)];
		// Items missing from RealtimeData come back null here and are skipped.
		if (parameter != null)
		{
			int index = i - 1;
			bool hasName = names[index] != null;
			if (hasName)
			{
				parameter.SetTextValue(names[index]);
				parameter.SetUnitName(units[index]);
			}
			else
			{
				parameter.SetTextValue(StringLookup.GetString(-765499394) + i.ToString());
				parameter.SetUnitName(string.Empty);
			}
			parameter.SetIsDisabled(!hasName);
		}
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Works like ApplyLabelsA but keys on a different setting. Slot9 names 14 of the 16 slots. Indices
/// 4 and 7 (items 5 and 8) stay null, so those items get the default label and are disabled. Any
/// other value leaves all 16 slots at their defaults and disabled.
/// </summary>
private void ApplyLabelsB(object sender, EventArgs e)
{
	if (this.SettingsHandler.IsLoading)
	{
		return;
	}
	string[] names = new string[16];
	string[] units = new string[16];
	if (this.SettingsHandler[StringLookup.GetString(-766120501)].ValueIntNoScaleNativeUnit == LookupTables.TableCodes.Slot9)
	{
		names[0] = StringLookup.GetString(-765499515);
		units[0] = StringLookup.GetString(-766265288);
		names[1] = StringLookup.GetString(-765499474);
		units[1] = string.Empty;
		names[2] = StringLookup.GetString(-765499316);
		units[2] = string.Empty;
		names[3] = StringLookup.GetString(-765499288);
		units[3] = string.Empty;
		names[4] = null;
		names[5] = StringLookup.GetString(-765499266);
		units[5] = string.Empty;
		names[6] = StringLookup.GetString(-765499391);
		units[6] = StringLookup.GetString(-766299934);
		names[7] = null;
		names[8] = StringLookup.GetString(-765499351);
		units[8] = string.Empty;
		names[9] = StringLookup.GetString(-765499342);
		units[9] = string.Empty;
		names[10] = StringLookup.GetString(-765499171);
		units[10] = string.Empty;
		names[11] = StringLookup.GetString(-765499167);
		units[11] = string.Empty;
		names[12] = StringLookup.GetString(-765499253);
		units[12] = string.Empty;
		names[13] = StringLookup.GetString(-765499223);
		units[13] = string.Empty;
		names[14] = StringLookup.GetString(-765499215);
		units[14] = StringLookup.GetString(-765499047);
		names[15] = StringLookup.GetString(-765499051);
		units[15] = StringLookup.GetString(-765499047);
	}
	for (int i = 1; i <= 16; i++)
	{
		EcuParameter parameter = this.RealtimeData[StringLookup.GetString(-765499010) + i.ToString() + StringLookup.GetString(-765499511)];
		if (parameter != null)
		{
			int index = i - 1;
			bool hasName = names[index] != null;
			if (hasName)
			{
				parameter.SetTextValue(names[index]);
				parameter.SetUnitName(units[index]);
			}
			else
			{
				parameter.SetTextValue(StringLookup.GetString(-765499010) + i.ToString());
				parameter.SetUnitName(string.Empty);
			}
			parameter.SetIsDisabled(!hasName);
		}
	}
	this.RealtimeData.QueSendItemAvailabilityUpdateEvent();
}

/// <summary>
/// Wraps the value in a handler that refers back to this form. Off the UI thread, BeginInvoke
/// queues ShowResult and returns without waiting. On the UI thread, ShowResult runs at once.
/// </summary>
private void SetProgressSafe(int value)
{
	SettingsForm2.ErrorMessageHandler handler = new SettingsForm2.ErrorMessageHandler();
	handler.Host = this;
	handler.Status = value;
	if (this.InvokeRequired)
	{
		this.BeginInvoke(new Action(handler.ShowResult));
		return;
	}
	handler.ShowResult();
}

/// <summary>
/// Same dispatch pattern as SetProgressSafe, but through ErrorReporter and ShowErrorMessage.
/// </summary>
private void SetValueSafe(int value)
{
	SettingsForm2.ErrorReporter reporter = new SettingsForm2.ErrorReporter();
	reporter.Owner = this;
	reporter.ErrorCode = value;
	if (this.InvokeRequired)
	{
		this.BeginInvoke(new Action(reporter.ShowErrorMessage));
		return;
	}
	reporter.ShowErrorMessage();
}

/// <summary>
/// Returns whichever end of the table lies farther from value, and a tie gives the first entry. For
/// a table running from 0 to 100 and a value of 30, the distances are 30 and 70, so 100 is
/// returned.
/// </summary>
internal static double NearestEndpoint(EcuTable table, double value)
{
	int upperBound = table.GetLength() - 1;
	double firstDistance = Math.Abs(table[0] - value);
	if (Math.Abs(table[upperBound] - value) > firstDistance)
	{
		return table[upperBound];
	}
	return table[0];
}

/// <summary>
/// Spreads axis linearly from start to end over the length of weights, with weights rising from 0
/// to 100 or falling from 100 to 0. For a length of 5 from 1000 to 3000, axis is 1000, 1500, 2000,
/// 2500, 3000 and rising weights are 0, 25, 50, 75, 100. With a length of one the fraction is 0/0,
/// which is NaN in double arithmetic.
/// </summary>
internal static void FillAxisValues(EcuTable weights, EcuTable axis, double start, double end, bool descending)
{
	int length = weights.GetLength();
	double span = end - start;
	for (int i = 0; i < length; i++)
	{
		double fraction = (double)i / (double)(length - 1);
		axis[i] = start + fraction * span;
		weights[i] = (descending ? (100.0 * (1.0 - fraction)) : (100.0 * fraction));
	}
}

/// <summary>
/// True only for channel IDs 126 and 212.
/// </summary>
internal static bool IsKnownChannel(int channelId)
{
	if (channelId != 126)
	{
		return channelId == 212;
	}
	return true;
}

/// <summary>
/// While polling is active, queues command 11 to the main ECU on each tick. The grid rows are
/// cleared on every tick either way.
/// </summary>
private void OnHeartbeatTick2(object sender, EventArgs e)
{
	if (this.PollingActive)
	{
		this.QueueCommandWithMask(ECUSetting.ControllerId.MAINECU, 11, 0, 0, null);
	}
	this.ClearGridRows();
}

/// <summary>
/// Rebuilds the channel grid from mainLogBlock, but only when the derived channel list differs from
/// the last one. Byte 0 holds the primary count and entries start at index 2. Entries beyond the
/// primary count get bit 256 to mark them secondary. With a block of [1, x, 5, 7] and a count of 2,
/// the list is [5, 263]. That gives channel 5 as a black row, then channel 7 as a gray row.
/// </summary>
private void OnChannelListChanged(object sender, EventArgs e)
{
	List<int> list = new List<int>();
	ushort count = (ushort)this.RealtimeData[StringLookup.GetString(-766487938)].GetDisplayValue();
	if (count > 0)
	{
		int primaryCount = (int)this.mainLogBlock[0];
		int num2 = (int)this.mainLogBlock[1];
		for (int i = 0; i < (int)count; i++)
		{
			// Entries past the end of the block are dropped, so a short block yields fewer
			// channels than count.
			if (i + 2 < this.mainLogBlock.Length)
			{
				if (i >= primaryCount)
				{
					list.Add((int)(this.mainLogBlock[i + 2] | 256));
				}
				else
				{
					list.Add((int)this.mainLogBlock[i + 2]);
				}
			}
		}
	}
	bool changed = false;
	// The comparison depends on order, so the same channels in a new order still count as a
	// change.
	if (list.Count == this.lastChannelIds.Count)
	{
		for (int j = 0; j < this.lastChannelIds.Count; j++)
		{
			if (list[j] != this.lastChannelIds[j])
			{
				changed = true;
				break;
			}
		}
	}
	else
	{
		changed = true;
	}
	if (!changed)
	{
		return;
	}
	this.ClearGridRows();
	this.lastChannelIds.Clear();
	this.lastChannelIds.AddRange(list);
	// An empty list leaves a single placeholder row with text only in column 2.
	if (list.Count == 0)
	{
		int rowsCount = this.dataGrid.RowsCount;
		this.dataGrid.Rows.Insert(rowsCount);
		this.dataGrid[rowsCount, 0] = new SourceGrid.Cells.Cell(string.Empty);
		this.dataGrid[rowsCount, 1] = new SourceGrid.Cells.Cell(string.Empty);
		this.dataGrid[rowsCount, 2] = new SourceGrid.Cells.Cell(StringLookup.GetString(-765499111));
		this.dataGrid[rowsCount, 3] = new SourceGrid.Cells.Cell(string.Empty);
		return;
	}
	foreach (int channel in list)
	{
		// Primary rows go in first and secondary rows after, each showing only the low 8 bits.
		// Zero entries and a bare 256 add no row.
		if ((channel & 256) == 0 && channel != 256 && channel != 0)
		{
			this.AddGridRow(channel & 255, StringLookup.GetString(-766349229), Color.Black);
		}
	}
	foreach (int channel in list)
	{
		if ((channel & 256) != 0 && channel != 256 && channel != 0)
		{
			this.AddGridRow(channel & 255, StringLookup.GetString(-766349210), Color.Gray);
		}
	}
}

/// <summary>
/// Stops pollTimer3 and ends the tree's batch update so it redraws. It then logs the tick count and
/// resets it so the next run counts from zero.
/// </summary>
private void OnLogTimerStopped(object sender, EventArgs e)
{
	this.pollTimer3.Stop();
	this.navigationTree.EndUpdate();
	this.isUpdating = false;
	Console.WriteLine(string.Format(StringLookup.GetString(-765499073), this.tickCount));
	this.tickCount = 0;
}
}
