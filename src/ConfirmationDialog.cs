/*
 * Shows a message with a confirm button, a cancel button and an acknowledge checkbox. The confirm
 * button starts disabled and is enabled only while the box is ticked. Confirm closes the form with
 * DialogResult.OK and cancel closes it with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class ConfirmationDialog : FenleLin.Dialogs.FenleLinDialogBase
{
	private IContainer components;

	private CaltaVex.DialogButton confirmButton;

	private Label messageLabel;

	private CheckBox acknowledgeCheckBox;

	private CaltaVex.DialogButton cancelButton;

	public ConfirmationDialog()
	{
		this.InitializeComponent();
	}

	public void SetMessage(string message)
	{
		this.messageLabel.Text = message;
	}

	/// <summary>
	/// Both branches mirror Checked onto the button, so unticking the box disables confirm again.
	/// </summary>
	private void OnAcknowledgeCheckedChanged(object sender, EventArgs e)
	{
		bool @checked = this.acknowledgeCheckBox.Checked;
		if (@checked)
		{
			this.confirmButton.Enabled = true;
		}
		else
		{
			this.confirmButton.Enabled = false;
		}
	}

	private void OnCancelClick(object sender, EventArgs e)
	{
		base.DialogResult = DialogResult.Cancel;
		base.Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.cancelButton = new CaltaVex.DialogButton();
		this.acknowledgeCheckBox = new CheckBox();
		this.confirmButton = new CaltaVex.DialogButton();
		this.messageLabel = new Label();
		this.SuspendLayout();
		this.cancelButton.BackColor = Color.FromArgb(220, 53, 69);
		this.cancelButton.Cursor = Cursors.Hand;
		this.cancelButton.FlatAppearance.BorderSize = 0;
		this.cancelButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(237, 154, 163);
		this.cancelButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(228, 103, 116);
		this.cancelButton.FlatStyle = FlatStyle.Flat;
		this.cancelButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
		this.cancelButton.ForeColor = Color.White;
		this.cancelButton.Location = new Point(328, 98);
		this.cancelButton.Margin = new Padding(4, 3, 4, 3);
		this.cancelButton.Name = StringLookup.GetString(-766008397);
		this.cancelButton.Size = new Size(115, 29);
		this.cancelButton.TabIndex = 14;
		this.cancelButton.Text = StringLookup.GetString(-765985226);
		this.cancelButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
		this.cancelButton.UseVisualStyleBackColor = false;
		this.cancelButton.Click += this.OnCancelClick;
		this.acknowledgeCheckBox.AutoSize = true;
		this.acknowledgeCheckBox.Location = new Point(290, 73);
		this.acknowledgeCheckBox.Name = StringLookup.GetString(-765993228);
		this.acknowledgeCheckBox.Size = new Size(276, 19);
		this.acknowledgeCheckBox.TabIndex = 13;
		this.acknowledgeCheckBox.Text = StringLookup.GetString(-766088463);
		this.acknowledgeCheckBox.UseVisualStyleBackColor = true;
		this.acknowledgeCheckBox.CheckedChanged += this.OnAcknowledgeCheckedChanged;
		this.confirmButton.BackColor = Color.FromArgb(0, 192, 0);
		this.confirmButton.Cursor = Cursors.Hand;
		this.confirmButton.Enabled = false;
		this.confirmButton.FlatAppearance.BorderSize = 0;
		this.confirmButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(96, 255, 96);
		this.confirmButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(15, 255, 15);
		this.confirmButton.FlatStyle = FlatStyle.Flat;
		this.confirmButton.Font = new Font(StringLookup.GetString(-766021353), 8f, FontStyle.Bold, GraphicsUnit.Point, 0);
		this.confirmButton.ForeColor = Color.White;
		this.confirmButton.Location = new Point(451, 98);
		this.confirmButton.Margin = new Padding(4, 3, 4, 3);
		this.confirmButton.Name = StringLookup.GetString(-766088520);
		this.confirmButton.Size = new Size(115, 29);
		this.confirmButton.TabIndex = 12;
		this.confirmButton.Text = StringLookup.GetString(-765999088);
		this.confirmButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
		this.confirmButton.UseVisualStyleBackColor = false;
		this.confirmButton.Click += delegate (object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			base.Close();
		};
		this.messageLabel.AutoSize = true;
		this.messageLabel.Location = new Point(23, 22);
		this.messageLabel.Margin = new Padding(4, 0, 4, 0);
		this.messageLabel.Name = StringLookup.GetString(-766005547);
		this.messageLabel.Size = new Size(521, 30);
		this.messageLabel.TabIndex = 1;
		this.messageLabel.Text = StringLookup.GetString(-766088372);
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 15f);
		base.AutoScaleMode = AutoScaleMode.Font;
		this.BackColor = Color.FromArgb(25, 25, 25);
		base.ClientSize = new Size(579, 140);
		base.Controls.Add(this.cancelButton);
		base.Controls.Add(this.acknowledgeCheckBox);
		base.Controls.Add(this.confirmButton);
		base.Controls.Add(this.messageLabel);
		base.Margin = new Padding(5, 3, 5, 3);
		base.Name = StringLookup.GetString(-766088293);
		this.Text = StringLookup.GetString(-766088283);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
