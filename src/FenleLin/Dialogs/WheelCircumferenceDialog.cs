using System;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Works out a wheel's rolling circumference in mm from its tire size (width in mm, aspect
    /// ratio in %, rim diameter in inches), e.g. 205/55 R16: (16 * 25.4 + 2 * 205 * 0.55) * pi.
    /// </summary>
    public class WheelCircumferenceDialog : Form
    {
        private readonly NumericUpDown widthBox;
        private readonly NumericUpDown aspectBox;
        private readonly NumericUpDown rimBox;

        public WheelCircumferenceDialog()
        {
            Text = "Wheel circumference";
            int y = 12;
            widthBox = DialogLayout.AddNumberRow(this, ref y, "Tire width (mm)", 50, 500, 205, 0);
            aspectBox = DialogLayout.AddNumberRow(this, ref y, "Aspect ratio (%)", 10, 150, 55, 0);
            rimBox = DialogLayout.AddNumberRow(this, ref y, "Rim diameter (inch)", 5, 30, 16, 1);
            DialogLayout.AddButtons(this, y, null);
        }

        public double WheelCircumference
        {
            get
            {
                double diameter = (double)rimBox.Value * 25.4 + 2 * (double)widthBox.Value * (double)aspectBox.Value / 100.0;
                return Math.Round(diameter * Math.PI, 1);
            }
        }
    }
}
