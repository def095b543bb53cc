using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using main;

namespace CaltaVex
{
public sealed class SettingsPanelPage : Panel
{
	public SettingsPanelPage(string name, Main mainForm, string helpItemName = "", int pageLockID = -1)
	{
		this.Name = name;
		this.Tag = Guid.NewGuid().ToString();
		this.DisplayName = name;
		this.AutoScroll = true;
		this.BackColor = Color.Transparent;
		this.Dock = DockStyle.Fill;
		this.Visible = false;
		this.HelpItemName = helpItemName;
		this.mainForm = mainForm;
		this.PageLockID = pageLockID;
		SettingsPanelPage.Registry.Add(this);
		this.GotFocus += new EventHandler(this.HandleGotFocus);
		this.LostFocus += new EventHandler(this.HandleLostFocus);
	}

	public SettingsPanelPage(string name, Main mainForm, string helpItemName, ECUSetting.ControllerId ecuIndex) : this(name, mainForm, helpItemName, -1)
	{
		this.ECUIndex = ecuIndex;
	}

	public SettingsPanelPage()
	{
		this.AutoScroll = true;
		this.BackColor = Color.Transparent;
	}

	public void AddClosed(EventHandler handler)
	{
		EventHandler current = this.closedHandler;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.closedHandler, updated, expected);
		}
		while (current != expected);
	}

	public void RemoveClosed(EventHandler handler)
	{
		EventHandler current = this.closedHandler;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.closedHandler, updated, expected);
		}
		while (current != expected);
	}

	public bool IsFormOpen()
	{
		return this.formOpen;
	}

	private void SetFormOpen(bool open)
	{
		this.formOpen = open;
	}

	protected override Point ScrollToControl(Control activeControl)
	{
		if (activeControl is SourceGrid.Grid)
		{
			return this.DisplayRectangle.Location;
		}
		return base.ScrollToControl(activeControl);
	}

	public void CloseForm()
	{
		this.popupForm.Close();
	}

	public void ShowForm(int height, int width)
	{
		this.popupForm = new Form();
		this.popupForm.Text = this.Name;
		this.popupForm.Icon = (Icon)new ComponentResourceManager(typeof(HelpBrowserForm)).GetObject("$this.Icon");
		this.popupForm.FormClosing += delegate(object sender, FormClosingEventArgs args)
		{
			this.popupForm.Controls.Remove(this);
			this.SetFormOpen(false);
			if (this.closedHandler != null)
			{
				this.closedHandler(null, EventArgs.Empty);
			}
		};
		this.popupForm.BackColor = ThemeApplier.DarkBackColor;
		AutoFormGenerator layout = this.FormGenerator;
		if (layout != null) {
			layout.FirstShown = true;
		}
		AutoFormGenerator layout2 = this.FormGenerator;
		if (layout2 != null) {
			layout2.ArangeControls();
		}
		this.popupForm.Height = height;
		this.popupForm.Width = width;
		this.popupForm.Controls.Add(this);
		this.SetFormOpen(true);
		this.popupForm.Show();
	}

	public void UpdateTreeText()
	{
		if (this.MyTreeNode == null)
		{
			return;
		}
		this.mainForm.TreeView1_AutoEndUpdateSet();
		string text = this.DisplayName;
		SettingsPanelPage item = this.mainForm.getSettingsPanelPageFromName(this.Name);
		if (item != null && this.mainForm.GetPageLockState(item.PageLockID))
		{
			text = " \u263a " + text;
		}
		foreach (KeyValuePair<Keys, string> keyValuePair in this.mainForm.settingsPageFKeysShortCutList)
		{
			if (keyValuePair.Value.Equals(this.Name))
			{
				text = text + " [" + keyValuePair.Key.ToString() + "]";
				break;
			}
		}
		this.MyTreeNode.Text = text;
	}

	public void Rename(string key)
	{
		this.DisplayName = key;
		this.UpdateTreeText();
	}

	private void HandleLostFocus(object sender, EventArgs args)
	{
		Console.WriteLine(StringLookup.GetString(-766279868));
	}

	private void HandleGotFocus(object sender, EventArgs args)
	{
		Console.WriteLine(StringLookup.GetString(-766279851));
	}

	public Control FocusCtrl
	{
		get { return this.ownerControl; }
		set { this.ownerControl = value; }
	}

	public string HelpItemName
	{
		get { return this.label; }
		set { this.label = value; }
	}

	public TreeNode MyTreeNode
	{
		get { return this.treeNode; }
		set { this.treeNode = value; }
	}

	public string DisplayName
	{
		get { return this.key; }
		set { this.key = value; }
	}

	public int FormGenHeight
	{
		get { return this.index; }
		set { this.index = value; }
	}

	public string AutoSelectRTTABName
	{
		get { return this.title; }
		set { this.title = value; }
	}

	public bool IsCreated
	{
		get { return this.IsEcuMatch(); }
	}

	public bool IsEcuMatch()
	{
		if (this.GetIsLocked())
		{
			return this.mainForm.settingsHandler.ECUType == this.selectedEcuType && (this.selectedGen1 || this.selectedGen2);
		}
		if (this.ForceGenerationRecreate)
		{
			if (this.mainForm.settingsHandler.isGEN2)
			{
				return this.selectedGen2;
			}
			return this.selectedGen1;
		}
		return this.selectedGen1 | this.selectedGen2;
	}

	public void ApplySelection(bool selected)
	{
		if (this.mainForm != null && this.mainForm.settingsHandler.isGEN2)
		{
			this.selectedGen1 = false;
			this.selectedGen2 = selected;
		}
		else
		{
			this.selectedGen1 = selected;
			this.selectedGen2 = false;
		}
		if (this.mainForm != null && selected)
		{
			this.selectedEcuType = this.mainForm.settingsHandler.ECUType;
		}
	}

	public bool ForceGenerationRecreate
	{
		get { return this.hasDataLog; }
		set { this.hasDataLog = value; }
	}

	public bool GetIsLocked()
	{
		return this.isLocked;
	}

	internal void SetIsLocked(bool value)
	{
		this.isLocked = value;
	}

	public event EventHandler CreatePageEvent
	{
		add { this.AddSelectionRequested(value); }
		remove { this.RemoveSelectionRequested(value); }
	}

	public void AddSelectionRequested(EventHandler handler)
	{
		EventHandler current = this.selectionRequested;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.selectionRequested, updated, expected);
		}
		while (current != expected);
	}

	public void RemoveSelectionRequested(EventHandler handler)
	{
		EventHandler current = this.selectionRequested;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.selectionRequested, updated, expected);
		}
		while (current != expected);
	}

	public void AddDataChanged(EventHandler handler)
	{
		EventHandler current = this.dataChanged;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.dataChanged, updated, expected);
		}
		while (current != expected);
	}

	public void RemoveDataChanged(EventHandler handler)
	{
		EventHandler current = this.dataChanged;
		EventHandler expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange<EventHandler>(ref this.dataChanged, updated, expected);
		}
		while (current != expected);
	}

	public void SendCreatePageEvent()
	{
		if (!this.IsEcuMatch())
		{
			EventHandler eventHandler = this.selectionRequested;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
			this.ApplySelection(true);
		}
	}

	public void RaiseDataChanged()
	{
		if (this.dataChanged != null)
		{
			EventHandler eventHandler = this.dataChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}
	}

	public void StartController()
	{
		AutoFormGenerator layout = this.FormGenerator;
		if (layout != null)
		{
			layout.RefreshSettingControls();
		}
	}

	public void UpdateECUVersion()
	{
		if (this.FormGenerator != null)
		{
			this.FormGenerator.UpdateVersionColoring();
		}
	}

	public Main mainForm;

	public int PageLockID = -1;

	public ECUSetting.ControllerId ECUIndex;

	public bool compare_HasDifferences;

	private Form popupForm;

	private EventHandler closedHandler;

	private bool formOpen;

	private string label = "Greenhouse";

	public List<ECUSetting> ExtraECUSettingsList = new List<ECUSetting>();

	private TreeNode treeNode;

	private string key;

	private int index;

	private string title;

	private bool selectedGen1;

	private bool selectedGen2;

	private FenleLin.ECUCom.ECUSettingsHandler.ECUTypes selectedEcuType;

	private bool hasDataLog;

	private bool isLocked;

	private EventHandler selectionRequested;

	private EventHandler dataChanged;

	private Control ownerControl;

	public static List<SettingsPanelPage> Registry = new List<SettingsPanelPage>();

	public AutoFormGenerator FormGenerator;

	public bool IsActive;
}
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Resources2
{
	internal static ResourceManager GetResourceManager()
	{
		if (Resources2.resourceManager == null)
		{
			Resources2.resourceManager = new ResourceManager("ECUConnect.dataStorage.ButtonHolder", typeof(Resources2).Assembly);
		}
		return Resources2.resourceManager;
	}

	internal static CultureInfo GetResourceCulture()
	{
		return Resources2.resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo culture)
	{
		Resources2.resourceCulture = culture;
	}

	internal static Bitmap GetBitmapStart()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnAddData", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapStop()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnAddUpdate", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapZoomIn()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnCopy", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapZoomOut()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnDisableAll", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapSave()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnDowngradeHelp", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapOpen()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnDowngradeInformation", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapRefresh()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnEnableAll", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapClear()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("btnFlashLoggerECU", Resources2.resourceCulture);
	}

	internal static Point GetOffsetPoint()
	{
		return (Point)Resources2.GetResourceManager().GetObject("savePositionMenu.Header.LabelOffset", Resources2.resourceCulture);
	}

	internal static string GetStringTitle()
	{
		return Resources2.GetResourceManager().GetString("searchEdit.Text1", Resources2.resourceCulture);
	}

	internal static string GetStringHeader()
	{
		return Resources2.GetResourceManager().GetString("searchEdit.Text2", Resources2.resourceCulture);
	}

	internal static string GetStringFooter()
	{
		return Resources2.GetResourceManager().GetString("searchPanel.Watermark", Resources2.resourceCulture);
	}

	internal static string GetStringError()
	{
		return Resources2.GetResourceManager().GetString("storageComboBoxGen1.Type1", Resources2.resourceCulture);
	}

	internal static string GetStringWarning()
	{
		return Resources2.GetResourceManager().GetString("storageComboBoxGen1.Type2", Resources2.resourceCulture);
	}

	internal static string GetStringInfo()
	{
		return Resources2.GetResourceManager().GetString("storageComboBox1.Type1", Resources2.resourceCulture);
	}

	internal static string GetStringPrompt()
	{
		return Resources2.GetResourceManager().GetString("storageComboBox1.Type2", Resources2.resourceCulture);
	}

	internal static string GetStringMessage()
	{
		return Resources2.GetResourceManager().GetString("$this.Text", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapLogo()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("resetReport", Resources2.resourceCulture);
	}

	internal static Bitmap GetBitmapIcon()
	{
		return (Bitmap)Resources2.GetResourceManager().GetObject("redirectReport", resourceCulture);
	}

	internal static Point GetAnchorPoint()
	{
		return (Point)GetResourceManager().GetObject("buttonHolderLocation", resourceCulture);
	}

	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;
}

