using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;

public sealed partial class SettingsForm2 : Form
{
	private sealed partial class BankNodeState
	{
		internal void HandleItemLoad(object sender, EventArgs e)
		{
			ItemPanelContext panel = new ItemPanelContext();
			panel.Context = this;
			panel.Layout = new SettingsLayout(PanelHost);
			panel.Layout.AddGroup(StringLookup.GetString(-766353230) + ItemIndex.ToString(), false, false);
			SettingTextBox nameBox = new SettingTextBox();
			nameBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766353230) + ItemIndex.ToString() + StringLookup.GetString(-766299592)]);
			panel.Layout.AddOneLineControl(nameBox, StringLookup.GetString(-766071907), string.Empty, Array.Empty<Control>());
			panel.Editor = new SettingComboBox2();
			panel.Editor.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			panel.Editor.AddItem(StringLookup.GetString(-766353073), 1, (ParameterSlot)null);
			panel.Editor.AddItem(StringLookup.GetString(-766353030), 5, (ParameterSlot)null);
			panel.Editor.AddItem(StringLookup.GetString(-766353113), 4, (ParameterSlot)null);
			panel.Editor.AddItem(StringLookup.GetString(-766352915), 2, (ParameterSlot)null);
			panel.Editor.AddItem(StringLookup.GetString(-766353008), 6, (ParameterSlot)null);
			panel.Editor.AddItem(StringLookup.GetString(-766352828), 3, (ParameterSlot)null);
			panel.Editor.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766353230) + ItemIndex.ToString() + StringLookup.GetString(-766299450)]);
			panel.Layout.AddOneLineControl(panel.Editor, StringLookup.GetString(-766352888), string.Empty, Array.Empty<Control>());
			SettingComboBox2 outputBox = new SettingComboBox2();
			SettingsForm2.InitializeOutputs(outputBox);
			outputBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766353230) + ItemIndex.ToString() + StringLookup.GetString(-766352871)]);
			panel.Layout.CreateOneLineControl(outputBox, StringLookup.GetString(-766352874), string.Empty, 1, Array.Empty<Control>());
			EcuSettingInput valueInput = new EcuSettingInput();
			valueInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766353230) + ItemIndex.ToString() + StringLookup.GetString(-766352857)]);
			panel.Layout.CreateOneLineControl(valueInput, StringLookup.GetString(-766352841), StringLookup.GetString(-766087857), 1, Array.Empty<Control>());
			EventHandler refresh = new EventHandler(panel.RefreshValue);
			Form.SettingsHandler[StringLookup.GetString(-766353230) + ItemIndex.ToString() + StringLookup.GetString(-766299450)].SettingLoaded += refresh;
			panel.Editor.AddSelectionCommitted(refresh);
			Form.SettingsHandler.LoadingCompleted += refresh;
			refresh(Form, EventArgs.Empty);
		}
	}

	private sealed class ChannelState3
	{
		public SettingsLayout Panel;
		public SettingComboBox2 Row;
		public List<SettingComboBox2> Rows;
		public FormContext3 Context;

		internal void UpdateIndicators(object sender, EventArgs e)
		{
			if(Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			for(int index = 0; index < Rows.Count; index++)
			{
				Panel.HideGroup(index * 10 + 10);
				Panel.HideGroup(index * 10 + 11);
				if(Row.GetSetting().ValueIntNoScaleNativeUnit != 0)
				{
					Panel.ShowGroup(index * 10 + 10);
					if(Rows[index].GetSetting().ValueIntNoScaleNativeUnit == 2)
					{
						Panel.ShowGroup(index * 10 + 11);
					}
				}
			}
			Panel.Relayout();
		}
	}

	private sealed class CellNodeState
	{
		public DataPanel View;
		public SettingsForm2 Form;
		public int ItemIndex;
		public int ItemKey;

		internal void BuildDetails(object sender, EventArgs e)
		{
			SettingsLayout layout = new SettingsLayout(View);
			layout.AddGroup(string.Concat(Form.GetModeName(ItemIndex), StringLookup.GetString(-766276368)), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Form.SettingsHandler[string.Concat(StringLookup.GetString(-766276476), ItemKey.ToString(), StringLookup.GetString(-766276458))]);
			layout.AddOneLineControl(firstInput, StringLookup.GetString(-766276424), string.Empty, Array.Empty<Control>());
			SettingComboBox2 modeBox = new SettingComboBox2();
			modeBox.AddItem(StringLookup.GetString(-766276278), 0, (ParameterSlot)null);
			modeBox.AddItem(StringLookup.GetString(-766276258), 1, (ParameterSlot)null);
			modeBox.BindSetting(Form.SettingsHandler[string.Concat(StringLookup.GetString(-766276476), ItemKey.ToString(), StringLookup.GetString(-766276232))]);
			layout.AddOneLineControl(modeBox, StringLookup.GetString(-766276236), string.Empty, Array.Empty<Control>());
			if(ItemIndex == 4)
			{
				EcuSettingInput extraInput = new EcuSettingInput();
				extraInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766276346)]);
				layout.AddOneLineControl(extraInput, StringLookup.GetString(-766276317), string.Empty, Array.Empty<Control>());
			}
			layout.AddGroup(StringLookup.GetString(-766276154), false, false);
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Form.SettingsHandler[string.Concat(StringLookup.GetString(-766276476), ItemKey.ToString(), StringLookup.GetString(-766276140))]);
			layout.AddOneLineControl(secondInput, StringLookup.GetString(-766276126), string.Empty, Array.Empty<Control>());
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Form.SettingsHandler[string.Concat(StringLookup.GetString(-766276476), ItemKey.ToString(), StringLookup.GetString(-766276209))]);
			layout.AddOneLineControl(thirdInput, StringLookup.GetString(-766276206), StringLookup.GetString(-766000775), Array.Empty<Control>());
			EcuSettingInput fourthInput = new EcuSettingInput();
			fourthInput.Bind(Form.SettingsHandler[string.Concat(StringLookup.GetString(-766276476), ItemKey.ToString(), StringLookup.GetString(-766276168))]);
			layout.AddOneLineControl(fourthInput, StringLookup.GetString(-766276169), StringLookup.GetString(-766296420), Array.Empty<Control>());
			layout.Relayout();
		}
	}

	private sealed class GroupLayoutBuilder
	{
		public DataPanel View;
		public SettingsForm2 Form;

		internal void BuildGroup(object sender, EventArgs e)
		{
			GroupContext context = new GroupContext();
			context.Owner = this;
			context.Builder = new SettingsLayout(View);
			context.Builder.AddGroup(StringLookup.GetString(-766321886), false, false);
			SettingComboBox2 firstBox = new SettingComboBox2();
			firstBox.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			firstBox.AddItem(StringLookup.GetString(-766321868), 1, (ParameterSlot)null);
			firstBox.AddItem(StringLookup.GetString(-766321699), 2, (ParameterSlot)null);
			firstBox.AddItem(StringLookup.GetString(-766321665), 3, (ParameterSlot)null);
			firstBox.AddItem(StringLookup.GetString(-766321765), 4, (ParameterSlot)null);
			firstBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766321742)]);
			context.Builder.AddOneLineControl(firstBox, StringLookup.GetString(-766321572), string.Empty, Array.Empty<Control>());
			SettingComboBox2 secondBox = new SettingComboBox2();
			secondBox.AddItem(StringLookup.GetString(-766160180), 0, (ParameterSlot)null);
			secondBox.AddItem(StringLookup.GetString(-766321868), 1, (ParameterSlot)null);
			secondBox.AddItem(StringLookup.GetString(-766321699), 2, (ParameterSlot)null);
			secondBox.AddItem(StringLookup.GetString(-766321665), 3, (ParameterSlot)null);
			secondBox.AddItem(StringLookup.GetString(-766321765), 4, (ParameterSlot)null);
			secondBox.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766321742)]);
			context.Builder.AddOneLineControl(secondBox, StringLookup.GetString(-766321563), string.Empty, Array.Empty<Control>());
			context.Builder.AddGroup(StringLookup.GetString(-766321650), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766321641)]);
			context.Builder.AddOneLineControl(firstInput, StringLookup.GetString(-766321614), StringLookup.GetString(-766321448), Array.Empty<Control>());
			context.Builder.AddGroup(StringLookup.GetString(-766321440), false, false);
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766321417)]);
			context.Builder.CreateOneLineControl(secondInput, StringLookup.GetString(-766309596), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
			EcuSettingInput thirdInput = new EcuSettingInput();
			thirdInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766321517)]);
			context.Builder.CreateOneLineControl(thirdInput, StringLookup.GetString(-766309414), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
			EcuSettingInput fourthInput = new EcuSettingInput();
			fourthInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766321473)]);
			context.Builder.CreateOneLineControl(fourthInput, StringLookup.GetString(-766309392), StringLookup.GetString(-766000775), 1, Array.Empty<Control>());
			EventHandler save = new EventHandler(context.OnSave);
			firstBox.GetSetting().SettingLoaded += save;
			firstBox.AddSelectionCommitted(save);
			secondBox.GetSetting().SettingLoaded += save;
			secondBox.AddSelectionCommitted(save);
			Form.SettingsHandler.LoadingCompleted += save;
			save(Form, EventArgs.Empty);
		}
	}

	private sealed class ColorPickerLauncher
	{
		public DataPanel View;
		public SettingsForm2 Form;

		internal void BuildPanel(object sender, EventArgs e)
		{
			ColorPanelContext panel = new ColorPanelContext();
			panel.Context = this;
			panel.Layout = new SettingsLayout(View);
			panel.Layout.AddGroup(StringLookup.GetString(-766263175), false, false);
			panel.ModeSetting = new SettingComboBox2();
			panel.ModeSetting.AddItem(StringLookup.GetString(-766263271), 0, (ParameterSlot)null);
			panel.ModeSetting.AddItem(StringLookup.GetString(-766263252), 1, (ParameterSlot)null);
			panel.ModeSetting.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766263248)]);
			panel.Layout.CreateOneLineControl(panel.ModeSetting, StringLookup.GetString(-766263098), string.Empty, 99, Array.Empty<Control>());
			SettingComboBox2 firstSelector = new SettingComboBox2();
			firstSelector.AddItem(StringLookup.GetString(-766263062), 0, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766263069), 1, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766263044), 2, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766263051), 3, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766263154), 4, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766263161), 5, (ParameterSlot)null);
			firstSelector.AddItem(StringLookup.GetString(-766052996), 6, (ParameterSlot)null);
			firstSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766263152)]);
			panel.Layout.CreateOneLineControl(firstSelector, StringLookup.GetString(-766263116), string.Empty, 100, Array.Empty<Control>());
			SettingComboBox2 secondSelector = new SettingComboBox2();
			secondSelector.AddItem(StringLookup.GetString(-766263062), 0, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766263069), 1, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766263044), 2, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766263051), 3, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766263154), 4, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766263161), 5, (ParameterSlot)null);
			secondSelector.AddItem(StringLookup.GetString(-766052996), 6, (ParameterSlot)null);
			secondSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766262974)]);
			panel.Layout.CreateOneLineControl(secondSelector, StringLookup.GetString(-766262940), string.Empty, 100, Array.Empty<Control>());
			SettingComboBox2 thirdSelector = new SettingComboBox2();
			thirdSelector.AddItem(StringLookup.GetString(-766263062), 0, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766263069), 1, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766263044), 2, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766263051), 3, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766263154), 4, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766263161), 5, (ParameterSlot)null);
			thirdSelector.AddItem(StringLookup.GetString(-766052996), 6, (ParameterSlot)null);
			thirdSelector.BindSetting(Form.SettingsHandler[StringLookup.GetString(-766262928)]);
			panel.Layout.CreateOneLineControl(thirdSelector, StringLookup.GetString(-766263009), string.Empty, 100, Array.Empty<Control>());
			AutoSizeButton rotationButton = new AutoSizeButton();
			rotationButton.Visible = false;
			rotationButton.BackColor = Color.Transparent;
			rotationButton.Text = StringLookup.GetString(-766263000);
			rotationButton.Width = 200;
			panel.Layout.CreateOneLineControl(rotationButton, string.Empty, string.Empty, 200, Array.Empty<Control>());
			rotationButton.Click += new EventHandler(LaunchColorPicker);
			Label infoLabel = new Label();
			infoLabel.ForeColor = Color.White;
			infoLabel.AutoSize = true;
			infoLabel.Text = StringLookup.GetString(-766262992);
			panel.Layout.CreateOneLineControl(infoLabel, string.Empty, string.Empty, 200, Array.Empty<Control>());
			EcuSettingInput rotationX = new EcuSettingInput();
			rotationX.Bind(Form.SettingsHandler[StringLookup.GetString(-766262815)]);
			panel.Layout.CreateOneLineControl(rotationX, StringLookup.GetString(-766262902), string.Empty, 200, Array.Empty<Control>());
			EcuSettingInput rotationY = new EcuSettingInput();
			rotationY.Bind(Form.SettingsHandler[StringLookup.GetString(-766262881)]);
			panel.Layout.CreateOneLineControl(rotationY, StringLookup.GetString(-766262856), string.Empty, 200, Array.Empty<Control>());
			EcuSettingInput rotationZ = new EcuSettingInput();
			rotationZ.Bind(Form.SettingsHandler[StringLookup.GetString(-766262707)]);
			panel.Layout.CreateOneLineControl(rotationZ, StringLookup.GetString(-766262698), string.Empty, 200, Array.Empty<Control>());
			EcuSettingInput rotationW = new EcuSettingInput();
			rotationW.Bind(Form.SettingsHandler[StringLookup.GetString(-766262661)]);
			panel.Layout.CreateOneLineControl(rotationW, StringLookup.GetString(-766262780), string.Empty, 200, Array.Empty<Control>());
			panel.Layout.AddGroup(StringLookup.GetString(-766262743), false, false);
			EcuSettingInput firstInput = new EcuSettingInput();
			firstInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262732)]);
			panel.Layout.CreateOneLineControl(firstInput, StringLookup.GetString(-766262573), string.Empty, 99, Array.Empty<Control>());
			EcuSettingInput secondInput = new EcuSettingInput();
			secondInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262554)]);
			panel.Layout.CreateOneLineControl(secondInput, StringLookup.GetString(-766262644), string.Empty, 10, Array.Empty<Control>());
			panel.Layout.AddGroup(StringLookup.GetString(-766262610), false, false);
			EcuSettingInput firstLowInput = new EcuSettingInput();
			firstLowInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262458)]);
			panel.Layout.CreateOneLineControl(firstLowInput, StringLookup.GetString(-766262420), StringLookup.GetString(-766262516), 10, Array.Empty<Control>());
			EcuSettingInput firstHighInput = new EcuSettingInput();
			firstHighInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262504)]);
			panel.Layout.CreateOneLineControl(firstHighInput, StringLookup.GetString(-766262484), StringLookup.GetString(-766262326), 99, Array.Empty<Control>());
			panel.Layout.AddGroup(StringLookup.GetString(-766262330), false, false);
			EcuSettingInput secondLowInput = new EcuSettingInput();
			secondLowInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262276)]);
			panel.Layout.CreateOneLineControl(secondLowInput, StringLookup.GetString(-766262398), StringLookup.GetString(-766262516), 10, Array.Empty<Control>());
			EcuSettingInput secondHighInput = new EcuSettingInput();
			secondHighInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262368)]);
			panel.Layout.CreateOneLineControl(secondHighInput, StringLookup.GetString(-766262348), StringLookup.GetString(-766262326), 99, Array.Empty<Control>());
			panel.Layout.AddGroup(StringLookup.GetString(-766262192), false, false);
			EcuSettingInput thirdLowInput = new EcuSettingInput();
			thirdLowInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262157)]);
			panel.Layout.CreateOneLineControl(thirdLowInput, StringLookup.GetString(-766262247), StringLookup.GetString(-766262516), 10, Array.Empty<Control>());
			EcuSettingInput thirdHighInput = new EcuSettingInput();
			thirdHighInput.Bind(Form.SettingsHandler[StringLookup.GetString(-766262236)]);
			panel.Layout.CreateOneLineControl(thirdHighInput, StringLookup.GetString(-766262072), StringLookup.GetString(-766262326), 99, Array.Empty<Control>());
			EventHandler update = new EventHandler(panel.UpdateModeLayout);
			panel.ModeSetting.GetSetting().SettingLoaded += update;
			panel.ModeSetting.AddSelectionCommitted(update);
			Form.SettingsHandler.VersionUpdated += update;
			Form.SettingsHandler.LoadingCompleted += update;
			update(Form, EventArgs.Empty);
		}

		internal void LaunchColorPicker(object sender, EventArgs e)
		{
			ModelRotationDialog dialog = new ModelRotationDialog(Form.SettingsHandler.ECUType);
			dialog.ReadinessCheck = new Func<bool>(() => Form.PollingActive);
			dialog.RotationReader = new ModelRotationDialog.RotationReadCallback(ReadColorComponents);
			dialog.SetRotation((float)Form.SettingsHandler[StringLookup.GetString(-766262815)].ValueDouble, (float)Form.SettingsHandler[StringLookup.GetString(-766262881)].ValueDouble, (float)Form.SettingsHandler[StringLookup.GetString(-766262707)].ValueDouble, (float)Form.SettingsHandler[StringLookup.GetString(-766262661)].ValueDouble);
			if(DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, .5, 2, null, true) == DialogResult.OK)
			{
				Quaternion rotation = dialog.GetCurrentRotation();
				Form.SettingsHandler[StringLookup.GetString(-766262815)].ValueDouble = rotation.X;
				Form.SettingsHandler[StringLookup.GetString(-766262881)].ValueDouble = rotation.Y;
				Form.SettingsHandler[StringLookup.GetString(-766262707)].ValueDouble = rotation.Z;
				Form.SettingsHandler[StringLookup.GetString(-766262661)].ValueDouble = rotation.W;
				Form.SettingsHandler[StringLookup.GetString(-766262815)].SendLoadedEvent();
				Form.SettingsHandler[StringLookup.GetString(-766262881)].SendLoadedEvent();
				Form.SettingsHandler[StringLookup.GetString(-766262707)].SendLoadedEvent();
				Form.SettingsHandler[StringLookup.GetString(-766262661)].SendLoadedEvent();
			}
		}

		internal bool ReadColorComponents(out float x, out float y, out float z)
		{
			x = (float)Form.RealtimeData[StringLookup.GetString(-766262063)].usx();
			y = (float)Form.RealtimeData[StringLookup.GetString(-766262041)].usx();
			z = (float)Form.RealtimeData[StringLookup.GetString(-766262144)].usx();
			return Form.PollingActive;
		}
	}

	private sealed class PageTwoContext
	{
		public SettingComboBox2 Row;
		public SettingsLayout Panel;
		public PageStateA03 Context;

		internal void RefreshStateOnLoad(object sender, EventArgs e)
		{
			if(Context.Owner.SettingsHandler.IsLoading)
			{
				return;
			}
			if(Row.GetSetting().ValueIntNoScaleNativeUnit != 0)
			{
				Panel.ShowGroup(1);
			}
			else
			{
				Panel.HideGroup(1);
			}
			Panel.Relayout();
		}
	}

	private sealed partial class ItemContext2
	{
		public DataPanel Source;
		public SettingsForm2 Form;
		public int ItemIndex;
	}
}
