using FenleLin.Dialogs;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using FenleLin.Controls;
using FenleLin.Helpers;
using FenleLin.Misc;

namespace FenleLin
{
	public partial class FenleLinLogPlotControl : UserControl
	{
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "UserControl1";
		}
	}
}
