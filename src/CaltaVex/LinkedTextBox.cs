/*
 * Binds a text box to a string ECUSetting. Link loads the setting's text and refreshes it on load
 * or change events. Edits are written back when the box validates or when Enter is pressed. Typing
 * turns the box yellow until it is saved. Text longer than MaxLength turns it pink, shows a
 * balloon tip and cancels validation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FenleLin.ECUCom;
using main;

namespace CaltaVex
{
	public class LinkedTextBox : TextBox
	{
		private ECUSetting _setting;
		
		public ECUSetting Setting
		{
			get 
			{
				return(_setting);
			}
		}

		/// <summary>
		/// Link's the Textbox to a ECUSetting.
		/// </summary>
		/// <param name="setting">ECU Setting</param>
		public void Link(ECUSetting setting)
		{
			_setting = setting;
            setting.SettingUsed = true;
            // One less than the setting's X array size, so an ArraySizeX of 16 allows 15
            // characters.
            MaxLength = setting.ArraySizeX - 1;
            Text = _setting.ValueString;
            _setting.SettingLoaded += SettingLoaded;
            _setting.SettingChanged += SettingLoaded;
        }

		private void SettingLoaded(object sender, EventArgs e)
		{
            Text = _setting.ValueString;
		}

		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated (e);
            SaveNewValue();
        }

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			if(Focused)
			{
				// Yellow marks unsaved typing by the user, and only in single-line boxes.
				// SaveNewValue resets the box to white.
				if (!AcceptsReturn) BackColor = Color.Yellow;
			}
		}

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Square brackets are marked handled before the base handler runs, so they never reach
            // the text.
            if (e.KeyChar == '[') e.Handled=true;
            if (e.KeyChar == ']') e.Handled=true;

            base.OnKeyPress(e);

            if (e.KeyChar == (char)Keys.Enter)
            {
                if (!AcceptsReturn) e.Handled = true;               //if its multiline disable gong to next ctrl on enter
                if (ValidateInputValue())
                {
                    SaveNewValue();
                }
            }
        }

        private bool ValidateInputValue()
        {
            // Text can still exceed MaxLength when it is set from code, such as by SettingLoaded,
            // because MaxLength only limits typing.
            if (Text.Length > MaxLength)
            {
                BackColor = Color.Pink;
                ToolTip tip = new ToolTip();
                tip.IsBalloon = true;
                tip.Show("Enter max " + MaxLength.ToString() + "characters!", this, Width - 40, -30, 2000);
                SelectionStart = 0;
                SelectionLength = Text.Length;

                return false;
            }
            else
                return true;
        }

        private void SaveNewValue()
        {
            BackColor = Color.White;
            _setting.ValueString = Text;
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidating(e);

            if (!ValidateInputValue())
            {
                // Cancelling keeps the focus in the box, so OnValidated and its save do not run
                // until the text fits.
                e.Cancel = true;
            }
        }
    }
}
