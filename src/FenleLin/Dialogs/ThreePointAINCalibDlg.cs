/*
 * Collects three calibration pairs for an analog input, each pair an output value and a voltage,
 * and hands them back to the caller through the six double properties. The constructor limits the
 * voltage boxes to 0–5, and SetMinMaxOutputRange sets the limits for the value boxes. Each "Get
 * current" button copies the live reading at RawValueDataIndex from the assigned real-time data
 * handler into its voltage box. RtDataHandler must therefore be set before any of those buttons is
 * clicked. OK closes with DialogResult.OK only when the min and max voltages differ, and Cancel
 * closes with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;

using FenleLin.ECUCom;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Three point linear calibration of an analog input.
    /// </summary>
    public class ThreePointAINCalibDlg : Form
    {
        #region Private Variables
        private ECURealtimeDataHandler _rtDataHandler;
        #endregion

        #region Properties
        public ECURealtimeDataHandler RtDataHandler
        {
            get { return _rtDataHandler; }
            set { _rtDataHandler = value; }
        }

        /// <summary>
        /// Index into RtDataHandler of the entry whose Value the three Get current buttons copy; it
        /// defaults to the first entry.
        /// </summary>
        public int RawValueDataIndex = 0;
        #endregion


        #region Constructor
        public ThreePointAINCalibDlg()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            // These ranges are set after InitializeComponent because the boxes exist only once it
            // has run. Its designer code sets every range to 0, which these lines overwrite.
            numericTextBoxMinVoltage.MinRange = 0;
            numericTextBoxMinVoltage.MaxRange = 5;

            numericTextBoxMidVoltage.MinRange = 0;
            numericTextBoxMidVoltage.MaxRange = 5;

            numericTextBoxMaxVoltage.MinRange = 0;
            numericTextBoxMaxVoltage.MaxRange = 5;
        }       
        #endregion

        /// <summary>
        /// Applies the same bounds to all three value boxes; until this is called they keep the 0
        /// to 0 range from InitializeComponent.
        /// </summary>
        public void SetMinMaxOutputRange(double minVal, double maxVal)
        {
            numericTextBoxMinValue.MinRange = minVal;
            numericTextBoxMinValue.MaxRange = maxVal;

            numericTextBoxMidValue.MinRange = minVal;
            numericTextBoxMidValue.MaxRange = maxVal;

            numericTextBoxMaxValue.MinRange = minVal;
            numericTextBoxMaxValue.MaxRange = maxVal;
        }

        /// <summary>
        /// The value and voltage properties read and write the text boxes directly. Setting them
        /// before ShowDialog pre-fills the form, and reading them after OK returns what the user
        /// typed or captured.
        /// </summary>
        public double MinValue
        {
            get { return numericTextBoxMinValue.DoubleValue; }
            set 
            { 
                numericTextBoxMinValue.DoubleValue = value;            
            }
        }

        public double MidValue
        {
            get { return numericTextBoxMidValue.DoubleValue; }
            set
            {
                numericTextBoxMidValue.DoubleValue = value;
            }
        }

        public double MaxValue
        {
            get { return numericTextBoxMaxValue.DoubleValue; }
            set
            {
                numericTextBoxMaxValue.DoubleValue = value;
            }
        }

        public double MinVoltage
        {
            get { return numericTextBoxMinVoltage.DoubleValue; }
            set 
            { 
                numericTextBoxMinVoltage.DoubleValue = value;
            }
        }

        public double MidVoltage
        {
            get { return numericTextBoxMidVoltage.DoubleValue; }
            set
            {
                numericTextBoxMidVoltage.DoubleValue = value;
            }
        }

        public double MaxVoltage
        {
            get { return numericTextBoxMaxVoltage.DoubleValue; }
            set
            {
                numericTextBoxMaxVoltage.DoubleValue = value;
            }
        }

        void ButtonOKClick(object sender, EventArgs e)
        {
            // Only the two end voltages are compared, and the mid voltage is not checked. For
            // example, min 2.5 and max 2.5 show the message and the dialog stays open.
            if (MinVoltage == MaxVoltage)
            {
                MessageBox.Show("Input error: MinValue = MaxValue");
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        void ButtonCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Overwrites any typed min voltage with the handler's current reading; the mid and max
        /// handlers do the same for their own boxes.
        /// </summary>
        void ButtonLowClick(object sender, EventArgs e)
        {
            MinVoltage = _rtDataHandler[RawValueDataIndex].Value;
        }

        void ButtonHighClick(object sender, EventArgs e)
        {
            MaxVoltage = _rtDataHandler[RawValueDataIndex].Value;
        }

        private void buttonMid_Click(object sender, EventArgs e)
        {
            MidVoltage = _rtDataHandler[RawValueDataIndex].Value;
        }

        #region Windows Forms Designer generated code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit Dispose, then lets Form release
            // its controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.numericTextBoxMinValue = new CaltaVex.ValidatingNumericTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericTextBoxMinVoltage = new CaltaVex.ValidatingNumericTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.numericTextBoxMaxVoltage = new CaltaVex.ValidatingNumericTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.numericTextBoxMaxValue = new CaltaVex.ValidatingNumericTextBox();
            this.buttonLow = new CaltaVex.DialogButton();
            this.buttonHigh = new CaltaVex.DialogButton();
            this.buttonOK = new CaltaVex.DialogButton();
            this.buttonCancel = new CaltaVex.DialogButton();
            this.buttonMid = new CaltaVex.DialogButton();
            this.label5 = new System.Windows.Forms.Label();
            this.numericTextBoxMidVoltage = new CaltaVex.ValidatingNumericTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.numericTextBoxMidValue = new CaltaVex.ValidatingNumericTextBox();
            this.SuspendLayout();
            // 
            // numericTextBoxMinValue
            // 
            this.numericTextBoxMinValue.DisplayScale = 0D;
            this.numericTextBoxMinValue.DoubleValue = 0D;
            this.numericTextBoxMinValue.Hexadecimal = false;
            this.numericTextBoxMinValue.IntValue = 0;
            this.numericTextBoxMinValue.Location = new System.Drawing.Point(8, 29);
            this.numericTextBoxMinValue.MaxRange = 0D;
            this.numericTextBoxMinValue.MinRange = 0D;
            this.numericTextBoxMinValue.Name = "numericTextBoxMinValue";
            this.numericTextBoxMinValue.Size = new System.Drawing.Size(100, 20);
            this.numericTextBoxMinValue.TabIndex = 0;
            this.numericTextBoxMinValue.Text = "0";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "Min value:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(124, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 14);
            this.label2.TabIndex = 3;
            this.label2.Text = "Voltage:";
            // 
            // numericTextBoxMinVoltage
            // 
            this.numericTextBoxMinVoltage.DisplayScale = 0D;
            this.numericTextBoxMinVoltage.DoubleValue = 0D;
            this.numericTextBoxMinVoltage.Hexadecimal = false;
            this.numericTextBoxMinVoltage.IntValue = 0;
            this.numericTextBoxMinVoltage.Location = new System.Drawing.Point(124, 29);
            this.numericTextBoxMinVoltage.MaxRange = 0D;
            this.numericTextBoxMinVoltage.MinRange = 0D;
            this.numericTextBoxMinVoltage.Name = "numericTextBoxMinVoltage";
            this.numericTextBoxMinVoltage.Size = new System.Drawing.Size(100, 20);
            this.numericTextBoxMinVoltage.TabIndex = 2;
            this.numericTextBoxMinVoltage.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(124, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 14);
            this.label3.TabIndex = 7;
            this.label3.Text = "Voltage:";
            // 
            // numericTextBoxMaxVoltage
            // 
            this.numericTextBoxMaxVoltage.DisplayScale = 0D;
            this.numericTextBoxMaxVoltage.DoubleValue = 0D;
            this.numericTextBoxMaxVoltage.Hexadecimal = false;
            this.numericTextBoxMaxVoltage.IntValue = 0;
            this.numericTextBoxMaxVoltage.Location = new System.Drawing.Point(124, 113);
            this.numericTextBoxMaxVoltage.MaxRange = 0D;
            this.numericTextBoxMaxVoltage.MinRange = 0D;
            this.numericTextBoxMaxVoltage.Name = "numericTextBoxMaxVoltage";
            this.numericTextBoxMaxVoltage.Size = new System.Drawing.Size(100, 20);
            this.numericTextBoxMaxVoltage.TabIndex = 6;
            this.numericTextBoxMaxVoltage.Text = "0";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 14);
            this.label4.TabIndex = 5;
            this.label4.Text = "Max value:";
            // 
            // numericTextBoxMaxValue
            // 
            this.numericTextBoxMaxValue.DisplayScale = 0D;
            this.numericTextBoxMaxValue.DoubleValue = 0D;
            this.numericTextBoxMaxValue.Hexadecimal = false;
            this.numericTextBoxMaxValue.IntValue = 0;
            this.numericTextBoxMaxValue.Location = new System.Drawing.Point(8, 113);
            this.numericTextBoxMaxValue.MaxRange = 0D;
            this.numericTextBoxMaxValue.MinRange = 0D;
            this.numericTextBoxMaxValue.Name = "numericTextBoxMaxValue";
            this.numericTextBoxMaxValue.Size = new System.Drawing.Size(100, 20);
            this.numericTextBoxMaxValue.TabIndex = 4;
            this.numericTextBoxMaxValue.Text = "0";
            // 
            // buttonLow
            // 
            this.buttonLow.BackColor = System.Drawing.Color.White;
            this.buttonLow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonLow.Location = new System.Drawing.Point(239, 29);
            this.buttonLow.Name = "buttonLow";
            this.buttonLow.Size = new System.Drawing.Size(75, 23);
            this.buttonLow.TabIndex = 8;
            this.buttonLow.Text = "Get current";
            this.buttonLow.UseVisualStyleBackColor = true;
            this.buttonLow.Click += new System.EventHandler(this.ButtonLowClick);
            // 
            // buttonHigh
            // 
            this.buttonHigh.BackColor = System.Drawing.Color.White;
            this.buttonHigh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonHigh.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonHigh.Location = new System.Drawing.Point(239, 110);
            this.buttonHigh.Name = "buttonHigh";
            this.buttonHigh.Size = new System.Drawing.Size(75, 23);
            this.buttonHigh.TabIndex = 9;
            this.buttonHigh.Text = "Get current";
            this.buttonHigh.UseVisualStyleBackColor = true;
            this.buttonHigh.Click += new System.EventHandler(this.ButtonHighClick);
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = System.Drawing.Color.White;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonOK.Location = new System.Drawing.Point(239, 155);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOKClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.White;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonCancel.Location = new System.Drawing.Point(158, 155);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
            // 
            // buttonMid
            // 
            this.buttonMid.BackColor = System.Drawing.Color.White;
            this.buttonMid.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonMid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonMid.Location = new System.Drawing.Point(239, 72);
            this.buttonMid.Name = "buttonMid";
            this.buttonMid.Size = new System.Drawing.Size(75, 23);
            this.buttonMid.TabIndex = 16;
            this.buttonMid.Text = "Get current";
            this.buttonMid.UseVisualStyleBackColor = true;
            this.buttonMid.Click += new System.EventHandler(this.buttonMid_Click);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(124, 55);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 14);
            this.label5.TabIndex = 15;
            this.label5.Text = "Voltage:";
            // 
            // numericTextBoxMidVoltage
            // 
            this.numericTextBoxMidVoltage.DisplayScale = 0D;
            this.numericTextBoxMidVoltage.DoubleValue = 0D;
            this.numericTextBoxMidVoltage.Hexadecimal = false;
            this.numericTextBoxMidVoltage.IntValue = 0;
            this.numericTextBoxMidVoltage.Location = new System.Drawing.Point(124, 72);
            this.numericTextBoxMidVoltage.MaxRange = 0D;
            this.numericTextBoxMidVoltage.MinRange = 0D;
            this.numericTextBoxMidVoltage.Name = "numericTextBoxMidVoltage";
            this.numericTextBoxMidVoltage.Size = new System.Drawing.Size(100, 20);
            this.numericTextBoxMidVoltage.TabIndex = 14;
            this.numericTextBoxMidVoltage.Text = "0";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 55);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 14);
            this.label6.TabIndex = 13;
            this.label6.Text = "Mid value:";
            // 
            // numericTextBoxMidValue
            // 
            this.numericTextBoxMidValue.DisplayScale = 0D;
            this.numericTextBoxMidValue.DoubleValue = 0D;
            this.numericTextBoxMidValue.Hexadecimal = false;
            this.numericTextBoxMidValue.IntValue = 0;
            this.numericTextBoxMidValue.Location = new System.Drawing.Point(8, 72);
            this.numericTextBoxMidValue.MaxRange = 0D;
            this.numericTextBoxMidValue.MinRange = 0D;
            this.numericTextBoxMidValue.Name = "numericTextBoxMidValue";
            this.numericTextBoxMidValue.Size = new System.Drawing.Size(100, 20);
            this.numericTextBoxMidValue.TabIndex = 12;
            this.numericTextBoxMidValue.Text = "0";
            // 
            // ThreePointAINCalibDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(325, 190);
            this.Controls.Add(this.buttonMid);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.numericTextBoxMidVoltage);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numericTextBoxMidValue);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonHigh);
            this.Controls.Add(this.buttonLow);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.numericTextBoxMaxVoltage);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.numericTextBoxMaxValue);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.numericTextBoxMinVoltage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericTextBoxMinValue);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ThreePointAINCalibDlg";
            this.Text = "Three point linear calibration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private CaltaVex.DialogButton buttonCancel;
        private CaltaVex.DialogButton buttonOK;
        private CaltaVex.DialogButton buttonHigh;
        private CaltaVex.DialogButton buttonLow;
        private CaltaVex.ValidatingNumericTextBox numericTextBoxMaxValue;
        private System.Windows.Forms.Label label4;
        private CaltaVex.ValidatingNumericTextBox numericTextBoxMaxVoltage;
        private System.Windows.Forms.Label label3;
        private CaltaVex.ValidatingNumericTextBox numericTextBoxMinVoltage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private CaltaVex.ValidatingNumericTextBox numericTextBoxMinValue;
        private CaltaVex.DialogButton buttonMid;
        private System.Windows.Forms.Label label5;
        private CaltaVex.ValidatingNumericTextBox numericTextBoxMidVoltage;
        private System.Windows.Forms.Label label6;
        private CaltaVex.ValidatingNumericTextBox numericTextBoxMidValue;
    }
}
