using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using FenleLin;
using FenleLin.ECUCom;

public sealed partial class SettingsForm2 : Form
{
	private static void InitializeOutputs(SettingComboBox2 comboBox)
	{
		comboBox.SetDefaultValue(102);
		comboBox.AddItem(StringLookup.GetString(-766456441), 101, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766456416), 0, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766456246), 102, (ParameterSlot)null);
		comboBox.AddItem(StringLookup.GetString(-766456236), 103, (ParameterSlot)null);
	}

	private void AddIndexedPage(TreeNode parentNode, int index)
	{
		LoadContext2 context = new LoadContext2();
		context.Form = this;
		context.Index = index + 1;
		context.Host = new DataPanel(StringLookup.GetString(-766365790) + context.Index.ToString(), this, StringLookup.GetString(-766456194), 162, 838 + index);
		AddChildTreeNode(context.Host, parentNode);
		SettingsHandler[StringLookup.GetString(-766365624) + context.Index.ToString() + StringLookup.GetString(-766000347)].SettingChanged += context.UpdateValueLabel;

		context.Host.AddSelectionRequested(context.BuildValueEditor);
	}

	private void WireTenSettingsUpdates()
	{
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 0; i < 10; i++)
		{
			var text = (i + 1).ToString();
			list.Add(SettingsHandler[StringLookup.GetString(-766365441) + text + StringLookup.GetString(-766000347)]);
			list.Add(SettingsHandler[StringLookup.GetString(-766365441) + text + StringLookup.GetString(-766366137)]);
		}

		EventHandler settingChanged = delegate
		{
			if (!SettingsHandler.IsLoading)
			{
				for (int j = 1; j <= 10; j++)
				{
					RealtimeData[StringLookup.GetString(-766365441) + j.ToString() + StringLookup.GetString(-766197880)].uts(SettingsHandler[StringLookup.GetString(-766365441) + j.ToString() + StringLookup.GetString(-766000347)].ValueString);
					RealtimeData[StringLookup.GetString(-766365441) + j.ToString() + StringLookup.GetString(-766197880)].utu(SettingsHandler[StringLookup.GetString(-766365441) + j.ToString() + StringLookup.GetString(-766366137)].ValueString);
				}
				RealtimeData.QueSendItemAvailabilityUpdateEvent();
			}
		};
		SettingsHandler.LoadingCompleted += settingChanged;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += settingChanged;
		}
	}

	private void WireEightSettingsUpdates()
	{
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 0; i < 8; i++)
		{
			var text = (i + 1).ToString();
			list.Add(SettingsHandler[StringLookup.GetString(-766365624) + text + StringLookup.GetString(-766000347)]);
			list.Add(SettingsHandler[StringLookup.GetString(-766365624) + text + StringLookup.GetString(-766366137)]);
		}

		EventHandler settingChanged = delegate
		{
			if (!SettingsHandler.IsLoading)
			{
				for (int j = 1; j <= 8; j++)
				{
					RealtimeData[StringLookup.GetString(-766365790) + j.ToString() + StringLookup.GetString(-766197880)].uts(SettingsHandler[StringLookup.GetString(-766365624) + j.ToString() + StringLookup.GetString(-766000347)].ValueString);
					RealtimeData[StringLookup.GetString(-766365790) + j.ToString() + StringLookup.GetString(-766197880)].utu(SettingsHandler[StringLookup.GetString(-766365624) + j.ToString() + StringLookup.GetString(-766366137)].ValueString);
				}
				RealtimeData.QueSendItemAvailabilityUpdateEvent();
			}
		};
		SettingsHandler.LoadingCompleted += settingChanged;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += settingChanged;
		}
	}

	private int MapCodeToLevel(int code)
	{
		switch (code)
		{
		case 0:
			return 2;
		case 1:
			return 3;
		case 2:
			return 4;
		case 3:
			return 5;
		case 4:
			return 3;
		case 5:
		case 6:
		case 10:
		case 14:
			return 4;
		case 7:
		case 8:
		case 11:
			return 5;
		case 9:
		case 13:
		case 15:
			return 3;
		case 16:
			return 4;
		case 17:
			return 5;
		case 254:
			return 5;
		default:
			return 2;
		}
	}

	private void AddNumberedPage(TreeNode parentNode, int index)
	{
		ChannelRowBuilder context = new ChannelRowBuilder();
		context.Host = this;
		context.Index = index + 1;
		context.Page = new DataPanel(StringLookup.GetString(-766365461) + context.Index.ToString(), this, StringLookup.GetString(-766456299), 162, 850 + index);
		AddChildTreeNode(context.Page, parentNode);
		SettingsHandler[StringLookup.GetString(-766365441) + context.Index.ToString() + StringLookup.GetString(-766000347)].SettingChanged += context.UpdateLabel;
		context.Page.AddSelectionRequested(context.BuildChannelRow);
	}

	private void AddLabelledPage(TreeNode parentNode, int index)
	{
		FormContext3 context = new FormContext3();
		context.Owner = this;
		context.Index = index + 1;
		context.Host = new DataPanel(StringLookup.GetString(-766364296) + context.Index.ToString(), this, StringLookup.GetString(-766456117), 162, 863 + index);
		AddChildTreeNode(context.Host, parentNode);

		context.Host.AddSelectionRequested(context.BuildItems);
	}

	private void AddPdmPage(TreeNode parentNode, ECUSetting.ControllerId controllerId, int index)
	{
		CylinderTablePageLoader context = new CylinderTablePageLoader();
		context.OwnerForm = this;
		context.Target = controllerId;
		context.CylinderIndex = index + 1;
		context.PageHost = new DataPanel(StringLookup.GetString(-766456072) + context.CylinderIndex.ToString(), this, StringLookup.GetString(-766456117), 162, ((context.Target == ECUSetting.ControllerId.Pdm1) ? 749 : 759) + index);
		AddChildTreeNode(context.PageHost, parentNode);

		context.PageHost.AddSelectionRequested(context.BuildCylinderPage);
	}

	private string BuildPdmLabel(int number, ECUSetting.ControllerId controllerId)
	{
		string text = string.Empty;
		if (controllerId == ECUSetting.ControllerId.Pdm1)
		{
			text = StringLookup.GetString(-766456177) + number;
		}
		else if (controllerId == ECUSetting.ControllerId.Pdm2)
		{
			text = StringLookup.GetString(-766456170) + number;
		}
		else
		{
			text = StringLookup.GetString(-766456131) + number;
		}
		if (controllerId == ECUSetting.ControllerId.GLOBAL && SettingsHandler[StringLookup.GetString(-766364067) + number].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766364067) + number].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}

	private void AddPdmValuePage(TreeNode parentNode, ECUSetting.ControllerId controllerId, int index)
	{
		ChannelPanelBuilder context = new ChannelPanelBuilder();
		context.OwnerForm = this;
		context.ECUType = controllerId;
		context.ChannelIndex = index + 1;
		context.ParentPage = new DataPanel(BuildPdmLabel(context.ChannelIndex, context.ECUType), this, StringLookup.GetString(-766455985), 162, ((context.ECUType == ECUSetting.ControllerId.Pdm1) ? 438 : ((context.ECUType != ECUSetting.ControllerId.Pdm2) ? 426 : 446)) + index);
		AddChildTreeNode(context.ParentPage, parentNode);
		context.KeyPrefix = string.Empty;
		if (context.ECUType == ECUSetting.ControllerId.Pdm1)
		{
			context.KeyPrefix = StringLookup.GetString(-766457510);
		}
		else if (context.ECUType == ECUSetting.ControllerId.Pdm2)
		{
			context.KeyPrefix = StringLookup.GetString(-766457514);
		}
		else
		{
			SettingsHandler[StringLookup.GetString(-766364067) + context.ChannelIndex].SettingChanged += context.OnValueChanged;
		}
		context.ParentPage.AddSelectionRequested(context.OnPanelOpened);
	}

	private void AddOffsetPage(TreeNode parentNode, int index)
	{
		SectionBuilder context = new SectionBuilder();
		context.Owner = this;
		context.Offset = index;
		context.Index = context.Offset + 1;
		string text = StringLookup.GetString(-766455958) + context.Index;

		context.Context = new DataPanel(text, this, StringLookup.GetString(-766455951), 162, 418 + context.Offset);
		AddChildTreeNode(context.Context, parentNode);

		context.Context.AddSelectionRequested(context.BuildSection);
	}

	private void WireSixAndThreeSettingsUpdates()
	{
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 1; i <= 6; i++)
		{
			list.Add(SettingsHandler[StringLookup.GetString(-766456042) + i + StringLookup.GetString(-766000347)]);
		}
		for (int j = 1; j <= 3; j++)
		{
			list.Add(SettingsHandler[StringLookup.GetString(-766456004) + j + StringLookup.GetString(-766000347)]);
		}

		EventHandler sendItemAvailabilityUpdateEvent = CopyTrimSettings;
		SettingsHandler.LoadingCompleted += sendItemAvailabilityUpdateEvent;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += sendItemAvailabilityUpdateEvent;
		}
	}

	private string BuildLabelSeriesA(int number)
	{
		string text = string.Empty;
		text = StringLookup.GetString(-766455871) + number;
		if (SettingsHandler[StringLookup.GetString(-766456042) + number + StringLookup.GetString(-766299592)].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766456042) + number + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}

	private string BuildLabelSeriesB(int number)
	{
		string text = string.Empty;
		text = StringLookup.GetString(-766455831) + number;
		if (SettingsHandler[StringLookup.GetString(-766456004) + number + StringLookup.GetString(-766299592)].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766456004) + number + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}

	private void AddSeriesAPage(TreeNode parentNode)
	{
		BuildPanelHandler context = new BuildPanelHandler();
		context.Form = this;
		context.Page = new DataPanel(BuildLabelSeriesA(1), this, StringLookup.GetString(-766455819), 43, 383);
		AddChildTreeNode(context.Page, parentNode);
		SettingsHandler[StringLookup.GetString(-766362890)].SettingChanged += context.OnPanelSelectionChanged;

		context.Page.AddSelectionRequested(context.OnBuildSettingsPanel);
	}

	private void AddSeriesBPage(TreeNode parentNode)
	{
		ScatterPageBuilder context = new ScatterPageBuilder();
		context.Owner = this;
		context.Page = new DataPanel(BuildLabelSeriesA(2), this, StringLookup.GetString(-766455819), 44, 384);
		AddChildTreeNode(context.Page, parentNode);
		SettingsHandler[StringLookup.GetString(-766362205)].SettingChanged += context.RefreshFromOwner;

		context.Page.AddSelectionRequested(context.BuildScatterPage);
	}

	private void AddSeriesCPage(TreeNode parentNode)
	{
		ModeHost context = new ModeHost();
		context.Owner = this;
		context.Page = new DataPanel(BuildLabelSeriesA(3), this, StringLookup.GetString(-766455819), 45, 385);
		AddChildTreeNode(context.Page, parentNode);
		SettingsHandler[StringLookup.GetString(-766361961)].SettingChanged += context.UpdateTriggerValue;

		context.Page.AddSelectionRequested(context.BuildTriggerPanel);
	}

	private void AddIndexedSeriesAPage(TreeNode parentNode, int index)
	{
		ItemPageBuilder context = new ItemPageBuilder();
		context.Owner = this;
		context.Index = index;
		context.Context = new DataPanel(BuildLabelSeriesA(context.Index), this, StringLookup.GetString(-766455819), 45, 361 + context.Index - 4);
		AddChildTreeNode(context.Context, parentNode);
		SettingsHandler[string.Format(StringLookup.GetString(-766361699), context.Index)].SettingChanged += context.CommitItem;

		context.Context.AddSelectionRequested(context.BuildItemPage);
	}

	private void WireTwentySettingsUpdates()
	{
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 0; i < 20; i++)
		{
			var text = (i + 1).ToString();
			var text2 = StringLookup.GetString(-766377924);
			list.Add(SettingsHandler[text2 + text + StringLookup.GetString(-766000347)]);
			list.Add(SettingsHandler[text2 + text + StringLookup.GetString(-766366137)]);
		}

		EventHandler settingChanged = CopyLookupSettings;
		SettingsHandler.LoadingCompleted += settingChanged;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += settingChanged;
		}
	}

	private string BuildLabelSeriesC(int number)
	{
		string text = string.Empty;
		text = StringLookup.GetString(-766377959) + number;
		if (SettingsHandler[StringLookup.GetString(-766377924) + number + StringLookup.GetString(-766299592)].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766377924) + number + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}

	private void AddIndexedSeriesBPage(TreeNode parentNode, int index)
	{
		EcuConnectionHolder context = new EcuConnectionHolder();
		context.Owner = this;
		context.Index = index;
		context.Layout = new DataPanel(BuildLabelSeriesC(context.Index), this, StringLookup.GetString(-766455893), 46, 769 + context.Index - 1);
		AddChildTreeNode(context.Layout, parentNode);

		SettingsHandler[StringLookup.GetString(-766377924) + context.Index + StringLookup.GetString(-766000347)].SettingChanged += context.OnUpdateItem;

		context.Layout.AddSelectionRequested(context.BuildEditor);
	}

	private void AddSeriesDPage(TreeNode parentNode)
	{
		ItemPageBuilder2 context = new ItemPageBuilder2();
		context.Owner = this;
		context.Output = new DataPanel(BuildLabelSeriesB(1), this, StringLookup.GetString(-766455729), 49, 259);
		AddChildTreeNode(context.Output, parentNode);

		SettingsHandler[StringLookup.GetString(-766377722)].SettingChanged += context.NotifySecondAction;

		context.Output.AddSelectionRequested(context.BuildSettingsDialog);
	}

	private void AddSeriesEPage(TreeNode parentNode)
	{
		ActionMenuBuilder context = new ActionMenuBuilder();
		context.Owner = this;
		context.Output = new DataPanel(BuildLabelSeriesB(2), this, StringLookup.GetString(-766455729), 50, 260);
		AddChildTreeNode(context.Output, parentNode);

		SettingsHandler[StringLookup.GetString(-766376848)].SettingChanged += context.NotifyFirstAction;

		context.Output.AddSelectionRequested(context.BuildDialog);
	}

	private void AddSeriesFPage(TreeNode parentNode)
	{
		PanelSetupHandler context = new PanelSetupHandler();
		context.Owner = this;
		context.Record = new DataPanel(BuildLabelSeriesB(3), this, StringLookup.GetString(-766455729), 51, 386);
		AddChildTreeNode(context.Record, parentNode);

		SettingsHandler[StringLookup.GetString(-766376618)].SettingChanged += context.RefreshValue;

		context.Record.AddSelectionRequested(context.BuildPanel);
	}

	private void AddIndexedSeriesCPage(TreeNode parentNode, int index)
	{
		SettingDialogLauncher context = new SettingDialogLauncher();
		context.Owner = this;
		context.Index = index;
		context.Target = new DataPanel(BuildLabelSeriesB(context.Index), this, StringLookup.GetString(-766455729), 51, 870 + context.Index - 4);
		AddChildTreeNode(context.Target, parentNode);

		SettingsHandler[string.Format(StringLookup.GetString(-766376370), context.Index)].SettingChanged += context.OnTargetChanged;

		context.Target.AddSelectionRequested(context.OpenSettingDialog);
	}

	private void AddEcuTypePageA(TreeNode parentNode)
	{
		ListContext2 context = new ListContext2();
		context.Form = this;
		context.Context = new DataPanel(StringLookup.GetString(-766376245), this, StringLookup.GetString(-766455685), 52, 387);
		TreeNode node = AddChildTreeNode(context.Context, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE | ECUSettingsHandler.ECUTypes.GEN2_SPORT);
		binder.AddRealtimeGroup(RealtimeData, 666);

		context.Context.AddSelectionRequested(context.BuildSettingsPages);
	}

	private void AddEcuTypePageB(TreeNode parentNode)
	{
		ChannelState context = new ChannelState();
		context.Owner = this;
		context.Context = new DataPanel(StringLookup.GetString(-766375723), this, StringLookup.GetString(-766455791), 53, 388);
		TreeNode node = AddChildTreeNode(context.Context, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE | ECUSettingsHandler.ECUTypes.GEN2_SPORT);

		context.Context.AddSelectionRequested(context.BuildSetupPage);
	}

	private void AddEcuTypePageC(TreeNode parentNode)
	{
		HostContext context = new HostContext();
		context.Owner = this;
		context.PageHost = new DataPanel(StringLookup.GetString(-766374965), this, StringLookup.GetString(-766455753), 53, 389);
		TreeNode node = AddChildTreeNode(context.PageHost, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_PRO | ECUSettingsHandler.ECUTypes.GEN2_RACE | ECUSettingsHandler.ECUTypes.GEN2_SPORT);

		context.PageHost.AddSelectionRequested(context.BuildPage);
	}

	private void AddValueListPage(TreeNode parentNode)
	{
		ControlHost context = new ControlHost();
		context.Form = this;
		context.Host = new DataPanel(StringLookup.GetString(-766373641), this, StringLookup.GetString(-766455571), 54, 390);
		TreeNode node = AddChildTreeNode(context.Host, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 21 });
		binder.BindSettingsToValues(AllSettings, new int[1] { 22 });
		binder.BindSettingsToValues(AllSettings, new int[1] { 23 });
		binder.BindSettingsToValues(AllSettings, new int[1] { 24 });
		binder.BindSettingsToValues(AllSettings, new int[1] { 25 });
		binder.BindSettingsToValues(AllSettings, new int[1] { 26 });

		context.Host.AddSelectionRequested(context.BuildSelectionDialog);
	}

	private void AddTunePage(TreeNode parentNode)
	{
		ContextHolder3 context = new ContextHolder3();
		context.Owner = this;
		context.Navigator = new DataPanel(StringLookup.GetString(-766455673), this, StringLookup.GetString(-766455639), 55, 391);
		AddChildTreeNode(context.Navigator, parentNode);

		SettingAvailabilityTracker firstTracker = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766455460)].uui());
		firstTracker.Track(SettingsHandler[StringLookup.GetString(-766370184)], new int[1] { 1 });
		SettingAvailabilityTracker secondTracker = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766455426)].uui());
		secondTracker.Track(SettingsHandler[StringLookup.GetString(-766370184)], new int[1] { 1 });

		context.Navigator.AddSelectionRequested(context.BuildLayout);
	}

	private void AddLeafPageA(TreeNode parentNode)
	{
		SecondaryPanelBuilder context = new SecondaryPanelBuilder();
		context.Host = this;
		context.Page = new DataPanel(StringLookup.GetString(-766455549), this, StringLookup.GetString(-766455531), 56, 267);
		AddChildTreeNode(context.Page, parentNode);

		context.Page.AddSelectionRequested(context.BuildSecondaryLayout);
	}

	private void AddLeafPageB(TreeNode parentNode)
	{
		SettingsContext context = new SettingsContext();
		context.Form = this;
		context.Connection = new DataPanel(StringLookup.GetString(-766455350), this, StringLookup.GetString(-766455329), 57, 268);
		AddChildTreeNode(context.Connection, parentNode);

		context.Connection.AddSelectionRequested(context.BuildSetupPanel);
	}

	private void AddLeafPageC(TreeNode parentNode)
	{
		ControlLayoutBuilder context = new ControlLayoutBuilder();
		context.Owner = this;
		context.Host = new DataPanel(StringLookup.GetString(-766455310), this, StringLookup.GetString(-766455422), 58, 269);
		AddChildTreeNode(context.Host, parentNode);

		context.Host.AddSelectionRequested(context.BuildLayout);
	}

	private void AddLeafPageD(TreeNode parentNode)
	{
		SettingsPageHost context = new SettingsPageHost();
		context.owner = this;
		context.parentPanel = new DataPanel(StringLookup.GetString(-766315849), this, StringLookup.GetString(-766455390), 59, 270);
		AddChildTreeNode(context.parentPanel, parentNode);

		context.parentPanel.AddSelectionRequested(context.BuildSettingsPanel);
	}

	private void AddLeafPageE(TreeNode parentNode)
	{
		PageContext2 context = new PageContext2();
		context.Owner = this;
		context.Page = new DataPanel(StringLookup.GetString(-766315257), this, StringLookup.GetString(-766455230), 59, 271);
		AddChildTreeNode(context.Page, parentNode);

		context.Page.AddSelectionRequested(context.BuildPage);
	}

	private void AddLeafPageF(TreeNode parentNode)
	{
		PageLayoutBuilder2 context = new PageLayoutBuilder2();
		context.Owner = this;
		context.ConfigSource = new DataPanel(StringLookup.GetString(-766314880), this, StringLookup.GetString(-766455175), 60, 272);
		AddChildTreeNode(context.ConfigSource, parentNode);

		context.ConfigSource.AddSelectionRequested(context.BuildPageLayout);
	}

	private void AddLeafPageG(TreeNode parentNode)
	{
		SettingsPanelBuilder context = new SettingsPanelBuilder();
		context.Form = this;
		context.Context = new DataPanel(StringLookup.GetString(-766455266), this, StringLookup.GetString(-766455251), 61, 273);
		AddChildTreeNode(context.Context, parentNode);

		context.Context.AddSelectionRequested(context.BuildSettingsPanel);
	}

	private void AddMultiChoicePage(TreeNode parentNode)
	{
		AdvancedPanelBuilder context = new AdvancedPanelBuilder();
		context.Owner = this;
		context.Source = new DataPanel(StringLookup.GetString(-766313749), this, StringLookup.GetString(-766455092), 62, 274);
		TreeNode node = AddChildTreeNode(context.Source, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.V1 | ECUSettingsHandler.ECUTypes.PRO | ECUSettingsHandler.ECUTypes.RACE | ECUSettingsHandler.ECUTypes.GEN2_PRO);
		binder.BindSettingsToValues(FuelSettings, new int[8] { 130, 131, 132, 133, 134, 135, 136, 137 });

		context.Source.AddSelectionRequested(context.BuildAdvancedPanel);
	}

	private void AddMixedPageA(TreeNode parentNode)
	{
		FormContext4 context = new FormContext4();
		context.Host = this;
		context.ParentHost = new DataPanel(StringLookup.GetString(-766157917), this, StringLookup.GetString(-766254518), 63, 275);
		context.ParentHost.SetHasDataLog(true);
		TreeNode node = AddChildTreeNode(context.ParentHost, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 114 });
		binder.BindSettingToValueList(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map7);

		context.ParentHost.AddSelectionRequested(context.BuildPages);
	}

	private void AddMixedPageB(TreeNode parentNode)
	{
		FormReferenceHolder context = new FormReferenceHolder();
		context.Owner = this;
		context.Host = new DataPanel(StringLookup.GetString(-766160349), this, string.Empty, 64, 276);
		TreeNode node = AddChildTreeNode(context.Host, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 160 });
		binder.BindSettingToValueList(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map11);

		context.Host.AddSelectionRequested(context.BuildLayout);
	}

	private void AddMixedPageC(TreeNode parentNode)
	{
		ChannelContext4 context = new ChannelContext4();
		context.Host = this;
		context.Context = new DataPanel(StringLookup.GetString(-766455072), this, StringLookup.GetString(-766455050), 65, 277);
		TreeNode node = AddChildTreeNode(context.Context, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[2] { 139, 235 });
		binder.BindSettingsToValues(BoostSettings, new int[1] { 28 });

		context.Context.AddSelectionRequested(context.BuildMainPage);
	}

	private void AddMixedPageD(TreeNode parentNode)
	{
		GridPageBuilder context = new GridPageBuilder();
		context.Form = this;
		context.Context = new DataPanel(StringLookup.GetString(-766455108), this, StringLookup.GetString(-766454972), 66, 278);
		TreeNode node = AddChildTreeNode(context.Context, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[2] { 168, 235 });
		binder.BindSettingsToValues(BoostSettings, new int[1] { 29 });

		context.Context.AddSelectionRequested(context.BuildGridPage);
	}

	private int ComputeSelectedMode()
	{
		int valueIntNoScaleNativeUnit = SettingsHandler[StringLookup.GetString(-766372840)].ValueIntNoScaleNativeUnit;
		if (valueIntNoScaleNativeUnit == 4 || valueIntNoScaleNativeUnit == 6)
		{
			return SettingsHandler[StringLookup.GetString(-766372469)].ValueIntNoScaleNativeUnit;
		}
		if (valueIntNoScaleNativeUnit == 5)
		{
			return SettingsHandler[StringLookup.GetString(-766371378)].ValueIntNoScaleNativeUnit - 2;
		}
		return 6;
	}

	private void AddSinglePageA(TreeNode parentNode)
	{
		ChannelPageBuilder3 context = new ChannelPageBuilder3();
		context.Owner = this;
		context.Host = new DataPanel(StringLookup.GetString(-766158409), this, string.Empty, 67, 279);
		TreeNode node = AddChildTreeNode(context.Host, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 141 });

		context.Host.AddSelectionRequested(context.BuildChannelPage);
	}

	private void AddDualPage(TreeNode parentNode)
	{
		DiagnosticsSectionBuilder context = new DiagnosticsSectionBuilder();
		context.Owner = this;
		context.Page = new DataPanel(StringLookup.GetString(-766455028), this, StringLookup.GetString(-766304356), 68, 280);
		TreeNode node = AddChildTreeNode(context.Page, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 152 });
		binder.BindSettingToValueList(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalSubsets.Map1);
		binder.BindSettingToValueList(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.UnitTables.Alt1);

		context.Page.AddSelectionRequested(context.BuildDiagnosticsSection);
	}

	private void AddSinglePageB(TreeNode parentNode)
	{
		SecondPageLoader context = new SecondPageLoader();
		context.Form = this;
		context.Store = new DataPanel(StringLookup.GetString(-766323960), this, StringLookup.GetString(-766455023), 68, 281);
		TreeNode node = AddChildTreeNode(context.Store, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 231 });

		context.Store.AddSelectionRequested(context.BuildSummaryPage);
	}

	private void AddSinglePageC(TreeNode parentNode)
	{
		GeneralPanelBuilder context = new GeneralPanelBuilder();
		context.Owner = this;
		context.Host = new DataPanel(StringLookup.GetString(-766454847), this, string.Empty, 70, 282);
		TreeNode node = AddChildTreeNode(context.Host, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[2] { 157, 161 });

		context.Host.AddSelectionRequested(context.BuildGeneralPanel);
	}

	private void AddSinglePageD(TreeNode parentNode)
	{
		ContextHolder2 context = new ContextHolder2();
		context.Form = this;
		context.Context = new DataPanel(StringLookup.GetString(-766323304), this, StringLookup.GetString(-766454807), 71, 283);
		TreeNode node = AddChildTreeNode(context.Context, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[2] { 134, 138 });
		binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766368026)], new int[1] { 1 });

		context.Context.AddSelectionRequested(context.BuildMainPage);
	}

	private void AddQuadPage(TreeNode parentNode)
	{
		DialogBuilder context = new DialogBuilder();
		context.Owner = this;
		context.Device = new DataPanel(StringLookup.GetString(-766454881), this, StringLookup.GetString(-766254592), 73, 284);
		TreeNode node = AddChildTreeNode(context.Device, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(BoostSettings, new int[1] { 2 });
		binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766340876)], new int[1] { 2 });
		binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766340956)], new int[1] { 2 });
		binder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120648)], new int[2] { 1, 2 });

		context.Device.AddSelectionRequested(context.HandleDialogLoad);
	}

	private string BuildLabelSeriesD(int number)
	{
		string text = string.Empty;
		text = StringLookup.GetString(-766454880) + number;
		if (SettingsHandler[StringLookup.GetString(-766454858) + number + StringLookup.GetString(-766299592)].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766454858) + number + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}

	private void AddIndexedListPage(TreeNode parentNode, int index)
	{
		ItemBuilder context = new ItemBuilder();
		context.Index = index;
		context.Owner = this;
		context.Setting = new DataPanel(StringLookup.GetString(-766322250) + context.Index, this, StringLookup.GetString(-766454717), 149 + context.Index - 1, 422 + context.Index - 1);
		TreeNode node = AddChildTreeNode(context.Setting, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 186 + context.Index - 1 });

		context.Setting.AddSelectionRequested(context.BuildItem);
	}

	private void AddDualListPage(TreeNode parentNode)
	{
		LoadContext context = new LoadContext();
		context.OwnerForm = this;
		context.Page = new DataPanel(StringLookup.GetString(-766321961), this, StringLookup.GetString(-766253183), 148, 285);
		TreeNode node = AddChildTreeNode(context.Page, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[1] { 184 });
		binder.BindSettingsToValues(AllSettings, new int[1] { 185 });

		context.Page.AddSelectionRequested(context.OnBuildSettingsPanel);
	}

	private void AddQuadListPage(TreeNode parentNode)
	{
		GroupLayoutBuilder context = new GroupLayoutBuilder();
		context.Form = this;
		context.View = new DataPanel(StringLookup.GetString(-766321886), this, StringLookup.GetString(-766253046), 74, 286);
		TreeNode node = AddChildTreeNode(context.View, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[4] { 216, 217, 214, 215 });

		context.View.AddSelectionRequested(context.BuildGroup);
	}

	private string BuildLabelSeriesE(int number)
	{
		string text = string.Empty;
		text = StringLookup.GetString(-766454666) + number;
		if (SettingsHandler[StringLookup.GetString(-766454757) + number + StringLookup.GetString(-766299592)].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766454757) + number + StringLookup.GetString(-766299592)].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}

	private void AddFinalListPage(TreeNode parentNode)
	{
		PanelBuilder2 context = new PanelBuilder2();
		context.Owner = this;
		context.Page = new DataPanel(BuildLabelSeriesE(1), this, StringLookup.GetString(-766253046), 74, 287);
		TreeNode node = AddChildTreeNode(context.Page, parentNode);

		SettingBinder binder = new SettingBinder(parentNode, node, false);
		binder.BindSettingsToValues(AllSettings, new int[4] { 195, 196, 197, 198 });

		SettingsHandler[StringLookup.GetString(-766321308)].SettingChanged += context.OnSelectionChanged;

		context.Page.AddSelectionRequested(context.OnLoadLayout);
	}
}
