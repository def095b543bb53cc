/*
 * A dialog that shows settings in a grid inside a rounded group box, with a Close button. On load,
 * the form, the sender and the event arguments are passed to a session run over an embedded
 * resource stream. On close, it clears the comparison state on the settings handler and on each
 * one-line setting control, then has the controller clear and recolour its tree nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json;
using System.Windows.Forms;
using FenleLin.ECUCom;
using System.Drawing;
using SourceGrid;

public sealed class SettingsForm : FenleLin.Dialogs.FenleLinDialogBase
{
    private IContainer components = null;
    public ECUSettingsHandler SettingsHandler;
    public ECURealtimeDataHandler RealtimeDataHandler;
    public main.Main SettingsController;
    public string Title;
    public List<CaltaVex.SettingsPanelPage> Pages = new List<CaltaVex.SettingsPanelPage>();

    private Grid grid;
    private main.FenleLinGroupBox tabGroupBox;
    private CaltaVex.DialogButton closeButton;

    public SettingsForm()
    {
        this.InitializeComponent();
        // KeyPreview lets the form's KeyDown handler see Escape even when a child control has
        // focus.
        this.KeyPreview = true;
        this.SetDraggable(false);
    }

    private void SettingsForm_Load(object sender, EventArgs e)
    {
        object[] @obj = { this, sender, e };
        EncryptedResourceLoader.GetSession().Run(EncryptedResourceLoader.GetResourceStream(),
                   "YkRe_o(2@U",
                   @obj);
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
        base.Close();
    }

    private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        this.SettingsHandler.compareSettingsHandlerValid = false;
        foreach (var item in this.Pages)
        {
            if (item.FormGenerator != null)
            {
                foreach (CaltaVex.SettingGUIBase control in item.FormGenerator.SetGUIList)
                {
                    // This is an exact type comparison, so controls whose type derives from
                    // SettingGUIOneLineControl keep their difference flag.
                    if (control.GetType() == typeof(CaltaVex.SettingGUIOneLineControl))
                    {
                        ((CaltaVex.SettingGUIOneLineControl)(object)control).compare_HasDifferences = false;
                    }
                }
            }
        }
        // Clearing all colours before UpdateTreeNodeColors makes the refresh start from a blank
        // state rather than layering onto earlier highlights.
        this.SettingsController.UpdateTreeNodeColors_ClearAll();
        this.SettingsController.UpdateTreeNodeColors();
    }

    private void SettingsForm_KeyDown(object sender, KeyEventArgs e)
    {
        // Escape closes the form with DialogResult.Cancel, and setting Handled marks the key as
        // dealt with.
        if (e.KeyCode == Keys.Escape)
        {
            e.Handled = true;
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
        this.closeButton = new CaltaVex.DialogButton();
        this.tabGroupBox = new main.FenleLinGroupBox();
        this.grid = new Grid();
        this.tabGroupBox.SuspendLayout();
        this.SuspendLayout();

        this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.closeButton.BackColor = Color.FromArgb(55, 55, 60);
        this.closeButton.Cursor = Cursors.Hand;
        this.closeButton.FlatStyle = FlatStyle.Flat;
        this.closeButton.ForeColor = Color.White;
        this.closeButton.Location = new Point(1126, 13);
        this.closeButton.Name = StringLookup.GetString(-765994558);
        this.closeButton.Size = new Size(75, 27);
        this.closeButton.TabIndex = 12;
        this.closeButton.Text = StringLookup.GetString(-765994517);
        this.closeButton.UseVisualStyleBackColor = true;
        this.closeButton.Click += new EventHandler(this.CloseButton_Click);

        this.tabGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.tabGroupBox.BackColor = Color.Transparent;
        this.tabGroupBox.SetBorderColor(Color.FromArgb(61, 61, 61));
        this.tabGroupBox.CornerRadius = 12;
        this.tabGroupBox.BorderWidth = 2;
        this.tabGroupBox.Controls.Add(this.grid);
        this.tabGroupBox.SetFillColor(Color.FromArgb(25, 25, 25));
        this.tabGroupBox.ForeColor = Color.White;
        this.tabGroupBox.SetHoverIndex(0);
        this.tabGroupBox.Location = new Point(12, 44);
        this.tabGroupBox.Name = StringLookup.GetString(-765985491);
        this.tabGroupBox.SetSelectedIndex(0);
        this.tabGroupBox.Size = new Size(1190, 437);
        this.tabGroupBox.TabIndex = 11;
        this.tabGroupBox.SetTabbed(false);
        this.tabGroupBox.TabStop = false;

        this.grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.grid.EnableSort = true;
        this.grid.Location = new Point(6, 4);
        this.grid.Name = StringLookup.GetString(-765994521);
        this.grid.OptimizeMode = CellOptimizeMode.ForRows;
        this.grid.SelectionMode = GridSelectionMode.Row;
        this.grid.Size = new Size(1178, 424);
        this.grid.TabIndex = 0;
        this.grid.TabStop = true;
        this.grid.ToolTipText = string.Empty;

        this.AutoScaleDimensions = new SizeF(6f, 15f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(25, 25, 25);
        this.ClientSize = new Size(1213, 493);
        this.Controls.Add(this.closeButton);
        this.Controls.Add(this.tabGroupBox);
        this.Icon = (Icon)resources.GetObject(StringLookup.GetString(-766000901));
        this.Name = StringLookup.GetString(-765994509);
        this.Text = StringLookup.GetString(-765994597);
        this.FormClosing += new FormClosingEventHandler(this.SettingsForm_FormClosing);
        this.Load += new EventHandler(this.SettingsForm_Load);
        this.KeyDown += new KeyEventHandler(this.SettingsForm_KeyDown);
        this.tabGroupBox.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
