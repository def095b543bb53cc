using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed class EcuSettingPanel : UserControl {
   public ValueTableGrid valueEditor;
   private CurveEditor curveEditor;
   private Label titleLabel;
   private Label topNoteLabel;
   private VerticalLabel bottomNoteLabel;
   private HelpLabel helpLabel;
   public ECUSettingsHandler settingsHandler;
   public ECURealtimeDataHandler realtimeHandler;
   public ValueStore connectionInfo;
   private ECUSetting primarySetting;
   private ECUSetting secondarySetting;
   private ECUSetting thirdSetting;
   private ECUSetting fourthSetting;
   private ECUSetting fifthSetting;
   private ECUSetting sixthSetting;
   private ECUSetting seventhSetting;
   private ECUSetting eighthSetting;
   private bool showHeader;
   private bool showUnit;
   private bool showDescription;
   private bool showChart;
   private bool showHistory;
   private bool showMarkers;
   private SettingsLayout displayOptions;
   private int valueIndex;
   private int columnIndex;
   private ValueTableGrid.DefaultKind editorMode;
   private List<int> pointIndices;
   private List<int> highlightIndices;
   public ShadowPanel panelHost;
   private string title;
   private string topNote;
   private string bottomNote;
   private IContainer components;

   public EcuSettingPanel() => InitializeComponent();

   public ECUSetting GetPrimarySetting() => primarySetting;

   public void SetPrimarySetting(ECUSetting e) {
      primarySetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetSecondarySetting() => secondarySetting;

   public void SetSecondarySetting(ECUSetting e) {
      secondarySetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetThirdSetting() => thirdSetting;

   public void SetThirdSetting(ECUSetting e) {
      thirdSetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetFourthSetting() => fourthSetting;

   public void SetFourthSetting(ECUSetting e) {
      fourthSetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetFifthSetting() => fifthSetting;

   public void SetFifthSetting(ECUSetting e) {
      fifthSetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetSixthSetting() => sixthSetting;

   public void SetSixthSetting(ECUSetting e) {
      sixthSetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetSeventhSetting() => seventhSetting;

   public void SetSeventhSetting(ECUSetting e) {
      seventhSetting = e;
      e.SettingUsed = true;
   }

   public ECUSetting GetEighthSetting() => eighthSetting;

   public void SetEighthSetting(ECUSetting e) {
      eighthSetting = e;
      e.SettingUsed = true;
   }

   public void SetShowHeader(bool e) => showHeader = e;

   public bool GetShowHeader() => showHeader;

   public void SetShowUnit(bool e) => showUnit = e;

   public bool GetShowUnit() => showUnit;

   public void SetShowDescription(bool e) => showDescription = e;

   public bool GetShowDescription() => showDescription;

   public void SetShowChart(bool e) => showChart = e;

   public bool GetShowChart() => showChart;

   public void SetShowHistory(bool e) => showHistory = e;

   public bool GetShowHistory() => showHistory;

   public void SetShowMarkers(bool e) => showMarkers = e;

   public bool GetShowMarkers() => showMarkers;

   public void SetDisplayOptions(SettingsLayout e) => displayOptions = e;

   public SettingsLayout GetDisplayOptions() => displayOptions;

   public void SetValueIndex(int e) => valueIndex = e;

   public int GetValueIndex() => valueIndex;

   public void SetColumnIndex(int e) => columnIndex = e;

   public int GetColumnIndex() => columnIndex;

   public void SetEditorMode(ValueTableGrid.DefaultKind e) => editorMode = e;

   public ValueTableGrid.DefaultKind GetEditorMode() => editorMode;

   public void SetPointIndices(List<int> e) => pointIndices = e;

   public List<int> GetPointIndices() => pointIndices;

   public void SetHighlightIndices(List<int> e) => highlightIndices = e;

   public List<int> GetHighlightIndices() => highlightIndices;

   protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
   }

   void InitializePanel() {
      panelHost = new ShadowPanel {
         Visible = true,
         Dock = DockStyle.Fill,
         Text = StringLookup.GetString(-766094640)
      };
      Controls.Add((Control)panelHost);
      valueEditor = new ValueTableGrid();
      valueEditor.SetXAxisSetting(GetSecondarySetting());
      valueEditor.SetYAxisSetting(GetThirdSetting());
      valueEditor.SetTableSetting(GetPrimarySetting());
      valueEditor.SetXIndex(GetValueIndex());
      valueEditor.SetYIndex(GetColumnIndex());
      valueEditor.SetXIndexSetting(GetFourthSetting());
      valueEditor.SetYIndexSetting(GetFifthSetting());
      valueEditor.SetColumnCountSetting(GetSixthSetting());
      valueEditor.SetRowCountSetting(GetSeventhSetting());
      valueEditor.SetInterpolationSetting(GetEighthSetting());
      valueEditor.SetRealtimeData(realtimeHandler);
      valueEditor.SetViewMode(GetEditorMode());
      valueEditor.SetHasHistory(GetShowDescription());
      valueEditor.SetSettingsHandler(settingsHandler);
      valueEditor.SetCursorOverlay(connectionInfo);
      valueEditor.isModified = GetShowChart();
      valueEditor.SetSettingsSubscribed(GetShowHistory());
      valueEditor.SetResistanceConverter(GetShowMarkers());
      valueEditor.Location = new Point(0, 0);
      valueEditor.Visible = true;
      valueEditor.AddSelectionChangedHandler(new EventHandler(OnValueEditorVisibleChanged));
      panelHost.Controls.Add((Control)valueEditor);
      curveEditor = new CurveEditor();
      curveEditor.SetRealtimeData(realtimeHandler);
      curveEditor.SetTableSource(valueEditor);
      curveEditor.Width = ScaleManager.ScaleInt(400);
      curveEditor.Height = ScaleManager.ScaleInt(200);
      curveEditor.Visible = false;
      if (GetTitle() == "Dummy LTC String")
         curveEditor.SetTitle("mqs.Dummy LTC String"); else
         curveEditor.SetTitle(GetTitle());
      curveEditor.Name = Name;
      panelHost.Controls.Add((Control)curveEditor);
      Parent.SizeChanged += new EventHandler(OnParentSizeChanged);
      valueEditor.AddChangedHandler((object e, EventArgs p) => { RefreshLayout(); });
      realtimeHandler.ItemAvailabilityUpdateEvent += new EventHandler(OnItemAvailabilityUpdated);
      GetPrimarySetting().SettingChanged += new EventHandler(OnPrimarySettingChanged);
      valueEditor.RefreshTable();
   }

   public string GetTitle() => title;

   public void SetTitle(string e) => title = e;

   public string GetTopNote() => topNote;

   public void SetTopNote(string e) => topNote = e;

   public string GetBottomNote() => bottomNote;

   public void SetBottomNote(string e) => bottomNote = e;

   public void RefreshLayout() {
      if (panelHost == null)
         return;
      panelHost.Controls.Remove(titleLabel);
      panelHost.Controls.Remove(topNoteLabel);
      panelHost.Controls.Remove(bottomNoteLabel);
      panelHost.Controls.Remove(helpLabel);
      if (realtimeHandler[valueEditor.GetXIndex()] != null)
         SetTopNote(realtimeHandler[valueEditor.GetXIndex()].GetFullLabel() + " [" + realtimeHandler[valueEditor.GetXIndex()].GetUnitLabel() + "]");
      if (realtimeHandler[valueEditor.GetYIndex()] != null)
         SetBottomNote(realtimeHandler[valueEditor.GetYIndex()].GetFullLabel() + " [" + realtimeHandler[valueEditor.GetYIndex()].GetUnitLabel() + "]");
      panelHost.Text = Name;
      valueEditor.Top = ScaleManager.ScaleInt(30);
      valueEditor.Left = ScaleManager.ScaleInt(35);
      valueEditor.Visible = true;
      helpLabel = new HelpLabel {
         Width = ScaleManager.ScaleInt(15),
         BackColor = Color.Transparent
      };
      if (valueEditor.GetTableSetting().Name != string.Empty)
         LocalizationManager.AttachTooltip(helpLabel, valueEditor.GetTableSetting().Name, Name);
      helpLabel.Top = ScaleManager.ScaleInt(12);
      helpLabel.Left = ScaleManager.ScaleInt(12);
      helpLabel.Visible = helpLabel.Enabled;
      panelHost.Controls.Add((Control)helpLabel);
      titleLabel = new Label();
      titleLabel.Text = UnitSettings.xsz(GetTitle());
      titleLabel.Width = TextRenderer.MeasureText(titleLabel.Text, titleLabel.Font).Width + ScaleManager.ScaleInt(40);
      titleLabel.Height = ScaleManager.ScaleInt(14);
      titleLabel.BackColor = Color.Transparent;
      titleLabel.Top = valueEditor.Top - ScaleManager.ScaleInt(15);
      titleLabel.Left = 35 + valueEditor.Width / ScaleManager.ScaleInt(2) - titleLabel.Width / ScaleManager.ScaleInt(2) + ScaleManager.ScaleInt(100);
      titleLabel.Visible = true;
      panelHost.Controls.Add((Control)titleLabel);
      if (GetTopNote() != string.Empty && valueEditor.GetColumnCount() > ScaleManager.ScaleInt(1)) {
         topNoteLabel = new Label();
         topNoteLabel.MouseEnter += new EventHandler(OnTopNoteMouseEnter);
         topNoteLabel.MouseLeave += new EventHandler(OnNoteMouseLeave);
         topNoteLabel.Text = GetTopNote();
         topNoteLabel.TextAlign = ContentAlignment.TopCenter;
         topNoteLabel.Width = TextRenderer.MeasureText(topNoteLabel.Text, topNoteLabel.Font).Width + ScaleManager.ScaleInt(10);
         topNoteLabel.BackColor = Color.Transparent;
         topNoteLabel.Top = valueEditor.Bottom + ScaleManager.ScaleInt(5);
         topNoteLabel.Left = 35 + valueEditor.Width / ScaleManager.ScaleInt(2) - topNoteLabel.Width / ScaleManager.ScaleInt(2);
         topNoteLabel.Visible = true;
         panelHost.Controls.Add((Control)topNoteLabel);
      }
      if (GetBottomNote() != string.Empty && valueEditor.GetRowCount() > ScaleManager.ScaleInt(1)) {
         bottomNoteLabel = new VerticalLabel();
         bottomNoteLabel.MouseEnter += new EventHandler(OnBottomNoteMouseEnter);
         bottomNoteLabel.MouseLeave += new EventHandler(OnNoteMouseLeave);
         bottomNoteLabel.Text = GetBottomNote();
         bottomNoteLabel.TextOrigin = CaptionAlignment.Center;
         Size size = TextRenderer.MeasureText(bottomNoteLabel.Text, bottomNoteLabel.Font);
         if (size.Width > valueEditor.Height - ScaleManager.ScaleInt(5)) {
            bottomNoteLabel.Text = GetBottomNote().Insert(GetBottomNote().Length / ScaleManager.ScaleInt(2), "-" + Environment.NewLine);
            size = TextRenderer.MeasureText(bottomNoteLabel.Text, bottomNoteLabel.Font);
         }
         bottomNoteLabel.Height = size.Width + ScaleManager.ScaleInt(10);
         bottomNoteLabel.Visible = true;
         bottomNoteLabel.Top = valueEditor.Top + valueEditor.Height / ScaleManager.ScaleInt(2) - bottomNoteLabel.Height / ScaleManager.ScaleInt(2);
         bottomNoteLabel.Left = valueEditor.Left - size.Height - ScaleManager.ScaleInt(6);
         panelHost.Controls.Add((Control)bottomNoteLabel);
      }
      curveEditor.Top = valueEditor.Bottom + ScaleManager.ScaleInt(30);
      curveEditor.Left = ScaleManager.ScaleInt(10);
      curveEditor.Width = Math.Max(valueEditor.Width - curveEditor.Left + valueEditor.Left, 500);
      if (curveEditor.Visible)
         curveEditor.Invalidate();
      if (curveEditor.Visible)
         Height = curveEditor.Bottom + ScaleManager.ScaleInt(17); else
         Height = valueEditor.Bottom + ScaleManager.ScaleInt(25);
   }

   void OnTopNoteMouseEnter(object e, EventArgs p) => HoverTooltip.ShowIfEnabled(this, topNoteLabel.Location, BuildTooltip(valueEditor.GetXIndex()), null);

   void OnNoteMouseLeave(object e, EventArgs p) => HoverTooltip.HideFor(this);

   void OnBottomNoteMouseEnter(object e, EventArgs p) => HoverTooltip.ShowIfEnabled(this, bottomNoteLabel.Location, BuildTooltip(valueEditor.GetYIndex()), null);

   MenuEntry BuildTooltip(int e) {
      EcuParameter parameter = realtimeHandler?[e];
      if (parameter == null)
         return null;
      ParameterStore.GetInstance().TryGetTextByKey(e, ParameterStore.ParameterCategory.RTValue, out string empty);
      string[] strArray = parameter.GetValueLabels();
      if (strArray.Length > 1)
         empty = empty + " ~" + string.Join(" - ", strArray);
      if (string.IsNullOrEmpty(empty))
         return null;
      MenuEntry entry = new MenuEntry();
      entry.SetPrimaryText(parameter.GetFullLabel());
      entry.SetSecondaryText(empty);
      return entry;
   }

   public void OnValueEditorVisibleChanged(object e, EventArgs p) {
      if (curveEditor.Visible != valueEditor.hasSelectionHighlight) {
         curveEditor.Visible = valueEditor.hasSelectionHighlight;
         RefreshLayout();
      } else {
         if (!curveEditor.Visible)
            return;
         curveEditor.Invalidate();
      }
   }

   protected override void Dispose(bool e) {
      if (e) {
         if (components != null)
            components.Dispose();
      }
      base.Dispose(e);
   }

   void InitializeComponent() {
      SuspendLayout();
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      Name = "ucFenleLinPreformattedLegend";
      Size = new Size(150, 159);
      Load += (object e, EventArgs p) => {
         Size = new Size(1000, 1000);
         BackColor = Color.Transparent;
         InitializePanel();
      };
      ResumeLayout(false);
   }

   void OnParentSizeChanged(object e, EventArgs p) => Width = Parent.Width - ScaleManager.ScaleInt(20);

   void OnItemAvailabilityUpdated(object e, EventArgs p) => RefreshLayout();

   void OnPrimarySettingChanged(object e, EventArgs p) => curveEditor.Invalidate();
}
