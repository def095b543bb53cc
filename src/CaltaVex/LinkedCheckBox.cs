/*
 * Binds a check box to an ECUSetting in both directions. Link shows any nonzero raw value as
 * checked and follows later load and change events, while every change of Checked writes 1 or 0
 * back to the setting.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FenleLin.ECUCom;
using main;

namespace CaltaVex
{
	public class LinkedCheckBox : CheckBox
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
		/// Link's the CheckBox to a ECUSetting.
		/// </summary>
		/// <param name="setting">ECU Setting</param>
		public void Link(ECUSetting setting)
		{
			_setting = setting;
            setting.SettingUsed = true;

            //set the control to the current configuration
			if(_setting.ValueIntNoScaleNativeUnit != 0)
			{
				Checked = true;
			}
			else
			{
				Checked = false;
			}

            // Loading and changing the setting both refresh the box through the same handler, so
            // it follows values set elsewhere.
            _setting.SettingLoaded += SettingLoaded;
            _setting.SettingChanged += SettingLoaded;
		}

		private void SettingLoaded(object sender, EventArgs e)
		{
            if (_setting.ValueIntNoScaleNativeUnit != 0)
            {
                Checked = true;
            }
            else
            {
                Checked = false;
            }
        }

		protected override void OnCheckedChanged(EventArgs e)
		{
			base.OnCheckedChanged (e);
            // Link must run first, because _setting is read here. Setting Checked in Link or
            // SettingLoaded also lands here and writes 1 or 0 back.
            if (Checked)
			{
				_setting.ValueIntNoScaleNativeUnit = 1;
			}
			else
			{
				_setting.ValueIntNoScaleNativeUnit = 0;
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			this.TextAlign = ContentAlignment.MiddleLeft;
			this.CheckAlign = ContentAlignment.MiddleLeft;
			this.AutoSize = true;
		}

	}
}
