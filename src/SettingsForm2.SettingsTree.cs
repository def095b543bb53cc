/*
 * Builds the settings form's whole navigation tree in a single pass. It first prepares settings
 * and lists, then creates a series of top-level group nodes and fills each one through many Add
 * and Build helpers. Most groups are IndexedTreeNode instances attached with AddNode, while some
 * sub-groups are plain TreeNode objects added straight into a parent's Nodes collection. Along the
 * way it hands nodes and chosen setting values to SettingBinder, registers realtime items with
 * SettingAvailabilityTracker, and interleaves Wire, Subscribe, Watch and Hook calls between the
 * builders. It ends by subscribing availability updates and root selection to the settings
 * handler's loading and change events.
 */
using System;
using System.Windows.Forms;
using FenleLin.ECUCom;
using ControllerId = FenleLin.ECUCom.ECUSetting.ControllerId;

public sealed partial class SettingsForm2 : Form
{
	/// <summary>
	/// Runs straight through, so the order of calls here is the order in which nodes are created
	/// under each parent. The only branches are the GetFlagHhi, allowUnlock and showExtendedItems
	/// checks and the controller test inside the two-pass PDM loop. Every title, image key and
	/// setting name comes from StringLookup.GetString with a fixed integer id.
	/// </summary>
	private void BuildTree() {
		// BeginTreeUpdate, PopulateSettings and LoadSettingLists run before any node is created,
		// so every builder below runs after all three.
		BeginTreeUpdate();
		PopulateSettings();
		LoadSettingLists();
		// Each top-level group follows one pattern: create an IndexedTreeNode titled from
		// StringLookup, optionally set ImageKey and SelectedImageKey to the same key so its icon
		// does not change when selected, attach it with AddNode, then pass it to the child
		// builders in order.
		IndexedTreeNode overviewNode = new IndexedTreeNode(StringLookup.GetString(-766490536));
		overviewNode.ImageKey = StringLookup.GetString(-766036356);
		overviewNode.SelectedImageKey = StringLookup.GetString(-766036356);
		AddNode(overviewNode);
		BuildDiagnosticsPage2(overviewNode);
		AddAllSettingsNode(overviewNode);
		AddEcuTypeSection(overviewNode);
		BuildOverviewPanel(overviewNode);
		AddLicenseSection(overviewNode);
		BuildGeneralPage3(overviewNode);
		// The last-saved entry is only added when GetFlagHhi returns true at build time. Otherwise
		// the overview group gets one child builder fewer.
		if(GetFlagHhi()) {
			AddLastSavedNode(overviewNode);
		}
		// LogNodeSelection is called only after every overview child builder has run.
		LogNodeSelection(overviewNode);
		IndexedTreeNode pagesNode = new IndexedTreeNode(StringLookup.GetString(-766495125));
		pagesNode.ImageKey = StringLookup.GetString(-766495351);
		pagesNode.SelectedImageKey = StringLookup.GetString(-766495351);
		AddNode(pagesNode);
		AddLeafPageC(pagesNode);
		AddLeafPageD(pagesNode);
		AddLeafPageF(pagesNode);
		AddMultiChoicePage(pagesNode);
		AddLeafPageG(pagesNode);
		AddPageNode(pagesNode);
		AddLeafPageE(pagesNode);
		// AddChannelNode has several overloads chosen by argument types. This is the (node, int,
		// int) form, pairing 0, 1 and 2 with 395, 396 and 397. AddAuxNode below pairs 0 and 1 with
		// 398 and 399 in the same way.
		AddChannelNode(pagesNode, 0, 395);
		AddChannelNode(pagesNode, 1, 396);
		AddChannelNode(pagesNode, 2, 397);
		AddAuxNode(pagesNode, 0, 398);
		AddAuxNode(pagesNode, 1, 399);
		IndexedTreeNode extrasNode = new IndexedTreeNode(StringLookup.GetString(-766160318));
		extrasNode.ImageKey = StringLookup.GetString(-766495260);
		extrasNode.SelectedImageKey = StringLookup.GetString(-766495260);
		AddNode(extrasNode);
		AddPage95(extrasNode);
		AddPage97(extrasNode);
		AddPage97Alt(extrasNode);
		AddPage94(extrasNode);
		AddExtraNode3(extrasNode);
		AddExtraNode2(extrasNode);
		AddExtraNode1(extrasNode);
		AddExtraNode4(extrasNode);
		AddLeafPageB(extrasNode);
		AddPage33(extrasNode);
		AddLeafPageA(extrasNode);
		AddPage98(extrasNode);
		AddPage99(extrasNode);
		AddPage100(extrasNode);
		// AddPdmOutputPage pairs 1 and 2 with 400 and 401, the numbers directly after the aux
		// pairs' 398 and 399.
		AddPdmOutputPage(extrasNode, 1, 400);
		AddPdmOutputPage(extrasNode, 2, 401);
		IndexedTreeNode listsNode = new IndexedTreeNode(StringLookup.GetString(-766160285));
		listsNode.ImageKey = StringLookup.GetString(-766495233);
		listsNode.SelectedImageKey = StringLookup.GetString(-766495233);
		AddNode(listsNode);
		AddPage92(listsNode);
		AddPage(listsNode);
		AddPage91(listsNode);
		AddOtherPage91(listsNode);
		AddValueListPage(listsNode);
		AddPage162(listsNode);
		AddEcuTypePageA(listsNode);
		AddEcuTypePageB(listsNode);
		AddEcuTypePageC(listsNode);
		// From the gauges group through loggingNode, no group sets ImageKey or SelectedImageKey,
		// unlike the first four groups, mainNode, setupNode and toolsNode.
		IndexedTreeNode gaugesNode = new IndexedTreeNode(StringLookup.GetString(-766158698));
		AddNode(gaugesNode);
		AddGaugeAltPage(gaugesNode);
		AddGaugePage(gaugesNode);
		IndexedTreeNode flagsNode = new IndexedTreeNode(StringLookup.GetString(-766158275));
		AddNode(flagsNode);
		AddStateNode1(flagsNode);
		AddStateNode2(flagsNode);
		AddStateNode3(flagsNode);
		AddStateNode4(flagsNode);
		AddAlternateFlagsNode(flagsNode);
		AddFlagsNode(flagsNode);
		IndexedTreeNode alarmNode = new IndexedTreeNode(StringLookup.GetString(-766495112));
		AddNode(alarmNode);
		AddAlarmNode(alarmNode);
		AddRaceNode(alarmNode);
		// SettingBinder is given navigationTree.Nodes and the group node. It then receives one
		// setting, fetched from SettingsHandler by a looked-up name, together with a one-element
		// array of values; here that value is Slot8.
		SettingBinder alarmBinder = new SettingBinder(navigationTree.Nodes, alarmNode);
		alarmBinder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120501)], new int[]{LookupTables.TableCodes.Slot8});
		IndexedTreeNode sensorNode = new IndexedTreeNode(StringLookup.GetString(-765988505));
		AddNode(sensorNode);
		AddSensorNode(sensorNode);
		AddTimingNode(sensorNode);
		SettingBinder sensorBinder = new SettingBinder(navigationTree.Nodes, sensorNode);
		// Uses the same setting name as alarmBinder, but with Slot1 instead of Slot8.
		sensorBinder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120501)], new int[]{LookupTables.TableCodes.Slot1});
		// The sensor binder also binds a second setting, to the single value Id12.
		sensorBinder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120687)], new int[]{LookupTables.SignalIds.Id12});
		IndexedTreeNode logNode = new IndexedTreeNode(StringLookup.GetString(-766495224));
		AddNode(logNode);
		AddLogNode(logNode);
		AddDiagnosticNode(logNode);
		SettingBinder logBinder = new SettingBinder(navigationTree.Nodes, logNode);
		// The same setting a third time, this time bound to Slot3.
		logBinder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120501)], new int[]{LookupTables.TableCodes.Slot3});
		IndexedTreeNode securityNode = new IndexedTreeNode(StringLookup.GetString(-765988542));
		AddNode(securityNode);
		BuildSecurityPage(securityNode);
		AddGeneralNode(securityNode);
		// AddTableNode runs with its number in the order 1, 3, 2, 4, each time with its own title.
		// Whatever these calls append to securityNode is appended in that call order, not in
		// numeric order.
		AddTableNode(securityNode, 1, StringLookup.GetString(-766495230));
		AddTableNode(securityNode, 3, StringLookup.GetString(-766495199));
		AddTableNode(securityNode, 2, StringLookup.GetString(-766495040));
		AddTableNode(securityNode, 4, StringLookup.GetString(-766495008));
		AddInjectionNode(securityNode);
		AddIgnitionNode2(securityNode);
		SettingBinder securityBinder = new SettingBinder(navigationTree.Nodes, securityNode);
		// BindSettingsToValues takes a whole collection plus a list of values: eight for
		// AllSettings (35–38 and 31–34, interleaved as written) and four for BoostSettings, passed
		// in the order given.
		securityBinder.BindSettingsToValues(AllSettings, new int[]{35, 36, 31, 32, 37, 38, 33, 34});
		securityBinder.BindSettingsToValues(BoostSettings, new int[]{53, 55, 52, 54});
		IndexedTreeNode mapNode = new IndexedTreeNode(StringLookup.GetString(-766495104));
		AddNode(mapNode);
		BuildMapPage(mapNode);
		BuildLaunchPage(mapNode);
		BuildExportPage(mapNode);
		BuildCalibrationPage(mapNode);
		BuildProtectionPage(mapNode);
		BuildAdvancedFuelPage(mapNode);
		BuildIdlePage(mapNode);
		// launchNode is a plain TreeNode that never goes through AddNode. Its four builders fill
		// it first, and only then is it appended to mapNode.Nodes, after the seven Build...Page
		// calls.
		TreeNode launchNode = new TreeNode(StringLookup.GetString(-766495087));
		AddLaunchNode(launchNode);
		AddShiftNode(launchNode);
		AddMixedPageC(launchNode);
		AddMixedPageD(launchNode);
		mapNode.Nodes.Add(launchNode);
		// Because launchNode sits in mapNode's collection, its binder is given mapNode.Nodes
		// rather than navigationTree.Nodes.
		SettingBinder launchBinder = new SettingBinder(mapNode.Nodes, launchNode);
		launchBinder.BindSettingsToValues(AllSettings, new int[]{139, 168});
		launchBinder.BindSettingsToValues(BoostSettings, new int[]{28, 29});
		IndexedTreeNode warningNode = new IndexedTreeNode(StringLookup.GetString(-766171791));
		AddNode(warningNode);
		BuildWarningPage(warningNode);
		BuildDataLogPage(warningNode);
		BuildVehiclePage(warningNode);
		// BuildCylinderPage runs for 1 through 6 in turn, six calls on warningNode.
		BuildCylinderPage(warningNode, 1);
		BuildCylinderPage(warningNode, 2);
		BuildCylinderPage(warningNode, 3);
		BuildCylinderPage(warningNode, 4);
		BuildCylinderPage(warningNode, 5);
		BuildCylinderPage(warningNode, 6);
		SettingBinder warningBinder = new SettingBinder(navigationTree.Nodes, warningNode);
		warningBinder.BindSettingsToValues(AllSettings, new int[]{136, 137});
		warningBinder.BindSettingsToValues(BoostSettings, new int[]{31});
		IndexedTreeNode canNode = new IndexedTreeNode(StringLookup.GetString(-765988516));
		AddNode(canNode);
		BuildCanPage(canNode);
		BuildTractionPage(canNode);
		BuildShiftPage(canNode);
		BuildAlarmPage(canNode);
		AddTuningNode(canNode);
		SettingBinder canBinder = new SettingBinder(navigationTree.Nodes, canNode);
		// Four values are bound for AllSettings on the CAN group, in the listed order 158, 175,
		// 159, 176.
		canBinder.BindSettingsToValues(AllSettings, new int[]{158, 175, 159, 176});
		IndexedTreeNode limitNode = new IndexedTreeNode(StringLookup.GetString(-766495041));
		AddNode(limitNode);
		AddLimitNode(limitNode);
		AddMapNode(limitNode);
		AddTableNode(limitNode);
		AddInputNode(limitNode);
		AddOutputNode(limitNode);
		AddBoostNode(limitNode);
		AddCalibrationNode(limitNode);
		SettingBinder limitBinder = new SettingBinder(navigationTree.Nodes, limitNode);
		limitBinder.BindSettingsToValues(AllSettings, new int[]{170, 171, 172, 170, 203, 173, 229});
		IndexedTreeNode tuneNode = new IndexedTreeNode(StringLookup.GetString(-766494886));
		AddNode(tuneNode);
		AddTunePage(tuneNode);
		AddFuelNode(tuneNode);
		// AddCellNode runs for 0 through 5, six calls, between the fuel and startup builders.
		AddCellNode(tuneNode, 0);
		AddCellNode(tuneNode, 1);
		AddCellNode(tuneNode, 2);
		AddCellNode(tuneNode, 3);
		AddCellNode(tuneNode, 4);
		AddCellNode(tuneNode, 5);
		AddStartupNode(tuneNode);
		AddIgnitionNode(tuneNode);
		AddPage96Alt(tuneNode);
		AddWheelNode(tuneNode);
		AddCanNode(tuneNode);
		IndexedTreeNode generalNode = new IndexedTreeNode(StringLookup.GetString(-766367792));
		AddNode(generalNode);
		// WireLoadHandlers and WireVersionHandlers run after generalNode is attached but before
		// any of its child pages are built.
		WireLoadHandlers();
		WireVersionHandlers();
		BuildGeneralPage2(generalNode);
		BuildGeneralPage(generalNode);
		BuildDiagnosticsPage(generalNode);
		AddVariantSection(generalNode);
		AddAboutSection(generalNode);
		// Plain TreeNode sub-groups like this one use a single lookup for Name, Text and Tag, and
		// are added directly to the parent's Nodes instead of through AddNode.
		TreeNode offsetNode = new TreeNode();
		offsetNode.Name = StringLookup.GetString(-766494869);
		offsetNode.Text = StringLookup.GetString(-766494869);
		offsetNode.Tag = StringLookup.GetString(-766494869);
		// offsetNode is added to generalNode before AddSimpleNode and the four AddOffsetPage calls
		// (0–3), so those builders receive a node already in generalNode's collection.
		generalNode.Nodes.Add(offsetNode);
		AddSimpleNode(offsetNode);
		AddOffsetPage(offsetNode, 0);
		AddOffsetPage(offsetNode, 1);
		AddOffsetPage(offsetNode, 2);
		AddOffsetPage(offsetNode, 3);
		TreeNode channelNode = new TreeNode();
		channelNode.Name = StringLookup.GetString(-766494853);
		channelNode.Text = StringLookup.GetString(-766494853);
		channelNode.Tag = StringLookup.GetString(-766494853);
		generalNode.Nodes.Add(channelNode);
		// The (node, ControllerId, int) overload of AddChannelNode runs for MAINECU with i from 0
		// to 35, 36 calls. SubscribeAllChannelSettings runs only after all of them.
		for(int i = 0; i < 36; i++) AddChannelNode(channelNode, ControllerId.MAINECU, i);
		SubscribeAllChannelSettings();
		TreeNode pdmValueNode = new TreeNode();
		pdmValueNode.Name = StringLookup.GetString(-766494964);
		pdmValueNode.Text = StringLookup.GetString(-766494964);
		pdmValueNode.Tag = StringLookup.GetString(-766494964);
		generalNode.Nodes.Add(pdmValueNode);
		// Ten value pages for MAINECU, numbered 0 through 9.
		for(int i = 0; i < 10; i++) AddPdmValuePage(pdmValueNode, ControllerId.MAINECU, i);
		// AddIndexedPdmNode returns a TreeNode that becomes the parent for 15 filtered entries
		// (1–15) and 4 replaced-setting entries (1–4). The last argument repeats the group number
		// 1, so each entry carries its parent's number. The second group below repeats this with
		// 2.
		TreeNode firstIndexedNode = AddIndexedPdmNode(generalNode, ControllerId.MAINECU, 1);
		for(int i = 1; i <= 15; i++) AddFilteredIndexedNode(firstIndexedNode, ControllerId.MAINECU, i, 1);
		for(int i = 1; i <= 4; i++) AddReplacedSettingNode(firstIndexedNode, ControllerId.MAINECU, i, 1);
		TreeNode secondIndexedNode = AddIndexedPdmNode(generalNode, ControllerId.MAINECU, 2);
		for(int i = 1; i <= 15; i++) AddFilteredIndexedNode(secondIndexedNode, ControllerId.MAINECU, i, 2);
		for(int i = 1; i <= 4; i++) AddReplacedSettingNode(secondIndexedNode, ControllerId.MAINECU, i, 2);
		AddAuxSettingNode(generalNode);
		AddExpanderNode(generalNode, 1);
		AddExpanderNode(generalNode, 2);
		AddExpanderNode(generalNode, 3);
		AddExpanderNode(generalNode, 4);
		// The two exhaust-temp nodes are added only if allowUnlock is true when this method runs.
		// The flag is read once here.
		if(allowUnlock) {
			AddExhaustTempNode(generalNode, 1);
			AddExhaustTempNode(generalNode, 2);
		}
		AddBasicSettingNode(generalNode);
		// Each SettingAvailabilityTracker is built from RealtimeData and the index of one realtime
		// item, found by name through RealtimeData's indexer and GetIndex. Track then registers a
		// collection or a single setting with the values or value groups to follow. For example,
		// tracker3 registers BoostSettings 123, FuelSettings 222, and two named settings with Map1
		// and Set1.
		SettingAvailabilityTracker tracker1 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494946)].GetIndex());
		tracker1.Track(BoostSettings, new int[]{121});
		tracker1.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map2);
		tracker1.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set2);
		tracker1.Track(FuelSettings, new int[]{220});
		// Mirrors tracker1 with Map2 and Set2, stepping the single values to BoostSettings 122 and
		// FuelSettings 221.
		SettingAvailabilityTracker tracker2 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494919)].GetIndex());
		tracker2.Track(BoostSettings, new int[]{122});
		tracker2.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map2);
		tracker2.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set2);
		tracker2.Track(FuelSettings, new int[]{221});
		SettingAvailabilityTracker tracker3 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494779)].GetIndex());
		tracker3.Track(BoostSettings, new int[]{123});
		tracker3.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map1);
		tracker3.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set1);
		tracker3.Track(FuelSettings, new int[]{222});
		SettingAvailabilityTracker tracker4 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494751)].GetIndex());
		tracker4.Track(BoostSettings, new int[]{124});
		tracker4.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map1);
		tracker4.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set1);
		tracker4.Track(FuelSettings, new int[]{223});
		// tracker5 has no signal group or mode table. Instead it registers value 1 of a third
		// named setting, alongside BoostSettings 125 and FuelSettings 224.
		SettingAvailabilityTracker tracker5 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494834)].GetIndex());
		tracker5.Track(BoostSettings, new int[]{125});
		tracker5.Track(FuelSettings, new int[]{224});
		tracker5.Track(SettingsHandler[StringLookup.GetString(-766273075)], new int[]{1});
		// Trackers 6 through 11 each take their own Map/Set pair, Map3/Set3 up to Map8/Set8. All
		// of them register the full ranges 121–126 of BoostSettings and 220–227 of FuelSettings.
		SettingAvailabilityTracker tracker6 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766391058)].GetIndex());
		tracker6.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map3);
		tracker6.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set3);
		tracker6.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126});
		tracker6.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		SettingAvailabilityTracker tracker7 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766272874)].GetIndex());
		tracker7.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map4);
		tracker7.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set4);
		tracker7.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126});
		tracker7.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		SettingAvailabilityTracker tracker8 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494805)].GetIndex());
		tracker8.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map5);
		tracker8.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set5);
		tracker8.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126});
		tracker8.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		SettingAvailabilityTracker tracker9 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766434059)].GetIndex());
		tracker9.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map6);
		tracker9.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set6);
		tracker9.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126});
		tracker9.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		SettingAvailabilityTracker tracker10 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766434134)].GetIndex());
		tracker10.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map7);
		tracker10.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set7);
		tracker10.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126});
		tracker10.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		SettingAvailabilityTracker tracker11 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494793)].GetIndex());
		tracker11.Track(SettingsHandler[StringLookup.GetString(-766120687)], LookupTables.SignalIds.SignalGroups.Map8);
		tracker11.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set8);
		tracker11.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126});
		tracker11.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		// tracker12 registers no signal group and uses Set9. It adds BoostSettings value 51 after
		// the 121–126 range.
		SettingAvailabilityTracker tracker12 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494632)].GetIndex());
		tracker12.Track(SettingsHandler[StringLookup.GetString(-766120501)], LookupTables.TableCodes.ModeTables.Set9);
		tracker12.Track(BoostSettings, new int[]{121, 122, 123, 124, 125, 126, 51});
		tracker12.Track(FuelSettings, new int[]{220, 221, 222, 223, 224, 225, 226, 227});
		// tracker13 and tracker14 follow different realtime items but register the same setting
		// with value 1.
		SettingAvailabilityTracker tracker13 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494614)].GetIndex());
		tracker13.Track(SettingsHandler[StringLookup.GetString(-766272936)], new int[]{1});
		SettingAvailabilityTracker tracker14 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766494596)].GetIndex());
		tracker14.Track(SettingsHandler[StringLookup.GetString(-766272936)], new int[]{1});
		// BuildSettingGroups runs after every tracker above is set up and before the two PDM
		// groups are created.
		BuildSettingGroups();
		// Two passes: i = 0 builds the Pdm1 group and i = 1 the Pdm2 group. pdm is passed to every
		// helper in the pass, so each controller gets its own subtree.
		for(int i = 0; i < 2; i++) {
			ControllerId pdm = ControllerId.Pdm1;
			if(i == 1) pdm = ControllerId.Pdm2;
			string title;
			// The title is chosen from pdm, not from i, so it follows the controller even if the
			// loop mapping changes.
			if(pdm == ControllerId.Pdm2) title = StringLookup.GetString(-766251309);
			else title = StringLookup.GetString(-766251497);
			IndexedTreeNode pdmNode = new IndexedTreeNode(title);
			AddNode(pdmNode);
			// The four Watch calls run after pdmNode is attached and before any of its children
			// are built.
			WatchIndexedSettings(pdm);
			WatchOffsetSettings(pdm);
			WatchChannelSettings(pdm);
			WatchTableSettings(pdm);
			AddPdmNode(pdmNode, pdm);
			AddChannelNode(pdmNode, pdm);
			// portNode's Tag uses the same lookup key as setupNode's title further down, while its
			// Name and Text use a different key.
			TreeNode portNode = new TreeNode();
			portNode.Name = StringLookup.GetString(-766494706);
			portNode.Text = StringLookup.GetString(-766494706);
			portNode.Tag = StringLookup.GetString(-766211280);
			pdmNode.Nodes.Add(portNode);
			AddPdmPortNode(portNode, pdm);
			AddPdmRelayNode(portNode, pdm);
			AddPdmFuseNode(portNode, pdm);
			AddPdmOutputNode(portNode, pdm);
			// entryNode's Tag uses the same lookup key as mainNode's title.
			TreeNode entryNode = new TreeNode();
			entryNode.Name = StringLookup.GetString(-766494704);
			entryNode.Text = StringLookup.GetString(-766494704);
			entryNode.Tag = StringLookup.GetString(-766211226);
			pdmNode.Nodes.Add(entryNode);
			// Seven setting entries, 1 through 7. SubscribeChannelSettings for this controller
			// runs once they all exist.
			AddSettingEntry(entryNode, pdm, 1);
			AddSettingEntry(entryNode, pdm, 2);
			AddSettingEntry(entryNode, pdm, 3);
			AddSettingEntry(entryNode, pdm, 4);
			AddSettingEntry(entryNode, pdm, 5);
			AddSettingEntry(entryNode, pdm, 6);
			AddSettingEntry(entryNode, pdm, 7);
			SubscribeChannelSettings(pdm);
			AddPdmLabelNode(pdmNode, pdm, 0);
			AddPdmLabelNode(pdmNode, pdm, 1);
			AddPdmLabelNode(pdmNode, pdm, 2);
			AddPdmLabelNode(pdmNode, pdm, 3);
			AddPdmLabelNode(pdmNode, pdm, 4);
			AddPdmLabelNode(pdmNode, pdm, 5);
			// Each controller gets two indexed groups with 15 filtered entries each. Unlike the
			// MAINECU groups above, no AddReplacedSettingNode calls follow.
			TreeNode pdmFirstIndexedNode = AddIndexedPdmNode(pdmNode, pdm, 1);
			for(int j = 1; j <= 15; j++) AddFilteredIndexedNode(pdmFirstIndexedNode, pdm, j, 1);
			TreeNode pdmSecondIndexedNode = AddIndexedPdmNode(pdmNode, pdm, 2);
			for(int j = 1; j <= 15; j++) AddFilteredIndexedNode(pdmSecondIndexedNode, pdm, j, 2);
			AddIndexedPage(pdmNode, pdm, 1);
			AddIndexedPage(pdmNode, pdm, 2);
			AddIndexedPage(pdmNode, pdm, 3);
			AddIndexedPage(pdmNode, pdm, 4);
			AddIndexedPage(pdmNode, pdm, 5);
			AddIndexedPage(pdmNode, pdm, 6);
			AddIgnitionNode(pdmNode, pdm);
			AddSensorNode(pdmNode, pdm);
			AddTriggerNode(pdmNode, pdm);
			AddPdmFlagNode(pdmNode, pdm);
			AddPdmChannelNode(pdmNode, pdm);
			AddPdmSecondaryChannelNode(pdmNode, pdm);
			AddPdmSecondaryFlagNode(pdmNode, pdm);
			AddBankNode(pdmNode, pdm, 1);
			AddBankNode(pdmNode, pdm, 2);
			AddBankNode(pdmNode, pdm, 3);
			AddPdmChannelPage(pdmNode, pdm, 1);
			AddPdmChannelPage(pdmNode, pdm, 2);
			// groupNode's Tag uses the key of loggingNode's title, and pageGroupNode's Tag uses
			// the key of loggingChannelNode's name. Further down, pdmChannelGroupNode and
			// pdmValueGroupNode take the keys of channelNode and pdmValueNode as their Tags.
			TreeNode groupNode = new TreeNode();
			groupNode.Name = StringLookup.GetString(-766494687);
			groupNode.Text = StringLookup.GetString(-766494687);
			groupNode.Tag = StringLookup.GetString(-766494668);
			pdmNode.Nodes.Add(groupNode);
			TreeNode pageGroupNode = new TreeNode();
			pageGroupNode.Name = StringLookup.GetString(-766494525);
			pageGroupNode.Text = StringLookup.GetString(-766494525);
			pageGroupNode.Tag = StringLookup.GetString(-766494482);
			groupNode.Nodes.Add(pageGroupNode);
			// Indexed pages 7 through 16 go into pageGroupNode, continuing the numbering of pages
			// 1–6 added directly under pdmNode.
			AddIndexedPage(pageGroupNode, pdm, 7);
			AddIndexedPage(pageGroupNode, pdm, 8);
			AddIndexedPage(pageGroupNode, pdm, 9);
			AddIndexedPage(pageGroupNode, pdm, 10);
			AddIndexedPage(pageGroupNode, pdm, 11);
			AddIndexedPage(pageGroupNode, pdm, 12);
			AddIndexedPage(pageGroupNode, pdm, 13);
			AddIndexedPage(pageGroupNode, pdm, 14);
			AddIndexedPage(pageGroupNode, pdm, 15);
			AddIndexedPage(pageGroupNode, pdm, 16);
			TreeNode pdmChannelGroupNode = new TreeNode();
			pdmChannelGroupNode.Name = StringLookup.GetString(-766494475);
			pdmChannelGroupNode.Text = StringLookup.GetString(-766494475);
			pdmChannelGroupNode.Tag = StringLookup.GetString(-766494853);
			groupNode.Nodes.Add(pdmChannelGroupNode);
			// Per controller this adds 12 channel nodes (0–11), then 6 value pages and 6 pages
			// (0–5 each). MAINECU above gets 36 channel nodes and 10 value pages.
			for(int j = 0; j < 12; j++) AddChannelNode(pdmChannelGroupNode, pdm, j);
			TreeNode pdmValueGroupNode = new TreeNode();
			pdmValueGroupNode.Name = StringLookup.GetString(-766494566);
			pdmValueGroupNode.Text = StringLookup.GetString(-766494566);
			pdmValueGroupNode.Tag = StringLookup.GetString(-766494964);
			groupNode.Nodes.Add(pdmValueGroupNode);
			for(int j = 0; j < 6; j++) AddPdmValuePage(pdmValueGroupNode, pdm, j);
			TreeNode pdmPageGroupNode = new TreeNode();
			pdmPageGroupNode.Name = StringLookup.GetString(-766494560);
			pdmPageGroupNode.Text = StringLookup.GetString(-766494560);
			pdmPageGroupNode.Tag = StringLookup.GetString(-766494385);
			groupNode.Nodes.Add(pdmPageGroupNode);
			for(int j = 0; j < 6; j++) AddPdmPage(pdmPageGroupNode, pdm, j);
			AddGridNode(pdmNode, pdm);
			// The PDM binder binds one setting: to value 2 alone for Pdm2, and to both 1 and 2 for
			// Pdm1.
			SettingBinder pdmBinder = new SettingBinder(navigationTree.Nodes, pdmNode);
			if(pdm == ControllerId.Pdm2) pdmBinder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120648)], new int[]{2});
			else pdmBinder.BindSettingToValues(SettingsHandler[StringLookup.GetString(-766120648)], new int[]{1, 2});
		}
		IndexedTreeNode loggingNode = new IndexedTreeNode(StringLookup.GetString(-766494668));
		AddNode(loggingNode);
		BuildLoggingPage(loggingNode);
		AddPage171(loggingNode);
		BuildSensorPage(loggingNode);
		TreeNode loggingChannelNode = new TreeNode();
		loggingChannelNode.Name = StringLookup.GetString(-766494482);
		loggingChannelNode.Text = StringLookup.GetString(-766494482);
		loggingChannelNode.Tag = StringLookup.GetString(-766494482);
		loggingNode.Nodes.Add(loggingChannelNode);
		// The (node, int) overload is used here for 11–22 and 29–40 in ascending order. Together
		// with setupNode's 1–10 and 23–28 near the end, each number from 1 to 40 is used once.
		AddChannelNode(loggingChannelNode, 11);
		AddChannelNode(loggingChannelNode, 12);
		AddChannelNode(loggingChannelNode, 13);
		AddChannelNode(loggingChannelNode, 14);
		AddChannelNode(loggingChannelNode, 15);
		AddChannelNode(loggingChannelNode, 16);
		AddChannelNode(loggingChannelNode, 17);
		AddChannelNode(loggingChannelNode, 18);
		AddChannelNode(loggingChannelNode, 19);
		AddChannelNode(loggingChannelNode, 20);
		AddChannelNode(loggingChannelNode, 21);
		AddChannelNode(loggingChannelNode, 22);
		AddChannelNode(loggingChannelNode, 29);
		AddChannelNode(loggingChannelNode, 30);
		AddChannelNode(loggingChannelNode, 31);
		AddChannelNode(loggingChannelNode, 32);
		AddChannelNode(loggingChannelNode, 33);
		AddChannelNode(loggingChannelNode, 34);
		AddChannelNode(loggingChannelNode, 35);
		AddChannelNode(loggingChannelNode, 36);
		AddChannelNode(loggingChannelNode, 37);
		AddChannelNode(loggingChannelNode, 38);
		AddChannelNode(loggingChannelNode, 39);
		AddChannelNode(loggingChannelNode, 40);
		AddInfoNode(loggingChannelNode);
		// SubscribeSettingChanges and WireTenSettingsUpdates run after the logging channel nodes
		// and the info node exist, and before numberedNode is created.
		SubscribeSettingChanges();
		WireTenSettingsUpdates();
		TreeNode numberedNode = new TreeNode();
		numberedNode.Name = StringLookup.GetString(-766494358);
		numberedNode.Text = StringLookup.GetString(-766494358);
		numberedNode.Tag = StringLookup.GetString(-766494358);
		loggingNode.Nodes.Add(numberedNode);
		// numberedNode receives 10 numbered pages (0–9) and 3 labelled pages (0–2). Then, after
		// WireEightSettingsUpdates, it receives 8 indexed pages (0–7) through the (node, int)
		// overload of AddIndexedPage.
		for(int i = 0; i < 10; i++) AddNumberedPage(numberedNode, i);
		for(int i = 0; i < 3; i++) AddLabelledPage(numberedNode, i);
		WireEightSettingsUpdates();
		for(int i = 0; i < 8; i++) AddIndexedPage(numberedNode, i);
		// AddPage20 is added only if showExtendedItems is true at build time.
		if(showExtendedItems) AddPage20(numberedNode);
		TreeNode gen2Node = new TreeNode();
		gen2Node.Name = StringLookup.GetString(-766494338);
		gen2Node.Text = StringLookup.GetString(-766494338);
		gen2Node.Tag = StringLookup.GetString(-766494338);
		loggingNode.Nodes.Add(gen2Node);
		// gen2Binder is given loggingNode.Nodes, the collection gen2Node was just added to. It
		// binds version updates for the GEN2_ANY ECU type before the four Build...Page calls fill
		// gen2Node.
		SettingBinder gen2Binder = new SettingBinder(loggingNode.Nodes, gen2Node);
		gen2Binder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.GEN2_ANY);
		BuildIgnitionPage(gen2Node);
		BuildFuelPage(gen2Node);
		BuildBoostPage(gen2Node);
		BuildTimingPage(gen2Node);
		TreeNode seriesNode = new TreeNode();
		seriesNode.Name = StringLookup.GetString(-766494463);
		seriesNode.Text = StringLookup.GetString(-766494463);
		seriesNode.Tag = StringLookup.GetString(-766494463);
		loggingNode.Nodes.Add(seriesNode);
		// Twenty series pages, 1 through 20, followed by WireTwentySettingsUpdates.
		for(int i = 1; i <= 20; i++) AddIndexedSeriesBPage(seriesNode, i);
		WireTwentySettingsUpdates();
		IndexedTreeNode mainNode = new IndexedTreeNode(StringLookup.GetString(-766211226));
		mainNode.ImageKey = StringLookup.GetString(-766032242);
		mainNode.SelectedImageKey = StringLookup.GetString(-766032242);
		// Unlike the other groups, BuildMainPage receives mainNode before AddNode attaches it. The
		// remaining builders run after attachment.
		BuildMainPage(mainNode);
		AddNode(mainNode);
		AddGen2AnyPage(mainNode);
		AddPage93(mainNode);
		AddSettingsNode(mainNode);
		AddLoadedPage(mainNode);
		AddMultiTypePage(mainNode);
		AddFilterNode(mainNode);
		// BindSettingEvents runs after the filter node and before gen1Node is created.
		BindSettingEvents();
		TreeNode gen1Node = new TreeNode();
		gen1Node.Name = StringLookup.GetString(-766494445);
		gen1Node.Text = StringLookup.GetString(-766494445);
		gen1Node.Tag = StringLookup.GetString(-766494445);
		mainNode.Nodes.Add(gen1Node);
		// Sixteen AddSettingNode calls, whose last argument runs 1 to 16 in call order. The first
		// seven use PageKind.Basic and the rest Extended. The fifth argument counts 1–12 and is 0
		// for the last four, and only entries 1, 2, 4 and 5 pass true for both flags.
		AddSettingNode(gen1Node, StringLookup.GetString(-766000174), PageKind.Basic, 1, 1, true, true, 1);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494408), PageKind.Basic, 2, 2, true, true, 2);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494412), PageKind.Basic, 21, 3, false, false, 3);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494272), PageKind.Basic, 24, 4, true, true, 4);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494244), PageKind.Basic, 25, 5, true, true, 5);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494232), PageKind.Basic, 26, 6, false, false, 6);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494236), PageKind.Basic, 27, 7, false, false, 7);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494224), PageKind.Extended, 30, 8, false, false, 8);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494324), PageKind.Extended, 31, 9, false, false, 9);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494312), PageKind.Extended, 32, 10, false, false, 10);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494315), PageKind.Extended, 33, 11, false, false, 11);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494302), PageKind.Extended, 34, 12, false, false, 12);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494274), PageKind.Extended, 7, 0, false, false, 13);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494144), PageKind.Extended, 8, 0, false, false, 14);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494126), PageKind.Extended, 9, 0, false, false, 15);
		AddSettingNode(gen1Node, StringLookup.GetString(-766494108), PageKind.Extended, 10, 0, false, false, 16);
		// Same pattern as gen2Binder, but given mainNode.Nodes and the GEN1_ANY type.
		SettingBinder gen1Binder = new SettingBinder(mainNode.Nodes, gen1Node);
		gen1Binder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.GEN1_ANY);
		TreeNode groupsNode = new TreeNode();
		groupsNode.Name = StringLookup.GetString(-766494090);
		groupsNode.Text = StringLookup.GetString(-766494090);
		groupsNode.Tag = StringLookup.GetString(-766494090);
		mainNode.Nodes.Add(groupsNode);
		// Groups 1 and 2 pass true, true, false; groups 3 and 4 pass false, false, true; groups 5
		// to 8 pass all false.
		AddGroupNode(groupsNode, 1, true, true, false);
		AddGroupNode(groupsNode, 2, true, true, false);
		AddGroupNode(groupsNode, 3, false, false, true);
		AddGroupNode(groupsNode, 4, false, false, true);
		AddGroupNode(groupsNode, 5, false, false, false);
		AddGroupNode(groupsNode, 6, false, false, false);
		AddGroupNode(groupsNode, 7, false, false, false);
		AddGroupNode(groupsNode, 8, false, false, false);
		SettingBinder groupsBinder = new SettingBinder(mainNode.Nodes, groupsNode);
		groupsBinder.BindVersionUpdates(SettingsHandler, ECUSettingsHandler.ECUTypes.GEN2_ANY);
		// For i = 1 to 4, the setting name is built with string.Format from one lookup and i. Each
		// of the four settings is bound on the same binder to 1, 2, 172 and 255.
		for(int i = 1; i <= 4; i++) groupsBinder.BindSettingToValues(SettingsHandler[string.Format(StringLookup.GetString(-766482631), i)], new int[]{1, 2, 172, 255});
		// Four pair nodes per i, 16 in all, created in the order (1,1), (1,2) … (4,4).
		for(int i = 1; i <= 4; i++) {
			AddPairNode(groupsNode, i, 1);
			AddPairNode(groupsNode, i, 2);
			AddPairNode(groupsNode, i, 3);
			AddPairNode(groupsNode, i, 4);
		}
		SubscribeSettings();
		TreeNode valuesNode = new TreeNode();
		valuesNode.Name = StringLookup.GetString(-766494183);
		valuesNode.Text = StringLookup.GetString(-766494183);
		valuesNode.Tag = StringLookup.GetString(-766494183);
		mainNode.Nodes.Add(valuesNode);
		// Each AddValueNode call passes an operand kind, a title, a group string, a position,
		// another string, and two realtime indices looked up by name. The first 24 calls share one
		// group string with positions 1–24. Positions 1, 2 and 19–22 use IFVt and the rest use
		// IFVs.
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766494163), StringLookup.GetString(-766494151), 1, StringLookup.GetString(-766494153), RealtimeData[StringLookup.GetString(-766212266)].GetIndex(), RealtimeData[StringLookup.GetString(-766482583)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766493988), StringLookup.GetString(-766494151), 2, StringLookup.GetString(-766493976), RealtimeData[StringLookup.GetString(-766212236)].GetIndex(), RealtimeData[StringLookup.GetString(-766482563)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493955), StringLookup.GetString(-766494151), 3, StringLookup.GetString(-766494071), RealtimeData[StringLookup.GetString(-766212334)].GetIndex(), RealtimeData[StringLookup.GetString(-766482687)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766494050), StringLookup.GetString(-766494151), 4, StringLookup.GetString(-766494038), RealtimeData[StringLookup.GetString(-766212304)].GetIndex(), RealtimeData[StringLookup.GetString(-766482667)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766494017), StringLookup.GetString(-766494151), 5, StringLookup.GetString(-766493877), RealtimeData[StringLookup.GetString(-766212130)].GetIndex(), RealtimeData[StringLookup.GetString(-766493872)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493852), StringLookup.GetString(-766494151), 6, StringLookup.GetString(-766493840), RealtimeData[StringLookup.GetString(-766212100)].GetIndex(), RealtimeData[StringLookup.GetString(-766493947)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493911), StringLookup.GetString(-766494151), 7, StringLookup.GetString(-766493915), RealtimeData[StringLookup.GetString(-766212198)].GetIndex(), RealtimeData[StringLookup.GetString(-766493750)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493730), StringLookup.GetString(-766494151), 8, StringLookup.GetString(-766493718), RealtimeData[StringLookup.GetString(-766212168)].GetIndex(), RealtimeData[StringLookup.GetString(-766493697)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493821), StringLookup.GetString(-766494151), 9, StringLookup.GetString(-766493793), RealtimeData[StringLookup.GetString(-766212026)].GetIndex(), RealtimeData[StringLookup.GetString(-766493788)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493624), StringLookup.GetString(-766494151), 10, StringLookup.GetString(-766493627), RealtimeData[StringLookup.GetString(-766211996)].GetIndex(), RealtimeData[StringLookup.GetString(-766493589)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493584), StringLookup.GetString(-766494151), 11, StringLookup.GetString(-766493683), RealtimeData[StringLookup.GetString(-766212093)].GetIndex(), RealtimeData[StringLookup.GetString(-766493677)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493640), StringLookup.GetString(-766494151), 12, StringLookup.GetString(-766493643), RealtimeData[StringLookup.GetString(-766212062)].GetIndex(), RealtimeData[StringLookup.GetString(-766493477)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493472), StringLookup.GetString(-766494151), 13, StringLookup.GetString(-766493443), RealtimeData[StringLookup.GetString(-766211903)].GetIndex(), RealtimeData[StringLookup.GetString(-766493565)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493528), StringLookup.GetString(-766494151), 14, StringLookup.GetString(-766493531), RealtimeData[StringLookup.GetString(-766211872)].GetIndex(), RealtimeData[StringLookup.GetString(-766493365)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493360), StringLookup.GetString(-766494151), 15, StringLookup.GetString(-766493331), RealtimeData[StringLookup.GetString(-766211953)].GetIndex(), RealtimeData[StringLookup.GetString(-766493325)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493416), StringLookup.GetString(-766494151), 16, StringLookup.GetString(-766493419), RealtimeData[StringLookup.GetString(-766211922)].GetIndex(), RealtimeData[StringLookup.GetString(-766493381)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493248), StringLookup.GetString(-766494151), 17, StringLookup.GetString(-766493219), RealtimeData[StringLookup.GetString(-766211763)].GetIndex(), RealtimeData[StringLookup.GetString(-766493213)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493304), StringLookup.GetString(-766494151), 18, StringLookup.GetString(-766493307), RealtimeData[StringLookup.GetString(-766211732)].GetIndex(), RealtimeData[StringLookup.GetString(-766493269)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766493264), StringLookup.GetString(-766494151), 19, StringLookup.GetString(-766493107), RealtimeData[StringLookup.GetString(-766211829)].GetIndex(), RealtimeData[StringLookup.GetString(-766493101)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766493064), StringLookup.GetString(-766494151), 20, StringLookup.GetString(-766493067), RealtimeData[StringLookup.GetString(-766211798)].GetIndex(), RealtimeData[StringLookup.GetString(-766493157)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766493152), StringLookup.GetString(-766494151), 21, StringLookup.GetString(-766493123), RealtimeData[StringLookup.GetString(-766211639)].GetIndex(), RealtimeData[StringLookup.GetString(-766492989)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766492952), StringLookup.GetString(-766494151), 22, StringLookup.GetString(-766492955), RealtimeData[StringLookup.GetString(-766211608)].GetIndex(), RealtimeData[StringLookup.GetString(-766493045)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766493040), StringLookup.GetString(-766494151), 23, StringLookup.GetString(-766493011), RealtimeData[StringLookup.GetString(-766286406)].GetIndex(), RealtimeData[StringLookup.GetString(-766493005)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766492840), StringLookup.GetString(-766494151), 24, StringLookup.GetString(-766492843), RealtimeData[StringLookup.GetString(-766286251)].GetIndex(), RealtimeData[StringLookup.GetString(-766492805)].GetIndex());
		// From here the group string changes and positions restart at 1: one entry, then four,
		// then the 48-call loop, then five IFVs entries and four IFVt entries.
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766492928), StringLookup.GetString(-766492911), 1, StringLookup.GetString(-766492881), RealtimeData[StringLookup.GetString(-766212274)].GetIndex(), RealtimeData[StringLookup.GetString(-766482871)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766492723), StringLookup.GetString(-766492692), 1, StringLookup.GetString(-766492686), RealtimeData[StringLookup.GetString(-766441083)].GetIndex(), RealtimeData[StringLookup.GetString(-766492777)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766492747), StringLookup.GetString(-766492692), 2, StringLookup.GetString(-766508972), RealtimeData[StringLookup.GetString(-766441049)].GetIndex(), RealtimeData[StringLookup.GetString(-766509047)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766509033), StringLookup.GetString(-766492692), 3, StringLookup.GetString(-766509002), RealtimeData[StringLookup.GetString(-766440871)].GetIndex(), RealtimeData[StringLookup.GetString(-766508821)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766508919), StringLookup.GetString(-766492692), 4, StringLookup.GetString(-766508888), RealtimeData[StringLookup.GetString(-766440837)].GetIndex(), RealtimeData[StringLookup.GetString(-766508723)].GetIndex());
		// Nested loop of 4 × 12 = 48 calls. For i = 2, j = 5, the title and both realtime names
		// are formatted with (2, 5), the group string with 2 alone, and 5 is the position.
		// Positions therefore restart at 1 for each i.
		for(int i = 1; i <= 4; i++) for(int j = 1; j <= 12; j++) AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, string.Format(StringLookup.GetString(-766508693), i, j), string.Format(StringLookup.GetString(-766508685), i), j, string.Format(StringLookup.GetString(-766508776), i, j), RealtimeData[string.Format(StringLookup.GetString(-766508744), i, j)].GetIndex(), RealtimeData[string.Format(StringLookup.GetString(-766508583), i, j)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766508569), StringLookup.GetString(-766508669), 1, StringLookup.GetString(-766508656), RealtimeData[StringLookup.GetString(-766441424)].GetIndex(), RealtimeData[StringLookup.GetString(-766482806)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766508617), StringLookup.GetString(-766508669), 2, StringLookup.GetString(-766508461), RealtimeData[StringLookup.GetString(-766441251)].GetIndex(), RealtimeData[StringLookup.GetString(-766482787)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766508534), StringLookup.GetString(-766508669), 3, StringLookup.GetString(-766508522), RealtimeData[StringLookup.GetString(-766441222)].GetIndex(), RealtimeData[StringLookup.GetString(-766482784)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766508339), StringLookup.GetString(-766508669), 4, StringLookup.GetString(-766508311), RealtimeData[StringLookup.GetString(-766441337)].GetIndex(), RealtimeData[StringLookup.GetString(-766482765)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVs, StringLookup.GetString(-766508416), StringLookup.GetString(-766508669), 5, StringLookup.GetString(-766508372), RealtimeData[StringLookup.GetString(-766441308)].GetIndex(), RealtimeData[StringLookup.GetString(-766482618)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766508221), StringLookup.GetString(-766508183), 1, StringLookup.GetString(-766508185), RealtimeData[StringLookup.GetString(-766441400)].GetIndex(), RealtimeData[StringLookup.GetString(-766482886)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766508269), StringLookup.GetString(-766508183), 2, StringLookup.GetString(-766508231), RealtimeData[StringLookup.GetString(-766441386)].GetIndex(), RealtimeData[StringLookup.GetString(-766482738)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766508075), StringLookup.GetString(-766508183), 3, StringLookup.GetString(-766508037), RealtimeData[StringLookup.GetString(-766441356)].GetIndex(), RealtimeData[StringLookup.GetString(-766482734)].GetIndex());
		AddValueNode(valuesNode, ActuatorTable.OperandKind.IFVt, StringLookup.GetString(-766508137), StringLookup.GetString(-766508183), 4, StringLookup.GetString(-766508099), RealtimeData[StringLookup.GetString(-766441454)].GetIndex(), RealtimeData[StringLookup.GetString(-766482714)].GetIndex());
		AddProNode(mainNode);
		// BindBankSettingEvents runs before the six bank nodes 0–5. Likewise SubscribeSlotSettings
		// precedes the six slot nodes, and SubscribeFlagSettings precedes the two indexed item
		// nodes.
		BindBankSettingEvents();
		AddBankNode(mainNode, 0);
		AddBankNode(mainNode, 1);
		AddBankNode(mainNode, 2);
		AddBankNode(mainNode, 3);
		AddBankNode(mainNode, 4);
		AddBankNode(mainNode, 5);
		SubscribeSlotSettings();
		AddSlotNode(mainNode, 0);
		AddSlotNode(mainNode, 1);
		AddSlotNode(mainNode, 2);
		AddSlotNode(mainNode, 3);
		AddSlotNode(mainNode, 4);
		AddSlotNode(mainNode, 5);
		AddNumberedNode(mainNode, 0);
		AddNumberedNode(mainNode, 1);
		AddGroupNode(mainNode, 0);
		SubscribeFlagSettings();
		AddIndexedItemNode(mainNode, 0);
		AddIndexedItemNode(mainNode, 1);
		AddAvailabilityNode(mainNode);
		// tracker15 and tracker16 each register a single BoostSettings value, 113 and 114, against
		// their own realtime item.
		SettingAvailabilityTracker tracker15 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766507927)].GetIndex());
		tracker15.Track(BoostSettings, new int[]{113});
		SettingAvailabilityTracker tracker16 = new SettingAvailabilityTracker(RealtimeData, RealtimeData[StringLookup.GetString(-766507909)].GetIndex());
		tracker16.Track(BoostSettings, new int[]{114});
		AddListNode(mainNode);
		BuildAdvancedBoostPage(mainNode);
		// MAINECU channel pages 1 and 2, built with the same helper each PDM pass uses.
		AddPdmChannelPage(mainNode, ControllerId.MAINECU, 1);
		AddPdmChannelPage(mainNode, ControllerId.MAINECU, 2);
		// HookCylinderSettings runs before the four AddCylinderPage2 calls (1–4).
		HookCylinderSettings();
		AddCylinderPage2(mainNode, 1);
		AddCylinderPage2(mainNode, 2);
		AddCylinderPage2(mainNode, 3);
		AddCylinderPage2(mainNode, 4);
		BuildTriggerPage(mainNode);
		IndexedTreeNode setupNode = new IndexedTreeNode(StringLookup.GetString(-766211280));
		setupNode.ImageKey = StringLookup.GetString(-766495355);
		setupNode.SelectedImageKey = StringLookup.GetString(-766495355);
		AddNode(setupNode);
		// setupNode is attached first, then passed to OpenLoadingDialog before any of its pages
		// are added.
		OpenLoadingDialog(setupNode);
		AddGen2Page(setupNode);
		AddPage102(setupNode);
		AddPage110(setupNode);
		AddMixedPageA(setupNode);
		AddMixedPageB(setupNode);
		AddPage109(setupNode);
		AddPage96(setupNode);
		AddPage177(setupNode);
		AddPage112(setupNode);
		AddPage178(setupNode);
		AddPage190(setupNode);
		// These sixteen, 1–10 and 23–28, are exactly the numbers missing from loggingChannelNode's
		// list.
		AddChannelNode(setupNode, 1);
		AddChannelNode(setupNode, 2);
		AddChannelNode(setupNode, 3);
		AddChannelNode(setupNode, 4);
		AddChannelNode(setupNode, 5);
		AddChannelNode(setupNode, 6);
		AddChannelNode(setupNode, 7);
		AddChannelNode(setupNode, 8);
		AddChannelNode(setupNode, 9);
		AddChannelNode(setupNode, 10);
		AddChannelNode(setupNode, 23);
		AddChannelNode(setupNode, 24);
		AddChannelNode(setupNode, 25);
		AddChannelNode(setupNode, 26);
		AddChannelNode(setupNode, 27);
		AddChannelNode(setupNode, 28);
		AddSinglePageA(setupNode);
		AddCylinderPage(setupNode, 1);
		AddCylinderPage(setupNode, 2);
		AddCylinderPage(setupNode, 3);
		AddCylinderPage(setupNode, 4);
		AddCylinderPage(setupNode, 5);
		AddCylinderPage(setupNode, 6);
		AddSecondaryCylinderPage(setupNode, 1);
		AddSecondaryCylinderPage(setupNode, 2);
		AddPairedPage(setupNode, 1);
		AddPairedPage(setupNode, 2);
		AddPairedPage(setupNode, 3);
		AddPairedPage(setupNode, 4);
		AddPdmPage(setupNode, 1);
		AddPdmPage(setupNode, 2);
		AddIndexedPage2(setupNode, 1);
		AddIndexedPage2(setupNode, 2);
		AddIndexedPage2(setupNode, 3);
		AddIndexedPage2(setupNode, 4);
		AddFinalListPage(setupNode);
		AddIgnitionSetupPage(setupNode);
		AddInjectorPage(setupNode);
		AddBoostPage(setupNode);
		// AddNumberedPdmPage pairs 1, 2 and 3 with 392, 393 and 394.
		AddNumberedPdmPage(setupNode, 1, 392);
		AddNumberedPdmPage(setupNode, 2, 393);
		AddNumberedPdmPage(setupNode, 3, 394);
		AddDualPage(setupNode);
		AddSinglePageB(setupNode);
		AddSinglePageC(setupNode);
		AddSinglePageD(setupNode);
		AddQuadPage(setupNode);
		AddDualListPage(setupNode);
		AddIndexedListPage(setupNode, 1);
		AddIndexedListPage(setupNode, 2);
		AddIndexedListPage(setupNode, 3);
		AddIndexedListPage(setupNode, 4);
		// toolsNode is a plain TreeNode with an icon, added straight to navigationTree.Nodes
		// instead of through AddNode, and it gets no SettingBinder.
		TreeNode toolsNode = new TreeNode(StringLookup.GetString(-766508019));
		toolsNode.ImageKey = StringLookup.GetString(-766495329);
		toolsNode.SelectedImageKey = StringLookup.GetString(-766495329);
		navigationTree.Nodes.Add(toolsNode);
		AddErrorsPage(toolsNode);
		AddGaugesPage(toolsNode);
		AddDashboardPage(toolsNode);
		BuildMainPanel(toolsNode);
		AddDiagnosticsPage(toolsNode);
		AddTuningPage(toolsNode);
		AddLogPage(toolsNode);
		// One EventHandler instance serves every subscription, so UpdateItemAvailability runs when
		// loading completes and whenever any single boost or fuel setting changes. The foreach
		// loops only hook settings present in the two collections at this moment; any added later
		// are not subscribed here.
		EventHandler availabilityHandler = new EventHandler(UpdateItemAvailability);
		SettingsHandler.LoadingCompleted += availabilityHandler;
		foreach(FenleLin.ECUCom.ECUSetting setting in BoostSettings) setting.SettingChanged += availabilityHandler;
		foreach(FenleLin.ECUCom.ECUSetting setting in FuelSettings) setting.SettingChanged += availabilityHandler;
		// SelectRootNode is subscribed after the availability handler. For an ordinary multicast
		// event, handlers run in subscription order, so availability is updated before the root
		// node is selected.
		SettingsHandler.LoadingCompleted += new EventHandler(SelectRootNode);
	}
}