internal struct LayoutRect
{
	public IntPoint GetOrigin()
	{
		return new IntPoint(this.Left, this.Top);
	}

	public void SetOrigin(IntPoint origin)
	{
		this.Right -= this.Left - origin.X;
		this.Bottom -= this.Top - origin.Y;
		this.Left = origin.X;
		this.Top = origin.Y;
	}

	internal uint GetWidth()
	{
		return (uint)Math.Abs(this.Right - this.Left);
	}

	internal void SetWidth(uint width)
	{
		this.Right = this.Left + (int)width;
	}

	internal uint GetHeight()
	{
		return (uint)Math.Abs(this.Bottom - this.Top);
	}

	internal void SetHeight(uint height)
	{
		this.Bottom = this.Top + (int)height;
	}

	public override string ToString()
	{
		return string.Concat(new string[]
		{
			this.Left.ToString(),
			", ",
			this.Top.ToString(),
			", ",
			this.Right.ToString(),
			", ",
			this.Bottom.ToString()
		});
	}

	public int Left;

	public int Top;

	public int Right;

	public int Bottom;
}

public sealed class PlotForm : Form
{
	public PlotForm(FilePlotLogHandler logHandler, ECURealtimeDataHandler realtimeHandler, XmlSettings xmlSettings)
	{
		this.InitializeComponent();
		this.plotControl.DataHandler = realtimeHandler;
		this.plotControl.Data = logHandler;
		this.settings = xmlSettings;
	}

