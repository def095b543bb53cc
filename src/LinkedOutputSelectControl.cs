/*
 * A WinForms composite control shows one choice from a list of indexed output-function options and
 * binds it to an ECU setting. A rounded label shows the option text and holds a chevron picture,
 * and the Select button or a double-click on the label opens the selection dialog. Link reads the
 * setting's integer value and SetValue keeps it: SetValue replaces any index missing from the
 * options with 10, writes the result back to the setting if it differs, then refreshes the text.
 * The changed handlers run after a dialog choice or a chevron click, but not on Link or when the
 * setting loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenleLin.ECUCom;
using CaltaVex;
using FenleLin.Helpers;

namespace FenleLin.ECUGuiCtrl
{
public sealed class LinkedOutputSelectControl : Control
{
    private Label valueLabel;
    private FormGenButton selectButton;
    private PictureBox chevronPicture;
    public SettingGUIOneLineControl guiItem;
    private ECUSetting setting;
    /// <summary>
    /// The changed and handleCreated delegates are kept by hand through the Add/Remove methods
    /// below, in place of declared events.
    /// </summary>
    private EventHandler changed;
    private int selectedValue;
    private int cornerRadius = 5;
    private EventHandler handleCreated;
    private List<OutputFunctionTextIndex> options = new List<OutputFunctionTextIndex>();

    public LinkedOutputSelectControl()
    {
        Height = ScaleManager.ScaleInt(21);
        Width = ScaleManager.ScaleInt(380);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        cornerRadius = ScaleManager.ScaleInt(3);
        valueLabel = new Label();
        valueLabel.AutoSize = false;
        valueLabel.Height = Height;
        valueLabel.BackColor = Color.White;
        valueLabel.ForeColor = Color.Black;
        valueLabel.Width = ScaleManager.ScaleInt(300);
        valueLabel.TextAlign = ContentAlignment.MiddleLeft;
        valueLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        valueLabel.Font = ThemeApplier.Fonts.SmallFont;
        valueLabel.Resize += OnLabelResize;
        chevronPicture = new PictureBox();
        chevronPicture.Image = ImageResources.GetBitmap20();
        chevronPicture.SizeMode = PictureBoxSizeMode.CenterImage;
        chevronPicture.Size = ScaleManager.ScaleSize(new Size(16, 16));
        chevronPicture.Cursor = Cursors.Default;
        chevronPicture.Click += OnChevronClick;
        valueLabel.Controls.Add(chevronPicture);
        // This sends window message 211 to the label with wParam 2, and puts the chevron width in
        // the high 16 bits of lParam (16 pixels becomes 16 << 16 = 1048576 before scaling).
        SendMessage(valueLabel.Handle, 211, (IntPtr)2, (IntPtr)(chevronPicture.Width << 16));


        selectButton = new FormGenButton();
        selectButton.Height = Height;
        selectButton.Width = ScaleManager.ScaleInt(60);
        selectButton.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
        selectButton.Left = valueLabel.Right + 4;
        selectButton.Text = "Select";
        selectButton.Click += OnSelectButtonClick;

        // This handler reads Setting.ParentSettingsHandler, so a double-click before Link has run
        // throws on the null setting.
        valueLabel.DoubleClick += (sender, e) => ShowSelectionDialog(Setting.ParentSettingsHandler);


        Controls.Add(selectButton);
        Controls.Add(valueLabel);
        UpdateLayout();
        UpdateRegion();
    }

    public void AddChangedHandler(EventHandler handler)
    {
        changed = (EventHandler) Delegate.Combine(changed, handler);
    }

    public void RemoveChangedHandler(EventHandler handler)
    {
        changed = (EventHandler) Delegate.Remove(changed, handler);
    }

    public ECUSetting Setting => setting;

    /// <summary>
    /// Setting stores the value as given, with no option check and no write-back to the setting.
    /// Use SetValue for that.
    /// </summary>
    public int SelectedOutputFunction
    {
        get => selectedValue;
        set => selectedValue = value;
    }

    /// <summary>
    ///     Style of bar end (0 = square, 20 = very round)
    /// </summary>
    [DefaultValue(5)]
    public int CornerRadius
    {
        get => cornerRadius;
        set => cornerRadius = value;
    }

    /// <summary>
    ///     Maximum length of values in the list
    /// </summary>
    private int GetMaxTextWidth() => options.Max(e => TextRenderer.MeasureText(e.Name, ThemeApplier.Fonts.SmallFont).Width);

    private void UpdateLayout()
    {
        // The chevron goes flush against the label's right client edge and is centred vertically
        // on this control, not on the label.
        chevronPicture.Location = new Point(valueLabel.ClientSize.Width - chevronPicture.Width,
            GraphicsHelpers.GetVerticalCenterOffset(chevronPicture, this));
        selectButton.Left = valueLabel.Right + 4;
    }

    /// <summary>
    /// The selection is forced to 10 whether or not 10 is an option, that value is written to the
    /// setting, and then the changed handlers run.
    /// </summary>
    public void NotifyChanged()
    {
        SetValue(10);
        changed?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateRegion()
    {
        if (valueLabel == null) return;
        var rect = valueLabel.ClientRectangle;
        // Region.FromHrgn builds its own region from the GDI handle, so the handle is deleted
        // right after. The old Region is disposed only once the label holds its replacement.
        var rgn = CreateRoundRectRgn(0, 0, rect.Width, rect.Height, cornerRadius, cornerRadius);
        var old = valueLabel.Region;
        valueLabel.Region = Region.FromHrgn(rgn);
        old?.Dispose();
        DeleteObject(rgn);
        valueLabel.Invalidate();
    }

    /// <inheritdoc />
    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
    }


    public void AddHandleCreatedHandler(EventHandler handler)
    {
        handleCreated = (EventHandler) Delegate.Combine(handleCreated, handler);
    }

    public void RemoveHandleCreatedHandler(EventHandler handler)
    {
        handleCreated = (EventHandler) Delegate.Remove(handleCreated, handler);
    }

    /// <inheritdoc />
    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // Layout runs again here, because the label's client size and this control's size can
        // differ from their values at construction.
        UpdateLayout();
        handleCreated?.Invoke(this, EventArgs.Empty);
    }


    private void ShowSelectionDialog(ECUSettingsHandler settingsHandler)
    {
        var value =
            EcuSelectionDialog.SelectSetting(options, SelectedOutputFunction,
                settingsHandler);
        // A dialog result of -1 leaves the value and the setting alone and raises no change.
        if (value == -1) return;
        SetValue(value);
        changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    ///     Updates the current value
    /// </summary>
    private void SetValue(int value)
    {
        if ((!ContainsOption(value)))
            SelectedOutputFunction = 10;
        else
            SelectedOutputFunction = value;

        // The setting is assigned only when its stored value differs from the coerced one, so an
        // equal value is left untouched.
        if (setting.ValueIntNoScaleNativeUnit != SelectedOutputFunction)
            setting.ValueIntNoScaleNativeUnit = SelectedOutputFunction;

        UpdateText();
    }

    /// <summary>
    ///     Assigns the text to the label
    /// </summary>
    public void UpdateText()
    {
        valueLabel.Text = GetOptionText(SelectedOutputFunction);
        // The chevron shows only when the selection is not 10.
        if (SelectedOutputFunction == 10)
            chevronPicture.Visible = false;
        else
            chevronPicture.Visible = true;
    }

    /// <summary>
    ///     Assigns the setting for this control
    /// </summary>
    public void Link(ECUSetting ecuSetting)
    {
        setting = ecuSetting;
        ecuSetting.SettingUsed = true;
        SetValue(setting.ValueIntNoScaleNativeUnit);
        // Each call adds another SettingLoaded subscription, and none is ever removed, so linking
        // twice makes every load run SetValue twice.
        setting.SettingLoaded += OnSettingLoaded;
    }

    private void OnSettingLoaded(object sender, EventArgs e)
    {
        SetValue(setting.ValueIntNoScaleNativeUnit);
    }

    /// <summary>
    ///     Verifies if <paramref name="index" /> exists
    /// </summary>
    private bool ContainsOption(int index)
    {
        foreach (var option in options)
            if (option.Index == index)
                return true;

        return false;
    }

    /// <summary>
    ///     Returns the text value of a specified value
    /// </summary>
    public string GetOptionText(int index)
    {
        foreach (var option in options)
            if (option.Index == index)
                return option.NameWithUserText;

        return StringLookup.GetString(-766053389);
    }

    public List<OutputFunctionTextIndex> SelectableOutputItems
    {
        get => options;
        // The list is stored by reference, so later edits by the caller change what ContainsOption
        // and the dialog see. The displayed text is not refreshed here.
        set => options = value;
    }

    private void OnLabelResize(object sender, EventArgs e)
    {
        UpdateRegion();
    }

    private void OnChevronClick(object sender, EventArgs e)
    {
        // Clicking the chevron resets the selection through NotifyChanged; it does not open the
        // dialog.
        NotifyChanged();
    }

    private void OnSelectButtonClick(object sender, EventArgs e)
    {
        ShowSelectionDialog(Setting.ParentSettingsHandler);
    }

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateRoundRectRgn
    (
        int left,
        int top,
        int right,
        int bottom,
        int widthEllipse,
        int heightEllipse
    );

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr handle);

    /// <summary>
    /// The CombineRgn and CreateRectRgn imports are not called anywhere in this class.
    /// </summary>
    [DllImport("gdi32.dll")]
    private static extern int CombineRgn
    (
        IntPtr destination,
        IntPtr source1,
        IntPtr source2,
        int mode
    );

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateRectRgn
    (
        int left,
        int top,
        int right,
        int bottom
    );

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage
    (
        IntPtr hWnd,
        int msg,
        IntPtr wParam,
        IntPtr lParam
    );
}
}
