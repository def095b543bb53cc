/*
 * A Windows Forms dialog for choosing a new lowest and highest value for an axis, and optionally a
 * new cell count, within the limits of the supplied EcuParameter. Before showing it, the caller
 * sets RtDataItem, and may also set MinValue, MaxValue, CellCount and the two EnableCellChange
 * flags. OnLoad fills the text boxes from these values; where no min or max was set, it uses the
 * parameter's own limits. Editing min, max or count recomputes the cell division, and editing the
 * division recomputes the count. A shared flag keeps these recalculations from triggering each
 * other. OK validates the inputs and writes them back with DialogResult.OK; Cancel or Escape
 * closes with DialogResult.Cancel.
 */
using System;
using FenleLin.ECUCom;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.Controls;
using CaltaVex;
using FenleLin.Dialogs;

namespace main
{
	public class RescaleAxisDlg : FenleLinDialogBase
	{
		private EcuParameter _rtDataItem;
		private double _minValue;
		private double _maxValue;
		private int _cellCount;
		private Label label_unit2;
		private Label label_Unit1;
		private Label label2;
		private Label label1;
		private NumericTextBox numericTextBox_maxVal;
		private NumericTextBox numericTextBox_minVal;
		private DialogButton buttonOK;
		private DialogButton buttonCancel;
		private FenleLinGroupBox fenleLinGroupBox1;
		private FenleLinGradientLabel fenleLinGradientLabel2;
		private FenleLinGroupBox fenleLinGroupBox2;
        /// <summary>
        /// These flags are set only by the MinValue/MaxValue setters, and OnLoad reads them to
        /// choose between the caller's value and the parameter's limit.
        /// </summary>
        private bool _minSetByUser = false;
        private bool _maxSetByUser = false;

		public EcuParameter RtDataItem
		{
			set
			{
				_rtDataItem = value;
			}
			get
			{
				return _rtDataItem;
			}
		}

		public double MinValue
		{
			set
			{
				_minValue = value;
				_minSetByUser = true;;
			}
			get
			{
				return _minValue;
			}
		}

		public double MaxValue
		{
			set
			{
				_maxValue = value;
				_maxSetByUser = true;
			}
			get
			{
				return _maxValue;
			}
		}

		public int CellCount {
			set {
				_cellCount = value;
			}
			get {
				return _cellCount;
			}
		}



		public RescaleAxisDlg() : base()
		{
			InitializeComponent();
			// KeyPreview lets the form's KeyDown handler see Escape even while a text box has
			// focus.
			this.KeyPreview = true;
		}

		/// <summary>
		/// RtDataItem must be assigned before the form loads, because every value shown here is
		/// read from it.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

            numericTextBox_minVal.DoubleValue = _minSetByUser ? MinValue : RtDataItem.MinValue;
			numericTextBox_minVal.DisplayScale = RtDataItem.Scale;
            numericTextBox_maxVal.DoubleValue = _maxSetByUser ? MaxValue : RtDataItem.MaxValue;
			numericTextBox_maxVal.DisplayScale = RtDataItem.Scale;
			label_Unit1.Text = RtDataItem.Unit;
			label_unit2.Text = RtDataItem.Unit;

			checkBoxChangeCellCount.Visible = EnableCellChange;
			numericTextBox_CellDiv.Visible = EnableCellChange;
			numericTextBox_CellCount.Visible = EnableCellChange;
			label3.Visible = EnableCellChange;
			label4.Visible = EnableCellChange;
			checkBoxChangeCellCount.Checked = EnableCellChangeChecked;

			UpdateReCellEnableStatus();

			// The count is shown only after min and max are filled, so RecalcCellDiv derives the
			// division from the final range.
			numericTextBox_CellCount.IntValue = CellCount;
			RecalcCellDiv();
		}

		/// <summary>
		/// CellCountChanged is raised by ButtonOKClick when the entered count differs from
		/// CellCount.
		/// </summary>
		public bool EnableCellChangeChecked = false;		
		public bool EnableCellChange = false;
		public bool CellCountChanged = false;		

		private void UpdateReCellEnableStatus()
		{
			numericTextBox_CellDiv.Enabled = checkBoxChangeCellCount.Checked;
			numericTextBox_CellCount.Enabled = checkBoxChangeCellCount.Checked;
		}

