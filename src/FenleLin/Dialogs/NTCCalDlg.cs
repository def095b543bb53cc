/*
 * Takes three temperature and resistance readings of an NTC thermistor, fits a Steinhart-Hart
 * curve (1/T = A + B ln R + C ln³R, with T in kelvin) and samples it into 18 evenly spaced
 * temperature points over a chosen range. The resulting table stays in the two public lists for
 * the caller to read after the dialog closes with OK. The Celsius/Fahrenheit radio buttons convert
 * the entered values in place. They keep farenheitMode in step with the display, and the unit
 * labels depend on that flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
	public partial class NTCCalDlg : Form
	{
		// Holds our temperature and resistance values that were created. Set as a public so we can access it after the dialog is closed.
		public List<double> TempereatureList = new List<double>();
		/// <summary>
		/// After a successful save both lists hold 18 entries, paired by index and ordered from
		/// coldest (highest resistance) to hottest.
		/// </summary>
		public List<double> ResistanceList = new List<double>();

		// Default to Celsius
		private bool farenheitMode = false;

		public NTCCalDlg()
		{
			InitializeComponent();
			// Lets the form see Escape before the focused text box does, so NTCCalDlg_KeyDown can
			// cancel.
			KeyPreview = true;

			// Set thermistor default resistance values.
			numericTextBox_R1.DoubleValue = 2336.0;
			numericTextBox_R2.DoubleValue = 1000.0;
			numericTextBox_R3.DoubleValue = 164.0;

			// Set temperature value defaults
			numericTextBox_T1.DoubleValue = 0;
			numericTextBox_T2.DoubleValue = 25;
			numericTextBox_T3.DoubleValue = 100;

			UpdateUnitLabels();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Get user input
			double T1 = numericTextBox_T1.DoubleValue;
			double T2 = numericTextBox_T2.DoubleValue;
			double T3 = numericTextBox_T3.DoubleValue;
			double RangeLow = numericTextBox_RangeLow.DoubleValue;
			double RangeHigh = numericTextBox_RangeHigh.DoubleValue;

			TempereatureList.Clear();
			ResistanceList.Clear();

			// The fit needs absolute temperature. Celsius adds 273.15, and Fahrenheit goes through
			// Rankine, e.g. 32 °F gives 491.67 × 5/9 = 273.15 K. The range ends up in Celsius
			// because getT returns Celsius.
			if (radioButton_C.Checked)
			{
				T1 += 273.15;
				T2 += 273.15;
				T3 += 273.15;
			}
			else
			{
				T1 = (T1 + 459.67) * 5.0 / 9.0;
				T2 = (T2 + 459.67) * 5.0 / 9.0;
				T3 = (T3 + 459.67) * 5.0 / 9.0;

				RangeLow = ConvertFahrenheitToCelsius(RangeLow);
				RangeHigh = ConvertFahrenheitToCelsius(RangeHigh);
			}

			double L1 = Math.Log(numericTextBox_R1.DoubleValue);
			double L2 = Math.Log(numericTextBox_R2.DoubleValue);
			double L3 = Math.Log(numericTextBox_R3.DoubleValue);
			double Y1 = 1 / T1;
			double Y2 = 1 / T2;
			double Y3 = 1 / T3;
			// G2 and G3 are the slopes of 1/T against ln R, taken from point 1. Because Lj³ − L1³
			// factors as (Lj − L1)(Lj² + LjL1 + L1²), subtracting them isolates C, and B and A
			// follow by back-substitution. Two equal resistances divide by zero here.
			double G2 = (Y2 - Y1) / (L2 - L1);
			double G3 = (Y3 - Y1) / (L3 - L1);
			double C = ((G3 - G2) / (L3 - L2)) * Math.Pow(L1 + L2 + L3, -1.0);
			double B = G2 - C * (L1 * L1 + L1 * L2 + L2 * L2);
			double A = Y1 - (B + L1 * L1 * C) * L1;

			double Tout = 0;
			// Temp is the next target temperature, starting at the top of the range. As resistance
			// rises an NTC's temperature falls, so targets are met in descending order.
			double Temp = RangeHigh;
			// The step is 0.1 ohm until Rth passes 1000 ohm and 1 ohm after that. Each recorded
			// resistance is the first sample at or past its target.
			double dR = 0.1;

			// Generate resistance and temperature values using the inputs from the user.
			for (double Rth = 5; Rth < 4000000; Rth += dR)
			{
				Tout = getT(Rth, A, B, C);

				if (Rth > 1000) dR = 1;
				else if (Rth > 100000) dR = 10;

				if (Temp >= Tout) // Create a list of 18 resistance/temperature values. 
				{
					TempereatureList.Insert(0, Math.Round(Tout, 1));
					ResistanceList.Insert(0, Math.Round(Rth, 1));

					// Targets are spaced (High − Low) / 17 apart so that 18 points span the range.
					// With the defaults −40 to 130 that is 10 degrees: 130, 120 … −40.
					Temp -= (RangeHigh - RangeLow) / 17.0;

					if (RangeLow >= Tout || ResistanceList.Count >= 18) // Stop Generating Data
						break;
				}
			}

			// The table can come up short, e.g. when the curve never reaches the range between 5
			// and 4,000,000 ohm. The dialog then stays open with partly filled lists.
			if (ResistanceList.Count != 18)
			{
				MessageBox.Show("Failed to generate resistance data. Check the input values.");
			}
			else
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private double CubeRoot(double x)
		{
			double exponent = 3.0;

			if (x < 0.0 && exponent % (2.0) == 1.0)
				return -Math.Pow((-x), 1 / exponent);

			return Math.Pow(x, 1 / exponent);
		}

		private double getT(double Rth, double A, double B, double C)
		{
			// Evaluates the fitted 1/T for this resistance, inverts it and subtracts 273.15, so
			// the result is in Celsius.
			return (1 / (A + (B * Math.Log(Rth)) + (C * Math.Pow(Math.Log(Rth), 3)))) - 273.15;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// A unit switch raises CheckedChanged on both buttons. The farenheitMode check lets only
		/// the handler matching the new unit convert, so the values are not converted twice.
		/// </summary>
		private void RadioButton_C_CheckedChanged(object sender, EventArgs e)
		{
			if (farenheitMode)
			{
				numericTextBox_T1.DoubleValue = ConvertFahrenheitToCelsius(numericTextBox_T1.DoubleValue);
				numericTextBox_T2.DoubleValue = ConvertFahrenheitToCelsius(numericTextBox_T2.DoubleValue);
				numericTextBox_T3.DoubleValue = ConvertFahrenheitToCelsius(numericTextBox_T3.DoubleValue);
				numericTextBox_RangeLow.DoubleValue = ConvertFahrenheitToCelsius(numericTextBox_RangeLow.DoubleValue);
				numericTextBox_RangeHigh.DoubleValue = ConvertFahrenheitToCelsius(numericTextBox_RangeHigh.DoubleValue);

				farenheitMode = false;
			}

			UpdateUnitLabels();
		}

		private void RadioButton_F_CheckedChanged(object sender, EventArgs e)
		{
			if (farenheitMode == false)
			{
				numericTextBox_T1.DoubleValue = ConvertCelsiusToFahrenheit(numericTextBox_T1.DoubleValue);
				numericTextBox_T2.DoubleValue = ConvertCelsiusToFahrenheit(numericTextBox_T2.DoubleValue);
				numericTextBox_T3.DoubleValue = ConvertCelsiusToFahrenheit(numericTextBox_T3.DoubleValue);
				numericTextBox_RangeLow.DoubleValue = ConvertCelsiusToFahrenheit(numericTextBox_RangeLow.DoubleValue);
				numericTextBox_RangeHigh.DoubleValue = ConvertCelsiusToFahrenheit(numericTextBox_RangeHigh.DoubleValue);

				farenheitMode = true;
			}

			UpdateUnitLabels();
		}

		private void UpdateUnitLabels()
		{
			if (farenheitMode)
			{
				label_Unit1.Text = "°F";
				label_Unit2.Text = "°F";
				label_Unit3.Text = "°F";
				label_Unit4.Text = "°F";
			}
			else
			{
				label_Unit1.Text = "°C";
				label_Unit2.Text = "°C";
				label_Unit3.Text = "°C";
				label_Unit4.Text = "°C";
			}
		}

		/// <summary>
		/// Rounds to one decimal place, e.g. 25 °C gives 77.0 °F.
		/// </summary>
		public static double ConvertCelsiusToFahrenheit(double c)
		{
			return Math.Round((1.8 * (c) + 32.0), 1);
		}

		public static double ConvertFahrenheitToCelsius(double f)
		{
			return Math.Round((5.0 / 9.0) * (f - 32.0), 1);
		}

		private void NTCCalDlg_KeyDown(object sender, KeyEventArgs e)
		{
			// Cancels the same way as the Cancel button, and Handled stops the key from going any
			// further.
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}
	}
}
