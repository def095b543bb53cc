/*
 * Dialog that turns three temperature/resistance pairs into an 18-point thermistor table, left in
 * the public Temperatures and Resistances lists. The Apply handler wired in InitializeComponent
 * fits Steinhart-Hart coefficients to the pairs, then sweeps resistance upward and samples the
 * curve between the min and max temperatures. Only a full 18 points closes the dialog with OK. The
 * unit radio buttons convert every temperature box in place and record the unit in isFahrenheit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class ThermistorCalibrationForm : FenleLin.Dialogs.FenleLinDialogBase
{
    private bool isFahrenheit;

    private IContainer components;

    private CaltaVex.NumericTextBox temperature1TextBox;

    private Label resistanceLabel;

    private CaltaVex.NumericTextBox resistance1TextBox;

    private CaltaVex.NumericTextBox temperature2TextBox;

    private CaltaVex.NumericTextBox temperature3TextBox;

    private CaltaVex.NumericTextBox resistance2TextBox;

    private CaltaVex.NumericTextBox resistance3TextBox;

    private Label coefficientLabel;

    private RadioButton celsiusRadioButton;

    private RadioButton fahrenheitRadioButton;

    private Label instructionsLabel;

    private Label minMaxLabel;

    private CaltaVex.NumericTextBox minTempTextBox;

    private Label toLabel;

    private CaltaVex.NumericTextBox maxTempTextBox;

    private Label unitLabel1;

    private Label unitLabel2;

    private Label unitLabel3;

    private Label unitLabel4;

    private CaltaVex.DialogButton applyButton;

    private CaltaVex.DialogButton cancelButton;

    public List<double> Temperatures = new List<double>();

    public List<double> Resistances = new List<double>();

    public ThermistorCalibrationForm()
    {
        // Designer code fills each pair box with 0; the values set below must come after it to
        // replace them.
        InitializeComponent();
        KeyPreview = true;
        resistance1TextBox.SetDoubleValue(2336.0);
        resistance2TextBox.SetDoubleValue(1000.0);
        resistance3TextBox.SetDoubleValue(164.0);
        temperature1TextBox.SetDoubleValue(0.0);
        temperature2TextBox.SetDoubleValue(25.0);
        temperature3TextBox.SetDoubleValue(100.0);
        UpdateUnitLabels();
    }

    /// <summary>
    /// With root 3 (odd), a negative input takes the root of its magnitude and negates it, e.g. -8
    /// gives -2, since Math.Pow returns NaN for a negative base with a fractional exponent.
    /// </summary>
    private double CubeRoot(double value)
    {
        double root = 3.0;
        if (value < 0.0 && root % 2.0 == 1.0)
        {
            return 0.0 - Math.Pow(0.0 - value, 1.0 / root);
        }
        return Math.Pow(value, 1.0 / root);
    }

    /// <summary>
    /// Solves 1/T = a + b·lnR + c·(lnR)^3 for T in kelvin and returns Celsius, so Apply converts
    /// Fahrenheit min/max to Celsius before comparing.
    /// </summary>
    private double SteinhartHartTemperature(double resistance, double a, double b, double c)
    {
        double lnR = Math.Log(resistance);
        return 1.0 / (a + b * lnR + c * Math.Pow(lnR, 3.0)) - 273.15;
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void CelsiusRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        if (isFahrenheit)
        {
            temperature1TextBox.SetDoubleValue(FahrenheitToCelsius(temperature1TextBox.GetDoubleValue()));
            temperature2TextBox.SetDoubleValue(FahrenheitToCelsius(temperature2TextBox.GetDoubleValue()));
            temperature3TextBox.SetDoubleValue(FahrenheitToCelsius(temperature3TextBox.GetDoubleValue()));
            minTempTextBox.SetDoubleValue(FahrenheitToCelsius(minTempTextBox.GetDoubleValue()));
            maxTempTextBox.SetDoubleValue(FahrenheitToCelsius(maxTempTextBox.GetDoubleValue()));
            isFahrenheit = false;
        }
        UpdateUnitLabels();
    }

    private void FahrenheitRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        if (!isFahrenheit)
        {
            temperature1TextBox.SetDoubleValue(CelsiusToFahrenheit(temperature1TextBox.GetDoubleValue()));
            temperature2TextBox.SetDoubleValue(CelsiusToFahrenheit(temperature2TextBox.GetDoubleValue()));
            temperature3TextBox.SetDoubleValue(CelsiusToFahrenheit(temperature3TextBox.GetDoubleValue()));
            minTempTextBox.SetDoubleValue(CelsiusToFahrenheit(minTempTextBox.GetDoubleValue()));
            maxTempTextBox.SetDoubleValue(CelsiusToFahrenheit(maxTempTextBox.GetDoubleValue()));
            isFahrenheit = true;
        }
        UpdateUnitLabels();
    }

    private void UpdateUnitLabels()
    {
        if (isFahrenheit)
        {
            unitLabel1.Text = "\u00b0F";
            unitLabel2.Text = "\u00b0F";
            unitLabel3.Text = "\u00b0F";
            unitLabel4.Text = "\u00b0F";
            return;
        }
        unitLabel1.Text = "\u00b0C";
        unitLabel2.Text = "\u00b0C";
        unitLabel3.Text = "\u00b0C";
        unitLabel4.Text = "\u00b0C";
    }

    public static double CelsiusToFahrenheit(double celsius)
    {
        return Math.Round(1.8 * celsius + 32.0, 1);
    }

    public static double FahrenheitToCelsius(double fahrenheit)
    {
        return Math.Round(0.5555555555555556 * (fahrenheit - 32.0), 1);
    }

    private void Form_KeyDown(object sender, KeyEventArgs e)
    {
        // KeyPreview, set in the constructor, lets the form see Escape before the focused box
        // does.
        if (e.KeyCode == Keys.Escape)
        {
            e.Handled = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Apply starts resistance at 5 ohms, stepping 0.1, then 1 above 1000 and 10 above 100000, up
    /// to 4000000. Each time the computed temperature falls to nextTemp it records a point at the
    /// front and lowers nextTemp by (max-min)/17; with -40 and 130 the targets are 130, 120 … -40.
    /// Fewer than 18 points shows a message and keeps the dialog open.
    /// </summary>
    private void InitializeComponent()
    {
        resistanceLabel = new System.Windows.Forms.Label();
        coefficientLabel = new System.Windows.Forms.Label();
        celsiusRadioButton = new System.Windows.Forms.RadioButton();
        fahrenheitRadioButton = new System.Windows.Forms.RadioButton();
        instructionsLabel = new System.Windows.Forms.Label();
        minMaxLabel = new System.Windows.Forms.Label();
        toLabel = new System.Windows.Forms.Label();
        maxTempTextBox = new CaltaVex.NumericTextBox();
        minTempTextBox = new CaltaVex.NumericTextBox();
        resistance3TextBox = new CaltaVex.NumericTextBox();
        resistance2TextBox = new CaltaVex.NumericTextBox();
        temperature3TextBox = new CaltaVex.NumericTextBox();
        temperature2TextBox = new CaltaVex.NumericTextBox();
        resistance1TextBox = new CaltaVex.NumericTextBox();
        temperature1TextBox = new CaltaVex.NumericTextBox();
        unitLabel1 = new System.Windows.Forms.Label();
        unitLabel2 = new System.Windows.Forms.Label();
        unitLabel3 = new System.Windows.Forms.Label();
        unitLabel4 = new System.Windows.Forms.Label();
        applyButton = new CaltaVex.DialogButton();
        cancelButton = new CaltaVex.DialogButton();
        this.SuspendLayout();
        resistanceLabel.AutoSize = true;
        resistanceLabel.Location = new System.Drawing.Point(22, 82);
        resistanceLabel.Name = "label1";
        resistanceLabel.Size = new System.Drawing.Size(67, 13);
        resistanceLabel.TabIndex = 2;
        resistanceLabel.Text = "Resistance (R)";
        coefficientLabel.AutoSize = true;
        coefficientLabel.Location = new System.Drawing.Point(159, 82);
        coefficientLabel.Name = "label8";
        coefficientLabel.Size = new System.Drawing.Size(89, 13);
        coefficientLabel.TabIndex = 8;
        coefficientLabel.Text = "Beta Coefficient";
        celsiusRadioButton.AutoSize = true;
        celsiusRadioButton.Checked = true;
        celsiusRadioButton.Location = new System.Drawing.Point(24, 248);
        celsiusRadioButton.Name = "celsiusRadioButton";
        celsiusRadioButton.Size = new System.Drawing.Size(58, 17);
        celsiusRadioButton.TabIndex = 6;
        celsiusRadioButton.TabStop = true;
        celsiusRadioButton.Text = "Celsius";
        celsiusRadioButton.UseVisualStyleBackColor = true;
        celsiusRadioButton.CheckedChanged += new System.EventHandler(CelsiusRadioButton_CheckedChanged);
        fahrenheitRadioButton.AutoSize = true;
        fahrenheitRadioButton.Location = new System.Drawing.Point(24, 273);
        fahrenheitRadioButton.Name = "fahrenheitRadioButton";
        fahrenheitRadioButton.Size = new System.Drawing.Size(75, 17);
        fahrenheitRadioButton.TabIndex = 7;
        fahrenheitRadioButton.Text = "Fahrenheit";
        fahrenheitRadioButton.UseVisualStyleBackColor = true;
        fahrenheitRadioButton.CheckedChanged += new System.EventHandler(FahrenheitRadioButton_CheckedChanged);
        instructionsLabel.Location = new System.Drawing.Point(22, 23);
        instructionsLabel.Name = "label11";
        instructionsLabel.Size = new System.Drawing.Size(226, 59);
        instructionsLabel.TabIndex = 11;
        instructionsLabel.Text = "Enter the R-T curve data for curve fitting or use the Steinhart-Hart equation";
        minMaxLabel.AutoSize = true;
        minMaxLabel.Location = new System.Drawing.Point(22, 190);
        minMaxLabel.Name = "label12";
        minMaxLabel.Size = new System.Drawing.Size(97, 13);
        minMaxLabel.TabIndex = 13;
        minMaxLabel.Text = "Min/Max Temp >>>";
        toLabel.AutoSize = true;
        toLabel.Location = new System.Drawing.Point(89, 211);
        toLabel.Name = "label13";
        toLabel.Size = new System.Drawing.Size(16, 13);
        toLabel.TabIndex = 15;
        toLabel.Text = "to";
        maxTempTextBox.SetPrecision(0.0);
        maxTempTextBox.SetDoubleValue(130.0);
        maxTempTextBox.SetHexMode(false);
        maxTempTextBox.SetIntValue(130);
        maxTempTextBox.Location = new System.Drawing.Point(111, 208);
        maxTempTextBox.Name = "textBox13";
        maxTempTextBox.Size = new System.Drawing.Size(60, 20);
        maxTempTextBox.TabIndex = 16;
        maxTempTextBox.Text = "130";
        minTempTextBox.SetPrecision(0.0);
        minTempTextBox.SetDoubleValue(-40.0);
        minTempTextBox.SetHexMode(false);
        minTempTextBox.SetIntValue(-40);
        minTempTextBox.Location = new System.Drawing.Point(25, 208);
        minTempTextBox.Name = "textBox11";
        minTempTextBox.Size = new System.Drawing.Size(60, 20);
        minTempTextBox.TabIndex = 14;
        minTempTextBox.Text = "-40";
        resistance3TextBox.SetPrecision(0.0);
        resistance3TextBox.SetDoubleValue(0.0);
        resistance3TextBox.SetHexMode(false);
        resistance3TextBox.SetIntValue(0);
        resistance3TextBox.Location = new System.Drawing.Point(162, 161);
        resistance3TextBox.Name = "textBox3";
        resistance3TextBox.Size = new System.Drawing.Size(86, 20);
        resistance3TextBox.TabIndex = 5;
        resistance3TextBox.Text = "0.0";
        resistance2TextBox.SetPrecision(0.0);
        resistance2TextBox.SetDoubleValue(0.0);
        resistance2TextBox.SetHexMode(false);
        resistance2TextBox.SetIntValue(0);
        resistance2TextBox.Location = new System.Drawing.Point(162, 131);
        resistance2TextBox.Name = "textBox2";
        resistance2TextBox.Size = new System.Drawing.Size(86, 20);
        resistance2TextBox.TabIndex = 4;
        resistance2TextBox.Text = "0.0";
        temperature3TextBox.SetPrecision(0.0);
        temperature3TextBox.SetDoubleValue(0.0);
        temperature3TextBox.SetHexMode(false);
        temperature3TextBox.SetIntValue(0);
        temperature3TextBox.Location = new System.Drawing.Point(25, 161);
        temperature3TextBox.Name = "textBox5";
        temperature3TextBox.Size = new System.Drawing.Size(78, 20);
        temperature3TextBox.TabIndex = 2;
        temperature3TextBox.Text = "0.0";
        temperature2TextBox.SetPrecision(0.0);
        temperature2TextBox.SetDoubleValue(0.0);
        temperature2TextBox.SetHexMode(false);
        temperature2TextBox.SetIntValue(0);
        temperature2TextBox.Location = new System.Drawing.Point(25, 131);
        temperature2TextBox.Name = "textBox4";
        temperature2TextBox.Size = new System.Drawing.Size(78, 20);
        temperature2TextBox.TabIndex = 1;
        temperature2TextBox.Text = "0.0";
        resistance1TextBox.SetPrecision(0.0);
        resistance1TextBox.SetDoubleValue(0.0);
        resistance1TextBox.SetHexMode(false);
        resistance1TextBox.SetIntValue(0);
        resistance1TextBox.Location = new System.Drawing.Point(162, 101);
        resistance1TextBox.Name = "textBox1";
        resistance1TextBox.Size = new System.Drawing.Size(86, 20);
        resistance1TextBox.TabIndex = 3;
        resistance1TextBox.Text = "0.0";
        temperature1TextBox.SetPrecision(0.0);
        temperature1TextBox.SetDoubleValue(0.0);
        temperature1TextBox.SetHexMode(false);
        temperature1TextBox.SetIntValue(0);
        temperature1TextBox.Location = new System.Drawing.Point(25, 101);
        temperature1TextBox.Name = "textBox7";
        temperature1TextBox.Size = new System.Drawing.Size(78, 20);
        temperature1TextBox.TabIndex = 0;
        temperature1TextBox.Text = "0.0";
        unitLabel1.AutoSize = true;
        unitLabel1.Location = new System.Drawing.Point(106, 104);
        unitLabel1.Name = "label2";
        unitLabel1.Size = new System.Drawing.Size(14, 13);
        unitLabel1.TabIndex = 17;
        unitLabel1.Text = "C";
        unitLabel2.AutoSize = true;
        unitLabel2.Location = new System.Drawing.Point(106, 134);
        unitLabel2.Name = "label3";
        unitLabel2.Size = new System.Drawing.Size(14, 13);
        unitLabel2.TabIndex = 18;
        unitLabel2.Text = "C";
        unitLabel3.AutoSize = true;
        unitLabel3.Location = new System.Drawing.Point(106, 164);
        unitLabel3.Name = "label5";
        unitLabel3.Size = new System.Drawing.Size(14, 13);
        unitLabel3.TabIndex = 19;
        unitLabel3.Text = "C";
        unitLabel4.AutoSize = true;
        unitLabel4.Location = new System.Drawing.Point(177, 211);
        unitLabel4.Name = "label4";
        unitLabel4.Size = new System.Drawing.Size(14, 13);
        unitLabel4.TabIndex = 20;
        unitLabel4.Text = "C";
        applyButton.BackColor = System.Drawing.Color.FromArgb(0, 192, 0);
        applyButton.NormalBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
        applyButton.BorderColor = System.Drawing.Color.FromArgb(15, 255, 15);
        applyButton.ContentPadding = 1;
        applyButton.CornerRadius = 4;
        applyButton.BorderWidth = 0;
        applyButton.Cursor = System.Windows.Forms.Cursors.Hand;
        applyButton.FlatAppearance.BorderSize = 0;
        applyButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(96, 255, 96);
        applyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(15, 255, 15);
        applyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        applyButton.Font = new System.Drawing.Font("Segoe UI", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (System.Byte)0);
        applyButton.ForeColor = System.Drawing.Color.White;
        applyButton.Location = new System.Drawing.Point(193, 332);
        applyButton.Name = "buttonOK";
        applyButton.Size = new System.Drawing.Size(75, 28);
        applyButton.TabIndex = 21;
        applyButton.Text = "Apply";
        applyButton.TextColor = System.Drawing.Color.White;
        applyButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Success);
        applyButton.UseVisualStyleBackColor = false;
        applyButton.Click += new System.EventHandler((object sender, EventArgs args) => {
            double lnR1, resistance, lnR2;
            double t1 = temperature1TextBox.GetDoubleValue();
            double t2 = temperature2TextBox.GetDoubleValue();
            double t3 = temperature3TextBox.GetDoubleValue();
            double minTemp = minTempTextBox.GetDoubleValue();
            double maxTemp = maxTempTextBox.GetDoubleValue();
            Temperatures.Clear();
            Resistances.Clear();
            if (celsiusRadioButton.Checked)
            {
                t1 += 273.15;
                t2 += 273.15;
                t3 += 273.15;
            }
            else
            {
                t1 = (t1 + 459.67) * 5.0 / 9.0;
                t2 = (t2 + 459.67) * 5.0 / 9.0;
                t3 = (t3 + 459.67) * 5.0 / 9.0;
                minTemp = FahrenheitToCelsius(minTemp);
                maxTemp = FahrenheitToCelsius(maxTemp);
            }
            lnR1 = Math.Log(resistance1TextBox.GetDoubleValue());
            lnR2 = Math.Log(resistance2TextBox.GetDoubleValue());
            double temperature;
            double lnR3 = Math.Log(resistance3TextBox.GetDoubleValue());
            double y1 = 1.0 / t1;
            double y2 = 1.0 / t2;
            double c, nextTemp, step, gamma2, b;
            double y3 = 1.0 / t3;
            gamma2 = (y2 - y1) / (lnR2 - lnR1);
            c = ((y3 - y1) / (lnR3 - lnR1) - gamma2) / (lnR3 - lnR2) * Math.Pow(lnR1 + lnR2 + lnR3, -1.0);
            b = gamma2 - c * (lnR1 * lnR1 + lnR1 * lnR2 + lnR2 * lnR2);
            double a = y1 - (b + lnR1 * lnR1 * c) * lnR1;
            temperature = 0.0;
            nextTemp = maxTemp;
            step = 0.1;
            resistance = 5.0;
            while (resistance < 4000000.0)
            {
                temperature = SteinhartHartTemperature(resistance, a, b, c);
                if (resistance > 100000.0)
                {
                    step = 10.0;
                }
                else if (resistance > 1000.0)
                {
                    step = 1.0;
                }
                if (nextTemp >= temperature)
                {
                    Temperatures.Insert(0, Math.Round(temperature, 1));
                    Resistances.Insert(0, Math.Round(resistance, 1));
                    nextTemp -= (maxTemp - minTemp) / 17.0;
                    if (minTemp >= temperature || Resistances.Count >= 18)
                    {
                        break;
                    }
                }
                resistance += step;
            }
            if (Resistances.Count != 18)
            {
                MessageBoxHelper.ShowMessage("Bad input values.  Ensure:\nMix temp < Max temp\nData should span min, max, and calculated temperature range.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, string.Empty, string.Empty, string.Empty, default(CaltaVex.DialogButton.ButtonStyle?), default(CaltaVex.DialogButton.ButtonStyle?), default(CaltaVex.DialogButton.ButtonStyle?));
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
            return;
        } );
        cancelButton.BackColor = System.Drawing.Color.FromArgb(220, 53, 69);
        cancelButton.NormalBackColor = System.Drawing.Color.FromArgb(220, 53, 69);
        cancelButton.BorderColor = System.Drawing.Color.FromArgb(228, 103, 116);
        cancelButton.ContentPadding = 1;
        cancelButton.CornerRadius = 4;
        cancelButton.BorderWidth = 0;
        cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
        cancelButton.FlatAppearance.BorderSize = 0;
        cancelButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(237, 154, 163);
        cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(228, 103, 116);
        cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        cancelButton.Font = new System.Drawing.Font("Segoe UI", 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (System.Byte)0);
        cancelButton.ForeColor = System.Drawing.Color.White;
        cancelButton.Location = new System.Drawing.Point(112, 332);
        cancelButton.Name = "buttonCancel";
        cancelButton.Size = new System.Drawing.Size(75, 28);
        cancelButton.TabIndex = 22;
        cancelButton.Text = "Cancel";
        cancelButton.TextColor = System.Drawing.Color.White;
        cancelButton.SetStyle(CaltaVex.DialogButton.ButtonStyle.Danger);
        cancelButton.UseVisualStyleBackColor = false;
        cancelButton.Click += new System.EventHandler(CancelButton_Click);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(281, 373);
        this.Controls.Add(cancelButton);
        this.Controls.Add(applyButton);
        this.Controls.Add(unitLabel4);
        this.Controls.Add(unitLabel3);
        this.Controls.Add(unitLabel2);
        this.Controls.Add(unitLabel1);
        this.Controls.Add(maxTempTextBox);
        this.Controls.Add(toLabel);
        this.Controls.Add(minTempTextBox);
        this.Controls.Add(minMaxLabel);
        this.Controls.Add(instructionsLabel);
        this.Controls.Add(fahrenheitRadioButton);
        this.Controls.Add(celsiusRadioButton);
        this.Controls.Add(coefficientLabel);
        this.Controls.Add(resistance3TextBox);
        this.Controls.Add(resistance2TextBox);
        this.Controls.Add(temperature3TextBox);
        this.Controls.Add(temperature2TextBox);
        this.Controls.Add(resistance1TextBox);
        this.Controls.Add(resistanceLabel);
        this.Controls.Add(temperature1TextBox);
        this.Font = new System.Drawing.Font("Segoe UI", 8.25f);
        this.MinimumSize = new System.Drawing.Size(281, 373);
        this.Name = "ThermistorTableForm";
        this.Text = "FenleLin Thermistor Generator";
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(Form_KeyDown);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