		void ButtonOKClick(object sender, EventArgs e)
		{						
			if (CellCount != numericTextBox_CellCount.IntValue)
				CellCountChanged = true;

			// With the count edited or the checkbox checked, max is rebuilt before validation,
			// e.g. min 0, count 5, division 250 gives max 0 + 4 * 250 = 1000.
			if (CellCountChanged || checkBoxChangeCellCount.Checked)
			{				
				numericTextBox_maxVal.DoubleValue = numericTextBox_minVal.DoubleValue + ((double)numericTextBox_CellCount.IntValue - 1) * numericTextBox_CellDiv.DoubleValue;
			}

			// The checks run in order, and the first failure shows a message, selects that box and
			// leaves the dialog open; min and max must each lie within the parameter's limits,
			// inclusive.
			if (numericTextBox_minVal.DoubleValue > RtDataItem.MaxValue || RtDataItem.MinValue > numericTextBox_minVal.DoubleValue)
			{
				MessageBox.Show("Enter a value between " + RtDataItem.MinValue.ToString() + " and " + RtDataItem.MaxValue.ToString() + "!");
				numericTextBox_minVal.SelectAll();
			}
			else if (numericTextBox_maxVal.DoubleValue > RtDataItem.MaxValue || RtDataItem.MinValue > numericTextBox_maxVal.DoubleValue)
			{
				MessageBox.Show("Enter a value between " + RtDataItem.MinValue.ToString() + " and " + RtDataItem.MaxValue.ToString() + "!");
				numericTextBox_maxVal.SelectAll();
			}
			else if (numericTextBox_minVal.DoubleValue > numericTextBox_maxVal.DoubleValue)
			{
				MessageBox.Show("The higher value must be larger than the lower.");
				numericTextBox_maxVal.SelectAll();
			}
			else if (numericTextBox_CellCount.IntValue > 32)
			{
				MessageBox.Show("The number off cells must be 32 or less.");
				numericTextBox_CellCount.SelectAll();
			}
			else if (2 > numericTextBox_CellCount.IntValue)
			{
				MessageBox.Show("The number off cells must be greather than 1.");
				numericTextBox_CellCount.SelectAll();
			}			
			else
			{
				// Properties are written only after every check passes, and these setters also
				// mark min and max as user-set.
				MinValue = numericTextBox_minVal.DoubleValue;
				MaxValue = numericTextBox_maxVal.DoubleValue;
				CellCount = numericTextBox_CellCount.IntValue; 
							
				DialogResult = DialogResult.OK;				
				this.Close();
			}
		}

