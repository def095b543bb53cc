using System;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Works out the engine displacement in cc from bore and stroke (mm) and the cylinder count.
    /// </summary>
    public class CalcEngineCC : Form
    {
        private readonly NumericUpDown boreBox;
        private readonly NumericUpDown strokeBox;
        private readonly NumericUpDown cylinderBox;

        public CalcEngineCC()
        {
            Text = "Engine displacement";
            int y = 12;
            boreBox = DialogLayout.AddNumberRow(this, ref y, "Bore (mm)", 10, 300, 86, 2);
            strokeBox = DialogLayout.AddNumberRow(this, ref y, "Stroke (mm)", 10, 300, 86, 2);
            cylinderBox = DialogLayout.AddNumberRow(this, ref y, "Cylinders", 1, 16, 4, 0);
            DialogLayout.AddButtons(this, y, null);
        }

        public double EngineDisplacement
        {
            get
            {
                // Millimetres become centimetres, so the volume comes out in cm³, which is cc.
                double boreCm = (double)boreBox.Value / 10.0;
                double strokeCm = (double)strokeBox.Value / 10.0;
                // The volume is π/4 × bore² × stroke per cylinder, and the defaults of 86 × 86 mm
                // on 4 cylinders give 1998.2.
                return Math.Round(Math.PI / 4.0 * boreCm * boreCm * strokeCm * (double)cylinderBox.Value, 1);
            }
        }
    }
}
