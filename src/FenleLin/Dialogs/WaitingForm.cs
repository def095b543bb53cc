/*
 * Shows a blank 585 by 396 window with no controls of its own. The constructor only runs
 * InitializeComponent, which sets the client size and name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    public class WaitingForm : Form
    {
        private System.Windows.Forms.Button button1;

        public WaitingForm()
        {
            InitializeComponent();
        }

        private void WaitingForm_Load(object sender, EventArgs e)
        {
        }

        #region Windows Forms Designer generated code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only when called from Dispose(), then lets Form release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WaitingForm
            // 
            this.ClientSize = new System.Drawing.Size(585, 396);
            this.Name = "WaitingForm";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
