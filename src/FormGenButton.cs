/*
 * Sizes a flat rounded button to fit its text and styles it when the control is created.
 * UpdateSize runs again on handle creation and on text, font or padding changes. Height is the
 * measured text height plus scaled padding. Width follows the text plus a scaled margin, and the
 * image when present, unless a fixed width is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaltaVex {
public sealed class FormGenButton : FlatRoundButton {
    /// <summary>
    /// Holds the last auto-computed size; stays Size.Empty until text exists, and is not updated
    /// while a fixed width is in force.
    /// </summary>
    public Size CalculatedSize = Size.Empty;

    /// <summary>
    /// -1 means the width follows the content; any other value is assigned to Width directly.
    /// </summary>
    private int _menuWidth = -1;
    /// <summary>
    /// Unscaled vertical padding added to the measured text height.
    /// </summary>
    private int _menuHeight = 8;

    public FormGenButton() {
    }

    protected override void OnCreateControl() {
        NormalBackColor = Color.FromArgb(55, 55, 60);
        Font = new Font(ThemeApplier.Fonts.SmallBoldFont, FontStyle.Regular);
        Cursor = Cursors.Hand;
        ForeColor = System.Drawing.Color.White;
        BorderWidth = 1;
        BorderColor = Color.FromArgb(61, 61, 61);
        UpdateSize();
        base.OnCreateControl();
    }

    protected override void OnHandleCreated(EventArgs e) {
        base.OnHandleCreated(e);
        UpdateSize();
    }

    public int GetFixedWidth() { return _menuWidth; }
    public void SetFixedWidth(int value) {
        _menuWidth = value;
        // Going back to -1 re-measures the content; a fixed value skips measurement and leaves
        // CalculatedSize as it was.
        if (_menuWidth == -1) {
            UpdateSize();
        } else {
            Width = _menuWidth;
        }
    }

    public int GetPadding() { return _menuHeight; }
    public void SetPadding(int value) {
        _menuHeight = value;
        UpdateSize();
    }

    private void UpdateSize() {
        // With empty text, size is left unchanged.
        if (string.IsNullOrEmpty(Text)) {
            return;
        }

        Size textSize = TextRenderer.MeasureText(Text, Font);
        int px = ScaleManager.ScaleInt(32);
        int py = ScaleManager.ScaleInt(GetPadding());

        // Calculate required height
        Height = textSize.Height + py;

        // Calculate width only if not fixed (-1 indicates auto-width based on content)
        if (GetFixedWidth() == -1) {
            if (Image != null) {
                // For example, a text width of 50 and an image width of 16 at unit scale gives 50
                // + 6 + 16 + 32 = 104.
                Width = textSize.Width + ScaleManager.ScaleInt(6) + Image.Width + px;
            } else {
                Width = textSize.Width + px;
            }

            CalculatedSize = new Size(Width, Height);
        }
    }

    protected override void OnTextChanged(EventArgs e) {
        base.OnTextChanged(e);
        UpdateSize();
    }

    protected override void OnFontChanged(EventArgs e) {
        base.OnFontChanged(e);
        UpdateSize();
    }
}
}
