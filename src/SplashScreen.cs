/*
 * Shows a fading splash form on its own STA background thread, which runs its own message loop.
 * ShowSplash starts that thread and blocks until the form's handle exists; SetStatus and
 * SetProgressValue then marshal updates onto it with Invoke through the static frmSplash. The
 * timer raises Opacity on each tick while _fadeChange is positive. RequestClose makes it negative,
 * so ticks lower Opacity and Close the form once it reaches 0. Once SetProgressValue has set the
 * bar's Maximum and Loaded, each SetStatus also advances the bar by one.
 */
using System;
using System.Threading;
using System.Windows.Forms;

public sealed class SplashScreen : FenleLin.Dialogs.FenleLinDialogBase
{

    #region Private Member Variables
    private static SplashScreen frmSplash = null;
    private static Thread _splashThread = null;

    private string Title;
    private bool Loaded = false;

    private double _fadeChange = 0.05;
    private double _fadeTime = 0.08;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Timer timer1;
    private System.Windows.Forms.PictureBox pbLogo;
    private System.Windows.Forms.PictureBox pbProject;
    public System.Windows.Forms.Label messageLabel;
    private SegmentedProgressBar progressBar;

    #endregion

    #region Methods
    public SplashScreen()
    {
        InitializeComponent();
        this.Opacity = 0;
        // This overrides the 50 ms interval set in InitializeComponent. At 15 ms per tick and a
        // 0.05 step, a fade-in from 0 takes about 20 ticks.
        timer1.Interval = 15;
        timer1.Enabled = true;
        timer1.Start();

        ThemeApplier.ApplyThemeRecursive(this);

    }
    public static void RunApplication()
    {
        frmSplash = new SplashScreen();
        Application.Run(frmSplash);
    }
    public static void RequestClose()
    {
        if (frmSplash != null)
            frmSplash._fadeChange = -frmSplash._fadeTime;

        frmSplash = null;
        _splashThread = null;
    }
    public static void ShowSplash()
    {
        if (frmSplash != null)
            return;

        _splashThread = new Thread(new ThreadStart(RunApplication));
        _splashThread.IsBackground = true;
        _splashThread.SetApartmentState(ApartmentState.STA);
        _splashThread.Start();

        // Invoke needs a created handle, so callers wait here, polling every 500 ms, until the
        // splash thread has built the form and its handle.
        while (frmSplash == null || !frmSplash.IsHandleCreated)
        {
            System.Threading.Thread.Sleep(500);
        }
    }
    private void Timer1_Tick(object sender, EventArgs e)
    {
        // Title stays null until SetStatus sets it; each tick copies it into the bar's Text.
        progressBar.Text = Title;

        if (_fadeChange > 0)
        {
            if (this.Opacity < 1)
            {
                this.Opacity += _fadeChange;
            }
        }
        else
        {
            if (this.Opacity > 0)
            {
                this.Opacity += _fadeChange;
            }
            else
            {
                Close();
            }
        }
    }

    public static void SetStatus(string info)
    {
        if (frmSplash == null) return;

        SplashScreen form = frmSplash;
        form.Invoke((MethodInvoker)delegate
        {
            form.Title = info;
            form.progressBar.DisplayText = info;

            if(form.Loaded)
                form.progressBar.Value++;
        });
    }

    private void Splash_Paint(object sender, PaintEventArgs e)
    {
        messageLabel.Text = AppUtilities.GetProductVersion();
    }

    private void Splash_Load(object sender, EventArgs e)
    {
        messageLabel.Text = AppUtilities.GetProductVersion();
    }


    private void pbProject_Click(object sender, EventArgs e)
    {
    }

    private void pbLogo_Click(object sender, EventArgs e)
    {

    }

    private void SetProjectName(object sender, EventArgs e)
    {

    }

    private void SetProjectImage(object sender, EventArgs e)
    {

    }

    internal static void SetProgressValue(int e)
    {
        if (frmSplash == null) return;

        SplashScreen form = frmSplash;
        form.Invoke((MethodInvoker)delegate
        {
            form.progressBar.Maximum = e;
            form.Loaded = true;
        });
    }

    private void lblText_Click(object sender, EventArgs e)
    {

    }

