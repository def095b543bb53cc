namespace FenleLin.ECUGuiCtrl.GridDynamic
{
    partial class AxisSetupDialog
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private LinkedOutputSelectControl linkedOutputSelectControl1;
        private SourceGrid.Grid grid1;
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisSetupDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.grid1 = new SourceGrid.Grid();
            this.linkedOutputSelectControl1 = new FenleLin.ECUGuiCtrl.LinkedOutputSelectControl();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.grid1);
            this.groupBox1.Location = new System.Drawing.Point(12, 106);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(654, 175);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "X Axis";
            // 
            // grid1
            // 
            this.grid1.EnableSort = true;
            this.grid1.Location = new System.Drawing.Point(6, 81);
            this.grid1.Name = "grid1";
            this.grid1.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.grid1.SelectionMode = SourceGrid.GridSelectionMode.Row;
            this.grid1.Size = new System.Drawing.Size(642, 26);
            this.grid1.TabIndex = 0;
            this.grid1.TabStop = true;
            this.grid1.ToolTipText = "";
            // 
            // linkedOutputSelectControl1
            // 
            this.linkedOutputSelectControl1.BackColor = System.Drawing.Color.Transparent;
            this.linkedOutputSelectControl1.Location = new System.Drawing.Point(0, 0);
            this.linkedOutputSelectControl1.Name = "linkedOutputSelectControl1";
            this.linkedOutputSelectControl1.SelectedOutputFunction = 0;
            this.linkedOutputSelectControl1.Size = new System.Drawing.Size(300, 20);
            this.linkedOutputSelectControl1.TabIndex = 0;
            // 
            // AxisSetupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(798, 463);
            this.Controls.Add(this.groupBox1);
            this.Name = "AxisSetupDialog";
            this.Text = "AxisSetupDialog";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
