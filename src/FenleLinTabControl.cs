/*
 * Draws a tab strip with rounded tabs, a rounded page border and an optional extra header button,
 * and ties each tab page to a log graph page held by a LogPageManager. resizeTabs computes the tab
 * rectangles in TabRects; DrawTabs, the hit-tests in WndProc and Parent_MouseDown, and the context
 * menu all use these rectangles instead of the native ones whenever any exist. BindLogSetup must
 * run before pages are built or selected, because AddPageToTabControl uses the realtime and
 * settings handlers it stores and OnSelected calls the manager. Each page carries an int id in
 * TabPage.Tag, and that id is the key shared with the manager. Subscriptions are held in delegate
 * fields that are updated with lock-free compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FenleLin.ECUCom;
using FenleLin.Dialogs;
using FenleLin.Controls;

/// <summary>
/// Exposes various attributes to the TabControl class
/// </summary>
namespace CaltaVex
{
[ToolboxBitmap(typeof(TabControl))]
public sealed class FenleLinTabControl : TabControl
{
    /// <summary>
    /// Disposed in Dispose when disposing is true.
    /// </summary>
    private Container components;
    /// <summary>
    /// Raised from OnControlAdded with the rectangle of the last tab after a page is added.
    /// </summary>
    private EventHandler<Rectangle> tabControl1_SizeChanged;
    /// <summary>
    /// Raised at the end of every resizeTabs call with the freshly rebuilt TabRects list.
    /// </summary>
    private EventHandler<List<Rectangle>> TabRectsChanged;
    private Color selectedBorderColor;
    private Color borderColor;
    private Color selectedTextColor;
    private Color textColor;
    private Color selectedTabColor;
    private Color tabColor;
    /// <summary>
    /// Stored unscaled; GetCornerRadius applies ScaleManager.ScaleInt each time it is read.
    /// </summary>
    private int cornerRadius;
    /// <summary>
    /// Stored unscaled; drawing uses GetScaledBorderThickness.
    /// </summary>
    private int borderThickness;
    private Color backColor = SystemColors.Control;

    private DataChartControl contextContent;
    private ECURealtimeDataHandler RT;
    private ECUSettingsHandler ECU;
    private TabPage contextPageClicked;
    private LogPageManager confMgr;
    /// <summary>
    /// Color.Empty means no custom color, so the BackColor getter falls back to the parent's color.
    /// </summary>
    private Color customBackColor = Color.Empty;
    private bool ShowPlusButtonOption;
    private EventHandler addTabButtonClicked;
    private string buttonText = string.Empty;
    /// <summary>
    /// Tab header rectangles in client coordinates, rebuilt by resizeTabs; while it is empty,
    /// GetTabRectEx falls back to the native GetTabRect.
    /// </summary>
    private readonly List<Rectangle> TabRects = new List<Rectangle>();
    /// <summary>
    /// Recomputed by DrawTabs each time a tab is selected, so it stays empty until the first paint
    /// with a selection.
    /// </summary>
    private Rectangle plusButtonRect = new Rectangle(0, 0, 0, 0);

    /// <summary>
    /// Creates a new instance of the FenleLinTabControl class
    /// </summary>
    public FenleLinTabControl()
    {
        // UserPaint hands all drawing to OnPaint and DrawTabs.
        InitializeComponent();

        // enable the control to be painted with user defined colors
        SetStyle(ControlStyles.UserPaint, true);
        // set flag to paint within WM_PAINT message
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        // prevent flickering when resizing
        SetStyle(ControlStyles.DoubleBuffer, true);
        // force the control to invalidate when resized
        SetStyle(ControlStyles.ResizeRedraw, true);

        SetStyle(ControlStyles.SupportsTransparentBackColor, true);

        // repaint when the selection changes
        SelectedIndexChanged += new EventHandler(StyledTabControl_SelectedIndexChanged);
        // Sets customBackColor to Transparent, so HasCustomBackColor returns true after
        // construction.
        BackColor = Color.Transparent;
        SetSelectedBorderColor(Color.Black);
        SetBorderColor(Color.Gray);
        SetSelectedTextColor(Color.Black);
        SetTextColor(Color.Gray);
        SetSelectedTabColor(Color.White);
        SetTabColor(Color.LightGray);

        // Assigned directly because SetCornerRadius only performs the same store.
        cornerRadius = 10;
        SetBorderThickness(2);
    }

    /// <summary>
    /// Reads the current delegate, builds a combined one and publishes it with CompareExchange; if
    /// another thread changed the field in between, the returned value differs from expected and
    /// the loop retries with the newer value. The remove method and the other add and remove pairs
    /// below follow the same pattern.
    /// </summary>
    public void AddRectangleChanged(EventHandler<Rectangle> handler)
    {
        EventHandler<Rectangle> current = tabControl1_SizeChanged;
        EventHandler<Rectangle> expected;
        do
        {
            expected = current;
            EventHandler<Rectangle> updated = (EventHandler<Rectangle>)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref tabControl1_SizeChanged, updated, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Delegate.Remove leaves the field unchanged when the handler was never added, and sets it to
    /// null when the last handler is removed.
    /// </summary>
    public void RemoveRectangleChanged(EventHandler<Rectangle> handler)
    {
        EventHandler<Rectangle> current = tabControl1_SizeChanged;
        EventHandler<Rectangle> expected;
        do
        {
            expected = current;
            EventHandler<Rectangle> updated = (EventHandler<Rectangle>)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref tabControl1_SizeChanged, updated, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Subscribers receive the live TabRects list itself, which the next resizeTabs call clears and
    /// refills.
    /// </summary>
    public void AddTabRectanglesChanged(EventHandler<List<Rectangle>> handler)
    {
        EventHandler<List<Rectangle>> current = TabRectsChanged;
        EventHandler<List<Rectangle>> expected;
        do
        {
            expected = current;
            EventHandler<List<Rectangle>> updated = (EventHandler<List<Rectangle>>)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref TabRectsChanged, updated, expected);
        } while (current != expected);
    }

    public void RemoveTabRectanglesChanged(EventHandler<List<Rectangle>> handler)
    {
        EventHandler<List<Rectangle>> current = TabRectsChanged;
        EventHandler<List<Rectangle>> expected;
        do
        {
            expected = current;
            EventHandler<List<Rectangle>> updated = (EventHandler<List<Rectangle>>)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref TabRectsChanged, updated, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Like the other color properties, the setter only stores the value; nothing is invalidated,
    /// so the change shows on the next paint.
    /// </summary>
    public Color BorderSelectedColor
    {
        get { return GetSelectedBorderColor(); }
        set { SetSelectedBorderColor(value); }
    }

    public Color BorderUnselectedColor
    {
        get { return GetBorderColor(); }
        set { SetBorderColor(value); }
    }

    public Color TextSelectedColor
    {
        get { return GetSelectedTextColor(); }
        set { SetSelectedTextColor(value); }
    }

    public Color TextUnselectedColor
    {
        get { return GetTextColor(); }
        set { SetTextColor(value); }
    }

    public Color FillColorSelected
    {
        get { return GetSelectedTabColor(); }
        set { SetSelectedTabColor(value); }
    }

    public Color FillColorUnselected
    {
        get { return GetTabColor(); }
        set { SetTabColor(value); }
    }

    /// <summary>
    /// Unscaled radius; reading GetCornerRadius gives it scaled.
    /// </summary>
    public int BorderRadius
    {
        get { return cornerRadius; }
        set { SetCornerRadius(value); }
    }

    /// <summary>
    /// The getter returns the unscaled thickness; painting reads GetScaledBorderThickness.
    /// </summary>
    public int BorderWidth
    {
        get { return GetBorderThickness(); }
        set { SetBorderThicknessValue(value); }
    }

    /// <summary>
    /// The setter invalidates, so the header button appears or disappears on the next paint.
    /// </summary>
    public bool DisplayExtraButton
    {
        get { return GetShowHeaderText(); }
        set { SetShowHeaderText(value); }
    }

    public string ExtraButtonText
    {
        get { return GetHeaderText(); }
        set { SetHeaderText(value); }
    }

    /// <summary>
    /// Gets or Sets the Border Color when tabpage Selected
    /// </summary>
    public Color GetSelectedBorderColor()
    {
        return selectedBorderColor;
    }

    public void SetSelectedBorderColor(Color value)
    {
        selectedBorderColor = value;
    }

    /// <summary>
    /// Gets or Sets the Border Color when tabpage not Selected
    /// </summary>
    public Color GetBorderColor()
    {
        return borderColor;
    }

    public void SetBorderColor(Color value)
    {
        borderColor = value;
    }

    /// <summary>
    /// Gets or Sets the Text color when tabpage Selected
    /// </summary>
    public Color GetSelectedTextColor()
    {
        return selectedTextColor;
    }

    public void SetSelectedTextColor(Color value)
    {
        selectedTextColor = value;
    }

    /// <summary>
    /// Gets or Sets the Text color when tabpage not Selected
    /// </summary>
    public Color GetTextColor()
    {
        return textColor;
    }

    public void SetTextColor(Color value)
    {
        textColor = value;
    }

    /// <summary>
    /// Gets or Sets the fill color when tabpage Selected
    /// </summary>
    public Color GetSelectedTabColor()
    {
        return selectedTabColor;
    }

    public void SetSelectedTabColor(Color value)
    {
        selectedTabColor = value;
    }

    /// <summary>
    /// Gets or Sets the fill color when tabpage not Selected
    /// </summary>
    public Color GetTabColor()
    {
        return tabColor;
    }

    public void SetTabColor(Color value)
    {
        tabColor = value;
    }

    /// <summary>
    /// Gets or Sets the Radius used when drawing rounded tabpages
    /// </summary>
    public int GetCornerRadius()
    {
        // Scaled on every read, so changes to the scale factor take effect without resetting the
        // radius.
        return ScaleManager.ScaleInt(cornerRadius);
    }

    public void SetCornerRadius(int value)
    {
        cornerRadius = value;
    }

    private int GetBorderThickness()
    {
        return borderThickness;
    }

    private void SetBorderThickness(int value)
    {
        borderThickness = value;
    }

    public int GetScaledBorderThickness()
    {
        return ScaleManager.ScaleInt(GetBorderThickness());
    }

    public void SetBorderThicknessValue(int value)
    {
        SetBorderThickness(value);
    }

    /// <summary>
    /// WS_EX_COMPOSITED makes Windows paint the window and its descendants bottom-to-top with
    /// double buffering, which reduces flicker when tab pages repaint.
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams param = base.CreateParams;
            // Turn on WS_EX_COMPOSITED
            param.ExStyle |= 0x02000000;
            return param;
        }
    }

    /// <summary>
    /// On VisibleChanged...
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);

        // restoreControlSetup recreates the native handle, so it is skipped when there is no
        // handle, in the designer, or during disposal.
        if (IsDisposed || Disposing || DesignMode || !IsHandleCreated) return;

        restoreControlSetup();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);

        // Font height determines the tab row height, so a font change needs the same layout
        // refresh.
        if (IsDisposed || Disposing || DesignMode || !IsHandleCreated) return;

        restoreControlSetup();
    }

    /// <summary>
    /// Mgr receives this control as its TabHost, and four manager notifications are routed to local
    /// handlers. RT is taken from content.RealtimeData, so content must already have its realtime
    /// data attached.
    /// </summary>
    public void BindLogSetup(DataChartControl content, ECUSettingsHandler ECUSetup, LogPageManager Mgr)
    {
        this.contextContent = content;
        Mgr.TabHost = this;
        this.confMgr = Mgr;
        confMgr.AddPageAdded(new EventHandler<LogPageGraphSetup>(confMgr_PageSelectRequested));
        confMgr.AddPageModified(new EventHandler<LogPageGraphSetup>(confMgr_PageNameChanged));
        confMgr.AddPageRemoved(new EventHandler<LogPageGraphSetup>((sender, newPage) =>
        {
            // The page-removed notification is handled by building a new tab and graph from the
            // supplied page setup.
            AddPageToTabControl(newPage);
        }));
        confMgr.AddPageListChanged(new EventHandler<int>(confMgr_PageRemoveRequested));
        ECU = ECUSetup;
        RT = contextContent.RealtimeData;
    }

    private void confMgr_PageNameChanged(object sender, LogPageGraphSetup e)
    {
        // Pages are matched by the int id stored in Tag; tabs whose Tag is not an int never match.
        TabPage page = TabPages.Cast<TabPage>()
            .FirstOrDefault(o => o.Tag is int id && id == e.Id);
        if (page == null)
        {
            return;
        }
        page.Text = e.PageName;
    }

    public override void Refresh()
    {
        // Writes a looked-up text followed by the current stack trace to the trace output on every
        // Refresh call.
        Trace.WriteLine(StringLookup.GetString(-766279997) + Environment.StackTrace);
        base.Refresh();
    }

    protected override void OnSelected(TabControlEventArgs e)
    {
        // Only tabs created with an int id are reported. confMgr is dereferenced without a check,
        // so BindLogSetup must have run before such a tab is selected.
        if (e.TabPage != null && e.TabPage.Tag != null)
        {
            if (e.TabPage.Tag is int id)
            {
                confMgr.OnPageIndexChanged(id);
            }
        }
        base.OnSelected(e);
    }

    private void confMgr_PageSelectRequested(object sender, LogPageGraphSetup e)
    {
        TabPage tabToSelect = TabPages.Cast<TabPage>()
            .FirstOrDefault(o => o.Tag is int id && id == e.Id);
        if (tabToSelect != null)
        {
            SelectedTab = tabToSelect;
        }
    }

    /// <summary>
    /// If the tab being removed is selected, selection first moves to the first other tab with an
    /// int id, or to null if no such tab exists, and only then is the tab removed.
    /// </summary>
    private void confMgr_PageRemoveRequested(object sender, int e)
    {
        TabPage tabToRemove = TabPages.Cast<TabPage>()
            .FirstOrDefault(o => o.Tag is int id && id == e);
        if (tabToRemove != null)
        {
            if (SelectedTab == tabToRemove)
            {
                TabPage otherPage = TabPages.Cast<TabPage>()
                .FirstOrDefault(o => o.Tag is int id && id != e);
                SelectedTab = otherPage;
            }
            TabPages.Remove(tabToRemove);
        }
    }

    public bool HasLogSetup()
    {
        return confMgr != null;
    }

    private TabPage AddPageToTabControl(string PageName, int id)
    {
        return AddPageToTabControl(new LogPageGraphSetup(PageName, id));
    }

    /// <summary>
    /// Builds a tab page hosting a LogPlotGraph for Conf and adds it to the strip. An Id of -1
    /// means a new id is assigned. The chosen id is written back to Conf so the setup and the tab
    /// share it.
    /// </summary>
    private TabPage AddPageToTabControl(LogPageGraphSetup Conf)
    {
        TabPage pg = new TabPage(Conf.PageName);

        pg.Name = Conf.PageName;

        LogPlotGraph graph = new LogPlotGraph(Conf);

        pg.Controls.Add(graph);

        // One more than the largest int Tag among existing pages, or 1 when no page has one. For
        // example, tags 1 and 3 give 4.
        int maxId = TabPages.Cast<TabPage>()
            .Select(p => p.Tag)
            .OfType<int>().DefaultIfEmpty(0).Max() + 1;

        maxId = Conf.Id != -1 ? Conf.Id : maxId;

        Conf.Id = maxId;

        pg.Tag = maxId;

        graph.SetPenColor(Color.Red);
        graph.SetCornerRadius(10);
        graph.SetBorderWidth(1);
        graph.SetCellPadding(4);
        graph.SetShowLabels(true);
        graph.SetBackgroundColor(Color.FromArgb(25, 25, 25));
        graph.SetTextColor(Color.White);
        graph.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        graph.Location = new System.Drawing.Point(0, 0);
        graph.Dock = System.Windows.Forms.DockStyle.Fill;

        // Unusable entries are dropped from the page's value list before the graph is bound to RT.
        RT.RemoveInvalidItemsFromList(Conf.RTValues);

        graph.SetRealtimeData(RT);
        graph.SetSettingsHandler(ECU);
        graph.ChannelSource = new ChannelSelector2(ECU, RT);

        graph.SimulateConnected();

        // Adding the page runs OnControlAdded, which can relayout the tabs and raise the
        // size-changed event before the explicit resizeTabs below.
        TabPages.Add(pg);

        resizeTabs();

        return pg;
    }

    /// <summary>
    /// Returns the display list of the first LogPlotGraph found among the page's direct children,
    /// or null if the page holds none.
    /// </summary>
    public List<FenleLin.Controls.LogPlotControl.RTValueDisplay> GetPageDisplays(TabPage page)
    {
        LogPlotGraph plot = null;

        foreach (var control in page.Controls)
        {
            plot = control as LogPlotGraph;
            if (plot == null)
            {
                continue;
            }

            return plot.Displays();
        }

        return null;
    }

    /// <summary>
    /// Runs from the context menu's create item. On OK, the typed name becomes a new page with an
    /// auto-assigned id, and that page is passed to the manager through OnTabPageRemoved.
    /// </summary>
    private void addTabButton_Click(object sender, EventArgs e)
    {
        TextInputDialog newForm = new TextInputDialog();
        newForm.Text = "Create log page";
        newForm.SetText(string.Empty);
        if (DialogShadowHelper.ShowShadowedDialog(newForm, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            TabPage tb = AddPageToTabControl(newForm.GetText(), -1);
            confMgr.OnTabPageRemoved(tb);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) { components.Dispose(); }

        base.Dispose(disposing);
    }

    /// <summary>
    /// All drawing of the strip and border happens in DrawTabs.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        DrawTabs(e.Graphics);
    }

    [Browsable(true)]
    [Description("The background color used to display text and graphics in a control.")]
    public override Color BackColor
    {
        get
        {
            // Without a custom color the control takes on its parent's color, or Transparent when
            // it has no parent.
            if (customBackColor.Equals(Color.Empty))
            {
                if (Parent == null) return Color.Transparent;

                return Parent.BackColor;
            }

            return customBackColor;
        }
        set
        {
            // An unchanged value returns early, so it neither repaints nor raises
            // BackColorChanged.
            if (customBackColor.Equals(value)) return;
            customBackColor = value;
            Invalidate();
            base.OnBackColorChanged(EventArgs.Empty);
        }
    }

    public bool HasCustomBackColor()
    {
        return !customBackColor.Equals(Color.Empty);
    }

    /// <summary>
    /// Clears the custom color without raising BackColorChanged, so the getter again follows the
    /// parent.
    /// </summary>
    public override void ResetBackColor()
    {
        customBackColor = Color.Empty;
        Invalidate();
    }

    public void SetShowHeaderText(bool v)
    {
        ShowPlusButtonOption = v;
        this.Invalidate();
    }

    public bool GetShowHeaderText()
    {
        return ShowPlusButtonOption;
    }

    public void AddHeaderClicked(EventHandler handler)
    {
        EventHandler current = addTabButtonClicked;
        EventHandler expected;
        do
        {
            expected = current;
            EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref addTabButtonClicked, updated, expected);
        } while (current != expected);
    }

    public void RemoveHeaderClicked(EventHandler handler)
    {
        EventHandler current = addTabButtonClicked;
        EventHandler expected;
        do
        {
            expected = current;
            EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref addTabButtonClicked, updated, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Sets the row height to the font height plus 5 scaled pixels, with a width of 0. The native
    /// control only applies the new size and padding after RecreateHandle, and resizeTabs then
    /// rebuilds the custom rectangles to match.
    /// </summary>
    private void restoreControlSetup()
    {
        SizeMode = TabSizeMode.Normal;
        int iHeight = Font.Height + ScaleManager.ScaleInt(5);
        ItemSize = new Size(0, iHeight);
        Padding = new Point(ScaleManager.ScaleInt(6), ScaleManager.ScaleInt(3));
        RecreateHandle();
        resizeTabs();
        Invalidate();
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
        base.OnControlAdded(e);
        if (DesignMode || IsDisposed || Disposing || !IsHandleCreated) { return; }
        // Works only when someone is subscribed to the size-changed event. It reports the last
        // tab's rectangle, which is the newly added page when pages are appended.
        if (e.Control is TabPage && tabControl1_SizeChanged != null)
        {
            if (TabPages.Count < 1) return;
            restoreControlSetup();
            tabControl1_SizeChanged(this, GetTabRectEx(TabPages.Count - 1));
        }
    }

    public void SetHeaderText(string v)
    {
        if (buttonText == v) return;
        buttonText = v;
        Invalidate();
    }

    public string GetHeaderText()
    {
        return buttonText;
    }

    /// <summary>
    /// Lays the tabs out left to right from a scaled x of 2, with each tab starting where the
    /// previous one ends. The value held in y (scaled 6) pads both sides of the text. At scale 1, a
    /// tab with 40-pixel text and no image is 40 + 12 = 52 wide, so the next tab starts at x 54.
    /// </summary>
    private void resizeTabs()
    {
        TabRects.Clear();
        int height = ItemSize.Height;
        int x = ScaleManager.ScaleInt(2);
        int y = ScaleManager.ScaleInt(6);
        for (int i = 0; i < TabCount; i++)
        {
            int textWidth = TextRenderer.MeasureText(TabPages[i].Text, Font, Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
            int imageWidth = 0;
            TabPage curTab = TabPages[i];
            if (curTab.ImageIndex >= 0 && ImageList != null && ImageList.Images[curTab.ImageIndex] != null)
            {
                // An image adds 8 scaled pixels before it, its own width, and 2 scaled pixels
                // after it.
                imageWidth = ScaleManager.ScaleInt(8) + ImageList.Images[curTab.ImageIndex].Width +
                                ScaleManager.ScaleInt(2);
            }
            int width = textWidth + imageWidth + y * 2;
            // Every rectangle starts at y 0 and spans the full ItemSize height.
            TabRects.Add(new Rectangle(x, 0, width, height));
            x += width;
        }
        TabRectsChanged?.Invoke(this, TabRects);
    }

    /// <summary>
    /// Index is not range-checked against TabRects, so callers must pass a valid tab index after
    /// the last resizeTabs call.
    /// </summary>
    private Rectangle GetTabRectEx(int Index)
    {
        if (TabRects.Count < 1)
        {
            return GetTabRect(Index);
        }
        return TabRects[Index];
    }

    public Rectangle GetHeaderRect()
    {
        return plusButtonRect;
    }

    /// <summary>
    /// Paints in three passes: the unselected tabs, then a single outline that joins the selected
    /// tab to the page border and the optional header button, then every tab's image and text. gap
    /// is used as both the width and height of each arc's bounding box, so every corner is a
    /// quarter ellipse gap pixels across.
    /// </summary>
    internal void DrawTabs(Graphics g)
    {
        if (!Visible || IsDisposed || Disposing || !IsHandleCreated || TabPages.Count < 1)
            return;

        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        Rectangle page_rect = DisplayRectangle;
        int border = SystemInformation.Border3DSize.Width;
        // Grows the display area by the 3D border width on each side, so the drawn border sits
        // around the page content rather than on it.
        page_rect.Inflate(border, border);
        GraphicsPath gp;
        int gap = GetCornerRadius();
        int i;

        Pen outerBorder = new Pen(GetBorderColor(), GetScaledBorderThickness());
        for (i = 0; i < TabCount; i++)
        {
            // The selected tab is skipped here because it is drawn as part of the page outline
            // later.
            if (i == SelectedIndex) continue;
            Rectangle tab_rect = GetTabRectEx(i);
            GraphicsPath detailsTop = new GraphicsPath();
            GraphicsPath detailsBot = new GraphicsPath();
            // detailsTop is the stroked outline and detailsBot is the closed fill shape. The left
            // edge is not stroked on the tab directly right of the selected one, because the
            // selected outline already supplies it. The first tab's left edge starts gap pixels
            // below the tab bottom.
            if (i - 1 != SelectedIndex)
            {
                if (i == 0)
                {
                    detailsTop.AddLine(tab_rect.X, tab_rect.Bottom + gap, tab_rect.X, tab_rect.Y + gap);
                }
                else
                {
                    detailsTop.AddLine(tab_rect.X, tab_rect.Bottom, tab_rect.X, tab_rect.Y + gap);
                }
            }
            detailsBot.AddLine(tab_rect.X, tab_rect.Bottom, tab_rect.X, tab_rect.Y + gap);
            // Sweeping from 180 to 270 degrees gives the top-left corner, and from 270 to 360
            // gives the top-right corner.
            detailsTop.AddArc(tab_rect.X, tab_rect.Y, gap, gap, 180, 90);
            detailsTop.AddArc(tab_rect.Right - gap, tab_rect.Y, gap, gap,
                270, 90);
            detailsBot.AddArc(tab_rect.X, tab_rect.Y, gap, gap, 180, 90);
            detailsBot.AddArc(tab_rect.Right - gap, tab_rect.Y, gap, gap,
                270, 90);

            // Only the last tab strokes its right edge, so neighbouring tabs share one divider
            // drawn by the tab to their right.
            if (i == TabCount - 1)
            {
                detailsTop.AddLine(tab_rect.Right, tab_rect.Y + gap, tab_rect.Right, tab_rect.Bottom);
            }
            detailsBot.AddLine(tab_rect.Right, tab_rect.Y + gap, tab_rect.Right, tab_rect.Bottom);

            detailsBot.CloseFigure();

            // With a Transparent fill color, only the outline is drawn.
            if (GetTabColor() != Color.Transparent)
            {
                Brush unselectedTabBrush = new SolidBrush(GetTabColor());
                g.FillPath(unselectedTabBrush, detailsBot);
                unselectedTabBrush.Dispose();
            }
            g.DrawPath(outerBorder, detailsTop);

            detailsTop.Dispose();
            detailsBot.Dispose();
        }
        outerBorder.Dispose();

        Brush textBrush = new SolidBrush(GetSelectedTextColor());
        Brush unselectedTextBrush = new SolidBrush(GetTextColor());


        gp = new System.Drawing.Drawing2D.GraphicsPath();
        Pen borderPen = new Pen(GetSelectedBorderColor(), GetScaledBorderThickness());

        // The outline starts at the page's bottom-right corner. CloseFigure later joins the last
        // arc back to this point, which closes the right edge of the page.
        gp.AddArc(page_rect.X + page_rect.Width - gap,
            page_rect.Y + page_rect.Height - gap, gap,
            gap, 0, 90);

        if (SelectedIndex != -1)
        {
            Rectangle tab_rect = GetTabRectEx(SelectedIndex);

            int wid = ScaleManager.ScaleInt(25);

            // The header button is a scaled 25-pixel-wide cell at the right end of the page area,
            // sharing the selected tab's vertical extent.
            plusButtonRect = new Rectangle(page_rect.X + page_rect.Width - wid, tab_rect.Y, wid, tab_rect.Height);

            gp.AddArc(page_rect.X,
                page_rect.Y + page_rect.Height - gap,
                gap,
                gap, 90, 90);
            // For any tab but the first, the outline goes up the page's left side to its top-left
            // corner, then a concave arc with a negative sweep turns up into the tab's left side.
            // For the first tab, the bottom-left arc leads straight into the tab.
            if (SelectedIndex != 0)
            {
                gp.AddArc(page_rect.X,
                    page_rect.Y, gap,
                    gap, 180, 90);
                gp.AddArc(tab_rect.X - gap,
                    page_rect.Y - gap, gap,
                    gap, 90, -90);
            }
            gp.AddArc(tab_rect.X, tab_rect.Y, gap,
                gap, 180, 90);
            gp.AddArc(tab_rect.Right - gap, tab_rect.Y, gap,
                gap, 270, 90);
            // A concave arc leads from the tab's right side back down onto the page's top edge.
            gp.AddArc(tab_rect.Right,
                page_rect.Y - gap, gap,
                gap, 180, -90);
            // With the header button shown, the page's top edge rises into the button cell instead
            // of turning at the page's top-right corner. The closing segment then runs from the
            // button's top-right corner down to the bottom-right start.
            if (GetShowHeaderText())
            {
                gp.AddArc(plusButtonRect.Left - gap,
                    page_rect.Y - gap, gap,
                    gap, 90, -90);
                gp.AddArc(plusButtonRect.Left, plusButtonRect.Y, gap,
                    gap, 180, 90);
                gp.AddArc(plusButtonRect.Right - gap,
                    plusButtonRect.Y, gap,
                    gap, 270, 90);
            }
            else
            {
                gp.AddArc(page_rect.X + page_rect.Width - gap,
                    page_rect.Y, gap,
                    gap, 270, 90);
            }

        }

        gp.CloseFigure();
        if (GetSelectedTabColor() != Color.Transparent)
        {
            Brush backgroundBrush = new SolidBrush(GetSelectedTabColor());
            g.FillPath(backgroundBrush, gp);
            backgroundBrush.Dispose();
        }

        // The button text is centred in plusButtonRect using the selected text color, and it is
        // drawn before the border so the outline stays on top.
        if (GetShowHeaderText())
        {
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            g.DrawString(buttonText, this.Font, textBrush, plusButtonRect, drawFormat);
            drawFormat.Dispose();
        }

        g.DrawPath(borderPen, gp);
        borderPen.Dispose();


        gp.Dispose();

        //iterate through and draw image and title of tabs
        for (i = 0; i < TabCount; i++)
        {
            Rectangle tab_rect = GetTabRectEx(i);
            RectangleF rtFTab = GetTabRectEx(i);

            // Images are placed 8 pixels from the tab's left edge and centred vertically. The text
            // area is then narrowed by the image width plus 10 pixels, so the text centres in the
            // remaining space.
            if (TabPages[i].ImageIndex >= 0 && ImageList != null && ImageList.Images[TabPages[i].ImageIndex] != null)
            {
                int x = 8;
                Image img = ImageList.Images[TabPages[i].ImageIndex];
                Rectangle imgR = new Rectangle(tab_rect.X + x, tab_rect.Y + 1, img.Width, img.Height);
                var space = x + img.Width + 2;
                imgR.Y = imgR.Y + (tab_rect.Height - img.Height) / 2;
                rtFTab.X = rtFTab.X + space;
                rtFTab.Width = rtFTab.Width - space;
                g.DrawImage(img, imgR);
            }
            TextFormatFlags ff = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix |
                                 TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

            Color col = (i == SelectedIndex) ? GetSelectedTextColor() : GetTextColor();

            TextRenderer.DrawText(g, TabPages[i].Text, Font, Rectangle.Round(rtFTab), col, ff);
        }

        textBrush.Dispose();
        unselectedTextBrush.Dispose();
    }

    /// <summary>
    /// Left-button-down messages are consumed here and never reach the base control. Selection
    /// comes from the custom TabRects, so it matches the drawn tabs rather than the native layout.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        // Detect when clicked
        if (m.Msg == 0x0201) // WM_LBUTTONDOWN
        {
            // The x and y coordinates are the signed low and high 16-bit halves of LParam. For
            // example, 0x00140032 gives x 50 and y 20.
            Point pt = new Point((int)(short)(int)m.LParam, (int)(short)((int)m.LParam >> 16));
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (GetTabRectEx(i).Contains(pt))
                {
                    if (SelectedIndex != i)
                    {
                        SelectedIndex = i;
                    }
                    Focus();
                }
            }
            return;
        }

        base.WndProc(ref m);
    }

    protected override void OnCreateControl()
    {
        base.OnCreateControl();
        // Parent must be non-null when the control is created. This subscription is never removed.
        Parent.MouseDown += Parent_MouseDown;
    }

    private void StyledTabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        Invalidate();
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
    }

    internal TabPage GetLastTabPage()
    {
        return TabPages.Cast<TabPage>().LastOrDefault();
    }

    [System.ComponentModel.Editor(typeof(PageCollectionEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public TabPageCollection Pages
    {
        get { return TabPages; }
    }

    public TabAlignment GetTabAlignment()
    {
        return Alignment;
    }

    /// <summary>
    /// Only Top and Bottom are supported: Left and Right are both turned into Top.
    /// </summary>
    public void SetTabAlignment(TabAlignment value)
    {
        TabAlignment alignment = value;
        if (alignment != System.Windows.Forms.TabAlignment.Bottom)
        {
            alignment = System.Windows.Forms.TabAlignment.Top;
        }
        Alignment = alignment;
    }

    public bool GetMultiline()
    {
        return Multiline;
    }

    /// <summary>
    /// Sets Multiline to false whatever value is passed.
    /// </summary>
    public void DisableMultiline(bool value)
    {
        Multiline = false;
    }

    /// <summary>
    /// The click point is converted from the parent's coordinates to this control's through screen
    /// coordinates before testing the header button and tab rectangles. The header event is raised
    /// before any tab selection.
    /// </summary>
    private void Parent_MouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            Point pt = Parent.PointToScreen(e.Location);
            pt = this.PointToClient(pt);
            if (plusButtonRect.Contains(pt))
            {
                addTabButtonClicked?.Invoke(this, EventArgs.Empty);
            }
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (GetTabRectEx(i).Contains(pt))
                {
                    if (SelectedIndex != i)
                    {
                        SelectedIndex = i;
                    }
                    Focus();
                }
            }

        }
    }

    /// <summary>
    /// Runs only for right clicks after BindLogSetup. If tab rectangles overlap, the last tab
    /// containing the point becomes the menu target. The rename and delete items appear only when a
    /// tab was hit.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
        if (!HasLogSetup()) return;
        if (e.Button != MouseButtons.Right) return;
        contextPageClicked = null;
        for (int i = 0; i < Pages.Count; i++)
        {
            if (GetTabRectEx(i).Contains(e.Location))
            {
                contextPageClicked = Pages[i];
            }
        }

        ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
        ToolStripMenuItem newTab = new ToolStripMenuItem("Create new log page");
        newTab.Image = ImageResources.GetBitmap64();
        newTab.Click += addTabButton_Click;
        contextMenuStrip.Items.Add(newTab);

        ToolStripMenuItem edit, delete;
        if (contextPageClicked != null)
        {
            edit = new ToolStripMenuItem("Edit log page name");
            edit.Image = ImageResources.GetBitmap78();
            // Both item handlers read the contextPageClicked field when the item is clicked, so
            // they act on the tab from the most recent right click.
            edit.Click += (s, o) =>
            {
                if (contextPageClicked == null) return;
                TextInputDialog newForm = new TextInputDialog();
                newForm.Text = "Create log page";
                newForm.SetText(contextPageClicked.Text);
                if (DialogShadowHelper.ShowShadowedDialog(newForm, null, 15, 0.5, 2, null, true) == DialogResult.OK)
                {
                    // The tab text is updated first, and the page is then passed to the manager
                    // through OnTabPageSelected.
                    contextPageClicked.Text = newForm.GetText();
                    confMgr.OnTabPageSelected(contextPageClicked);
                }
            };
            contextMenuStrip.Items.Add(edit);
            delete = new ToolStripMenuItem("Remove log page");
            delete.Image = ImageResources.GetBitmap20();
            delete.Click += (s, o) =>
            {
                if (contextPageClicked == null) return;
                // The manager deletes the page by id before the tab is removed. A tab without an
                // int Tag is left in place.
                if (contextPageClicked.Tag != null && contextPageClicked.Tag is int id)
                {
                    confMgr.DeletePage(id);
                    TabPages.Remove(contextPageClicked);
                }
            };
            contextMenuStrip.Items.Add(delete);
        }
        contextMenuStrip.Show(this, new Point(e.X, e.Y));
        base.OnMouseClick(e);
    }

    private struct PageHandle
    {
        public IntPtr Handle;
        public uint Flags;
        public int Index;

        public override string ToString()
        {
            return string.Format("HwndFrom: {0}; IDFrom: {1}; Code: {2}", Handle, Flags, Index);
        }
    }

    /// <summary>
    /// Designer editor for the Pages property that creates TabPage items when entries are added.
    /// </summary>
    internal sealed class PageCollectionEditor : CollectionEditor
    {
        public PageCollectionEditor(Type type) : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(TabPage);
        }
    }
}
}