    protected override void Dispose(bool e)
    {
        if (e && components != null)
        {
            components.Dispose();
        }
        base.Dispose(e);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
        timer1 = new System.Windows.Forms.Timer(components);
        messageLabel = new System.Windows.Forms.Label();
        pbProject = new System.Windows.Forms.PictureBox();
        pbLogo = new System.Windows.Forms.PictureBox();
        progressBar = new SegmentedProgressBar();
        ((System.ComponentModel.ISupportInitialize)(this.pbProject)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
        this.SuspendLayout();
        // 
        // timer1
        // 
        timer1.Enabled = true;
        timer1.Interval = 50;
        timer1.Tick += Timer1_Tick;
        // 
        // messageLabel
        // 
        messageLabel.BackColor = System.Drawing.Color.Transparent;
        messageLabel.Font = new System.Drawing.Font("Open Sans", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        messageLabel.ForeColor = System.Drawing.Color.Red;
        messageLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        messageLabel.Location = new System.Drawing.Point(24, 191);
        messageLabel.Margin = new System.Windows.Forms.Padding(0);
        messageLabel.Name = "lblText";
        messageLabel.Size = new System.Drawing.Size(352, 35);
        messageLabel.TabIndex = 53;
        messageLabel.Text = "Text";
        messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        messageLabel.Click += new System.EventHandler(this.lblText_Click);
        messageLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.Splash_Paint);
        // 
        // pbProject
        // 
        pbProject.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbProject.BackgroundImage")));
        pbProject.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        pbProject.Location = new System.Drawing.Point(474, 58);
        pbProject.Margin = new System.Windows.Forms.Padding(4);
        pbProject.Name = "pbProject";
        pbProject.Size = new System.Drawing.Size(559, 94);
        pbProject.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        pbProject.TabIndex = 46;
        pbProject.TabStop = false;
        // 
        // pbLogo
        // 
        pbLogo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbLogo.BackgroundImage")));
        pbLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        pbLogo.Location = new System.Drawing.Point(29, 29);
        pbLogo.Margin = new System.Windows.Forms.Padding(4);
        pbLogo.Name = "pbLogo";
        pbLogo.Size = new System.Drawing.Size(352, 155);
        pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        pbLogo.TabIndex = 45;
        pbLogo.TabStop = false;
        pbLogo.Click += new System.EventHandler(this.pbLogo_Click);
        // 
        // progressBar
        // 
        progressBar.BackColor = System.Drawing.Color.Transparent;
        progressBar.BackgroundColor = System.Drawing.Color.FromArgb(38, 38, 42);
        progressBar.BorderColor = System.Drawing.Color.FromArgb(55, 55, 60);
        progressBar.CornerRadius = 4;
        progressBar.GlowEnabled = true;
        progressBar.PulseEnabled = true;
        progressBar.ScanLineEnabled = true;
        progressBar.ShimmerEnabled = true;
        progressBar.Font = new System.Drawing.Font("Open Sans", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        progressBar.ForeColor = System.Drawing.Color.White;
        progressBar.Location = new System.Drawing.Point(400, 181);
        progressBar.Margin = new System.Windows.Forms.Padding(4);
        progressBar.Maximum = 100;
        progressBar.Minimum = 0;
        progressBar.Name = "progressBar";
        progressBar.PrimaryColor = System.Drawing.Color.FromArgb(220, 53, 69);
        progressBar.SecondaryColor = System.Drawing.Color.FromArgb(255, 90, 95);
        progressBar.SegmentCount = 20;
        progressBar.SegmentGap = 2;
        progressBar.ShowSegments = true;
        progressBar.Size = new System.Drawing.Size(714, 35);
        progressBar.SmoothTransitions = true;
        progressBar.TabIndex = 54;
        progressBar.Text = "progressBar";
        progressBar.DisplayText = string.Empty;
        progressBar.Value = 0;
        // 
        // Splash
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
        this.ClientSize = new System.Drawing.Size(1142, 244);
        this.Controls.Add(progressBar);
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.pbProject);
        this.Controls.Add(this.pbLogo);
        this.Margin = new System.Windows.Forms.Padding(4);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "Splash";
        this.Padding = new System.Windows.Forms.Padding(0);
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Welcome";
        this.Load += new System.EventHandler(this.Splash_Load);
        ((System.ComponentModel.ISupportInitialize)(this.pbProject)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
        this.ResumeLayout(false);
    }
    #endregion
}
