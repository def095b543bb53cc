/*
 * Dialog on a BorderlessForm that shows connection help text and three buttons: one runs an HTTP
 * download probe and shows the result in a status label, and the other two close with Cancel or
 * OK. A separate static check pings an address with a one-second timeout. All displayed text comes
 * from StringLookup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.NetworkInformation;

public sealed class ConnectionCheckDialog : BorderlessForm
{
    private System.ComponentModel.IContainer components;
    private Panel panel1;
    private Label label1;
    private Label label2;
    private Label label3;
    private Panel panel2;
    private Label label4;
    private Label label5;
    private Label label6;
    private Panel panel3;
    private CaltaVex.DialogButton button1;
    private CaltaVex.DialogButton button2;
    private CaltaVex.DialogButton button3;

    public ConnectionCheckDialog()
    {
        InitializeComponent();
        SetTitle(StringLookup.GetString(-766304160));
    }

    public static bool IsInternetAvailable()
    {
        try
        {
            Ping pingSender = new Ping();
            string address = StringLookup.GetString(-766304230);
            byte[] buffer = new byte[32];
            PingOptions options = new PingOptions();
            // Sends a 32-byte echo with a 1000 ms timeout. Only a Success status counts as
            // available, and any exception gives false.
            return pingSender.Send(address, 1000, buffer, options).Status == IPStatus.Success;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private async void OnDownloadClick(object sender, EventArgs e)
    {
        // Disabling the button during the await stops a second click from starting an overlapping
        // probe.
        button1.Enabled = false;
        button1.Text = StringLookup.GetString(-766288062);
        label6.Text = StringLookup.GetString(-766288045);
        label6.ForeColor = BorderlessForm.MutedTextColor;

        // After the await the handler resumes on the UI thread, so the labels can be updated
        // directly.
        bool success = await ProbeDownloadAsync();

        if (success)
        {
            label6.Text = StringLookup.GetString(-766288016);
            label6.ForeColor = BorderlessForm.SuccessColor;
        }
        else
        {
            label6.Text = StringLookup.GetString(-766287907);
            label6.ForeColor = BorderlessForm.ErrorColor;
        }
        button1.Text = StringLookup.GetString(-766304166);
        button1.Enabled = true;
    }

    private async System.Threading.Tasks.Task<bool> ProbeDownloadAsync()
    {
        try
        {
            using (HttpClient client = new HttpClient())
            {
                // A timeout after 10 seconds throws, and the catch turns it into false, as it does
                // any other failure.
                client.Timeout = TimeSpan.FromSeconds(10);
                var response = await client.GetAsync(StringLookup.GetString(-766288219));
                // A response that arrives with a non-success status code also counts as a failure.
                return response.IsSuccessStatusCode;
            }
        }
        catch
        {
            return false;
        }
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OnOkClick(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// panel1 holds the labels, a one-pixel divider (panel2) and the bottom-docked panel3 holding
    /// the three buttons wired to the click handlers.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionCheckDialog));
        panel1 = new Panel();
        label1 = new Label();
        label2 = new Label();
        label3 = new Label();
        panel2 = new Panel();
        label4 = new Label();
        label5 = new Label();
        label6 = new Label();
        panel3 = new Panel();
        button1 = new CaltaVex.DialogButton();
        button2 = new CaltaVex.DialogButton();
        button3 = new CaltaVex.DialogButton();
        headerPanel.SuspendLayout();
        panel1.SuspendLayout();
        panel3.SuspendLayout();
        SuspendLayout();
        // 
        // headerPanel
        // 
        headerPanel.Size = new Size(486, 50);
        // 
        // titleLabel
        // 
        titleLabel.Size = new Size(454, 50);
        // 
        // panel1
        // 
        panel1.BackColor = Color.Transparent;
        panel1.Controls.Add(label1);
        panel1.Controls.Add(label2);
        panel1.Controls.Add(label3);
        panel1.Controls.Add(panel2);
        panel1.Controls.Add(label4);
        panel1.Controls.Add(label5);
        panel1.Controls.Add(label6);
        panel1.Controls.Add(panel3);
        panel1.Location = new Point(24, 25);
        panel1.Margin = new Padding(3, 2, 3, 2);
        panel1.Name = StringLookup.GetString(-766304212);
        panel1.Size = new Size(441, 384);
        panel1.TabIndex = 0;
        // 
        // label1
        // 
        label1.Font = new Font(StringLookup.GetString(-766021353), 28F);
        label1.ForeColor = Color.FromArgb(180, 40, 45);
        label1.Location = new Point(3, 0);
        label1.Name = StringLookup.GetString(-766304193);
        label1.Size = new Size(48, 51);
        label1.TabIndex = 0;
        label1.Text = StringLookup.GetString(-766304051);
        label1.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // label2
        // 
        label2.ForeColor = Color.FromArgb(235, 235, 240);
        label2.Location = new Point(58, 0);
        label2.Name = StringLookup.GetString(-766304040);
        label2.Size = new Size(383, 51);
        label2.TabIndex = 1;
        label2.Text = StringLookup.GetString(-766304023);
        label2.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // label3
        // 
        label3.ForeColor = Color.FromArgb(235, 235, 240);
        label3.Location = new Point(0, 66);
        label3.Name = StringLookup.GetString(-766304116);
        label3.Size = new Size(441, 24);
        label3.TabIndex = 2;
        label3.Text = StringLookup.GetString(-766304098);
        //
        // panel2
        // 
        panel2.BackColor = Color.FromArgb(55, 55, 62);
        panel2.Location = new Point(0, 92);
        panel2.Margin = new Padding(3, 2, 3, 2);
        panel2.Name = StringLookup.GetString(-766303930);
        panel2.Size = new Size(441, 1);
        panel2.TabIndex = 3;
        // 
        // label4
        // 
        label4.ForeColor = Color.FromArgb(235, 235, 240);
        label4.Location = new Point(0, 104);
        label4.Name = StringLookup.GetString(-766303893);
        label4.Size = new Size(441, 45);
        label4.TabIndex = 4;
        label4.Text = StringLookup.GetString(-766303875);
        // 
        // label5
        // 
        label5.ForeColor = Color.FromArgb(235, 235, 240);
        label5.Location = new Point(1, 156);
        label5.Name = StringLookup.GetString(-766303780);
        label5.Size = new Size(441, 128);
        label5.TabIndex = 5;
        label5.Text = resources.GetString(StringLookup.GetString(-766303762));
        // 
        // label6
        // 
        label6.ForeColor = Color.FromArgb(120, 120, 130);
        label6.Location = new Point(0, 298);
        label6.Name = StringLookup.GetString(-766303755);
        label6.Size = new Size(441, 20);
        label6.TabIndex = 6;
        // 
        // panel3
        // 
        panel3.BackColor = Color.Transparent;
        panel3.Controls.Add(button1);
        panel3.Controls.Add(button2);
        panel3.Controls.Add(button3);
        panel3.Dock = DockStyle.Bottom;
        panel3.Location = new Point(0, 350);
        panel3.Margin = new Padding(3, 2, 3, 2);
        panel3.Name = StringLookup.GetString(-766303841);
        panel3.Size = new Size(441, 34);
        panel3.TabIndex = 7;
        // 
        // button1
        // 
        button1.BackColor = Color.FromArgb(45, 45, 50);
        button1.Cursor = Cursors.Hand;
        button1.FlatAppearance.BorderColor = Color.FromArgb(55, 55, 62);
        button1.FlatAppearance.MouseDownBackColor = Color.FromArgb(75, 75, 82);
        button1.FlatAppearance.MouseOverBackColor = Color.FromArgb(60, 60, 68);
        button1.FlatStyle = FlatStyle.Flat;
        button1.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        button1.ForeColor = Color.FromArgb(235, 235, 240);
        button1.Location = new Point(18, 3);
        button1.Margin = new Padding(3, 2, 3, 2);
        button1.Name = StringLookup.GetString(-766303838);
        button1.Size = new Size(131, 28);
        button1.TabIndex = 0;
        button1.Text = StringLookup.GetString(-766304166);
        button1.UseVisualStyleBackColor = false;
        button1.Click += OnDownloadClick;
        // 
        // button2
        // 
        button2.BackColor = Color.FromArgb(45, 45, 50);
        button2.Cursor = Cursors.Hand;
        button2.FlatAppearance.BorderColor = Color.FromArgb(55, 55, 62);
        button2.FlatAppearance.MouseDownBackColor = Color.FromArgb(75, 75, 82);
        button2.FlatAppearance.MouseOverBackColor = Color.FromArgb(60, 60, 68);
        button2.FlatStyle = FlatStyle.Flat;
        button2.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        button2.ForeColor = Color.FromArgb(235, 235, 240);
        button2.Location = new Point(155, 3);
        button2.Margin = new Padding(3, 2, 3, 2);
        button2.Name = StringLookup.GetString(-766303670);
        button2.Size = new Size(131, 28);
        button2.TabIndex = 1;
        button2.Text = StringLookup.GetString(-766014868);
        button2.UseVisualStyleBackColor = false;
        button2.Click += OnCancelClick;
        // 
        // button3
        // 
        button3.BackColor = Color.FromArgb(180, 40, 45);
        button3.Cursor = Cursors.Hand;
        button3.FlatAppearance.BorderColor = Color.FromArgb(180, 40, 45);
        button3.FlatAppearance.MouseDownBackColor = Color.FromArgb(160, 35, 40);
        button3.FlatAppearance.MouseOverBackColor = Color.FromArgb(200, 55, 60);
        button3.FlatStyle = FlatStyle.Flat;
        button3.Font = new Font(StringLookup.GetString(-766021353), 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
        button3.ForeColor = Color.White;
        button3.Location = new Point(292, 3);
        button3.Margin = new Padding(3, 2, 3, 2);
        button3.Name = StringLookup.GetString(-766303649);
        button3.Size = new Size(131, 28);
        button3.TabIndex = 2;
        button3.Text = StringLookup.GetString(-766303647);
        button3.UseVisualStyleBackColor = false;
        button3.Click += OnOkClick;
        // 
        // ConnectionCheckDialog
        // 
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(20, 20, 20);
        ClientSize = new Size(490, 440);
        Controls.Add(panel1);
        Margin = new Padding(3, 2, 3, 2);
        Name = StringLookup.GetString(-766303632);
        Text = StringLookup.GetString(-766304160);
        headerPanel.ResumeLayout(false);
        panel1.ResumeLayout(false);
        panel3.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
