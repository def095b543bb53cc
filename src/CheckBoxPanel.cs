/*
 * Editor panel docked at the bottom that holds one bold check box and exposes its checked state
 * through a getter and setter.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class CheckBoxPanel : EditorBase
{
	private IContainer components;

	private CheckBox checkBox;

	public CheckBoxPanel()
	{
		InitializeComponent();
	}

	public bool IsChecked()
	{
		return this.checkBox.Checked;
	}

	public void SetChecked(bool isChecked)
	{
		this.checkBox.Checked = isChecked;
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
		this.checkBox = new System.Windows.Forms.CheckBox();
		base.SuspendLayout();
		this.checkBox.AutoSize = true;
		this.checkBox.Font = new System.Drawing.Font(StringLookup.GetString(-766021353), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
		this.checkBox.Location = new System.Drawing.Point(198, 0);
		this.checkBox.Name = StringLookup.GetString(-765993228);
		this.checkBox.Size = new System.Drawing.Size(252, 17);
		this.checkBox.TabIndex = 0;
		this.checkBox.Text = StringLookup.GetString(-766160428);
		this.checkBox.UseVisualStyleBackColor = true;
		base.Controls.Add(this.checkBox);
		base.Title = StringLookup.GetString(-766160509);
		base.Placement = PanelPlacement.Bottom;
		base.Name = StringLookup.GetString(-766160489);
		base.Size = new System.Drawing.Size(926, 22);
		base.ResumeLayout(false);
		base.PerformLayout();
	}
}
