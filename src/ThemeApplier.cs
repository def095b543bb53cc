/// <summary>
/// Restyles a Windows Forms control tree. ApplyThemeRecursive suspends layout on the root, passes
/// the root and then every descendant, depth-first, to ApplyTheme, and finally resumes layout and
/// repaints. ApplyTheme swaps each control's font family for that of Fonts.SmallFont and gives tree
/// views and buttons extra styling from the nested Palette and Fonts classes, whose public static
/// fields are shared by every caller.
/// </summary>
internal sealed class ThemeApplier {
    public static string DefaultFontName = StringLookup.GetString(-766302200);
    public static System.Drawing.Color DefaultForeColor = System.Drawing.Color.Black;
    public static System.Drawing.Color DarkBackColor = System.Drawing.Color.FromArgb(25, 25, 25);
    public static string PrefixText = string.Empty;
    public static string SuffixText = string.Empty;
    public static void ApplyThemeRecursive(System.Windows.Forms.Control root) {
        // Suspending the root defers its layout pass while many child fonts change, so it lays out
        // once at the end rather than after each change.
        root.SuspendLayout();
        try {
            ApplyTheme(root);
            foreach (System.Windows.Forms.Control child in GetDescendants(root)) {
                ApplyTheme(child);
            }
        } finally {
            // Because this runs in finally, layout resumes and the tree repaints even if
            // ApplyTheme throws; true makes ResumeLayout perform the pending layout and makes
            // Invalidate repaint the child controls as well.
            root.ResumeLayout(true);
            root.Invalidate(true);
        }
    }
    /// <summary>
    /// A lazy recursive iterator that yields in pre-order: a child, then all of its descendants,
    /// then the next child, with recursion as deep as the nesting.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> GetDescendants(System.Windows.Forms.Control root) {
        foreach (System.Windows.Forms.Control child in root.Controls) {
            yield return child;
            foreach (System.Windows.Forms.Control descendant in GetDescendants(child)) {
                yield return descendant;
            }
        }
    }
    private static void ApplyTheme(System.Windows.Forms.Control control) {
        // Only this control itself is skipped; GetDescendants still yields its children, so they
        // are themed as usual.
        if (control is ChannelListControl) {
            return;
        }
        // Keeps each control's own size and style but replaces the family, so a 12-point bold
        // label stays 12-point bold in SmallFont's family; a new Font is created for every
        // control.
        control.Font = new System.Drawing.Font(ThemeApplier.Fonts.SmallFont.FontFamily, control.Font.Size, control.Font.Style);
        ScrollableTreeView treeView = control as ScrollableTreeView;
        if (treeView != null) {
            // Tree views keep that family and size but are forced bold, then return before the
            // button checks.
            treeView.Font = new System.Drawing.Font(ThemeApplier.Fonts.SmallFont.FontFamily, control.Font.Size, System.Drawing.FontStyle.Bold);
            return;
        }
        // CaltaVex.DialogButton is checked before Button so the more specific styling wins and the Button
        // branch never runs for it.
        CaltaVex.DialogButton styledButton = control as CaltaVex.DialogButton;
        if (styledButton != null) {
            styledButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            // A transparent border of zero width leaves no visible edge; the text is centred, and
            // the shared SmallBoldFont instance replaces the size-preserving font set above.
            styledButton.FlatAppearance.BorderColor = System.Drawing.Color.Transparent;
            styledButton.FlatAppearance.BorderSize = 0;
            styledButton.ForeColor = ThemeApplier.Palette.TextColor;
            styledButton.Font = ThemeApplier.Fonts.SmallBoldFont;
            styledButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            return;
        }
        System.Windows.Forms.Button button = control as System.Windows.Forms.Button;
        if (button != null) {
            button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            // The border colour comes from Palette.BorderColor, but BorderSize 0 keeps it from
            // being drawn; unlike the branch above, TextAlign is left unchanged.
            button.FlatAppearance.BorderColor = ThemeApplier.Palette.BorderColor;
            button.FlatAppearance.BorderSize = 0;
            button.ForeColor = ThemeApplier.Palette.TextColor;
            button.Font = ThemeApplier.Fonts.SmallBoldFont;
        }
    }
    /// <summary>
    /// These colours are mutable public static fields; ApplyTheme reads only TextColor and
    /// BorderColor from them.
    /// </summary>
    public static class Palette {
        public static System.Drawing.Color BackgroundColor = System.Drawing.Color.FromArgb(40, 44, 52);
        public static System.Drawing.Color TextColor = System.Drawing.Color.FromArgb(255, 255, 255);
        public static System.Drawing.Color ButtonColor = System.Drawing.Color.FromArgb(60, 64, 72);
        public static System.Drawing.Color HoverColor = System.Drawing.Color.FromArgb(80, 84, 92);
        public static System.Drawing.Color PanelColor = System.Drawing.Color.FromArgb(54, 59, 64);
        public static System.Drawing.Color AccentColor = System.Drawing.Color.FromArgb(186, 73, 47);
        public static System.Drawing.Color HeaderColor = System.Drawing.Color.FromArgb(55, 58, 62);
        public static System.Drawing.Color GridColor = System.Drawing.Color.FromArgb(61, 61, 61);
        public static System.Drawing.Color AlertColor = System.Drawing.Color.Red;
        public static System.Drawing.Color DarkSurfaceColor = System.Drawing.Color.FromArgb(25, 25, 25);
        public static System.Drawing.Color BorderColor = System.Drawing.Color.FromArgb(20, 20, 20);
        public static class Gauge {
            public static class Text {
                public static System.Drawing.Color LabelColor = System.Drawing.Color.White;
                public static System.Drawing.Color TitleColor = System.Drawing.Color.White;
                public static System.Drawing.Color ValueColor = System.Drawing.Color.White;
                public static System.Drawing.Color UnitColor = System.Drawing.Color.White;
            }
            public static class Status {
                public static System.Drawing.Color NeutralColor = System.Drawing.Color.FromArgb(55, 55, 60);
                public static System.Drawing.Color OkColor = System.Drawing.Color.FromArgb(0, 192, 0);
                public static System.Drawing.Color FaultColor = System.Drawing.Color.FromArgb(220, 53, 69);
                public static System.Drawing.Color WarningColor = System.Drawing.Color.DarkOrange;
            }
        }
    }
    public sealed class Fonts {
        /// <summary>
        /// All four fonts use one family key and GraphicsUnit.Point and differ only in size (8, 8,
        /// 9, 10) and style; each is created once and shared by every control it is assigned to.
        /// </summary>
        public static System.Drawing.Font SmallFont = new System.Drawing.Font(StringLookup.GetString(-766021353), 8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        public static System.Drawing.Font SmallBoldFont = new System.Drawing.Font(StringLookup.GetString(-766021353), 8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        public static System.Drawing.Font BodyFont = new System.Drawing.Font(StringLookup.GetString(-766021353), 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        public static System.Drawing.Font LargeFont = new System.Drawing.Font(StringLookup.GetString(-766021353), 10f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
    }
}
