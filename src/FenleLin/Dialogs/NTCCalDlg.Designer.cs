using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
	partial class NTCCalDlg
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.radioButton_C = new System.Windows.Forms.RadioButton();
			this.radioButton_F = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.numericTextBox_RangeHigh = new CaltaVex.NumericTextBox();
			this.numericTextBox_RangeLow = new CaltaVex.NumericTextBox();
			this.numericTextBox_R3 = new CaltaVex.NumericTextBox();
			this.numericTextBox_R2 = new CaltaVex.NumericTextBox();
			this.numericTextBox_T3 = new CaltaVex.NumericTextBox();
			this.numericTextBox_T2 = new CaltaVex.NumericTextBox();
			this.numericTextBox_R1 = new CaltaVex.NumericTextBox();
			this.numericTextBox_T1 = new CaltaVex.NumericTextBox();
			this.label_Unit1 = new System.Windows.Forms.Label();
			this.label_Unit2 = new System.Windows.Forms.Label();
			this.label_Unit3 = new System.Windows.Forms.Label();
			this.label_Unit4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(126, 267);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 8;
			this.button1.Text = "Save";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 59);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(67, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Temperature";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(123, 59);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 13);
			this.label2.TabIndex = 8;
			this.label2.Text = "Resistance (ohm)";
			// 
			// radioButton_C
			// 
			this.radioButton_C.AutoSize = true;
			this.radioButton_C.Checked = true;
			this.radioButton_C.Location = new System.Drawing.Point(17, 215);
			this.radioButton_C.Name = "radioButton_C";
			this.radioButton_C.Size = new System.Drawing.Size(58, 17);
			this.radioButton_C.TabIndex = 6;
			this.radioButton_C.TabStop = true;
			this.radioButton_C.Text = "Celsius";
			this.radioButton_C.UseVisualStyleBackColor = true;
			this.radioButton_C.CheckedChanged += new System.EventHandler(this.RadioButton_C_CheckedChanged);
			// 
			// radioButton_F
			// 
			this.radioButton_F.AutoSize = true;
			this.radioButton_F.Location = new System.Drawing.Point(17, 237);
			this.radioButton_F.Name = "radioButton_F";
			this.radioButton_F.Size = new System.Drawing.Size(75, 17);
			this.radioButton_F.TabIndex = 7;
			this.radioButton_F.Text = "Fahrenheit";
			this.radioButton_F.UseVisualStyleBackColor = true;
			this.radioButton_F.CheckedChanged += new System.EventHandler(this.RadioButton_F_CheckedChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 9);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(254, 39);
			this.label3.TabIndex = 11;
			this.label3.Text = "Measure the resistance of the sensor at 3 points,\r\nat least 10C/20F apart.\r\n(In ice" +
    "-water, ambient and boiling water for example).";
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(34, 267);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 9;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(14, 164);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(97, 13);
			this.label4.TabIndex = 13;
			this.label4.Text = "Temperature range";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(79, 183);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(16, 13);
			this.label5.TabIndex = 15;
			this.label5.Text = "to";
			// 
			// numericTextBox_RangeHigh
			// 
			this.numericTextBox_RangeHigh.DisplayScale = 0D;
			this.numericTextBox_RangeHigh.DoubleValue = 130D;
			this.numericTextBox_RangeHigh.Hexadecimal = false;
			this.numericTextBox_RangeHigh.IntValue = 130;
			this.numericTextBox_RangeHigh.Location = new System.Drawing.Point(101, 180);
			this.numericTextBox_RangeHigh.Name = "numericTextBox_RangeHigh";
			this.numericTextBox_RangeHigh.Size = new System.Drawing.Size(60, 20);
			this.numericTextBox_RangeHigh.TabIndex = 16;
			this.numericTextBox_RangeHigh.Text = "130";
			// 
			// numericTextBox_RangeLow
			// 
			this.numericTextBox_RangeLow.DisplayScale = 0D;
			this.numericTextBox_RangeLow.DoubleValue = -40D;
			this.numericTextBox_RangeLow.Hexadecimal = false;
			this.numericTextBox_RangeLow.IntValue = -40;
			this.numericTextBox_RangeLow.Location = new System.Drawing.Point(15, 180);
			this.numericTextBox_RangeLow.Name = "numericTextBox_RangeLow";
			this.numericTextBox_RangeLow.Size = new System.Drawing.Size(60, 20);
			this.numericTextBox_RangeLow.TabIndex = 14;
			this.numericTextBox_RangeLow.Text = "-40";
			// 
			// numericTextBox_R3
			// 
			this.numericTextBox_R3.DisplayScale = 0D;
			this.numericTextBox_R3.DoubleValue = 0D;
			this.numericTextBox_R3.Hexadecimal = false;
			this.numericTextBox_R3.IntValue = 0;
			this.numericTextBox_R3.Location = new System.Drawing.Point(126, 127);
			this.numericTextBox_R3.Name = "numericTextBox_R3";
			this.numericTextBox_R3.Size = new System.Drawing.Size(86, 20);
			this.numericTextBox_R3.TabIndex = 5;
			this.numericTextBox_R3.Text = "0";
			// 
			// numericTextBox_R2
			// 
			this.numericTextBox_R2.DisplayScale = 0D;
			this.numericTextBox_R2.DoubleValue = 0D;
			this.numericTextBox_R2.Hexadecimal = false;
			this.numericTextBox_R2.IntValue = 0;
			this.numericTextBox_R2.Location = new System.Drawing.Point(126, 101);
			this.numericTextBox_R2.Name = "numericTextBox_R2";
			this.numericTextBox_R2.Size = new System.Drawing.Size(86, 20);
			this.numericTextBox_R2.TabIndex = 4;
			this.numericTextBox_R2.Text = "0";
			// 
			// numericTextBox_T3
			// 
			this.numericTextBox_T3.DisplayScale = 0D;
			this.numericTextBox_T3.DoubleValue = 0D;
			this.numericTextBox_T3.Hexadecimal = false;
			this.numericTextBox_T3.IntValue = 0;
			this.numericTextBox_T3.Location = new System.Drawing.Point(17, 127);
			this.numericTextBox_T3.Name = "numericTextBox_T3";
			this.numericTextBox_T3.Size = new System.Drawing.Size(78, 20);
			this.numericTextBox_T3.TabIndex = 2;
			this.numericTextBox_T3.Text = "0";
			// 
			// numericTextBox_T2
			// 
			this.numericTextBox_T2.DisplayScale = 0D;
			this.numericTextBox_T2.DoubleValue = 0D;
			this.numericTextBox_T2.Hexadecimal = false;
			this.numericTextBox_T2.IntValue = 0;
			this.numericTextBox_T2.Location = new System.Drawing.Point(17, 101);
			this.numericTextBox_T2.Name = "numericTextBox_T2";
			this.numericTextBox_T2.Size = new System.Drawing.Size(78, 20);
			this.numericTextBox_T2.TabIndex = 1;
			this.numericTextBox_T2.Text = "0";
			// 
			// numericTextBox_R1
			// 
			this.numericTextBox_R1.DisplayScale = 0D;
			this.numericTextBox_R1.DoubleValue = 0D;
			this.numericTextBox_R1.Hexadecimal = false;
			this.numericTextBox_R1.IntValue = 0;
			this.numericTextBox_R1.Location = new System.Drawing.Point(126, 75);
			this.numericTextBox_R1.Name = "numericTextBox_R1";
			this.numericTextBox_R1.Size = new System.Drawing.Size(86, 20);
			this.numericTextBox_R1.TabIndex = 3;
			this.numericTextBox_R1.Text = "0";
			// 
			// numericTextBox_T1
			// 
			this.numericTextBox_T1.DisplayScale = 0D;
			this.numericTextBox_T1.DoubleValue = 0D;
			this.numericTextBox_T1.Hexadecimal = false;
			this.numericTextBox_T1.IntValue = 0;
			this.numericTextBox_T1.Location = new System.Drawing.Point(17, 75);
			this.numericTextBox_T1.Name = "numericTextBox_T1";
			this.numericTextBox_T1.Size = new System.Drawing.Size(78, 20);
			this.numericTextBox_T1.TabIndex = 0;
			this.numericTextBox_T1.Text = "0";
			// 
			// label_Unit1
			// 
			this.label_Unit1.AutoSize = true;
			this.label_Unit1.Location = new System.Drawing.Point(98, 78);
			this.label_Unit1.Name = "label_Unit1";
			this.label_Unit1.Size = new System.Drawing.Size(14, 13);
			this.label_Unit1.TabIndex = 17;
			this.label_Unit1.Text = "C";
			// 
			// label_Unit2
			// 
			this.label_Unit2.AutoSize = true;
			this.label_Unit2.Location = new System.Drawing.Point(98, 104);
			this.label_Unit2.Name = "label_Unit2";
			this.label_Unit2.Size = new System.Drawing.Size(14, 13);
			this.label_Unit2.TabIndex = 18;
			this.label_Unit2.Text = "C";
			// 
			// label_Unit3
			// 
			this.label_Unit3.AutoSize = true;
			this.label_Unit3.Location = new System.Drawing.Point(98, 130);
			this.label_Unit3.Name = "label_Unit3";
			this.label_Unit3.Size = new System.Drawing.Size(14, 13);
			this.label_Unit3.TabIndex = 19;
			this.label_Unit3.Text = "C";
			// 
			// label_Unit4
			// 
			this.label_Unit4.AutoSize = true;
			this.label_Unit4.Location = new System.Drawing.Point(167, 183);
			this.label_Unit4.Name = "label_Unit4";
			this.label_Unit4.Size = new System.Drawing.Size(14, 13);
			this.label_Unit4.TabIndex = 20;
			this.label_Unit4.Text = "C";
			// 
			// NTCCalDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(270, 302);
			this.Controls.Add(this.label_Unit4);
			this.Controls.Add(this.label_Unit3);
			this.Controls.Add(this.label_Unit2);
			this.Controls.Add(this.label_Unit1);
			this.Controls.Add(this.numericTextBox_RangeHigh);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.numericTextBox_RangeLow);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.radioButton_F);
			this.Controls.Add(this.radioButton_C);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numericTextBox_R3);
			this.Controls.Add(this.numericTextBox_R2);
			this.Controls.Add(this.numericTextBox_T3);
			this.Controls.Add(this.numericTextBox_T2);
			this.Controls.Add(this.numericTextBox_R1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.numericTextBox_T1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "NTCCalDlg";
			this.Text = "NTC Sensor Setup";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NTCCalDlg_KeyDown);
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion
		private CaltaVex.NumericTextBox numericTextBox_T1;
		private Button button1;
		private Label label1;
		private CaltaVex.NumericTextBox numericTextBox_R1;
		private CaltaVex.NumericTextBox numericTextBox_T2;
		private CaltaVex.NumericTextBox numericTextBox_T3;
		private CaltaVex.NumericTextBox numericTextBox_R2;
		private CaltaVex.NumericTextBox numericTextBox_R3;
		private Label label2;
		private RadioButton radioButton_C;
		private RadioButton radioButton_F;
		private Label label3;
		private Button button2;
		private Label label4;
		private CaltaVex.NumericTextBox numericTextBox_RangeLow;
		private Label label5;
		private CaltaVex.NumericTextBox numericTextBox_RangeHigh;
		private Label label_Unit1;
		private Label label_Unit2;
		private Label label_Unit3;
		private Label label_Unit4;
	}
}
