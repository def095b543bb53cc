/*
 * Sets up a Scintilla control as a themed code editor and provides two helpers that act on the
 * caret. ConfigureEditor applies the shared font and colours to every style, fills the five
 * keyword sets read by the named lexer, and defines the margins, markers and squiggle indicators.
 * It also attaches OnInsertCheck, so each new line copies the current line's indentation.
 * TryGotoIndent and HighlightBraces keep no state and read only the caret position and the text.
 */
using ScintillaNET;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

public static class EditorConfigurator
{
    /// <summary>
    /// Call this once per editor, because it subscribes OnInsertCheck. A second call on the same
    /// control attaches the handler twice, and the indentation is then appended twice.
    /// </summary>
    public static void ConfigureEditor(Scintilla editor, TokenCounter tokenCounter)
    {
        editor.Technology = Technology.DirectWrite;
        editor.BufferedDraw = false;

        editor.TabWidth = 4;
        editor.UseTabs = false;
        editor.IndentWidth = 4;

        editor.WrapMode = WrapMode.None;
        editor.ViewWhitespace = WhitespaceMode.Invisible;
        editor.EdgeMode = EdgeMode.None;
        editor.LexerName = "fenlelin_lua";

        // The order matters here. Styles 0 to 32 (32 is Scintilla's default style) first get the
        // same font and base colours. The lines below then change only colour and weight, so every
        // token style keeps the shared font.
        for (int style = 0; style <= 32; style++)
        {
            editor.Styles[style].Font = EditorTheme2.FontFamily;
            editor.Styles[style].Size = EditorTheme2.FontSize;
            editor.Styles[style].ForeColor = EditorTheme2.PrimaryText;
            editor.Styles[style].BackColor = EditorTheme2.EditorBackground;
        }

        editor.SelectionBackColor = EditorTheme2.SelectionColor;
        editor.CaretForeColor = EditorTheme2.LightText;
        editor.CaretLineBackColor = EditorTheme2.MenuBackground;
        editor.CaretLineLayer = Layer.Base;

        editor.Styles[0].ForeColor = EditorTheme2.PrimaryText;
        editor.Styles[0].BackColor = EditorTheme2.EditorBackground;
        editor.Styles[1].ForeColor = EditorTheme2.CommentColor;
        editor.Styles[1].Italic = true;
        editor.Styles[2].ForeColor = EditorTheme2.CommentColor;
        editor.Styles[2].Italic = true;
        editor.Styles[3].ForeColor = EditorTheme2.CommentColor;
        editor.Styles[3].Italic = true;
        editor.Styles[4].ForeColor = EditorTheme2.NumberColor;
        editor.Styles[5].ForeColor = EditorTheme2.KeywordColor;
        editor.Styles[5].Bold = true;
        editor.Styles[6].ForeColor = EditorTheme2.StringColor;
        editor.Styles[7].ForeColor = EditorTheme2.StringColor;
        editor.Styles[8].ForeColor = EditorTheme2.StringColor;
        editor.Styles[12].ForeColor = EditorTheme2.StringColor;
        // Style 12 is the only string style that also gets its own background.
        editor.Styles[12].BackColor = Color.FromArgb(60, 30, 30);
        editor.Styles[9].ForeColor = EditorTheme2.VariableColor;
        editor.Styles[10].ForeColor = EditorTheme2.LineNumberColor;
        editor.Styles[11].ForeColor = EditorTheme2.PrimaryText;
        editor.Styles[13].ForeColor = EditorTheme2.MethodColor;
        editor.Styles[14].ForeColor = EditorTheme2.TypeColor;
        editor.Styles[14].Bold = true;
        editor.Styles[15].ForeColor = EditorTheme2.VariableColor;
        editor.Styles[15].Bold = true;
        editor.Styles[16].ForeColor = EditorTheme2.ControlKeywordColor;
        editor.Styles[20].ForeColor = Color.FromArgb(200, 200, 100);

        // Each keyword set is one space-separated string, so a name containing a space would
        // become two keywords. Sets are addressed by index 0 to 4.
        editor.SetKeywords(0, string.Join(" ", FieldTables.Keywords));

        IEnumerable<string> fieldNames = FieldTables.TopLevelFields.Select(x => x.GetSsid());
        IEnumerable<string> topLevelNames = fieldNames.Concat(FieldTables.TopLevelGroups.Select(group => group.GetSsid()));
        editor.SetKeywords(1, string.Join(" ", topLevelNames));

        IEnumerable<string> extraNames = FieldTables.ExtraGroups.Select(x => x.GetSsid());
        editor.SetKeywords(2, string.Join(" ", extraNames));

        // The group names are read only when this method runs, so groups added to tokenCounter
        // afterwards do not reach set 3.
        List<string> groupNames = tokenCounter.GetGroupNames();
        editor.SetKeywords(3, string.Join(" ", groupNames));

        editor.SetKeywords(4, "TIME");

        editor.Margins[0].Type = MarginType.Number;
        editor.Margins[0].Width = 50;
        editor.Margins[0].BackColor = EditorTheme2.TabBackground;
        // Style.LineNumber is Scintilla's reserved style 33, outside the loop above. It therefore
        // needs its own font here and is drawn one point smaller than the text.
        editor.Styles[(int)Style.LineNumber].ForeColor = EditorTheme2.DisabledText;
        editor.Styles[(int)Style.LineNumber].BackColor = EditorTheme2.TabBackground;
        editor.Styles[(int)Style.LineNumber].Font = EditorTheme2.FontFamily;
        editor.Styles[(int)Style.LineNumber].Size = EditorTheme2.FontSize - 1;

        editor.Margins[1].Type = MarginType.Symbol;
        editor.Margins[1].Width = 20;
        editor.Margins[1].Sensitive = true;
        // Bits 0, 1 and 2 let markers 0 (error circle), 1 (warning arrow) and 2 (bookmark) appear
        // in this margin. Sensitive makes a click here raise MarginClick instead of moving the
        // caret.
        editor.Margins[1].Mask = (1 << 0) | (1 << 1) | (1 << 2);
        editor.Margins[1].BackColor = EditorTheme2.TabBackground;

        editor.Markers[0].Symbol = MarkerSymbol.Circle;
        editor.Markers[0].SetForeColor(EditorTheme2.ErrorColor);
        editor.Markers[0].SetBackColor(EditorTheme2.ErrorColor);

        editor.Markers[1].Symbol = MarkerSymbol.ShortArrow;
        editor.Markers[1].SetForeColor(EditorTheme2.WarningColor);
        editor.Markers[1].SetBackColor(EditorTheme2.WarningColor);

        editor.Markers[2].Symbol = MarkerSymbol.Bookmark;
        editor.Markers[2].SetForeColor(EditorTheme2.AccentColor);
        editor.Markers[2].SetBackColor(EditorTheme2.AccentColor);

        editor.Indicators[8].Style = IndicatorStyle.Squiggle;
        editor.Indicators[8].ForeColor = EditorTheme2.ErrorColor;
        editor.Indicators[8].Under = true;

        editor.Indicators[9].Style = IndicatorStyle.Squiggle;
        editor.Indicators[9].ForeColor = EditorTheme2.WarningColor;
        editor.Indicators[9].Under = true;

        // Styles 34 and 35 are Scintilla's brace-highlight and bad-brace styles, which
        // BraceHighlight and BraceBadLight use in HighlightBraces.
        editor.Styles[34].ForeColor = EditorTheme2.InfoColor;
        editor.Styles[34].BackColor = Color.FromArgb(50, 50, 60);
        editor.Styles[34].Bold = true;

        editor.Styles[35].ForeColor = EditorTheme2.DangerColor;
        editor.Styles[35].Bold = true;

        editor.AutoCMaxHeight = 15;
        editor.AutoCMaxWidth = 60;
        // PerformSort makes Scintilla sort the completion list itself, so words can be supplied in
        // any order.
        editor.AutoCOrder = Order.PerformSort;

        editor.InsertCheck += OnInsertCheck;
    }


