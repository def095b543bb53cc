/*
 * Builds the PDM section of the SettingsForm2 tree. Most Add… methods create a small context
 * object that holds the form and a controller id. They wrap a DataPanel page in a new child tree
 * node, and some bind related settings through SettingBinder. They then register the context's
 * builder with AddSelectionRequested, so a page's content is built only when the page is selected.
 * BuildSettingGroups fills the per-controller setting lists, and the node builders that read
 * PdmSettingsPrimary or PdmSettingsSecondary need it to have run first. The Watch… methods attach
 * one refresh handler both to SettingsHandler.LoadingCompleted and to the SettingChanged event of
 * a computed set of settings.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
sealed public partial class SettingsForm2 : Form
{
	/// <summary>
	/// Maps status codes to display text. A new dictionary is built on every call, so callers may
	/// change the result without affecting later calls.
	/// </summary>
	public Dictionary<int, string> GetStatusMessages()
	{

		// The keys are not in numeric order: 0x7B comes before 0x78, and 0xFF comes first.
		// Dictionary does not promise any enumeration order, so anything that shows these entries
		// should not rely on that order.
		return new Dictionary<int, string>
		{
			{ 0xFF, StringLookup.GetString(-766450033) },
            { 0x65, StringLookup.GetString(-766459187) },
            { 0x66, StringLookup.GetString(-766459169) },
            { 0x67, StringLookup.GetString(-766459155) },
            { 0x6E, StringLookup.GetString(-766459148) },
            { 0x6F, StringLookup.GetString(-766459236) },
            { 0x70, StringLookup.GetString(-766459227) },
            { 0x71, StringLookup.GetString(-766352308) },
            { 0x7B, StringLookup.GetString(-766459057) },
            { 0x78, StringLookup.GetString(-766352284) },
            { 0x79, StringLookup.GetString(-766352372) },
            { 0x7A, StringLookup.GetString(-766459030) },
            { 0x7C, StringLookup.GetString(-766459011) },
            { 0x82, StringLookup.GetString(-766352345) },
            { 0x83, StringLookup.GetString(-766352178) },
            { 0x84, StringLookup.GetString(-766352170) },
            { 0x85, StringLookup.GetString(-766352135) },
            { 0x86, StringLookup.GetString(-766459131) },
            { 0x8C, StringLookup.GetString(-766352099) },
            { 0x8D, StringLookup.GetString(-766352065) },
            { 0x8E, StringLookup.GetString(-766351919) },
            { 0x8F, StringLookup.GetString(-766351885) },
            { 0x90, StringLookup.GetString(-766351979) },
            { 0x91, StringLookup.GetString(-766351945) },
            { 0x96, StringLookup.GetString(-766459103) },
            { 0x97, StringLookup.GetString(-766458936) },
            { 0x98, StringLookup.GetString(-766458913) },
            { 0x99, StringLookup.GetString(-766458906) },
            { 0x9A, StringLookup.GetString(-766458995) },
            { 0x9B, StringLookup.GetString(-766458988) },
            { 0x9C, StringLookup.GetString(-766458949) },
            { 0x9D, StringLookup.GetString(-766458812) },
            { 0x9E, StringLookup.GetString(-766458771) },
            { 0x9F, StringLookup.GetString(-766458762) },
            { 0xA0, StringLookup.GetString(-766458849) },
            { 0xA1, StringLookup.GetString(-766458824) },
            { 0xA2, StringLookup.GetString(-766458687) },
            { 0xA3, StringLookup.GetString(-766458645) },
            { 0xA4, StringLookup.GetString(-766458635) },
            { 0xA5, StringLookup.GetString(-766458721) },
            { 0xA6, StringLookup.GetString(-766458695) },
            { 0xA7, StringLookup.GetString(-766458557) },
            { 0xA8, StringLookup.GetString(-766321961) },
            { 0xA9, StringLookup.GetString(-766458515) },
            { 0xAA, StringLookup.GetString(-766458506) },
            { 0xC9, StringLookup.GetString(-766458593) },
        };
	}
	/// <summary>
	/// Adds one combo item per status code, using the text as the shown label and the code as the
	/// item value. No parameter slot is attached. Calling it again on the same combo box adds the
	/// whole set a second time.
	/// </summary>
	private void FillChoices(SettingComboBox2 comboBox)
	{
		foreach (KeyValuePair<int, string> kvp in GetStatusMessages())
		{
			comboBox.AddItem(kvp.Value, kvp.Key, (ParameterSlot)null);
		}
	}
	/// <summary>
	/// Builds a tree label from a fixed prefix plus the index. It appends the controller's setting
	/// value only when that value is not empty. For example, index 3 with an empty value gives
	/// prefix + "3". With value V it gives prefix + "3" + opener + V + closer.
	/// </summary>
	private string BuildSettingLabel(int index, ECUSetting.ControllerId controller)
	{
		string text = StringLookup.GetString(-766350401) + index.ToString();
		// The setting read here has the same name that AddSettingEntry subscribes to, so the label
		// and the change handler follow the same setting.
		if (SettingsHandler[StringLookup.GetString(-766350260) + index.ToString(), controller].ValueString != string.Empty)
		{
			text = text + StringLookup.GetString(-765987775) + SettingsHandler[StringLookup.GetString(-766350260) + index.ToString(), controller].ValueString + StringLookup.GetString(-766025061);
		}
		return text;
	}
	/// <summary>
	/// Adds one indexed page under parentNode for the given controller and channel index. The
	/// DelayedValueSender keeps the form, channel and controller so that its later callbacks know
	/// which page and setting they belong to.
	/// </summary>
	private void AddIndexedPage(TreeNode parentNode, ECUSetting.ControllerId controller, int index)
	{
		DelayedValueSender sender = new DelayedValueSender();
		sender.Form = this;
		sender.Channel = index;
		sender.Channel2 = controller;
		// Pdm1 uses a page base of 955, and every other controller uses 975.
		int pageId = ((sender.Channel2 != ECUSetting.ControllerId.Pdm1) ? 975 : 955);
		// The two numbers passed to DataPanel both move with the channel. For example, Pdm1
		// channel 2 gives 148 + 2 - 1 = 149 and 955 + 2 - 1 = 956. Pdm2 channel 1 gives 148 and
		// 975.
		sender.PageHost = new DataPanel(BuildModuleLabel(sender.Channel, sender.Channel2), this, StringLookup.GetString(-766447929), 148 + sender.Channel - 1, pageId + sender.Channel - 1);
		TreeNode treeNode = AddChildTreeNode(sender.PageHost, parentNode);
		// The binder links the parent node and the new child node. checkFormatting is turned off
		// for it.
		SettingBinder binder = new SettingBinder(parentNode, treeNode, checkFormatting: false);
		// Pdm2 binds against Pdm2Settings. Any other controller, not only Pdm1, falls through to
		// Pdm1Settings.
		if (sender.Channel2 == ECUSetting.ControllerId.Pdm2)
		{
			// Channels 1 to 6 map to values 20 to 25 in order, meaning channel + 19. Any other
			// channel matches no case, so nothing is bound, but the page is still added.
			switch (sender.Channel)
			{
			case 1:
				binder.BindSettingsToValues(Pdm2Settings, new int[1] { 20 });
				break;
			case 2:
				binder.BindSettingsToValues(Pdm2Settings, new int[1] { 21 });
				break;
			case 3:
				binder.BindSettingsToValues(Pdm2Settings, new int[1] { 22 });
				break;
			case 4:
				binder.BindSettingsToValues(Pdm2Settings, new int[1] { 23 });
				break;
			case 5:
				binder.BindSettingsToValues(Pdm2Settings, new int[1] { 24 });
				break;
			case 6:
				binder.BindSettingsToValues(Pdm2Settings, new int[1] { 25 });
				break;
			}
		}
		else
		{
			switch (sender.Channel)
			{
			case 1:
				binder.BindSettingsToValues(Pdm1Settings, new int[1] { 20 });
				break;
			case 2:
				binder.BindSettingsToValues(Pdm1Settings, new int[1] { 21 });
				break;
			case 3:
				binder.BindSettingsToValues(Pdm1Settings, new int[1] { 22 });
				break;
			case 4:
				binder.BindSettingsToValues(Pdm1Settings, new int[1] { 23 });
				break;
			case 5:
				binder.BindSettingsToValues(Pdm1Settings, new int[1] { 24 });
				break;
			case 6:
				binder.BindSettingsToValues(Pdm1Settings, new int[1] { 25 });
				break;
			}
		}
		// When this channel's setting changes, the sender pushes the value through
		// SendDelayedValue. The setting name is prefix + channel + suffix, the same pattern that
		// WatchOffsetSettings uses for channels 7 to 16.
		SettingsHandler[StringLookup.GetString(-766350417) + sender.Channel.ToString() + StringLookup.GetString(-766299592), sender.Channel2].SettingChanged += sender.SendDelayedValue;
		// The page body is built by the sender only when the page is selected, not here.
		sender.PageHost.AddSelectionRequested(sender.BuildPage);
	}
	/// <summary>
	/// Adds a per-index setting page whose label comes from BuildSettingLabel. The builder keeps
	/// the form, index and controller so its callbacks can find the right setting.
	/// </summary>
	private void AddSettingEntry(TreeNode parentNode, ECUSetting.ControllerId controller, int index)
	{
		ChannelPanelBuilder2 builder = new ChannelPanelBuilder2();
		builder.Form = this;
		builder.Index = index;
		builder.Target = controller;
		// Only Pdm1 and Pdm2 get a page base. Any other controller keeps -1, so index 1 gives a
		// page id of -1 and index 3 gives 1.
		int pageId = -1;
		if (builder.Target == ECUSetting.ControllerId.Pdm1)
		{
			pageId = 555;
		}
		else if (builder.Target == ECUSetting.ControllerId.Pdm2)
		{
			pageId = 565;
		}
		// The page id grows with the index. For example, Pdm2 index 4 gives 565 + 4 - 1 = 568, and
		// Pdm1 index 1 gives 555.
		builder.Page = new DataPanel(BuildSettingLabel(builder.Index, builder.Target), this, StringLookup.GetString(-766458576), 166, pageId + builder.Index - 1);
		AddChildTreeNode(builder.Page, parentNode);
		// This subscribes to the same indexed setting that BuildSettingLabel reads, so changes to
		// that value reach UpdateChannelValue.
		SettingsHandler[StringLookup.GetString(-766350260) + builder.Index.ToString(), builder.Target].SettingChanged += builder.UpdateChannelValue;
		builder.Page.AddSelectionRequested(builder.BuildChannelPanel);
	}
	/// <summary>
	/// Fills three setting lists per controller slot. Slot 0 is filled from explicit setting names.
	/// Slot 1 is then built by renaming each slot-0 entry, so both slots hold matching settings in
	/// the same order. This must run before AddTriggerNode, AddIgnitionNode, AddBankNode or
	/// AddSensorNode, because they index into these lists. Without it they would find the slots
	/// unset.
	/// </summary>
	private void BuildSettingGroups()
	{
		// All six lists are replaced with new empty ones, so running this again rebuilds the
		// groups instead of appending to them.
		PdmSettingsPrimary[0] = new List<ECUSetting>();
		PdmSettings[0] = new List<ECUSetting>();
		PdmSettingsSecondary[0] = new List<ECUSetting>();
		PdmSettingsPrimary[1] = new List<ECUSetting>();
		PdmSettings[1] = new List<ECUSetting>();
		PdmSettingsSecondary[1] = new List<ECUSetting>();
		// The order of these Add calls sets the position of each setting in the list. The node
		// builders bind with fixed numbers such as 122, 123 and 18 against these lists, so
		// inserting or reordering entries here changes what those calls receive.
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447877)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447996)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447955)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447946)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447777)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447752)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447871)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447830)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447820)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447650)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447624)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447742)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447700)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447690)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447536)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447494)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447612)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447570)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447416)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447406)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447364)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447482)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447455)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447284)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447273)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447246)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447331)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447304)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447165)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447122)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447223)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447211)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447183)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447011)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446983)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447099)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766447071)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446899)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446871)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446859)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446959)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446915)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446759)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446747)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446847)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446803)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446646)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446633)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446604)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446703)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446658)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446501)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446489)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446589)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446545)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446389)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446377)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446349)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446433)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446405)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446265)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446236)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446335)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446290)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446133)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446104)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446091)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446192)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446149)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446010)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445983)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446068)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446057)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766446030)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445859)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445832)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445948)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445920)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445748)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445720)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445708)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445808)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445764)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445608)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445596)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445696)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445652)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445496)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445484)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445456)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445540)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445511)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445370)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445341)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445440)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445395)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445238)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445226)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445198)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445282)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445254)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445114)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445086)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445170)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445142)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445130)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444973)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444944)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766445027)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444998)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444857)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444828)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444913)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444886)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444875)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444719)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444675)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444775)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444763)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444607)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444563)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444663)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444650)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444621)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444464)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444419)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444518)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444505)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444348)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444319)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444402)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444372)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444214)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444184)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444170)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444268)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444238)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444080)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444034)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444132)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444102)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443944)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443930)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766444028)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443998)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443840)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443794)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443891)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443860)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443701)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443670)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443767)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443736)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443721)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443562)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443531)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443628)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766443597)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459822)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459790)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459886)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459854)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459670)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459774)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459718)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459566)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459638)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459614)]);
		PdmSettingsPrimary[0].Add(SettingsHandler[StringLookup.GetString(-766459430)]);
		// PdmSettings slot 0 is a short separate group. Its slot-1 twin is derived in the second
		// loop below.
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459406)]);
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459489)]);
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459460)]);
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459303)]);
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459290)]);
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459389)]);
		PdmSettings[0].Add(SettingsHandler[StringLookup.GetString(-766459360)]);
		// PdmSettingsSecondary slot 0 is the list that AddTriggerNode, AddBankNode and
		// AddSensorNode bind against, through GetPDMIndexFromECUIndex.
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251230)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251061)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251052)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251011)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251130)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251089)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250936)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250927)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250886)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766251005)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250963)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250953)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250799)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250757)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250875)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250833)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250679)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250669)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250627)]);
		PdmSettingsSecondary[0].Add(SettingsHandler[StringLookup.GetString(-766250745)]);
		// Each slot-1 entry is found by taking the slot-0 setting's name and replacing the string
		// GetPdmPrefix returns for Pdm1 with the one it returns for Pdm2. Replace changes every
		// occurrence in the name. The lookup depends on SettingsHandler having a setting under the
		// renamed name.
		foreach (ECUSetting item in PdmSettingsPrimary[0])
		{
			PdmSettingsPrimary[1].Add(SettingsHandler[item.Name.Replace(StringLookup.GetString(-766096435), StringLookup.GetString(-766096424))]);
		}
		foreach (ECUSetting item2 in PdmSettings[0])
		{
			PdmSettings[1].Add(SettingsHandler[item2.Name.Replace(StringLookup.GetString(-766096435), StringLookup.GetString(-766096424))]);
		}
		foreach (ECUSetting item3 in PdmSettingsSecondary[0])
		{
			PdmSettingsSecondary[1].Add(SettingsHandler[item3.Name.Replace(StringLookup.GetString(-766096435), StringLookup.GetString(-766096424))]);
		}
	}
	/// <summary>
	/// Adds the fault grid page for one controller. The handler gets a new grid and an empty
	/// previousValues list, so every call starts from a clean state.
	/// </summary>
	private void AddGridNode(TreeNode parentNode, ECUSetting.ControllerId controller)
	{
		FaultGridHandler handler = new FaultGridHandler();
		handler.owner = this;
		handler.targetEcu = controller;
		handler.dataGrid = new SourceGrid.Grid();
		handler.previousValues = new List<int>();
		handler.gridTitle = StringLookup.GetString(-766458407);
		// Pdm1 uses page id 249, and every other controller uses 250.
		int pageId = ((handler.targetEcu != ECUSetting.ControllerId.Pdm1) ? 250 : 249);
		// Each occurrence of the marker string in the title is kept and followed by the PDM number
		// that ECUSetting derives from the controller.
		handler.gridTitle = handler.gridTitle.Replace(StringLookup.GetString(-766348009), StringLookup.GetString(-766348009) + ECUSetting.GetPDMNumberFromECUIndex(handler.targetEcu).ToString());
		handler.parentPanel = new DataPanel(handler.gridTitle, this, StringLookup.GetString(-766458385), 142, pageId);
		AddChildTreeNode(handler.parentPanel, parentNode);
		// BuildFaultGrid fills the grid only when the page is selected.
		handler.parentPanel.AddSelectionRequested(handler.BuildFaultGrid);
	}
	/// <summary>
	/// Reads one native header from buffer at offset and converts it into a ChannelEntry. The
	/// buffer must contain Marshal.SizeOf(NativePacketHeader) bytes starting at offset, or
	/// Marshal.Copy throws.
	/// </summary>
	private static unsafe ChannelEntry ParseStatusPacket(ref byte[] buffer, int offset)
	{
		NativePacketHeader header = default(NativePacketHeader);
		int num = Marshal.SizeOf(header);
		// The bytes are copied into unmanaged memory so that Marshal.PtrToStructure can lay them
		// out with the struct's marshalling rules. The memory is released with FreeHGlobal just
		// before returning.
		IntPtr pointer = Marshal.AllocHGlobal(num);
		Marshal.Copy(buffer, offset, pointer, num);
		header = (NativePacketHeader)Marshal.PtrToStructure(pointer, header.GetType());
		ChannelEntry entry = new ChannelEntry();
		entry.Offset = header.Crc;
		// The low four bits of Flag give the payload length. Values from 9 to 15 are capped at 8,
		// so the copy loop never reads more than eight bytes. For example, Flag 0x2C gives length
		// 12, which is capped to 8.
		int num2 = header.Flag & 0xF;
		if (num2 > 8)
		{
			num2 = 8;
		}
		entry.Data = new byte[num2];
		for (int i = 0; i < entry.Data.Length; i++)
		{
			entry.Data[i] = header.Data[i];
		}
		// Length is stored in millionths. For example, a Length of 2500000 gives a Scale of 2.5.
		entry.Scale = (double)header.Length / 1000000.0;
		// Bits 0x10, 0x20 and 0x40 of Flag each turn on one boolean. When a bit is clear, the
		// field keeps its default value. For example, Flag 0x2C sets only IsActive.
		if ((header.Flag & 0x10) != 0)
		{
			entry.IsPending = true;
		}
		if ((header.Flag & 0x20) != 0)
		{
			entry.IsActive = true;
		}
		if ((header.Flag & 0x40) != 0)
		{
			entry.IsLocked = true;
		}
		Marshal.FreeHGlobal(pointer);
		return entry;
	}
	/// <summary>
	/// Adds a single page that does not depend on a controller, with fixed numbers 142 and 378. Its
	/// layout is built by GridBuilderHandler when the page is selected.
	/// </summary>
	private void AddSimpleNode(TreeNode parentNode)
	{
		GridBuilderHandler handler = new GridBuilderHandler();
		handler.Owner = this;
		handler.Context = new DataPanel(StringLookup.GetString(-766349304), this, StringLookup.GetString(-766458495), 142, 378);
		AddChildTreeNode(handler.Context, parentNode);
		handler.Context.AddSelectionRequested(handler.BuildLayout);
	}
	/// <summary>
	/// Returns one of two name fragments. Pdm2 gets its own fragment, and every other controller,
	/// Pdm1 included, gets the other. These are the same two strings that BuildSettingGroups swaps
	/// to derive slot 1.
	/// </summary>
	private string GetPdmPrefix(ECUSetting.ControllerId controller)
	{
		if (controller == ECUSetting.ControllerId.Pdm2)
		{
			return StringLookup.GetString(-766096424);
		}
		return StringLookup.GetString(-766096435);
	}
	/// <summary>
	/// Watches 20 settings, indexes 1 to 20, whose names come from a format string with the index
	/// as argument zero. One RefreshValues handler covers both a full load and any single change.
	/// </summary>
	private void WatchIndexedSettings(ECUSetting.ControllerId controller)
	{
		SettingsWatchContext context = new SettingsWatchContext();
		context.SettingsForm = this;
		context.EcuTarget = controller;
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 1; i <= 20; i++)
		{
			list.Add(SettingsHandler[string.Format(StringLookup.GetString(-766348369), i), context.EcuTarget]);
		}
		// The same delegate is attached to every event. Each call to this method adds a new set of
		// subscriptions, and nothing here removes them.
		EventHandler eventHandler = context.RefreshValues;
		SettingsHandler.LoadingCompleted += eventHandler;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += eventHandler;
		}
	}
	/// <summary>
	/// Watches channels 7 to 16, because i + 6 maps the loop range 1 to 10 onto them. It uses the
	/// same name pattern that AddIndexedPage uses for channels 1 to 6. Any change, or a completed
	/// load, triggers RefreshAvailability.
	/// </summary>
	private void WatchOffsetSettings(ECUSetting.ControllerId controller)
	{
		AvailabilityRefresher refresher = new AvailabilityRefresher();
		refresher.Owner = this;
		refresher.Channel = controller;
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 1; i <= 10; i++)
		{
			list.Add(SettingsHandler[StringLookup.GetString(-766350417) + (i + 6) + StringLookup.GetString(-766299592), refresher.Channel]);
		}
		EventHandler eventHandler = refresher.RefreshAvailability;
		SettingsHandler.LoadingCompleted += eventHandler;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += eventHandler;
		}
	}
	/// <summary>
	/// Collects three settings for each index 1 to 7, 21 in all. One name uses the same prefix that
	/// BuildSettingLabel reads, and the other two share a second prefix with different suffixes.
	/// Any change to them, or a completed load, triggers RefreshItems.
	/// </summary>
	private void WatchChannelSettings(ECUSetting.ControllerId controller)
	{
		ChannelWatchContext context = new ChannelWatchContext();
		context.Owner = this;
		context.Kind = controller;
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 1; i <= 7; i++)
		{
			list.Add(SettingsHandler[StringLookup.GetString(-766350260) + i, context.Kind]);
			list.Add(SettingsHandler[StringLookup.GetString(-766350233) + i + StringLookup.GetString(-766349633), context.Kind]);
			list.Add(SettingsHandler[StringLookup.GetString(-766350233) + i + StringLookup.GetString(-766349681), context.Kind]);
		}
		EventHandler eventHandler = context.RefreshItems;
		SettingsHandler.LoadingCompleted += eventHandler;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += eventHandler;
		}
	}
	/// <summary>
	/// Looks up its settings without a controller, using the single-name indexer, so the controller
	/// argument does not affect which settings are watched. There are two names per index for 1 to
	/// 15 and two per index for 1 to 4, 38 in all. A change to any of them, or a completed load,
	/// runs CopyTableSettings.
	/// </summary>
	private void WatchTableSettings(ECUSetting.ControllerId controller)
	{
		List<ECUSetting> list = new List<ECUSetting>();
		for (int i = 1; i <= 15; i++)
		{
			list.Add(SettingsHandler[StringLookup.GetString(-766458461) + i + StringLookup.GetString(-766000347)]);
			list.Add(SettingsHandler[StringLookup.GetString(-766458446) + i + StringLookup.GetString(-766000347)]);
		}
		for (int j = 1; j <= 4; j++)
		{
			list.Add(SettingsHandler[StringLookup.GetString(-766458303) + j + StringLookup.GetString(-766000347)]);
			list.Add(SettingsHandler[StringLookup.GetString(-766458264) + j + StringLookup.GetString(-766000347)]);
		}
		EventHandler eventHandler = CopyTableSettings;
		SettingsHandler.LoadingCompleted += eventHandler;
		foreach (ECUSetting item in list)
		{
			item.SettingChanged += eventHandler;
		}
	}
	/// <summary>
	/// Adds the readings page. Pdm1 uses page id 243, and every other controller uses 244.
	/// </summary>
	private void AddPdmNode(TreeNode parentNode, ECUSetting.ControllerId controller)
	{
		DeviceState2 state = new DeviceState2();
		state.Owner = this;
		state.ChannelType = controller;
		int pageId = ((state.ChannelType != ECUSetting.ControllerId.Pdm1) ? 244 : 243);
		state.Connection = new DataPanel(StringLookup.GetString(-766458241), this, StringLookup.GetString(-766458367), 166, pageId);
		TreeNode treeNode = AddChildTreeNode(state.Connection, parentNode);
		// The new node is remembered in a form field: firstTreeNode for Pdm1, and pdm2Node for any
		// other controller. A second call for the same kind of controller overwrites the earlier
		// node.
		if (state.ChannelType == ECUSetting.ControllerId.Pdm1)
		{
			firstTreeNode = treeNode;
		}
		else
		{
			pdm2Node = treeNode;
		}
		state.Connection.AddSelectionRequested(state.BuildReadingsPanel);
	}
	/// <summary>
	/// Adds the diagnostics page. Pdm1 uses page id 245, and every other controller uses 246. This
	/// page binds no settings, and its content comes from BuildDiagnosticsPanel when the page is
	/// selected.
	/// </summary>
	private void AddChannelNode(TreeNode parentNode, ECUSetting.ControllerId controller)
	{
		ChannelNodeContext context = new ChannelNodeContext();
		context.Owner = this;
		context.ChannelType = controller;
		int pageId = ((context.ChannelType != ECUSetting.ControllerId.Pdm1) ? 246 : 245);
		context.Connection = new DataPanel(StringLookup.GetString(-766458324), this, StringLookup.GetString(-766458305), 166, pageId);
		AddChildTreeNode(context.Connection, parentNode);
		context.Connection.AddSelectionRequested(context.BuildDiagnosticsPanel);
	}
	/// <summary>
	/// Adds the mode page. Pdm1 uses page id 251, and every other controller uses 252.
	/// </summary>
	private void AddTriggerNode(TreeNode parentNode, ECUSetting.ControllerId controller)
	{
		ModePanelBuilder builder = new ModePanelBuilder();
		builder.Owner = this;
		builder.Channel = controller;
		int pageId = ((builder.Channel != ECUSetting.ControllerId.Pdm1) ? 252 : 251);
		builder.Session = new DataPanel(StringLookup.GetString(-766458149), this, StringLookup.GetString(-766458141), 166, pageId);
		TreeNode treeNode = AddChildTreeNode(builder.Session, parentNode);
		SettingBinder binder = new SettingBinder(parentNode, treeNode, checkFormatting: false);
		// The secondary list is chosen by GetPDMIndexFromECUIndex, and 18 is passed as the bound
		// value. This needs BuildSettingGroups to have filled PdmSettingsSecondary first.
		binder.BindSettingsToValues(PdmSettingsSecondary[ECUSetting.GetPDMIndexFromECUIndex(builder.Channel)], new int[1] { 18 });
		builder.Session.AddSelectionRequested(builder.BuildModePanel);
	}
	/// <summary>
	/// Adds the display page. Pdm1 uses page id 257, and every other controller uses 258.
	/// </summary>
	private void AddIgnitionNode(TreeNode parentNode, ECUSetting.ControllerId controller)
	{
		DisplayPanelBuilder builder = new DisplayPanelBuilder();
		builder.Owner = this;
		builder.ECUType = controller;
		int pageId = ((builder.ECUType != ECUSetting.ControllerId.Pdm1) ? 258 : 257);
		builder.Page = new DataPanel(StringLookup.GetString(-766458216), this, StringLookup.GetString(-766458196), 166, pageId);
		TreeNode treeNode = AddChildTreeNode(builder.Page, parentNode);
		SettingBinder binder = new SettingBinder(parentNode, treeNode, checkFormatting: false);
		// Binds two values from the controller's primary list, 123 and then 122, using the same
		// binder for the parent and child nodes.
		binder.BindSettingsToValues(PdmSettingsPrimary[ECUSetting.GetPDMIndexFromECUIndex(builder.ECUType)], new int[1] { 123 });
		binder.BindSettingsToValues(PdmSettingsPrimary[ECUSetting.GetPDMIndexFromECUIndex(builder.ECUType)], new int[1] { 122 });
		builder.Page.AddSelectionRequested(builder.OnBuildDisplayPanel);
	}
	/// <summary>
	/// Adds one bank page per index. The label is formatted with the index, and the page id is 721
	/// for Pdm1 or 727 otherwise, plus index - 1. For example, Pdm1 index 2 gives 722, and Pdm2
	/// index 1 gives 727.
	/// </summary>
	private void AddBankNode(TreeNode parentNode, ECUSetting.ControllerId controller, int index)
	{
		BankNodeContext context = new BankNodeContext();
		context.ChannelIndex = index;
		context.Form = this;
		context.Setting = controller;
		int pageId = ((context.Setting != ECUSetting.ControllerId.Pdm1) ? 727 : 721);
		context.Store = new DataPanel(string.Format(StringLookup.GetString(-766458035), context.ChannelIndex), this, StringLookup.GetString(-766458028), 166, pageId + context.ChannelIndex - 1);
		TreeNode treeNode = AddChildTreeNode(context.Store, parentNode);
		SettingBinder binder = new SettingBinder(parentNode, treeNode, checkFormatting: false);
		// The two bound values are offset from the index. For example, index 2 gives 33 and then
		// 36.
		binder.BindSettingsToValues(PdmSettingsSecondary[ECUSetting.GetPDMIndexFromECUIndex(context.Setting)], new int[1] { 31 + context.ChannelIndex });
		binder.BindSettingsToValues(PdmSettingsSecondary[ECUSetting.GetPDMIndexFromECUIndex(context.Setting)], new int[1] { 34 + context.ChannelIndex });
		context.Store.AddSelectionRequested(context.BuildIndexedPage);
	}
	/// <summary>
	/// Adds the detail page. Pdm1 uses page id 253, and every other controller uses 254. Its title
	/// uses the same lookup as status code 0x7C in GetStatusMessages.
	/// </summary>
	private void AddSensorNode(TreeNode parentNode, ECUSetting.ControllerId controller)
	{
		ConfigLoadState state = new ConfigLoadState();
		state.Form = this;
		state.Target = controller;
		int pageId = ((state.Target != ECUSetting.ControllerId.Pdm1) ? 254 : 253);
		state.Page = new DataPanel(StringLookup.GetString(-766459011), this, StringLookup.GetString(-766458104), 166, pageId);
		TreeNode treeNode = AddChildTreeNode(state.Page, parentNode);
		SettingBinder binder = new SettingBinder(parentNode, treeNode, checkFormatting: false);
		// Binds value 31 from the controller's secondary list, which needs BuildSettingGroups to
		// have run first.
		binder.BindSettingsToValues(PdmSettingsSecondary[ECUSetting.GetPDMIndexFromECUIndex(state.Target)], new int[1] { 31 });
		state.Page.AddSelectionRequested(state.BuildDetailPanel);
	}
}