	protected override void OnDeactivate(EventArgs e)
	{
		this.SaveSettings();
		base.OnDeactivate(e);
	}

	protected override void OnClosing(CancelEventArgs e)
	{
		this.SaveSettings();
		base.OnClosing(e);
	}

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		this.plotControl.rangeMode = (GradientColorBarChart.OutOfRangeMode)this.settings.GetInt("Graph.View.Mode", (int)this.plotControl.rangeMode);
		this.plotControl.scheme = (GradientColorBarChart.ColorScheme)this.settings.GetInt("Graph.State", (int)this.plotControl.scheme);
		this.plotControl.lowerThreshold = GraphicsHelpers.ClampDouble(this.settings.GetDouble("Graph.XMin", this.plotControl.lowerThreshold), 0.0, 1.0);
		this.plotControl.upperThreshold = GraphicsHelpers.ClampDouble(this.settings.GetDouble("Graph.XMax", this.plotControl.upperThreshold), 0.0, 1.0);
		this.plotControl.middleThreshold = GraphicsHelpers.ClampDouble(this.settings.GetDouble("Graph.XPos", this.plotControl.middleThreshold), 0.0, 1.0);
		if (this.plotControl.middleThreshold > this.plotControl.upperThreshold || this.plotControl.lowerThreshold > this.plotControl.middleThreshold || this.plotControl.lowerThreshold > this.plotControl.upperThreshold)
		{
			this.plotControl.lowerThreshold = 0.0;
			this.plotControl.upperThreshold = 1.0;
			this.plotControl.middleThreshold = 0.5;
		}
	}

	private void SaveSettings()
	{
		this.settings.SetInt("Graph.View.Mode", (int)this.plotControl.rangeMode);
		this.settings.SetInt("Graph.State", (int)this.plotControl.scheme);
		this.settings.SetDouble("Graph.XMin", this.plotControl.lowerThreshold);
		this.settings.SetDouble("Graph.XMax", this.plotControl.upperThreshold);
		this.settings.SetDouble("Graph.XPos", this.plotControl.middleThreshold);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.plotControl = new GradientColorBarChart();
		base.SuspendLayout();
		this.plotControl.Dock = DockStyle.Fill;
		this.plotControl.Location = new Point(0, 0);
		this.plotControl.Name = "plotPanel";
		this.plotControl.Size = new Size(800, 450);
		this.plotControl.TabIndex = 0;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(800, 450);
		base.Controls.Add(this.plotControl);
		this.Name = "InteractivePlotForm";
		this.Text = "InteractivePlotForm";
		base.ResumeLayout(false);
	}

	public XmlSettings settings;

	private IContainer components;

	public GradientColorBarChart plotControl;
}

public sealed class ProgressCounter
{
	public double GetPercent()
	{
		return (double)this.Value / (double)this.Maximum * 100.0;
	}

	public void SetFormat(string value)
	{
		this.format = value;
	}

	public string GetFormatted()
	{
		string result = string.Empty;
		try
		{
			if (string.IsNullOrEmpty(this.format))
			{
				return ((double)this.Value / (double)this.Maximum).ToString("0.0%", CultureInfo.InvariantCulture) ?? string.Empty;
			}
			result = this.format;
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}

	public long Value;

	public long Maximum;

	public double Scale;

	private string format;
}