    /// <summary>
    /// Runs before Scintilla inserts text and may change e.Text. Only insertions that end in a line
    /// break are changed. The spaces and tabs at the start of the line holding the insertion point
    /// are appended to the break. For example, pressing Enter in the line '    x = 1' inserts the
    /// break plus four spaces. The whole leading whitespace is copied even when the insertion point
    /// is inside it.
    /// </summary>
    private static void OnInsertCheck(object sender, InsertCheckEventArgs e)
    {

        if (!e.Text.EndsWith("\r") && !e.Text.EndsWith("\r\n") && !e.Text.EndsWith("\n"))
        {
            return;
        }

        Scintilla editor = (Scintilla)sender;

        int lineIndex = editor.LineFromPosition(e.Position);

        string lineText = editor.Lines[lineIndex].Text;

        string indent = string.Empty;

        for (int i = 0; i < lineText.Length; ++i)
        {
            char ch = lineText[i];
            if (ch != ' ' && ch != '\t')
            {
                break;
            }
            indent += ch;
        }

        e.Text += indent;
    }


    /// <summary>
    /// Moves the caret to the first character that is not a space or tab when the caret sits inside
    /// that leading whitespace. It returns true only when it moved the caret, and does nothing when
    /// skip is set or text is selected. Example: for the line '    foo' starting at 100 with the
    /// caret at 102, column is 2 and indentLength is 4, so the caret goes to 104. At 104 or later
    /// it returns false.
    /// </summary>
    public static bool TryGotoIndent(Scintilla editor, bool skip)
    {
        if (skip)
        {
            return false;
        }

        if (editor.SelectionStart != editor.SelectionEnd)
        {
            return false;
        }

        int position = editor.CurrentPosition;
        int lineIndex = editor.LineFromPosition(position);
        string lineText = editor.Lines[lineIndex].Text;
        int lineStart = editor.Lines[lineIndex].Position;

        int column = position - lineStart;
        int indentLength = 0;
        string text = lineText;
        for (int i = 0; i < text.Length; ++i)
        {
            char ch = text[i];
            if (ch != ' ' && ch != '\t')
            {
                break;
            }
            ++indentLength;
        }

        if (column < indentLength)
        {
            editor.GotoPosition(lineStart + indentLength);
            return true;
        }

        return false;
    }


