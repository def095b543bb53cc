/*
 * Shows a dialog for editing the display settings of a list of log plot series that the caller
 * hands over. The caller sets plotChannels, PlotAreaCount, logDataHandler, graphLineColorList and
 * HightlightDataIndex after construction. On Load, RefillList fills the channel list and the
 * plot-area combo box. Picking a channel sets currentSelection, and UpdateGUI copies that series'
 * settings into the controls. The Validated and CheckedChanged handlers write control values back
 * into the selected series at once, so OK and Cancel differ only in the DialogResult they set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CaltaVex;
using System.ComponentModel;
using FenleLin.ECUGuiCtrl;


namespace FenleLin.Controls
{
	public class FenleLinLogPlotCtrlChannelSetupDialog : Form
	{
		private CaltaVex.ValidatingNumericTextBox validatingNumericTextBoxFullScaleVal;
		private CaltaVex.ValidatingNumericTextBox validatingNumericTextBoxZeroVal;
		private Label label7;
		private Label label6;
		private CheckBox AutoRangeCheckBox;
		private Label label5;
		private ComboBox comboBoxPlotArea;
		private Label label2;
		private Label label3;
		private Label label4;
		private TabPage tabPage1;
		private CaltaVex.FenleLinTabControl fenleLinTabControl1;
		private CaltaVex.ValidatingNumericTextBox numericTextBoxMax;
		private CaltaVex.ValidatingNumericTextBox numericTextBoxMin;
		private CheckBox defaultColorCheckBox1;
		private Panel ColorPanel;
		/// <summary>
		/// Shared with the caller: Remove selected and the Add/remove dialog change this list
		/// directly, not a copy.
		/// </summary>
		public List<FenleLin.Controls.LogPlotControl.LogPlotSeries> plotChannels = new List<FenleLin.Controls.LogPlotControl.LogPlotSeries>();
		/// <summary>
		/// Null when nothing, or something other than a LogPlotSeries, is selected. Every
		/// write-back handler checks this first.
		/// </summary>
		private FenleLin.Controls.LogPlotControl.LogPlotSeries currentSelection = null;
		/// <summary>
		/// RefillList selects the series whose DataIndex matches this value. At -1 no series
		/// matches, so the first series stays selected.
		/// </summary>
		public int HightlightDataIndex = -1;
		private DialogButton buttonAddRemove;
		private DialogButton buttonRemoveSelected;
		private DialogButton buttonOK;
		private DialogButton buttonCancel;
		private DialogButton colorSelectButton;
		public ListBox channelListBox;
		private main.FenleLinGroupBox fenleLinGroupBox2;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Handles the log data
		/// </summary>
		public FenleLin.Controls.LogPlotControl.ILogPlotDataHandler logDataHandler;

		/// <summary>
		/// Antal plotareas
		/// </summary>
		public int PlotAreaCount = 0;

		/// <summary>
		/// A list of all graph line colors
		/// </summary>
		public List<System.Drawing.Color> graphLineColorList;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public FenleLinLogPlotCtrlChannelSetupDialog()
		{
			InitializeComponent();
			// The designer leaves every range at 0, so these limits must be set after
			// InitializeComponent. Min and max are percentages of the graph area.
			this.numericTextBoxMin.MinRange = 0;
			this.numericTextBoxMin.MaxRange = 100;
			this.numericTextBoxMax.MinRange = 0;
			this.numericTextBoxMax.MaxRange = 100;

			// Zero and full-scale values are limited to the range -1000000 to 1000000.
			this.validatingNumericTextBoxZeroVal.MinRange = -1000000; this.validatingNumericTextBoxZeroVal.MaxRange = 1000000;
			this.validatingNumericTextBoxFullScaleVal.MinRange = -1000000; this.validatingNumericTextBoxFullScaleVal.MaxRange = 1000000;

		}

		/// <summary>
		/// Add a new Plotarea to the plotarea combobox
		/// </summary>
		private void AddPlotAreaToComboBox(int i)
		{
			// The shown text is 1-based and the stored value 0-based. For i = 0 this adds "Area 1"
			// with value 0.
			this.comboBoxPlotArea.Items.Add(new DropdownItem("Area " + (i + 1).ToString(), i, null));
		}

		/// <summary>
		/// Select a Plotarea in the comboBoxPlotArea that has the selected index
		/// </summary>
		public bool SelectPlotAreaByIndex(int Index)
		{
			// A linear scan matches each item's value against Index. If nothing matches, the first
			// area is selected and false is returned, for example when Index is 3 but
			// PlotAreaCount is 2. That fallback fires ComboBoxPlotAreaSelectedIndexChanged, which
			// writes area 0 into the current series.
			foreach (DropdownItem LCI in this.comboBoxPlotArea.Items)
			{
				if (LCI.GetValue() == Index)
				{
					this.comboBoxPlotArea.SelectedItem = LCI;
					return true;
				}
			}
			//If no valid index was found, we still have to select an other Plotarea in the combobox...
			if (this.comboBoxPlotArea.Items.Count != 0)
			{
				this.comboBoxPlotArea.SelectedIndex = 0;
			}
			return false;
		}

		/// <summary>
		/// Refil the channel listbox
		/// </summary>
		private void RefillList()
		{
			// The first series is selected, and any later series whose DataIndex equals
			// HightlightDataIndex replaces it. When several match, the last one wins.
			bool IsSeriesSelected = false; // if no series is selected... select a series
			this.channelListBox.Items.Clear();

			// The combo box is rebuilt before the channels are added, so the UpdateGUI run by each
			// selection can find the series' plot area.
			this.comboBoxPlotArea.Items.Clear();
			for (int i = 0; i < this.PlotAreaCount; i++)
			{
				AddPlotAreaToComboBox(i);
			}

			foreach (FenleLin.Controls.LogPlotControl.LogPlotSeries LPS in plotChannels)
			{
				this.channelListBox.Items.Add(LPS);

				if (!IsSeriesSelected)
				{
					if (this.channelListBox.Items.Contains(LPS)) this.channelListBox.SelectedItem = LPS;
					IsSeriesSelected = true;
				}
				else if (LPS.GraphSettings.DataIndex == this.HightlightDataIndex)
				{
					if (this.channelListBox.Items.Contains(LPS)) this.channelListBox.SelectedItem = LPS;
				}
			}
			// This also covers an empty plotChannels list, where no selection event refreshes the
			// controls.
			UpdateGUI();
		}

		private void ColorSelectButtonClick(object sender, EventArgs e)
		{
			ColorDialog colorDlg = new ColorDialog();
			DialogResult res = colorDlg.ShowDialog();

			if (res == DialogResult.OK)
			{
				// The color only changes when a series is selected. UpdateGUI then refreshes the
				// color panel and the default-color check.
				if (currentSelection != null) this.currentSelection.LineColor = colorDlg.Color;
				UpdateGUI();
			}
		}

		private void ChannelListBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			this.currentSelection = null;
			if (this.channelListBox.SelectedItem != null)
			{
				if (this.channelListBox.SelectedItem.GetType() == typeof(FenleLin.Controls.LogPlotControl.LogPlotSeries))
				{
					this.currentSelection = this.channelListBox.SelectedItem as FenleLin.Controls.LogPlotControl.LogPlotSeries;
				}
			}
			UpdateGUI();
		}

		private void UpdateGUI()
		{
			// With no selection the controls show the defaults. Setting the check boxes fires
			// their handlers, but those do nothing while currentSelection is null.
			if (currentSelection == null)
			{
				this.defaultColorCheckBox1.Checked = true;
				this.ColorPanel.BackColor = System.Drawing.Color.White;
				this.numericTextBoxMin.DoubleValue = 0;
				this.numericTextBoxMax.DoubleValue = 100;
				this.SelectPlotAreaByIndex(0);
				this.AutoRangeCheckBox.Checked = true;

				this.validatingNumericTextBoxZeroVal.DoubleValue = 0;
				this.validatingNumericTextBoxFullScaleVal.DoubleValue = 100;
			}
			else
			{
				// The check box only reflects whether the current color equals the default. It
				// stores nothing itself.
				if (this.currentSelection.LineColorDefault == currentSelection.LineColor) this.defaultColorCheckBox1.Checked = true;
				else this.defaultColorCheckBox1.Checked = false;
				
				this.ColorPanel.BackColor = currentSelection.LineColor;
				this.numericTextBoxMin.DoubleValue = this.currentSelection.GraphSettings.MinSizeProcent;
				this.numericTextBoxMax.DoubleValue = this.currentSelection.GraphSettings.MaxSizeProcent;

				// With auto range on, the boxes show the data's minimum and maximum from the
				// series' own data handler. The stored ZeroValue and FullScale are left untouched.
				if (this.currentSelection.GraphSettings.AutoRange)
				{
					this.validatingNumericTextBoxZeroVal.DoubleValue = this.currentSelection.LogDataHandler.GetMinValue(this.currentSelection.GraphSettings.DataIndex);
					this.validatingNumericTextBoxFullScaleVal.DoubleValue = this.currentSelection.LogDataHandler.GetMaxValue(this.currentSelection.GraphSettings.DataIndex);
					this.AutoRangeCheckBox.Checked = true;
				}
				else
				{
					this.validatingNumericTextBoxZeroVal.DoubleValue = this.currentSelection.GraphSettings.ZeroValue;
					this.validatingNumericTextBoxFullScaleVal.DoubleValue = this.currentSelection.GraphSettings.FullScale;
					this.AutoRangeCheckBox.Checked = false;
				}

				this.SelectPlotAreaByIndex(this.currentSelection.GraphSettings.PlotArea);
			}
		}

		/// <summary>
		/// Only checking the box acts; unchecking keeps the current color until one is picked. The
		/// UpdateGUI call sets Checked to true again, which is unchanged, so it does not recurse.
		/// </summary>
		private void DefaultColorCheckBox1CheckedChanged(object sender, EventArgs e)
		{
			if (this.defaultColorCheckBox1.Checked && this.currentSelection != null)
			{
				if (this.currentSelection != null) this.currentSelection.LineColor = this.currentSelection.LineColorDefault;
				UpdateGUI();
			}
		}

		private void ButtonOKClick(object sender, EventArgs e)
		{
			// Close on a modal form returns this DialogResult from ShowDialog.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void ButtonCancelClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Validated runs when focus leaves the box after validation passes, so the stored value
		/// lies within 0 to 100.
		/// </summary>
		private void NumericTextBoxMinValidated(object sender, EventArgs e)
		{
			if (currentSelection != null) this.currentSelection.GraphSettings.MinSizeProcent = this.numericTextBoxMin.DoubleValue;
		}

		private void NumericTextBoxMaxValidated(object sender, EventArgs e)
		{
			if (currentSelection != null) this.currentSelection.GraphSettings.MaxSizeProcent = this.numericTextBoxMax.DoubleValue;
		}

		private void ButtonRemoveSelectedClick(object sender, EventArgs e)
		{
			if (this.channelListBox.SelectedItem != null)
			{
				if (this.channelListBox.SelectedItem.GetType() == typeof(FenleLin.Controls.LogPlotControl.LogPlotSeries))
				{
					// The position is saved before removal so the item that moves into it can be
					// selected. Example with 3 items: removing index 1 selects the new index 1;
					// removing index 2 leaves a count of 2, not above 2, so index 0 is selected.
					int index = this.channelListBox.SelectedIndex;
					this.plotChannels.Remove(this.channelListBox.SelectedItem as FenleLin.Controls.LogPlotControl.LogPlotSeries);
					this.channelListBox.Items.Remove(this.channelListBox.SelectedItem);


					if (this.channelListBox.Items.Count != 0 && (this.channelListBox.Items.Count > index))
					{

						this.channelListBox.SelectedIndex = index;
					}
					else if (this.channelListBox.Items.Count != 0)
					{
						this.channelListBox.SelectedIndex = 0;
					}
				}
			}
		}

		private void ButtonAddRemoveClick(object sender, EventArgs e)
		{
			// The selection dialog gets the shared plotChannels list. Its result is not checked,
			// and the list is rebuilt whatever the user chose.
			DialogResult res = FenleLin.Dialogs.SelectLogChannelsDialog.ShowChannelDialog(this.plotChannels, -1, this.logDataHandler, this.graphLineColorList);
			this.RefillList();
		}

		private void ComboBoxPlotAreaSelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.comboBoxPlotArea.SelectedItem != null)
			{
				DropdownItem A = this.comboBoxPlotArea.SelectedItem as DropdownItem;
				// Stores the item's 0-based value, not its position in the combo box.
				if (currentSelection != null) this.currentSelection.GraphSettings.PlotArea = A.GetValue();
			}
		}

		private void TabPage1Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// When checked, the manual boxes are disabled and filled with the data range. When
		/// unchecked, they keep those shown values, which are stored only once each box's Validated
		/// fires.
		/// </summary>
		private void AutoRangeCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			if (this.AutoRangeCheckBox.Checked)
			{
				this.validatingNumericTextBoxFullScaleVal.Enabled = false;
				this.validatingNumericTextBoxZeroVal.Enabled = false;

				if (this.currentSelection != null) this.validatingNumericTextBoxZeroVal.DoubleValue = this.currentSelection.LogDataHandler.GetMinValue(this.currentSelection.GraphSettings.DataIndex);
				if (this.currentSelection != null) this.validatingNumericTextBoxFullScaleVal.DoubleValue = this.currentSelection.LogDataHandler.GetMaxValue(this.currentSelection.GraphSettings.DataIndex);
			}
			else
			{
				this.validatingNumericTextBoxFullScaleVal.Enabled = true;
				this.validatingNumericTextBoxZeroVal.Enabled = true;
			}

			// The flag is stored after the boxes are updated. The write is skipped when no series
			// is selected.
			if (this.currentSelection != null) this.currentSelection.GraphSettings.AutoRange = this.AutoRangeCheckBox.Checked;
		}

		private void ValidatingNumericTextBoxFullScaleValValidated(object sender, EventArgs e)
		{
			// Fires only after the box passes validation; stores the manual full-scale value on
			// the selected series.
			if (this.currentSelection != null) this.currentSelection.GraphSettings.FullScale = this.validatingNumericTextBoxFullScaleVal.DoubleValue;
		}

		private void ValidatingNumericTextBoxZeroValValidated(object sender, EventArgs e)
		{
			// Fires only after the box passes validation; stores the manual zero value on the
			// selected series.
			if (this.currentSelection != null) this.currentSelection.GraphSettings.ZeroValue = this.validatingNumericTextBoxZeroVal.DoubleValue;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and wires all controls. The numeric ranges set here are zero and are replaced in
		/// the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(FenleLinLogPlotCtrlChannelSetupDialog));
			this.channelListBox = new System.Windows.Forms.ListBox();
			this.ColorPanel = new System.Windows.Forms.Panel();
			this.colorSelectButton = new CaltaVex.DialogButton();
			this.defaultColorCheckBox1 = new System.Windows.Forms.CheckBox();
			this.numericTextBoxMin = new CaltaVex.ValidatingNumericTextBox();
			this.numericTextBoxMax = new CaltaVex.ValidatingNumericTextBox();
			this.fenleLinTabControl1 = new CaltaVex.FenleLinTabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.AutoRangeCheckBox = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.validatingNumericTextBoxZeroVal = new CaltaVex.ValidatingNumericTextBox();
			this.validatingNumericTextBoxFullScaleVal = new CaltaVex.ValidatingNumericTextBox();
			this.comboBoxPlotArea = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonCancel = new CaltaVex.DialogButton();
			this.buttonOK = new CaltaVex.DialogButton();
			this.buttonRemoveSelected = new CaltaVex.DialogButton();
			this.buttonAddRemove = new CaltaVex.DialogButton();
			this.fenleLinGroupBox2 = new main.FenleLinGroupBox();
			this.fenleLinTabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.fenleLinGroupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// channelListBox
			// 
			this.channelListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.channelListBox.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.channelListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.channelListBox.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.channelListBox.FormattingEnabled = true;
			this.channelListBox.Location = new System.Drawing.Point(6, 22);
			this.channelListBox.Name = "channelListBox";
			this.channelListBox.ScrollAlwaysVisible = true;
			this.channelListBox.Size = new System.Drawing.Size(269, 288);
			this.channelListBox.TabIndex = 0;
			this.channelListBox.SelectedIndexChanged += new System.EventHandler(this.ChannelListBoxSelectedIndexChanged);
			// 
			// ColorPanel
			// 
			this.ColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ColorPanel.ForeColor = System.Drawing.Color.GhostWhite;
			this.ColorPanel.Location = new System.Drawing.Point(17, 35);
			this.ColorPanel.Name = "ColorPanel";
			this.ColorPanel.Size = new System.Drawing.Size(38, 23);
			this.ColorPanel.TabIndex = 1;
			// 
			// colorSelectButton
			// 
			this.colorSelectButton.BackColor = System.Drawing.Color.White;
			this.colorSelectButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colorSelectButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.colorSelectButton.ForeColor = System.Drawing.Color.Black;
			this.colorSelectButton.Location = new System.Drawing.Point(61, 35);
			this.colorSelectButton.Name = "colorSelectButton";
			this.colorSelectButton.Size = new System.Drawing.Size(98, 23);
			this.colorSelectButton.TabIndex = 2;
			this.colorSelectButton.Text = "Select color...";
			this.colorSelectButton.UseVisualStyleBackColor = true;
			this.colorSelectButton.Click += new System.EventHandler(this.ColorSelectButtonClick);
			// 
			// defaultColorCheckBox1
			// 
			this.defaultColorCheckBox1.ForeColor = System.Drawing.Color.GhostWhite;
			this.defaultColorCheckBox1.Location = new System.Drawing.Point(165, 34);
			this.defaultColorCheckBox1.Name = "defaultColorCheckBox1";
			this.defaultColorCheckBox1.Size = new System.Drawing.Size(104, 24);
			this.defaultColorCheckBox1.TabIndex = 3;
			this.defaultColorCheckBox1.Text = "Default color";
			this.defaultColorCheckBox1.UseVisualStyleBackColor = true;
			this.defaultColorCheckBox1.CheckedChanged += new System.EventHandler(this.DefaultColorCheckBox1CheckedChanged);
			// 
			// numericTextBoxMin
			// 
			this.numericTextBoxMin.DisplayScale = 0D;
			this.numericTextBoxMin.DoubleValue = 0D;
			this.numericTextBoxMin.ForeColor = System.Drawing.Color.Black;
			this.numericTextBoxMin.Hexadecimal = false;
			this.numericTextBoxMin.IntValue = 0;
			this.numericTextBoxMin.Location = new System.Drawing.Point(139, 67);
			this.numericTextBoxMin.MaxRange = 0D;
			this.numericTextBoxMin.MinRange = 0D;
			this.numericTextBoxMin.Name = "numericTextBoxMin";
			this.numericTextBoxMin.Size = new System.Drawing.Size(72, 20);
			this.numericTextBoxMin.TabIndex = 6;
			this.numericTextBoxMin.Text = "0";
			this.numericTextBoxMin.Validated += new System.EventHandler(this.NumericTextBoxMinValidated);
			// 
			// numericTextBoxMax
			// 
			this.numericTextBoxMax.DisplayScale = 0D;
			this.numericTextBoxMax.DoubleValue = 0D;
			this.numericTextBoxMax.ForeColor = System.Drawing.Color.Black;
			this.numericTextBoxMax.Hexadecimal = false;
			this.numericTextBoxMax.IntValue = 0;
			this.numericTextBoxMax.Location = new System.Drawing.Point(139, 97);
			this.numericTextBoxMax.MaxRange = 0D;
			this.numericTextBoxMax.MinRange = 0D;
			this.numericTextBoxMax.Name = "numericTextBoxMax";
			this.numericTextBoxMax.Size = new System.Drawing.Size(72, 20);
			this.numericTextBoxMax.TabIndex = 7;
			this.numericTextBoxMax.Text = "0";
			this.numericTextBoxMax.Validated += new System.EventHandler(this.NumericTextBoxMaxValidated);
			// 
			// fenleLinTabControl1
			// 
			this.fenleLinTabControl1.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinTabControl1.BorderRadius = 10;
			this.fenleLinTabControl1.BorderSelectedColor = System.Drawing.Color.Red;
			this.fenleLinTabControl1.BorderUnselectedColor = System.Drawing.Color.Gray;
			this.fenleLinTabControl1.BorderWidth = 1;
			this.fenleLinTabControl1.Controls.Add(this.tabPage1);
			this.fenleLinTabControl1.DisplayExtraButton = false;
			this.fenleLinTabControl1.ExtraButtonText = "";
			this.fenleLinTabControl1.FillColorSelected = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinTabControl1.FillColorUnselected = System.Drawing.Color.LightGray;
			this.fenleLinTabControl1.ItemSize = new System.Drawing.Size(75, 16);
			this.fenleLinTabControl1.Location = new System.Drawing.Point(316, 15);
			this.fenleLinTabControl1.Name = "fenleLinTabControl1";
			this.fenleLinTabControl1.SelectedIndex = 0;
			this.fenleLinTabControl1.Size = new System.Drawing.Size(400, 318);
			this.fenleLinTabControl1.TabIndex = 8;
			this.fenleLinTabControl1.TextSelectedColor = System.Drawing.Color.White;
			this.fenleLinTabControl1.TextUnselectedColor = System.Drawing.Color.Gray;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.tabPage1.Controls.Add(this.AutoRangeCheckBox);
			this.tabPage1.Controls.Add(this.label6);
			this.tabPage1.Controls.Add(this.label7);
			this.tabPage1.Controls.Add(this.validatingNumericTextBoxZeroVal);
			this.tabPage1.Controls.Add(this.validatingNumericTextBoxFullScaleVal);
			this.tabPage1.Controls.Add(this.comboBoxPlotArea);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.numericTextBoxMax);
			this.tabPage1.Controls.Add(this.defaultColorCheckBox1);
			this.tabPage1.Controls.Add(this.numericTextBoxMin);
			this.tabPage1.Controls.Add(this.colorSelectButton);
			this.tabPage1.Controls.Add(this.ColorPanel);
			this.tabPage1.Location = new System.Drawing.Point(4, 20);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(392, 294);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Channel settings";
			this.tabPage1.Click += new System.EventHandler(this.TabPage1Click);
			// 
			// AutoRangeCheckBox
			// 
			this.AutoRangeCheckBox.ForeColor = System.Drawing.Color.GhostWhite;
			this.AutoRangeCheckBox.Location = new System.Drawing.Point(6, 133);
			this.AutoRangeCheckBox.Name = "AutoRangeCheckBox";
			this.AutoRangeCheckBox.Size = new System.Drawing.Size(104, 24);
			this.AutoRangeCheckBox.TabIndex = 18;
			this.AutoRangeCheckBox.Text = "Autorange";
			this.AutoRangeCheckBox.UseVisualStyleBackColor = true;
			this.AutoRangeCheckBox.CheckedChanged += new System.EventHandler(this.AutoRangeCheckBoxCheckedChanged);
			// 
			// label6
			// 
			this.label6.ForeColor = System.Drawing.Color.GhostWhite;
			this.label6.Location = new System.Drawing.Point(6, 190);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(127, 17);
			this.label6.TabIndex = 17;
			this.label6.Text = "Zero value:";
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.Color.GhostWhite;
			this.label7.Location = new System.Drawing.Point(6, 160);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(127, 17);
			this.label7.TabIndex = 16;
			this.label7.Text = "Full scale value:";
			// 
			// validatingNumericTextBoxZeroVal
			// 
			this.validatingNumericTextBoxZeroVal.DisplayScale = 0D;
			this.validatingNumericTextBoxZeroVal.DoubleValue = 0D;
			this.validatingNumericTextBoxZeroVal.ForeColor = System.Drawing.Color.Black;
			this.validatingNumericTextBoxZeroVal.Hexadecimal = false;
			this.validatingNumericTextBoxZeroVal.IntValue = 0;
			this.validatingNumericTextBoxZeroVal.Location = new System.Drawing.Point(139, 187);
			this.validatingNumericTextBoxZeroVal.MaxRange = 0D;
			this.validatingNumericTextBoxZeroVal.MinRange = 0D;
			this.validatingNumericTextBoxZeroVal.Name = "validatingNumericTextBoxZeroVal";
			this.validatingNumericTextBoxZeroVal.Size = new System.Drawing.Size(72, 20);
			this.validatingNumericTextBoxZeroVal.TabIndex = 15;
			this.validatingNumericTextBoxZeroVal.Text = "0";
			this.validatingNumericTextBoxZeroVal.Validated += new System.EventHandler(this.ValidatingNumericTextBoxZeroValValidated);
			// 
			// validatingNumericTextBoxFullScaleVal
			// 
			this.validatingNumericTextBoxFullScaleVal.DisplayScale = 0D;
			this.validatingNumericTextBoxFullScaleVal.DoubleValue = 0D;
			this.validatingNumericTextBoxFullScaleVal.ForeColor = System.Drawing.Color.Black;
			this.validatingNumericTextBoxFullScaleVal.Hexadecimal = false;
			this.validatingNumericTextBoxFullScaleVal.IntValue = 0;
			this.validatingNumericTextBoxFullScaleVal.Location = new System.Drawing.Point(139, 157);
			this.validatingNumericTextBoxFullScaleVal.MaxRange = 0D;
			this.validatingNumericTextBoxFullScaleVal.MinRange = 0D;
			this.validatingNumericTextBoxFullScaleVal.Name = "validatingNumericTextBoxFullScaleVal";
			this.validatingNumericTextBoxFullScaleVal.Size = new System.Drawing.Size(72, 20);
			this.validatingNumericTextBoxFullScaleVal.TabIndex = 14;
			this.validatingNumericTextBoxFullScaleVal.Text = "0";
			this.validatingNumericTextBoxFullScaleVal.Validated += new System.EventHandler(this.ValidatingNumericTextBoxFullScaleValValidated);
			// 
			// comboBoxPlotArea
			// 
			this.comboBoxPlotArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPlotArea.ForeColor = System.Drawing.Color.Black;
			this.comboBoxPlotArea.FormattingEnabled = true;
			this.comboBoxPlotArea.Location = new System.Drawing.Point(17, 257);
			this.comboBoxPlotArea.Name = "comboBoxPlotArea";
			this.comboBoxPlotArea.Size = new System.Drawing.Size(121, 21);
			this.comboBoxPlotArea.TabIndex = 13;
			this.comboBoxPlotArea.SelectedIndexChanged += new System.EventHandler(this.ComboBoxPlotAreaSelectedIndexChanged);
			// 
			// label5
			// 
			this.label5.ForeColor = System.Drawing.Color.GhostWhite;
			this.label5.Location = new System.Drawing.Point(6, 237);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(127, 17);
			this.label5.TabIndex = 12;
			this.label5.Text = "Graph area:";
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.Color.GhostWhite;
			this.label4.Location = new System.Drawing.Point(6, 100);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(127, 17);
			this.label4.TabIndex = 10;
			this.label4.Text = "Higher % of graph area:";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.GhostWhite;
			this.label3.Location = new System.Drawing.Point(6, 70);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(127, 17);
			this.label3.TabIndex = 9;
			this.label3.Text = "Lower % of graph area:";
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.GhostWhite;
			this.label2.Location = new System.Drawing.Point(6, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(39, 17);
			this.label2.TabIndex = 8;
			this.label2.Text = "Color:";
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.Color.White;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.buttonCancel.Location = new System.Drawing.Point(641, 346);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
			// 
			// buttonOK
			// 
			this.buttonOK.BackColor = System.Drawing.Color.White;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.buttonOK.Location = new System.Drawing.Point(560, 346);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 10;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonOKClick);
			// 
			// buttonRemoveSelected
			// 
			this.buttonRemoveSelected.BackColor = System.Drawing.Color.White;
			this.buttonRemoveSelected.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRemoveSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.buttonRemoveSelected.Location = new System.Drawing.Point(90, 346);
			this.buttonRemoveSelected.Name = "buttonRemoveSelected";
			this.buttonRemoveSelected.Size = new System.Drawing.Size(109, 23);
			this.buttonRemoveSelected.TabIndex = 12;
			this.buttonRemoveSelected.Text = "Remove selected";
			this.buttonRemoveSelected.UseVisualStyleBackColor = true;
			this.buttonRemoveSelected.Click += new System.EventHandler(this.ButtonRemoveSelectedClick);
			// 
			// buttonAddRemove
			// 
			this.buttonAddRemove.BackColor = System.Drawing.Color.White;
			this.buttonAddRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonAddRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.buttonAddRemove.Location = new System.Drawing.Point(205, 346);
			this.buttonAddRemove.Name = "buttonAddRemove";
			this.buttonAddRemove.Size = new System.Drawing.Size(92, 23);
			this.buttonAddRemove.TabIndex = 13;
			this.buttonAddRemove.Text = "Add/remove...";
			this.buttonAddRemove.UseVisualStyleBackColor = true;
			this.buttonAddRemove.Click += new System.EventHandler(this.ButtonAddRemoveClick);
			// 
			// fenleLinGroupBox2
			// 
			this.fenleLinGroupBox2.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinGroupBox2.BorderColor = System.Drawing.Color.Red;
			this.fenleLinGroupBox2.BorderRadius = 12;
			this.fenleLinGroupBox2.BorderWidth = 1;
			this.fenleLinGroupBox2.Controls.Add(this.channelListBox);
			this.fenleLinGroupBox2.FillColor = System.Drawing.Color.FromArgb(25, 25, 25);
			this.fenleLinGroupBox2.ForeColor = System.Drawing.Color.White;
			this.fenleLinGroupBox2.LastClickedTab = 0;
			this.fenleLinGroupBox2.Location = new System.Drawing.Point(16, 15);
			this.fenleLinGroupBox2.Name = "fenleLinGroupBox2";
			this.fenleLinGroupBox2.SelectedIndex = 0;
			this.fenleLinGroupBox2.Size = new System.Drawing.Size(281, 318);
			this.fenleLinGroupBox2.TabIndex = 55;
			this.fenleLinGroupBox2.TabMode = true;
			this.fenleLinGroupBox2.TabStop = false;
			this.fenleLinGroupBox2.Text = "Channels:";
			// 
			// FenleLinLogPlotCtrlChannelSetupDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(736, 379);
			this.Controls.Add(this.fenleLinGroupBox2);
			this.Controls.Add(this.buttonAddRemove);
			this.Controls.Add(this.buttonRemoveSelected);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.fenleLinTabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FenleLinLogPlotCtrlChannelSetupDialog";
			this.Text = "Channel setup";
			this.Load += new System.EventHandler(this.FenleLinLogPlotCtrlChannelSetupDialogLoad);
			this.fenleLinTabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.fenleLinGroupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void FenleLinLogPlotCtrlChannelSetupDialogLoad(object sender, EventArgs e)
		{
			// Filling the lists on Load rather than in the constructor lets the fields the caller
			// sets after construction take effect.
			this.RefillList();
		}
	}
}
