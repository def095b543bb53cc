/*
 * Modal dialog that picks an ECU channel and a checkbox flag for aftercooler boost. The caller
 * sets the indices, data handler, original index and flag through the setters, shows the dialog,
 * then reads GetSelectedIndex and GetApplyToAll when the result is OK. OnLoad fills the combo box,
 * and selection changes keep the checkbox in step.
 */
using FenleLin.ECUCom;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#nullable disable

public sealed class ChannelSelectDialog : FenleLin.Dialogs.FenleLinDialogBase
{
	private List<int> channelIndices;

	private ECURealtimeDataHandler dataHandler;

	private int originalIndex;

	private int selectedIndex;

	private bool applyToAll;

	private IContainer components;

	private CheckBox aftercoolerCheckBox;

	private CaltaVex.DialogButton cancelButton;

	private CaltaVex.DialogButton saveButton;

	private ComboBox ecuComboBox;

	private main.FenleLinGroupBox aftercoolerGroup;

	private main.FenleLinGradientLabel headerLabel;

	private main.FenleLinGroupBox mainGroup;

	public ChannelSelectDialog()
    {
        InitializeComponent();
        // Lets the form see key presses before the focused control, so OnFormKeyDown can catch
        // Escape from the combo box or buttons.
        KeyPreview = true;
    }

    public bool GetApplyToAll()
    {
        return applyToAll;
    }

    public void SetApplyToAll(bool enabled)
    {
        applyToAll = enabled;
    }

    public int GetSelectedIndex()
    {
        return selectedIndex;
    }

    public void SetSelectedIndex(int enabled)
    {
        selectedIndex = enabled;
    }

    public int GetOriginalIndex()
    {
        return originalIndex;
    }

    public void SetOriginalIndex(int enabled)
    {
        originalIndex = enabled;
    }

    public ECURealtimeDataHandler GetDataHandler()
    {
        return dataHandler;
    }

    public void SetDataHandler(ECURealtimeDataHandler enabled)
    {
        dataHandler = enabled;
    }

    public List<int> GetChannelIndices()
    {
        return channelIndices;
    }

    public void SetChannelIndices(List<int> enabled)
    {
        channelIndices = enabled;
    }

