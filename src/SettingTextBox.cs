/*
 * A text box bound to a string ECUSetting. It loads the setting's value and refreshes on the
 * setting's load and change events. Edits turn the background yellow while focused. The text is
 * written back on Enter, on validation, or through SetValueText, after a length check. Text that
 * is too long turns the box pink, shows a balloon tip, selects all the text and cancels
 * validation. A cancelled Validating in WinForms skips Validated, so OnValidated never writes the
 * text back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
#pragma warning disable CS0168

#pragma warning disable CS0618

public sealed class SettingTextBox : TextBox
{
	private ECUSetting setting;

	public ECUSetting GetSetting()
	{
		return setting;
	}

	public void BindSetting(ECUSetting newSetting)
	{
		setting = newSetting;
		newSetting.SettingUsed = true;
		MaxLength = newSetting.ArraySizeX - 1;
		Text = setting.ValueString;
		setting.SettingLoaded += OnSettingUpdated;
		setting.SettingChanged += OnSettingUpdated;
	}

	private void OnSettingUpdated(object sender, EventArgs e)
	{
		Text = setting.ValueString;
	}

	protected override void OnValidated(EventArgs e)
	{
		base.OnValidated(e);
		ApplyText();
	}

	protected override void OnTextChanged(EventArgs e)
	{
		base.OnTextChanged(e);
		if (Focused && !AcceptsReturn)
		{
			base.BackColor = Color.Yellow;
		}
	}

	public void SetValueText(string text)
	{
		Text = text;
		if (IsLengthValid())
		{
			ApplyText();
		}
	}

	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		// Square brackets are swallowed and never reach the text.
		if (e.KeyChar == '[')
		{
			e.Handled = true;
		}
		if (e.KeyChar == ']')
		{
			e.Handled = true;
		}
		base.OnKeyPress(e);
		if (e.KeyChar != '\r')
		{
			return;
		}
		// In a single-line box, Enter is marked handled so it inserts nothing; the text is still
		// applied below.
		if (!AcceptsReturn)
		{
			e.Handled = true;
		}
		if (IsLengthValid())
		{
			ApplyText();
		}
	}

	private bool IsLengthValid()
	{
		if (base.Text.Length > base.MaxLength)
		{
			base.BackColor = Color.Pink;
			ToolTip toolTip = new ToolTip();
			toolTip.IsBalloon = true;
			toolTip.Show(StringLookup.GetString(-766280294) + base.MaxLength + StringLookup.GetString(-766280277), this, base.Width - 40, -30, 2000);
			base.SelectionStart = 0;
			base.SelectionLength = base.Text.Length;
			return false;
		}
		return true;
	}

	private void ApplyText()
	{
		base.BackColor = Color.White;
		setting.ValueString = Text;
	}

	protected override void OnValidating(CancelEventArgs e)
	{
		base.OnValidating(e);
		if (!IsLengthValid())
		{
			e.Cancel = true;
		}
	}
}
