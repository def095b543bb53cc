/*
 * Provides WinForms pieces for editing ECU settings. SettingDescriptor wraps a name, display text
 * and index, optionally with an ECU setting, a scope filter and an enabled flag, and builds
 * display text from them. TableGroupBox is a themed group box that can paint stacked frames behind
 * a table area. DialogButton maps a stored style onto colours from the theme palette, and
 * EditorTheme2 holds fixed editor colours and font settings. LinkedRTSelectControl shows a
 * realtime channel's label in a read-only box, lets the user pick another channel through a
 * dialog, writes the chosen index into a linked setting and then raises its change event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Threading;

public sealed class SettingDescriptor
{
    /// <summary>
    /// Setting is assigned only by the four-argument constructor and stays null after the
    /// three-argument one.
    /// </summary>
    public readonly FenleLin.ECUCom.ECUSetting Setting;
    private string name;
    private string text;
    private int index;
    private bool enabled;
    /// <summary>
    /// A null filter means every scope matches.
    /// </summary>
    private Func<SettingsCatalog.SettingScope, bool> filter;

    public SettingDescriptor(string name, string text, int index)
    {
        SetName(name);
        SetText(text);
        SetIndex(index);
    }

    public SettingDescriptor(string name, string text, int index, 
        FenleLin.ECUCom.ECUSetting setting) : 
        this(name, text, index)
    {
        Setting = setting;
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string name)
    {
        this.name = name;
    }

    public string GetText()
    {
        return text;
    }

    public void SetText(string text)
    {
        this.text = text;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool enabled)
    {
        this.enabled = enabled;
    }

    public Func<SettingsCatalog.SettingScope, bool> GetFilter()
    {
        return filter;
    }

    public void SetFilter(Func<SettingsCatalog.SettingScope, bool> filter)
    {
        this.filter = filter;
    }

    /// <summary>
    /// The result depends only on the filter: true when no filter is set, otherwise whatever the
    /// filter returns for the scope.
    /// </summary>
    public bool Matches(SettingsCatalog.SettingScope scope, bool force)
    {
        if (GetFilter() != null)
        {
            if (!GetFilter()(scope))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns false only when the descriptor is disabled and force is false.
    /// </summary>
    public bool ShouldApply(bool force)
    {
        if (IsEnabled())
        {
            return true;
        }
        if (force)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The setting's value, wrapped in looked-up delimiters, is appended only when a setting exists
    /// and its value string is non-empty. A looked-up marker is added last when the descriptor is
    /// enabled.
    /// </summary>
    public string BuildDisplayText()
    {
        string displayText = GetText();
        if (Setting != null)
        {
            if (Setting.ValueString != string.Empty)
            {
                displayText = displayText + StringLookup.GetString(-765987775) + Setting.ValueString + StringLookup.GetString(-766025061);
            }
        }
        if (IsEnabled())
        {
            displayText += StringLookup.GetString(-766160449);
        }
        return displayText;
    }

    /// <summary>
    /// Falls back to the plain text under the same conditions that make BuildDisplayText leave out
    /// the value.
    /// </summary>
    public string GetDisplayValue()
    {
        if (Setting != null && Setting.ValueString != string.Empty)
        {
            return Setting.ValueString;
        }
        return GetText();
    }
}
public sealed class TableGroupBox : main.FenleLinGroupBox
{
    public Rectangle TableRect;
    public Rectangle ZAxisRect;
    public bool Draw4DIndication;
    public Color ShadowColor = Color.FromArgb(64, 64, 64);

    public TableGroupBox()
    {
        // The fill starts as ShadowColor, which is also the colour SetHighlighted returns to.
        SetBorderColor(Color.WhiteSmoke);
        BackColor = Color.Transparent;
        SetFillColor(ShadowColor);
        ForeColor = Color.White;
        Font = new Font(StringLookup.GetString(-766021353), 8f);
        // Border width scales with the display; the first offset in OnPaint is a fixed 6 px.
        BorderWidth = ScaleManager.ScaleInt(1);
        SetTabbed(false);
    }

    /// <summary>
    /// Draws three stacked rectangles starting 6 px down-right of TableRect, each moved 2 scaled
    /// px back up-left. For example, at scale 1 they sit at +6, +4 and +2. Each is painted after
    /// the base panel, so it lies on top of it.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (Draw4DIndication)
        {
            Rectangle staticFrame = TableRect;
            staticFrame.Offset(6, 6);
            e.Graphics.FillRectangle(Brushes.Gray, staticFrame);
            e.Graphics.DrawRectangle(Pens.Black, staticFrame);
            staticFrame.Offset(-ScaleManager.ScaleInt(2), -ScaleManager.ScaleInt(2));
            e.Graphics.FillRectangle(Brushes.Gray, staticFrame);
            e.Graphics.DrawRectangle(Pens.Black, staticFrame);
            staticFrame.Offset(-ScaleManager.ScaleInt(2), -ScaleManager.ScaleInt(2));
            e.Graphics.FillRectangle(Brushes.Gray, staticFrame);
            e.Graphics.DrawRectangle(Pens.Black, staticFrame);
        }
    }

    public void SetColor(Color color)
    {
        SetFillColor(color);
    }

    /// <summary>
    /// Turning the highlight off restores ShadowColor, not a colour passed earlier to SetColor. The
    /// highlight is red with alpha 200, so the control behind partly shows through.
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        if (highlighted)
        {
            SetFillColor(Color.FromArgb(200, 255, 0, 0));
            return;
        }
        SetFillColor(ShadowColor);
    }
}
namespace CaltaVex {
public sealed partial class DialogButton : FlatRoundButton
{
    /// <summary>
    /// The four flat styles, and the names the dialogs give them: the accept buttons take the
    /// navigation (OK) colour, the cancel and close buttons the discouraged (fault) colour.
    /// </summary>
    public enum ButtonStyle
    {
        STYLE_FROM_ECUSCRIPT_THEME,
        FLAT_NORMAL,
        FLAT_NAVIGATION,
        FLAT_DISCOURAGED,
        FLAT_EMPHASIZED,
        Default = FLAT_NORMAL,
        Normal = FLAT_NORMAL,
        ENormal = FLAT_NORMAL,
        Success = FLAT_NAVIGATION,
        Accept = FLAT_NAVIGATION,
        Green = FLAT_NAVIGATION,
        Highlight = FLAT_NAVIGATION,
        NormalActive = FLAT_NAVIGATION,
        Danger = FLAT_DISCOURAGED,
        Cancel = FLAT_DISCOURAGED,
        Red = FLAT_DISCOURAGED,
        CloseActive = FLAT_DISCOURAGED,
        Warning = FLAT_EMPHASIZED,
    }

    /// <summary>
    /// Starts at the enum's first member, STYLE_FROM_ECUSCRIPT_THEME. That value always differs
    /// from FLAT_NORMAL, so the constructor's SetStyle call passes its equality check and stores
    /// FLAT_NORMAL.
    /// </summary>
    ButtonStyle currentStyle;

    public DialogButton()
    {
        Font = ThemeApplier.Fonts.SmallBoldFont;
        Cursor = Cursors.Hand;
        SetStyle(ButtonStyle.FLAT_NORMAL);
        Size = new Size(122, 28);
        // Reapplies the stored style from the current palette after Size is set; ApplyStyle only
        // recolours and changes nothing else.
        ApplyStyle(ButtonStyle.STYLE_FROM_ECUSCRIPT_THEME);
    }

    protected override TextFormatFlags GetTextFormatFlags()
    {
        // WordBreak lets a caption too long for the 122 by 28 default size wrap onto a second line
        // instead of being cut off.
        return TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter 
            | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
    }

    /// <summary>
    /// ApplyStyle recolours but does not store the style; only SetStyle does that. Passing
    /// STYLE_FROM_ECUSCRIPT_THEME rereads the stored style, so a later call with that value
    /// replaces a one-off recolour. If the stored style is STYLE_FROM_ECUSCRIPT_THEME itself, no
    /// case matches and the colours stay as they were.
    /// </summary>
    public void ApplyStyle(ButtonStyle style)
    {
        if (style == ButtonStyle.STYLE_FROM_ECUSCRIPT_THEME)
        {
            style = GetStyle();
        }
        switch(style)
        {
        case ButtonStyle.FLAT_NORMAL:
            NormalBackColor = ThemeApplier.Palette.Gauge.Status.NeutralColor;
            ForeColor = ThemeApplier.Palette.Gauge.Text.LabelColor;
            BorderColor = ControlPaint.Light(ThemeApplier.Palette.Gauge.Status.NeutralColor);
            break;
        case ButtonStyle.FLAT_NAVIGATION:
            NormalBackColor = ThemeApplier.Palette.Gauge.Status.OkColor;
            ForeColor = ThemeApplier.Palette.Gauge.Text.TitleColor;
            BorderColor = ControlPaint.Light(ThemeApplier.Palette.Gauge.Status.OkColor);
            break;
        case ButtonStyle.FLAT_DISCOURAGED:
            NormalBackColor = ThemeApplier.Palette.Gauge.Status.FaultColor;
            ForeColor = ThemeApplier.Palette.Gauge.Text.ValueColor;
            BorderColor = ControlPaint.Light(ThemeApplier.Palette.Gauge.Status.FaultColor);
            break;
        case ButtonStyle.FLAT_EMPHASIZED:
            NormalBackColor = ThemeApplier.Palette.Gauge.Status.WarningColor;
            ForeColor = ThemeApplier.Palette.Gauge.Text.UnitColor;
            BorderColor = ControlPaint.Light(ThemeApplier.Palette.Gauge.Status.WarningColor);
            break;
        }
        // These run after the switch so the hover and pressed colours follow the new back colour:
        // pressed is the lightest shade and hover one step lighter.
        FlatAppearance.MouseDownBackColor = ControlPaint.LightLight(NormalBackColor);
        FlatAppearance.MouseOverBackColor = ControlPaint.Light(NormalBackColor);
    }

    public ButtonStyle GetStyle()
    {
        return currentStyle;
    }

    public void SetStyle(ButtonStyle style)
    {
        // An unchanged style returns early, with no recolour and no repaint.
        if (currentStyle == style)
        {
            return;
        }
        currentStyle = style;
        ApplyStyle(ButtonStyle.STYLE_FROM_ECUSCRIPT_THEME);
        Invalidate();
    }

    protected override void OnCreateControl()
    {
        // Font and cursor are set again once the control exists, and the border is removed,
        // overriding the border the style cases assign a colour to.
        base.OnCreateControl();
        Font = ThemeApplier.Fonts.SmallBoldFont;
        Cursor = Cursors.Hand;
        BorderWidth = 0;
    }
}
}
/// <summary>
/// Fixed RGB colours; only the two font family names are read through StringLookup, once when the
/// class is first used.
/// </summary>
public static class EditorTheme2
{
    public static readonly Color EditorBackground = Color.FromArgb(30, 30, 30);
    public static readonly Color SidebarBackground = Color.FromArgb(37, 37, 38);
    public static readonly Color ToolbarBackground = Color.FromArgb(45, 45, 48);
    public static readonly Color HoverBackground = Color.FromArgb(51, 51, 55);
    public static readonly Color PrimaryText = Color.FromArgb(228, 228, 228);
    public static readonly Color SecondaryText = Color.FromArgb(150, 150, 150);
    public static readonly Color KeywordColor = Color.FromArgb(86, 156, 214);
    public static readonly Color ControlKeywordColor = Color.FromArgb(197, 134, 192);
    public static readonly Color StringColor = Color.FromArgb(206, 145, 120);
    public static readonly Color NumberColor = Color.FromArgb(181, 206, 168);
    public static readonly Color CommentColor = Color.FromArgb(106, 153, 85);
    public static readonly Color LineNumberColor = Color.FromArgb(180, 180, 180);
    public static readonly Color FunctionColor = Color.FromArgb(220, 220, 170);
    public static readonly Color VariableColor = Color.FromArgb(155, 220, 254);
    public static readonly Color TypeColor = Color.FromArgb(78, 201, 176);
    public static readonly Color MethodColor = Color.FromArgb(220, 220, 170);
    public static readonly Color SelectionColor = Color.FromArgb(38, 79, 120);
    public static readonly Color MenuBackground = Color.FromArgb(40, 40, 40);
    public static readonly Color TabBackground = Color.FromArgb(37, 37, 38);
    public static readonly Color DisabledText = Color.FromArgb(133, 133, 133);
    public static readonly Color ErrorColor = Color.FromArgb(255, 80, 80);
    public static readonly Color WarningColor = Color.FromArgb(255, 200, 50);
    public static readonly Color LightText = Color.FromArgb(220, 220, 220);
    public static readonly Color InfoColor = Color.FromArgb(100, 200, 255);
    public static readonly Color DangerColor = Color.FromArgb(255, 80, 80);
    public static readonly Color PanelBackground = Color.FromArgb(37, 37, 38);
    public static readonly Color ForegroundText = Color.FromArgb(212, 212, 212);
    public static readonly Color AccentDarkColor = Color.FromArgb(4, 57, 94);
    public static readonly Color BorderColor = Color.FromArgb(62, 62, 66);
    public static readonly Color HoverBorderColor = Color.FromArgb(78, 78, 80);
    public static readonly Color AccentColor = Color.FromArgb(0, 122, 204);
    public static readonly Color CriticalColor = Color.FromArgb(200, 60, 60);
    public static readonly Color SuccessColor = Color.FromArgb(50, 160, 80);
    public static readonly Color ErrorBackground = Color.FromArgb(60, 30, 30);
    public static readonly Color WarningBackground = Color.FromArgb(60, 55, 25);
    public static readonly String FontFamily = StringLookup.GetString(-766032282);
    public static readonly Int32 FontSize = 11;
    public static readonly String FallbackFontFamily = StringLookup.GetString(-766032267);
    public static readonly Int32 SmallFontSize = 9;
}
namespace FenleLin.ECUGuiCtrl {
public sealed class LinkedRTSelectControl : UserControl
{
    TextBox textBox1;
    CaltaVex.FormGenButton button1;
    public FenleLin.ECUCom.ECURealtimeDataHandler rtDataHandler;
    FenleLin.ECUCom.ECUSetting setting;
    /// <summary>
    /// Backing delegate for IndexChangedEvent; it is invoked only from UserLoadTargetChannel.
    /// </summary>
    EventHandler settingChanged;
    /// <summary>
    /// Index of the selected realtime channel. It is 0 until a selection is made, and SelectByIndex
    /// also falls back to it when an id has no item.
    /// </summary>
    int index;
    /// <summary>
    /// Passed to the picker dialog to limit which channels it offers.
    /// </summary>
    public FenleLin.ECUCom.ECUSetting.ControllerId SelectionMode = FenleLin.ECUCom.ECUSetting.ControllerId.ANY;

    public LinkedRTSelectControl(FenleLin.ECUCom.ECURealtimeDataHandler realtimeData = null, Boolean withButton = true)
    {
        this.rtDataHandler = realtimeData;
        Height = ScaleManager.ScaleInt(20);
        Width = ScaleManager.ScaleInt(240);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
        textBox1 = new TextBox();
        textBox1.MouseEnter += TextBox1_MouseEnter;
        textBox1.MouseLeave += TextBox1_MouseLeave;
        textBox1.Height = Height;
        // At scale 1 the box takes 190 of the 240 px width and the button sits 2 px right of it,
        // from 192 to 222. Anchoring keeps both in place when the control is resized.
        textBox1.Width = ScaleManager.ScaleInt(190);
        textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        textBox1.ReadOnly = true;
        if (withButton)
        {
            button1 = new CaltaVex.FormGenButton();
            button1.Height = Height;
            button1.Width = ScaleManager.ScaleInt(30);
            button1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            button1.Left = textBox1.Right + 2;
            button1.Text = StringLookup.GetString(-766047350);
            button1.Click += Button1_Click;
            Controls.Add(button1);
        }
        // Without realtime data the control never hears about availability changes, and
        // SelectByIndex and RefreshText index rtDataHandler directly.
        if (rtDataHandler != null)
        {
            rtDataHandler.ItemAvailabilityUpdateEvent += RealtimeData_ItemAvailabilityUpdateEvent;
        }
        Controls.Add(textBox1);
    }

    /// <summary>
    /// Lock-free add: each pass combines the handler into the value read earlier and swaps it in
    /// only if the field still holds that value. If another thread changed the field in between,
    /// CompareExchange returns the newer list and the loop retries with it.
    /// </summary>
    public void AddValueChanged(EventHandler EH)
    {
        EventHandler originalValue;
        EventHandler cameFromValue = settingChanged;
        do
        {
            originalValue = cameFromValue;
            EventHandler newValue = (EventHandler)Delegate.Combine(originalValue, EH);
            cameFromValue = Interlocked.CompareExchange(ref settingChanged, newValue, originalValue);
        } while (cameFromValue != originalValue);
    }

    /// <summary>
    /// Same retry loop as AddValueChanged. Removing a handler that is not subscribed leaves the
    /// list as it is.
    /// </summary>
    public void RemoveValueChanged(EventHandler EH)
    {
        EventHandler originalValue;
        EventHandler cameFromValue = settingChanged;
        do
        {
            originalValue = cameFromValue;
            EventHandler newValue = (EventHandler)Delegate.Remove(originalValue, EH);
            cameFromValue = Interlocked.CompareExchange(ref settingChanged, newValue, originalValue);
        } while (cameFromValue != originalValue);
    }

    /// <summary>
    /// Subscribers hear only about picks the user makes in the dialog; Link, setting reloads and
    /// SelectByIndex called from code stay silent.
    /// </summary>
    public event EventHandler IndexChangedEvent
    {
        add { AddValueChanged(value); }
        remove { RemoveValueChanged(value); }
    }

    public FenleLin.ECUCom.ECUSetting Setting
    {
        get { return setting; }
    }

    /// <summary>
    /// The setter only stores the index; unlike SelectByIndex it neither validates it, writes it to
    /// the setting nor refreshes the text.
    /// </summary>
    public int SelectedIndex
    {
        get { return GetIndex(); }
        set { SetIndex(value); }
    }

    /// <summary>
    /// Offers only the PDM's channels in the picker (SelectionMode Pdm1) instead of every channel.
    /// </summary>
    public bool ShowOnlyPDMItems
    {
        get { return SelectionMode == FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1; }
        set { SelectionMode = value ? FenleLin.ECUCom.ECUSetting.ControllerId.Pdm1 : FenleLin.ECUCom.ECUSetting.ControllerId.ANY; }
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    private void TextBox1_MouseLeave(object sender, EventArgs e)
    {
        HoverTooltip.HideFor(this);
    }

    private void TextBox1_MouseEnter(object sender, EventArgs e)
    {
        // The tooltip describes the current index, so it follows the latest selection each time
        // the mouse enters the box.
        HoverTooltip.ShowIfEnabled(this, textBox1.Location, GetDescriptionItem(GetIndex()), null);
    }

    MenuEntry GetDescriptionItem(int channelIndex)
    {
        // With no rtDataHandler attached, item is null and no tooltip entry is produced.
        EcuParameter item = rtDataHandler?[channelIndex];
        if (item == null)
        {
            return null;
        }
        string description;
        ParameterStore.GetInstance().TryGetTextByKey(channelIndex, ParameterStore.ParameterCategory.RTValue, out description);
        String[] allNames = item.GetValueLabels();
        // The value labels are added to the description only when the item has more than one.
        if (allNames.Length > 1)
        {
            description = description + StringLookup.GetString(-765987981) + String.Join(StringLookup.GetString(-766035404), allNames);
        }
        // Covers a lookup that produced no text and added no labels; in that case no tooltip entry
        // is produced.
        if (String.IsNullOrEmpty(description))
        {
            return null;
        }
        MenuEntry rtnval = new MenuEntry();
        rtnval.SetPrimaryText(item.GetFullLabel());
        rtnval.SetSecondaryText(description);
        return rtnval;
    }

    void UserLoadTargetChannel()
    {
        string preSelectedValuePathString = null;
        if (Setting != null)
        {
            preSelectedValuePathString = Setting.Name;
        }
        // The dialog gets the current index and the linked setting's name to preselect, plus
        // SelectionMode. A return of -1 means nothing was picked, and the selection stays
        // unchanged.
        int loadTarget = FenleLin.Dialogs.SelectLogChannelsDialog.PickChannelIndex(rtDataHandler, GetIndex(), preSelectedValuePathString, SelectionMode, null, false);
        if (loadTarget != (-1))
        {
            SelectByIndex(loadTarget);
            // Fires only after SelectByIndex has updated the bound setting, so handlers read
            // the new value.
            settingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An id with no item falls back to 0. For example, an unknown id of 999 stores 0 and also
    /// writes 0 into a linked setting. The setting is written only when its value differs, so an
    /// unchanged selection leaves it untouched.
    /// </summary>
    public void SelectByIndex(int id)
    {
        if (rtDataHandler[id] == null)
        {
            SetIndex(0);
        } else
        {
            SetIndex(id);
        }
        if (setting != null)
        {
            if (setting.ValueIntNoScaleNativeUnit != GetIndex())
            {
                setting.ValueIntNoScaleNativeUnit = GetIndex();
            }
        }
        RefreshText();
    }

    /// <summary>
    /// When no item exists at the index, the box keeps its previous text.
    /// </summary>
    public void RefreshText()
    {
        if (rtDataHandler[GetIndex()] != null)
        {
            textBox1.Text = rtDataHandler[GetIndex()].GetFullLabel();
        }
    }

    /// <summary>
    /// Marks the setting as used and selects its stored index right away. The subscription then
    /// keeps the box in step whenever the setting is loaded again.
    /// </summary>
    public void Link(FenleLin.ECUCom.ECUSetting setting)
    {
        this.setting = setting;
        setting.SettingUsed = true;
        SelectByIndex(this.setting.ValueIntNoScaleNativeUnit);
        this.setting.SettingLoaded += Setting_SettingLoaded;
    }

    private void Setting_SettingLoaded(object sender, EventArgs e)
    {
        // A reload may change the stored index, so the selection and text are rebuilt from it;
        // this write-back does not raise IndexChangedEvent.
        SelectByIndex(setting.ValueIntNoScaleNativeUnit);
    }

    private void Button1_Click(object sender, EventArgs e)
    {
        UserLoadTargetChannel();
    }

    /// <summary>
    /// If available items change, the text in the textbox needs to be updated!
    /// </summary>
    private void RealtimeData_ItemAvailabilityUpdateEvent(object sender, EventArgs e)
    {
        RefreshText();
    }
}
}
/// <summary>
/// Carries a single channel index that can be read and changed after construction.
/// </summary>
public sealed class IndexChangedEventArgs : EventArgs
{
    private int index;

    public IndexChangedEventArgs(int index)
    {
        SetIndex(index);
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }
}