    /// <summary>
    /// Needs channelIndices and dataHandler set before the form is shown. Only enabled channels are
    /// listed, except the original one, which always appears and gets "AC#" appended straight onto
    /// its label. For example, indices 0, 1 and 2 with 1 as the original and 2 disabled list 0 and
    /// 1.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
		base.OnLoad(e);
		foreach (int index in channelIndices)
		{
			DropdownItem entry = new DropdownItem(dataHandler[index].GetFullLabel(), index, null);
			if (index == originalIndex || dataHandler[index].IsEnabled())
            {
                if (index == originalIndex)
                {
					entry.SetText(entry.GetText() + "AC#");
				}
				ecuComboBox.Items.Add(entry);
                if (index == originalIndex)
                {
                    // Preselecting the original raises SelectedIndexChanged, which sets
                    // selectedIndex and the checkbox state; if the original is not in the list,
                    // nothing is preselected.
                    ecuComboBox.SelectedItem = entry;
                }
            }
        }
    }

    private void OnEcuSelectedIndexChanged(object sender, EventArgs e)
    {
        DropdownItem entry = (DropdownItem)ecuComboBox.SelectedItem;
        selectedIndex = entry.GetValue();
        // Keeping the original channel restores the stored flag and lets the user change it; any
        // other channel forces the box on and locks it.
        if (GetOriginalIndex() == GetSelectedIndex())
        {
            aftercoolerCheckBox.Checked = GetApplyToAll();
            aftercoolerCheckBox.Enabled = true;
        }
        else
        {
            aftercoolerCheckBox.Checked = true;
            aftercoolerCheckBox.Enabled = false;
        }
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
        base.DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OnSaveClick(object sender, EventArgs e)
    {
        // Confirmation is asked only when the channel changed; answering No returns with the
        // dialog still open and nothing stored.
        if (selectedIndex != originalIndex && MessageBoxHelper.ShowMessage("If you save now and become connected, the current connection will be closed and re-connected for the selected ECU unit.", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, string.Empty, string.Empty, string.Empty, null, null, null) == DialogResult.No)
        {
            return;
        }
        // The flag is copied from the checkbox only on save, so cancelling leaves the caller's
        // value untouched.
        SetApplyToAll(aftercoolerCheckBox.Checked);
        base.DialogResult = DialogResult.OK;
        Close();
    }

    private void OnFormKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            e.Handled = true;
            base.DialogResult = DialogResult.Cancel;
            Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
		ComponentResourceManager resources = new ComponentResourceManager(typeof(ChannelSelectDialog));
		ecuComboBox = new ComboBox();
		saveButton = new CaltaVex.DialogButton();
		cancelButton = new CaltaVex.DialogButton();
		aftercoolerCheckBox = new CheckBox();
		aftercoolerGroup = new main.FenleLinGroupBox();
		headerLabel = new main.FenleLinGradientLabel();
		mainGroup = new main.FenleLinGroupBox();
		aftercoolerGroup.SuspendLayout();
		mainGroup.SuspendLayout();
		SuspendLayout();
		ecuComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		ecuComboBox.FormattingEnabled = true;
		ecuComboBox.Location = new Point(19, 22);
		ecuComboBox.Name = "xcmb_ECUs";
		ecuComboBox.Size = new Size(194, 23);
		ecuComboBox.TabIndex = 12;
		ecuComboBox.SelectedIndexChanged += OnEcuSelectedIndexChanged;
		saveButton.BackColor = Color.White;
		saveButton.FlatStyle = FlatStyle.Flat;
		saveButton.Font = new Font("Bahnschrift SemiBold", 8f);
		saveButton.ForeColor = Color.Black;
		saveButton.Location = new Point(19, 88);
		saveButton.Name = "xbt_save";
		saveButton.Size = new Size(87, 27);
		saveButton.TabIndex = 11;
		saveButton.Text = "Save";
		saveButton.UseVisualStyleBackColor = true;
		saveButton.Click += OnSaveClick;
		cancelButton.BackColor = Color.White;
		cancelButton.FlatStyle = FlatStyle.Flat;
		cancelButton.Font = new Font("Bahnschrift SemiBold", 8f);
		cancelButton.ForeColor = Color.Black;
		cancelButton.Location = new Point(126, 88);
		cancelButton.Name = "xbt_cancel";
		cancelButton.Size = new Size(87, 27);
		cancelButton.TabIndex = 10;
		cancelButton.Text = "Cancel";
		cancelButton.UseVisualStyleBackColor = true;
		cancelButton.Click += OnCancelClick;
		aftercoolerCheckBox.Font = new Font("Bahnschrift Light", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		aftercoolerCheckBox.ForeColor = Color.White;
		aftercoolerCheckBox.Location = new Point(19, 53);
		aftercoolerCheckBox.Name = "xcb_controlforaftercooler";
		aftercoolerCheckBox.Size = new Size(211, 28);
		aftercoolerCheckBox.TabIndex = 14;
		aftercoolerCheckBox.Text = "Use Aftercooler for Boost";
		aftercoolerCheckBox.UseVisualStyleBackColor = true;
		aftercoolerGroup.BackColor = Color.Transparent;
		aftercoolerGroup.SetBorderColor(Color.Red);
		aftercoolerGroup.CornerRadius = 12;
		aftercoolerGroup.BorderWidth = 1;
		aftercoolerGroup.Controls.Add(aftercoolerCheckBox);
		aftercoolerGroup.Controls.Add(cancelButton);
		aftercoolerGroup.Controls.Add(saveButton);
		aftercoolerGroup.Controls.Add(ecuComboBox);
		aftercoolerGroup.SetFillColor(Color.FromArgb(25, 25, 25));
		aftercoolerGroup.ForeColor = Color.White;
		aftercoolerGroup.SetHoverIndex(0);
		aftercoolerGroup.Location = new Point(228, 150);
		aftercoolerGroup.Name = "xg_aftercoolermode";
		aftercoolerGroup.SetSelectedIndex(0);
		aftercoolerGroup.Size = new Size(233, 130);
		aftercoolerGroup.TabIndex = 15;
		aftercoolerGroup.SetTabbed(false);
		aftercoolerGroup.TabStop = false;
		aftercoolerGroup.Text = "Aftercooler Boost";
		headerLabel.BackColor = Color.FromArgb(25, 25, 25);
		headerLabel.BorderRadius = 10;
		headerLabel.Font = new Font("Bahnschrift SemiBold", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
		headerLabel.ForeColor = Color.White;
		headerLabel.GradientAngle = 180f;
		headerLabel.GradientColor = Color.Red;
		headerLabel.Location = new Point(18, 2);
		headerLabel.Name = "xl_categoryheader";
		headerLabel.Size = new Size(236, 27);
		headerLabel.TabIndex = 17;
		headerLabel.Text = "Aftercooler Settings:";
		mainGroup.BackColor = Color.Transparent;
		mainGroup.SetBorderColor(Color.Red);
		mainGroup.CornerRadius = 12;
		mainGroup.BorderWidth = 3;
		mainGroup.Controls.Add(aftercoolerGroup);
		mainGroup.SetFillColor(Color.FromArgb(25, 25, 25));
		mainGroup.Font = new Font("Bahnschrift Light", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		mainGroup.ForeColor = Color.White;
		mainGroup.SetHoverIndex(0);
		mainGroup.Location = new Point(12, 14);
		mainGroup.Name = "xg_Main";
		mainGroup.SetSelectedIndex(0);
		mainGroup.Size = new Size(676, 434);
		mainGroup.TabIndex = 18;
		mainGroup.SetTabbed(false);
		mainGroup.TabStop = false;
		AutoScaleDimensions = new SizeF(7f, 15f);
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.FromArgb(25, 25, 25);
		ClientSize = new Size(700, 462);
		Controls.Add(headerLabel);
		Controls.Add(mainGroup);
		Icon = (Icon)resources.GetObject("$this.Icon");
		Name = "f_Aftercooler";
		Text = "FenleLin - Settings - ECU Configuration";
		KeyDown += OnFormKeyDown;
		aftercoolerGroup.ResumeLayout(false);
		mainGroup.ResumeLayout(false);
		ResumeLayout(false);
	}
}