		void ButtonCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;			
			this.Close();
		}

		void RescaleAxisDlg_Load(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Unchecking restores the original CellCount and its division, so an abandoned count edit
		/// does not reach OK.
		/// </summary>
		void checkBoxChangeCellCount_CheckedChanged(object sender, EventArgs e)
		{
			UpdateReCellEnableStatus();
			if (!checkBoxChangeCellCount.Checked)
			{
				numericTextBox_CellCount.IntValue = CellCount;
				RecalcCellDiv();
			}
		}
		void numericTextBox_CellCount_TextChanged(object sender, EventArgs e)
		{
			if (!supressChangeEvents)
			{
				RecalcCellDiv();
			}
		}
		private bool supressChangeEvents = false;
		/// <summary>
		/// The division is (max - min) / (count - 1), e.g. 0 to 1000 with 5 cells gives 250. Counts
		/// of 1 or less are skipped to avoid dividing by zero. The flag keeps the division box's
		/// handler from recomputing the count from this write.
		/// </summary>
		private void RecalcCellDiv()
		{
			if (numericTextBox_CellCount.IntValue > 1)
			{
				double celldiv = (numericTextBox_maxVal.DoubleValue - numericTextBox_minVal.DoubleValue) / ((double)numericTextBox_CellCount.IntValue - 1);
				supressChangeEvents = true;
				numericTextBox_CellDiv.DoubleValue = celldiv;
				supressChangeEvents = false;
			}
		}
		void numericTextBox_CellDiv_TextChanged(object sender, EventArgs e)
		{
			if (!supressChangeEvents)
			{
				RecalcCellCount();
			}
		}
		/// <summary>
		/// The count is the truncated (max - min) / division plus 1, e.g. 0 to 1000 with division
		/// 300 gives 3 + 1 = 4. A zero division is skipped, and the flag keeps the count box's
		/// handler from recomputing the division.
		/// </summary>
		private void RecalcCellCount()
		{
			if (numericTextBox_CellDiv.DoubleValue != 0)
			{
				int cellCount = (int)((numericTextBox_maxVal.DoubleValue - numericTextBox_minVal.DoubleValue) / numericTextBox_CellDiv.DoubleValue);
				supressChangeEvents = true;
				numericTextBox_CellCount.IntValue = cellCount+1;
				supressChangeEvents = false;
			}
		}
		void numericTextBox_minVal_TextChanged(object sender, EventArgs e)
		{
			if (!supressChangeEvents)
			{
				RecalcCellDiv();
			}
		}
		void numericTextBox_maxVal_TextChanged(object sender, EventArgs e)
		{
			if (!supressChangeEvents)
			{
				RecalcCellDiv();
			}
		}
		
		/// <summary>
		/// Escape is marked handled and closes the dialog as Cancel, the same as the Cancel button.
		/// </summary>
		void RescaleAxisDlg_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{			
				e.Handled = true;
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private System.ComponentModel.IContainer components = null;
        private Label label3;
        private NumericTextBox numericTextBox_CellCount;
        private NumericTextBox numericTextBox_CellDiv;
        private Label label4;
        private CheckBox checkBoxChangeCellCount;
        #region Windows Forms Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new CaltaVex.DialogButton();
			this.buttonOK = new CaltaVex.DialogButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label_Unit1 = new System.Windows.Forms.Label();
			this.label_unit2 = new System.Windows.Forms.Label();
			this.numericTextBox_maxVal = new CaltaVex.NumericTextBox();
			this.numericTextBox_minVal = new CaltaVex.NumericTextBox();
			this.fenleLinGroupBox1 = new FenleLinGroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.numericTextBox_CellCount = new CaltaVex.NumericTextBox();
			this.numericTextBox_CellDiv = new CaltaVex.NumericTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.checkBoxChangeCellCount = new System.Windows.Forms.CheckBox();
			this.fenleLinGradientLabel2 = new FenleLinGradientLabel();
			this.fenleLinGroupBox2 = new FenleLinGroupBox();
			this.fenleLinGroupBox1.SuspendLayout();
			this.fenleLinGroupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.Color.White;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.buttonCancel.ForeColor = System.Drawing.Color.Black;
			this.buttonCancel.Location = new System.Drawing.Point(172, 216);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(72, 27);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
			// 
			// buttonOK
			// 
			this.buttonOK.BackColor = System.Drawing.Color.White;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.buttonOK.ForeColor = System.Drawing.Color.Black;
			this.buttonOK.Location = new System.Drawing.Point(19, 216);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(87, 27);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.ButtonOKClick);
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(16, 29);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(117, 18);
			this.label1.TabIndex = 9;
			this.label1.Text = "Axis lowest value:";
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Location = new System.Drawing.Point(16, 60);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(117, 18);
			this.label2.TabIndex = 10;
			this.label2.Text = "Axis highest value:";
			// 
			// label_Unit1
			// 
			this.label_Unit1.ForeColor = System.Drawing.Color.White;
			this.label_Unit1.Location = new System.Drawing.Point(219, 30);
			this.label_Unit1.Name = "label_Unit1";
			this.label_Unit1.Size = new System.Drawing.Size(117, 18);
			this.label_Unit1.TabIndex = 11;
			this.label_Unit1.Text = "unit";
			// 
			// label_unit2
			// 
			this.label_unit2.ForeColor = System.Drawing.Color.White;
			this.label_unit2.Location = new System.Drawing.Point(219, 60);
			this.label_unit2.Name = "label_unit2";
			this.label_unit2.Size = new System.Drawing.Size(117, 18);
			this.label_unit2.TabIndex = 12;
			this.label_unit2.Text = "unit";
			// 
			// numericTextBox_maxVal
			// 
			this.numericTextBox_maxVal.DisplayScale = 0D;
			this.numericTextBox_maxVal.DoubleValue = 0D;
			this.numericTextBox_maxVal.ForeColor = System.Drawing.Color.Black;
			this.numericTextBox_maxVal.Hexadecimal = false;
			this.numericTextBox_maxVal.IntValue = 0;
			this.numericTextBox_maxVal.Location = new System.Drawing.Point(140, 55);
			this.numericTextBox_maxVal.Name = "numericTextBox_maxVal";
			this.numericTextBox_maxVal.Size = new System.Drawing.Size(72, 21);
			this.numericTextBox_maxVal.TabIndex = 8;
			this.numericTextBox_maxVal.Text = "0";
			this.numericTextBox_maxVal.TextChanged += new System.EventHandler(this.numericTextBox_maxVal_TextChanged);
			// 
			// numericTextBox_minVal
			// 
			this.numericTextBox_minVal.DisplayScale = 0D;
			this.numericTextBox_minVal.DoubleValue = 0D;
			this.numericTextBox_minVal.ForeColor = System.Drawing.Color.Black;
			this.numericTextBox_minVal.Hexadecimal = false;
			this.numericTextBox_minVal.IntValue = 0;
			this.numericTextBox_minVal.Location = new System.Drawing.Point(140, 25);
			this.numericTextBox_minVal.Name = "numericTextBox_minVal";
			this.numericTextBox_minVal.Size = new System.Drawing.Size(72, 21);
			this.numericTextBox_minVal.TabIndex = 7;
			this.numericTextBox_minVal.Text = "0";
			this.numericTextBox_minVal.TextChanged += new System.EventHandler(this.numericTextBox_minVal_TextChanged);
			// 
			// fenleLinGroupBox1
			// 
			this.fenleLinGroupBox1.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinGroupBox1.BorderColor = System.Drawing.Color.Red;
			this.fenleLinGroupBox1.BorderRadius = 12;
			this.fenleLinGroupBox1.BorderWidth = 1;
			this.fenleLinGroupBox1.Controls.Add(this.label3);
			this.fenleLinGroupBox1.Controls.Add(this.numericTextBox_CellCount);
			this.fenleLinGroupBox1.Controls.Add(this.numericTextBox_CellDiv);
			this.fenleLinGroupBox1.Controls.Add(this.label4);
			this.fenleLinGroupBox1.Controls.Add(this.checkBoxChangeCellCount);
			this.fenleLinGroupBox1.Controls.Add(this.label1);
			this.fenleLinGroupBox1.Controls.Add(this.buttonOK);
			this.fenleLinGroupBox1.Controls.Add(this.buttonCancel);
			this.fenleLinGroupBox1.Controls.Add(this.label_unit2);
			this.fenleLinGroupBox1.Controls.Add(this.numericTextBox_minVal);
			this.fenleLinGroupBox1.Controls.Add(this.numericTextBox_maxVal);
			this.fenleLinGroupBox1.Controls.Add(this.label2);
			this.fenleLinGroupBox1.Controls.Add(this.label_Unit1);
			this.fenleLinGroupBox1.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
			this.fenleLinGroupBox1.ForeColor = System.Drawing.Color.White;
			this.fenleLinGroupBox1.LastClickedTab = 0;
			this.fenleLinGroupBox1.Location = new System.Drawing.Point(31, 62);
			this.fenleLinGroupBox1.Name = "fenleLinGroupBox1";
			this.fenleLinGroupBox1.SelectedIndex = 0;
			this.fenleLinGroupBox1.Size = new System.Drawing.Size(264, 260);
			this.fenleLinGroupBox1.TabIndex = 15;
			this.fenleLinGroupBox1.TabMode = false;
			this.fenleLinGroupBox1.TabStop = false;
			this.fenleLinGroupBox1.Text = "Rescale Axis";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.White;
			this.label3.Location = new System.Drawing.Point(16, 135);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(117, 18);
			this.label3.TabIndex = 16;
			this.label3.Text = "Number of cells:";
			// 
			// numericTextBox_CellCount
			// 
			this.numericTextBox_CellCount.DisplayScale = 0D;
			this.numericTextBox_CellCount.DoubleValue = 0D;
			this.numericTextBox_CellCount.ForeColor = System.Drawing.Color.Black;
			this.numericTextBox_CellCount.Hexadecimal = false;
			this.numericTextBox_CellCount.IntValue = 0;
			this.numericTextBox_CellCount.Location = new System.Drawing.Point(140, 132);
			this.numericTextBox_CellCount.Name = "numericTextBox_CellCount";
			this.numericTextBox_CellCount.Size = new System.Drawing.Size(72, 21);
			this.numericTextBox_CellCount.TabIndex = 14;
			this.numericTextBox_CellCount.Text = "0";
			this.numericTextBox_CellCount.TextChanged += new System.EventHandler(this.numericTextBox_CellCount_TextChanged);
			// 
			// numericTextBox_CellDiv
			// 
			this.numericTextBox_CellDiv.DisplayScale = 0D;
			this.numericTextBox_CellDiv.DoubleValue = 0D;
			this.numericTextBox_CellDiv.ForeColor = System.Drawing.Color.Black;
			this.numericTextBox_CellDiv.Hexadecimal = false;
			this.numericTextBox_CellDiv.IntValue = 0;
			this.numericTextBox_CellDiv.Location = new System.Drawing.Point(140, 162);
			this.numericTextBox_CellDiv.Name = "numericTextBox_CellDiv";
			this.numericTextBox_CellDiv.Size = new System.Drawing.Size(72, 21);
			this.numericTextBox_CellDiv.TabIndex = 15;
			this.numericTextBox_CellDiv.Text = "0";
			this.numericTextBox_CellDiv.TextChanged += new System.EventHandler(this.numericTextBox_CellDiv_TextChanged);
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.Color.White;
			this.label4.Location = new System.Drawing.Point(16, 166);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(117, 18);
			this.label4.TabIndex = 17;
			this.label4.Text = "Cell division:";
			// 
			// checkBoxChangeCellCount
			// 
			this.checkBoxChangeCellCount.AutoSize = true;
			this.checkBoxChangeCellCount.Location = new System.Drawing.Point(19, 98);
			this.checkBoxChangeCellCount.Name = "checkBoxChangeCellCount";
			this.checkBoxChangeCellCount.Size = new System.Drawing.Size(156, 19);
			this.checkBoxChangeCellCount.TabIndex = 13;
			this.checkBoxChangeCellCount.Text = "Change number of cells";
			this.checkBoxChangeCellCount.UseVisualStyleBackColor = true;
			this.checkBoxChangeCellCount.CheckedChanged += new System.EventHandler(this.checkBoxChangeCellCount_CheckedChanged);
			// 
			// fenleLinGradientLabel2
			// 
			this.fenleLinGradientLabel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
			this.fenleLinGradientLabel2.BorderRadius = 10;
			this.fenleLinGradientLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fenleLinGradientLabel2.ForeColor = System.Drawing.Color.White;
			this.fenleLinGradientLabel2.GradientAngle = 180F;
			this.fenleLinGradientLabel2.GradientColor = System.Drawing.Color.Red;
			this.fenleLinGradientLabel2.Location = new System.Drawing.Point(18, 2);
			this.fenleLinGradientLabel2.Name = "fenleLinGradientLabel2";
			this.fenleLinGradientLabel2.Size = new System.Drawing.Size(242, 27);
			this.fenleLinGradientLabel2.TabIndex = 17;
			this.fenleLinGradientLabel2.Text = "FenleLin - Rescale Axis";
			// 
			// fenleLinGroupBox2
			// 
			this.fenleLinGroupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fenleLinGroupBox2.BackColor = System.Drawing.Color.Transparent;
			this.fenleLinGroupBox2.BorderColor = System.Drawing.Color.Red;
			this.fenleLinGroupBox2.BorderRadius = 12;
			this.fenleLinGroupBox2.BorderWidth = 3;
			this.fenleLinGroupBox2.Controls.Add(this.fenleLinGroupBox1);
			this.fenleLinGroupBox2.FillColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
			this.fenleLinGroupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fenleLinGroupBox2.ForeColor = System.Drawing.Color.White;
			this.fenleLinGroupBox2.LastClickedTab = 0;
			this.fenleLinGroupBox2.Location = new System.Drawing.Point(12, 14);
			this.fenleLinGroupBox2.Name = "fenleLinGroupBox2";
			this.fenleLinGroupBox2.SelectedIndex = 0;
			this.fenleLinGroupBox2.Size = new System.Drawing.Size(328, 404);
			this.fenleLinGroupBox2.TabIndex = 18;
			this.fenleLinGroupBox2.TabMode = false;
			this.fenleLinGroupBox2.TabStop = false;
			// 
			// RescaleAxisDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(25)))), ((int)(((byte)(25)))));
			this.BorderLineDistance = 15;
			this.ClientSize = new System.Drawing.Size(352, 432);
			this.Controls.Add(this.fenleLinGradientLabel2);
			this.Controls.Add(this.fenleLinGroupBox2);
			this.Name = "RescaleAxisDlg";
			this.Text = "Rescale axis";
			this.Load += new System.EventHandler(this.RescaleAxisDlg_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RescaleAxisDlg_KeyDown);
			this.fenleLinGroupBox1.ResumeLayout(false);
			this.fenleLinGroupBox1.PerformLayout();
			this.fenleLinGroupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