    /// <summary>
    /// The character before the caret is checked first, so when the caret sits between ')' and '('
    /// the ')' wins. An unmatched brace gets the bad-brace style. If neither side is a brace,
    /// passing InvalidPosition twice clears the previous highlight.
    /// </summary>
    public static void HighlightBraces(Scintilla editor)
    {
        int position = editor.CurrentPosition;

        if (position > 0 && IsBrace(editor.GetCharAt(position - 1)))
        {
            int match = editor.BraceMatch(position - 1);
            if (match != Scintilla.InvalidPosition)
            {
                editor.BraceHighlight(position - 1, match);
            }
            else
            {
                editor.BraceBadLight(position - 1);
            }
        }
        else if (position < editor.TextLength && IsBrace(editor.GetCharAt(position)))
        {
            int match = editor.BraceMatch(position);
            if (match != Scintilla.InvalidPosition)
            {
                editor.BraceHighlight(position, match);
            }
            else
            {
                editor.BraceBadLight(position);
            }
        }
        else
        {
            editor.BraceHighlight(Scintilla.InvalidPosition, Scintilla.InvalidPosition);
        }
    }

    /// <summary>
    /// Takes an int because GetCharAt returns a character code. Only round, square and curly braces
    /// count.
    /// </summary>
    private static bool IsBrace(int c)
    {
        switch (c)
        {
            case '(':
            case ')':
            case '[':
            case ']':
            case '{':
            case '}':
                return true;
        }
        return false;
    }

}
