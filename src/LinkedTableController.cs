/*
 * Hosts a value-table grid and a curve editor inside a group box, and lays out title, axis and
 * help labels around the grid. Callers assign the eight ECU settings, the data handlers, the
 * display flags and the axis source indices first. The control's Load event then builds the grid
 * and curve editor from them once, and subscribes to parent resize, grid change, realtime
 * availability and primary setting change events. RefreshLayout is the shared re-layout path: it
 * discards and recreates every label, recomputes axis captions from realtime data, and sets the
 * control height by whether the curve editor is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using CaltaVex;

namespace FenleLin.ECUGuiCtrl {
public sealed class LinkedTableController : UserControl {
   public ValueTableGrid valueEditor;
   private CurveEditor curveEditor;
   private Label titleLabel;
   private Label topNoteLabel;
   private VerticalLabel bottomNoteLabel;
   private HelpLabel helpLabel;
   /// <summary>
   /// These handlers must be set before Load: InitializePanel subscribes to RealtimeDataHandler,
   /// and RefreshLayout indexes it without a null check.
   /// </summary>
   public ECUSettingsHandler SettingsHandler;
   public ECURealtimeDataHandler RealtimeDataHandler;
   public ECUFreezeFrameDataHandler FreezeFrameHandler;
   /// <summary>
   /// Backing fields for the eight setting properties below; each one is handed to the grid in
   /// InitializePanel.
   /// </summary>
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
   private AutoFormGenerator displayOptions;
   private int valueIndex;
   private int columnIndex;
   private ValueTableGrid.DefaultKind editorMode;
   private List<int> pointIndices;
   private List<int> highlightIndices;
   public TableGroupBox panelHost;
   private string title;
   private string topNote;
   private string bottomNote;
   private IContainer components;

   public LinkedTableController() => InitializeComponent();

   /// <summary>
   /// Each setting property setter stores the setting and marks it as used. Assigning null stores
   /// it and then throws a NullReferenceException on SettingUsed. This setting's SettingChanged
   /// event also redraws the curve editor.
   /// </summary>
   public ECUSetting DataTableSettObj {
      get => primarySetting;
      set {
         primarySetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting XAxisSettObj {
      get => secondarySetting;
      set {
         secondarySetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting YAxisSettObj {
      get => thirdSetting;
      set {
         thirdSetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting XAxisDataSourceSettObj {
      get => fourthSetting;
      set {
         fourthSetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting YAxisDataSourceSettObj {
      get => fifthSetting;
      set {
         fifthSetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting XAxisSizeSettObj {
      get => sixthSetting;
      set {
         sixthSetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting YAxisSizeSettObj {
      get => seventhSetting;
      set {
         seventhSetting = value;
         value.SettingUsed = true;
      }
   }

   public ECUSetting InterpolateModeSettObj {
      get => eighthSetting;
      set {
         eighthSetting = value;
         value.SettingUsed = true;
      }
   }

   /// <summary>
   /// The flag Set/Get pairs and the properties below only store values. InitializePanel reads them
   /// once at Load, so later changes do not reach the grid that is already built.
   /// </summary>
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

   public bool ResistanceSensor {
      get => showMarkers;
      set => showMarkers = value;
   }

   public AutoFormGenerator FormGenerator {
      get => displayOptions;
      set => displayOptions = value;
   }

   /// <summary>
   /// Initial realtime parameter index for the grid's X axis. RefreshLayout reads the index back
   /// from the grid, not from this field.
   /// </summary>
   public int XAxisDataSourceIndex {
      get => valueIndex;
      set => valueIndex = value;
   }

   public int YAxisDataSourceIndex {
      get => columnIndex;
      set => columnIndex = value;
   }

   public ValueTableGrid.DefaultKind TableColor {
      get => editorMode;
      set => editorMode = value;
   }

   public void SetPointIndices(List<int> e) => pointIndices = e;

   public List<int> GetPointIndices() => pointIndices;

   public void SetHighlightIndices(List<int> e) => highlightIndices = e;

   public List<int> GetHighlightIndices() => highlightIndices;

   protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
   }

   /// <summary>
   /// Builds the panel, the grid and the curve editor from the configured properties and wires the
   /// events; runs once from the Load handler.
   /// </summary>
   void InitializePanel() {
      panelHost = new TableGroupBox {
         Visible = true,
         Dock = DockStyle.Fill,
         Text = StringLookup.GetString(-766094640)
      };
      Controls.Add((Control)panelHost);
      valueEditor = new ValueTableGrid();
      // The grid is fully configured before it is added to the panel and before RefreshTable is
      // called at the end of this method.
      valueEditor.SetXAxisSetting(XAxisSettObj);
      valueEditor.SetYAxisSetting(YAxisSettObj);
      valueEditor.SetTableSetting(DataTableSettObj);
      valueEditor.SetXIndex(XAxisDataSourceIndex);
      valueEditor.SetYIndex(YAxisDataSourceIndex);
      valueEditor.SetXIndexSetting(XAxisDataSourceSettObj);
      valueEditor.SetYIndexSetting(YAxisDataSourceSettObj);
      valueEditor.SetColumnCountSetting(XAxisSizeSettObj);
      valueEditor.SetRowCountSetting(YAxisSizeSettObj);
      valueEditor.SetInterpolationSetting(InterpolateModeSettObj);
      valueEditor.SetRealtimeData(RealtimeDataHandler);
      valueEditor.SetViewMode(TableColor);
      // The show-description flag goes to SetHasHistory, the chart flag to isModified, the history
      // flag to SetSettingsSubscribed and ResistanceSensor to SetResistanceConverter.
      valueEditor.SetHasHistory(GetShowDescription());
      valueEditor.SetSettingsHandler(SettingsHandler);
      valueEditor.SetCursorOverlay(FreezeFrameHandler);
      valueEditor.isModified = GetShowChart();
      valueEditor.SetSettingsSubscribed(GetShowHistory());
      valueEditor.SetResistanceConverter(ResistanceSensor);
      valueEditor.Location = new Point(0, 0);
      valueEditor.Visible = true;
      // Selection changes on the grid drive the curve editor's visibility through
      // OnValueEditorVisibleChanged.
      valueEditor.AddSelectionChangedHandler(new EventHandler(OnValueEditorVisibleChanged));
      panelHost.Controls.Add((Control)valueEditor);
      curveEditor = new CurveEditor();
      curveEditor.SetRealtimeData(RealtimeDataHandler);
      curveEditor.SetTableSource(valueEditor);
      curveEditor.Width = ScaleManager.ScaleInt(400);
      curveEditor.Height = ScaleManager.ScaleInt(200);
      // Starts hidden; it is shown only once the grid reports a selection highlight.
      curveEditor.Visible = false;
      // A DataText equal to this literal gives the curve a title with the "mqs." prefix; any other
      // text is used unchanged.
      if (DataText == "Dummy LTC String")
         curveEditor.SetTitle("mqs.Dummy LTC String"); else
         curveEditor.SetTitle(DataText);
      curveEditor.Name = Name;
      panelHost.Controls.Add((Control)curveEditor);
      // Requires a parent at Load; from then on the control's width tracks the parent's width
      // minus a scaled 20.
      Parent.SizeChanged += new EventHandler(OnParentSizeChanged);
      // Any grid change re-runs the full label layout.
      valueEditor.AddChangedHandler((object sender, EventArgs e) => { RefreshLayout(); });
      RealtimeDataHandler.ItemAvailabilityUpdateEvent += new EventHandler(OnItemAvailabilityUpdated);
      DataTableSettObj.SettingChanged += new EventHandler(OnPrimarySettingChanged);
      valueEditor.RefreshTable();
   }

   public string DataText {
      get => title;
      set => title = value;
   }

   public string XAxisText {
      get => topNote;
      set => topNote = value;
   }

   public string YAxisText {
      get => bottomNote;
      set => bottomNote = value;
   }

   /// <summary>
   /// Rebuilds all labels around the grid and resizes the control; called on grid changes,
   /// availability updates and curve visibility toggles.
   /// </summary>
   public void RefreshLayout() {
      // Before Load the panel and grid do not exist yet, so layout is skipped.
      if (panelHost == null)
         return;
      // Labels are rebuilt from scratch each time: the previous ones are removed and disposed so
      // that repeated refreshes do not stack controls.
      panelHost.Controls.Remove(titleLabel);
      panelHost.Controls.Remove(topNoteLabel);
      panelHost.Controls.Remove(bottomNoteLabel);
      panelHost.Controls.Remove(helpLabel);
      titleLabel?.Dispose();
      topNoteLabel?.Dispose();
      bottomNoteLabel?.Dispose();
      helpLabel?.Dispose();
      // Captions become "label [unit]" from the realtime parameter at the grid's current index,
      // e.g. label Speed with unit km/h gives "Speed [km/h]". With no parameter, the previous
      // caption is kept.
      if (RealtimeDataHandler[valueEditor.GetXIndex()] != null)
         XAxisText = RealtimeDataHandler[valueEditor.GetXIndex()].GetFullLabel() + " [" + RealtimeDataHandler[valueEditor.GetXIndex()].GetUnitLabel() + "]";
      if (RealtimeDataHandler[valueEditor.GetYIndex()] != null)
         YAxisText = RealtimeDataHandler[valueEditor.GetYIndex()].GetFullLabel() + " [" + RealtimeDataHandler[valueEditor.GetYIndex()].GetUnitLabel() + "]";
      panelHost.Text = Name;
      valueEditor.Top = ScaleManager.ScaleInt(30);
      valueEditor.Left = ScaleManager.ScaleInt(35);
      valueEditor.Visible = true;
      helpLabel = new HelpLabel {
         Width = ScaleManager.ScaleInt(15),
         BackColor = Color.Transparent
      };
      // A help tooltip is attached only when the table setting has a name.
      if (valueEditor.GetTableSetting().Name != string.Empty)
         HelpHandler.AddDynamicHelpToolTipToCtrl(helpLabel, valueEditor.GetTableSetting().Name);
      helpLabel.Top = ScaleManager.ScaleInt(12);
      helpLabel.Left = ScaleManager.ScaleInt(12);
      helpLabel.Visible = helpLabel.Enabled;
      panelHost.Controls.Add((Control)helpLabel);
      titleLabel = new Label();
      titleLabel.Text = UnitSettings.ReplaceUnitPlaceholders(DataText);
      // Label width is the measured text width plus a scaled 40 of padding.
      titleLabel.Width = TextRenderer.MeasureText(titleLabel.Text, titleLabel.Font).Width + ScaleManager.ScaleInt(40);
      titleLabel.Height = ScaleManager.ScaleInt(14);
      titleLabel.BackColor = Color.Transparent;
      titleLabel.Top = valueEditor.Top - ScaleManager.ScaleInt(15);
      titleLabel.Left = 35 + valueEditor.Width / ScaleManager.ScaleInt(2) - titleLabel.Width / ScaleManager.ScaleInt(2) + ScaleManager.ScaleInt(100);
      titleLabel.Visible = true;
      panelHost.Controls.Add((Control)titleLabel);
      // The X-axis caption goes below the grid only if it is non-empty and the column count
      // exceeds ScaleInt(1), which is one column at unscaled size.
      if (XAxisText != string.Empty && valueEditor.GetColumnCount() > ScaleManager.ScaleInt(1)) {
         topNoteLabel = new Label();
         topNoteLabel.MouseEnter += new EventHandler(OnTopNoteMouseEnter);
         topNoteLabel.MouseLeave += new EventHandler(OnNoteMouseLeave);
         topNoteLabel.Text = XAxisText;
         topNoteLabel.TextAlign = ContentAlignment.TopCenter;
         topNoteLabel.Width = TextRenderer.MeasureText(topNoteLabel.Text, topNoteLabel.Font).Width + ScaleManager.ScaleInt(10);
         topNoteLabel.BackColor = Color.Transparent;
         topNoteLabel.Top = valueEditor.Bottom + ScaleManager.ScaleInt(5);
         topNoteLabel.Left = 35 + valueEditor.Width / ScaleManager.ScaleInt(2) - topNoteLabel.Width / ScaleManager.ScaleInt(2);
         topNoteLabel.Visible = true;
         panelHost.Controls.Add((Control)topNoteLabel);
      }
      // The Y-axis caption is a vertical label drawn bottom-up, shown under the same non-empty and
      // count rules using the row count.
      if (YAxisText != string.Empty && valueEditor.GetRowCount() > ScaleManager.ScaleInt(1)) {
         bottomNoteLabel = new VerticalLabel();
         bottomNoteLabel.MouseEnter += new EventHandler(OnBottomNoteMouseEnter);
         bottomNoteLabel.MouseLeave += new EventHandler(OnNoteMouseLeave);
         bottomNoteLabel.Text = YAxisText;
         bottomNoteLabel.TextDrawMode = CaltaVex.DrawMode.BottomUp;
         Size size = TextRenderer.MeasureText(bottomNoteLabel.Text, bottomNoteLabel.Font);
         // The measured width is the text's length once turned upright. If it exceeds the grid
         // height minus 5, a hyphen and a line break are inserted at the middle. With a
         // 24-character caption and ScaleInt(2) returning 2, the break comes after character 12.
         if (size.Width > valueEditor.Height - ScaleManager.ScaleInt(5)) {
            bottomNoteLabel.Text = YAxisText.Insert(YAxisText.Length / ScaleManager.ScaleInt(2), "-" + Environment.NewLine);
            size = TextRenderer.MeasureText(bottomNoteLabel.Text, bottomNoteLabel.Font);
         }
         // Because the text is rotated, the label's height comes from the text width and its left
         // offset from the text height. This places the label just left of the grid, centred
         // vertically on it.
         bottomNoteLabel.Height = size.Width + ScaleManager.ScaleInt(10);
         bottomNoteLabel.Visible = true;
         bottomNoteLabel.Top = valueEditor.Top + valueEditor.Height / ScaleManager.ScaleInt(2) - bottomNoteLabel.Height / ScaleManager.ScaleInt(2);
         bottomNoteLabel.Left = valueEditor.Left - size.Height - ScaleManager.ScaleInt(6);
         panelHost.Controls.Add((Control)bottomNoteLabel);
      }
      // The curve editor sits below the grid and is never narrower than 500.
      curveEditor.Top = valueEditor.Bottom + ScaleManager.ScaleInt(30);
      curveEditor.Left = ScaleManager.ScaleInt(10);
      curveEditor.Width = Math.Max(valueEditor.Width - curveEditor.Left + valueEditor.Left, 500);
      if (curveEditor.Visible)
         curveEditor.Invalidate();
      // The control's height ends below whichever of the curve editor or the grid is the lowest
      // visible part.
      if (curveEditor.Visible)
         Height = curveEditor.Bottom + ScaleManager.ScaleInt(17); else
         Height = valueEditor.Bottom + ScaleManager.ScaleInt(25);
   }

   void OnTopNoteMouseEnter(object sender, EventArgs e) => HoverTooltip.ShowIfEnabled(this, topNoteLabel.Location, BuildTooltip(valueEditor.GetXIndex()), null);

   void OnNoteMouseLeave(object sender, EventArgs e) => HoverTooltip.HideFor(this);

   void OnBottomNoteMouseEnter(object sender, EventArgs e) => HoverTooltip.ShowIfEnabled(this, bottomNoteLabel.Location, BuildTooltip(valueEditor.GetYIndex()), null);

   /// <summary>
   /// Builds the hover tooltip for the realtime parameter at index e. Returns null when the
   /// parameter is missing or there is no text to show. With two or more value labels the text is
   /// extended, e.g. labels Off and On give "text ~Off - On".
   /// </summary>
   MenuEntry BuildTooltip(int e) {
      EcuParameter parameter = RealtimeDataHandler?[e];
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

   /// <summary>
   /// Wired to the grid's selection change. When the curve's visibility differs from the grid's
   /// highlight state, it is toggled and the layout refreshed, since the control height depends on
   /// it. Otherwise a visible curve is only redrawn.
   /// </summary>
   public void OnValueEditorVisibleChanged(object sender, EventArgs e) {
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

   /// <summary>
   /// Building is deferred to Load: the control grows to 1000 by 1000 and InitializePanel runs
   /// then, so properties assigned after construction but before Load take effect.
   /// </summary>
   void InitializeComponent() {
      SuspendLayout();
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      Name = "ucFenleLinPreformattedLegend";
      Size = new Size(150, 159);
      Load += (object sender, EventArgs e) => {
         Size = new Size(1000, 1000);
         BackColor = Color.Transparent;
         InitializePanel();
      };
      ResumeLayout(false);
   }

   /// <summary>
   /// Keeps a scaled 20-pixel margin against the parent's width.
   /// </summary>
   void OnParentSizeChanged(object sender, EventArgs e) => Width = Parent.Width - ScaleManager.ScaleInt(20);

   /// <summary>
   /// Captions are read from RealtimeDataHandler, so an availability change re-runs the layout.
   /// </summary>
   void OnItemAvailabilityUpdated(object sender, EventArgs e) => RefreshLayout();

   /// <summary>
   /// A change to the table setting only redraws the curve; the labels are left as they are.
   /// </summary>
   void OnPrimarySettingChanged(object sender, EventArgs e) => curveEditor.Invalidate();
}
}
