/*
 * Sets up a Scintilla control as a dark-themed code editor using the C++ lexer, with colors from
 * EditorTheme2 and keyword lists built from EntryCatalog. ConfigureEditor is the setup entry
 * point: it applies base styles, lexer styles, keyword lists, margins, the error marker and
 * indicator, brace styles and autocomplete limits, then hooks OnInsertCheck so new lines copy the
 * current line's indentation. Each ConfigureEditor call adds that handler again, so calling it
 * twice on one editor appends the indentation twice. HighlightBraces reads the caret position once
 * per call, so it has to run again after the caret moves for the highlight to follow.
 * ResetKeywords rewrites only keyword list 3.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ScintillaNET;
using System.Linq;

public static class EditorConfiguration
{
    public static void ConfigureEditor(Scintilla p_editor)
    {
        // Configure general editor behaviour
        p_editor.Technology = Technology.DirectWrite;
        p_editor.BufferedDraw = false;
        p_editor.TabWidth = 4;
        p_editor.UseTabs = false;
        p_editor.IndentWidth = 4;
        p_editor.WrapMode = WrapMode.None;
        // The lexer name decides which style numbers the Style.Cpp constants below refer to.
        p_editor.LexerName = "cpp";

        // Configure the default style
        for (int i = 0; i <= 32; i++)
        {
            // Styles 0 through 32 inclusive get the same font and colors first; the lexer-specific
            // assignments below run afterwards, so they override only the properties they set and
            // keep the rest from here.
            p_editor.Styles[i].Font = "Consolas";
            p_editor.Styles[i].SizeF = 10.5f;
            p_editor.Styles[i].ForeColor = EditorTheme2.PrimaryText;
            p_editor.Styles[i].BackColor = EditorTheme2.EditorBackground;
            continue;
        }

        p_editor.SelectionBackColor = EditorTheme2.SelectionColor;
        p_editor.CaretForeColor = EditorTheme2.LightText;
        p_editor.CaretLineBackColor = EditorTheme2.MenuBackground;
        p_editor.CaretLineLayer = Layer.Base;

        // Configure lexer styles
        p_editor.Styles[Style.Cpp.CommentLine].ForeColor = EditorTheme2.CommentColor;
        p_editor.Styles[Style.Cpp.CommentLine].Italic = true;
        p_editor.Styles[Style.Cpp.Number].ForeColor = EditorTheme2.NumberColor;
        p_editor.Styles[Style.Cpp.Word].ForeColor = EditorTheme2.KeywordColor;
        p_editor.Styles[Style.Cpp.Word].Bold = true;

        p_editor.Styles[Style.Cpp.Operator].ForeColor = EditorTheme2.LineNumberColor;
        p_editor.Styles[Style.Cpp.Identifier].ForeColor = EditorTheme2.PrimaryText;

        p_editor.Styles[Style.Cpp.Verbatim].ForeColor = EditorTheme2.FunctionColor;

        p_editor.Styles[Style.Cpp.Regex].ForeColor = EditorTheme2.TypeColor;
        p_editor.Styles[Style.Cpp.Regex].Bold = true;
        p_editor.Styles[Style.Cpp.CommentLineDoc].ForeColor = EditorTheme2.TypeColor;
        p_editor.Styles[Style.Cpp.CommentLineDoc].Bold = true;

        // Set keywords
        p_editor.SetKeywords(3, "include define if else endif ifdef ifndef pragma");
        // The first argument picks which of the lexer's keyword lists is filled; each list is one
        // space-separated string, so the names from EntryCatalog are joined with spaces.
        p_editor.SetKeywords(0, string.Join(" ", EntryCatalog.BaseKeys));
        p_editor.SetKeywords(1, string.Join(" ", EntryCatalog.TypeEntries.Select(get => get.GetName())));
        p_editor.SetKeywords(2, string.Join(" ", EntryCatalog.ModeEntries.Select(get => get.GetName())));

        // Configure line numbers
        p_editor.Margins[0].Type = MarginType.Number;
        p_editor.Margins[0].Width = 40;
        p_editor.Margins[0].BackColor = EditorTheme2.TabBackground;
        p_editor.Styles[Style.LineNumber].ForeColor = EditorTheme2.BorderColor;
        p_editor.Styles[Style.LineNumber].BackColor = EditorTheme2.TabBackground;
        p_editor.Styles[Style.LineNumber].Font = "Consolas";
        p_editor.Styles[Style.LineNumber].SizeF = 9.5f;

        // Configure marker margin
        p_editor.Margins[1].Type = MarginType.Symbol;
        p_editor.Margins[1].Width = 16;
        // Mask bit 0 admits only marker 0, the circle configured below, into this symbol margin.
        p_editor.Margins[1].Mask = 1u;
        p_editor.Margins[1].BackColor = EditorTheme2.TabBackground;

        // Configure marker
        p_editor.Markers[0].Symbol = MarkerSymbol.Circle;
        p_editor.Markers[0].SetForeColor(EditorTheme2.ErrorColor);
        p_editor.Markers[0].SetBackColor(EditorTheme2.ErrorColor);

        // Configure indicator style
        p_editor.Indicators[8].Style = IndicatorStyle.Squiggle;
        p_editor.Indicators[8].ForeColor = EditorTheme2.ErrorColor;
        p_editor.Indicators[8].Under = true;

        // Configure brace matching
        p_editor.Styles[Style.BraceLight].ForeColor = EditorTheme2.WarningColor;
        p_editor.Styles[Style.BraceLight].BackColor = Color.FromArgb(50, 50, 60);
        p_editor.Styles[Style.BraceLight].Bold = true;
        p_editor.Styles[Style.BraceBad].ForeColor = EditorTheme2.ErrorColor;
        p_editor.Styles[Style.BraceBad].Bold = true;

        // Configure autocomplete
        p_editor.AutoCMaxHeight = 12;
        p_editor.AutoCMaxWidth = 50;
        // PerformSort has Scintilla sort the autocomplete list itself, so callers can pass words
        // in any order.
        p_editor.AutoCOrder = Order.PerformSort;

        // Configure smart indentation
        p_editor.InsertCheck += OnInsertCheck;
    }

    /// <summary>
    /// Runs before Scintilla inserts text; when the inserted text ends in a line break, it appends
    /// the leading spaces and tabs of the line holding the insertion point, so the new line starts
    /// at the same indent. Example: pressing Enter on "    x = 1;" turns "\r\n" into "\r\n    ".
    /// </summary>
    private static void OnInsertCheck(object sender, InsertCheckEventArgs e)
    {
        // Any other insertion, such as a typed character or a paste not ending in a line break,
        // passes through unchanged.
        if (!e.Text.EndsWith("\r") && !e.Text.EndsWith("\n") && !e.Text.EndsWith("\r\n"))
        {
            return;
        }

        Scintilla ed = (Scintilla)sender;
        int lineNum = ed.LineFromPosition(e.Position);
        string lineText = ed.Lines[lineNum].Text;
        string indent = string.Empty;

        int i;
        string chars = lineText;
        // The scan stops at the first character that is not a space or tab, so only leading
        // whitespace is copied, with tabs and spaces kept in their order.
        for (i = 0; i < chars.Length; i++)
        {
            char ch = chars[i];
            if (ch != ' ' && ch != '\t')
            {
                break;
            }

            indent += ch;
        }

        e.Text += indent;
    }

    /// <summary>
    /// Restores only keyword list 3 to the preprocessor words; lists 0 to 2 keep whatever was last
    /// set.
    /// </summary>
    public static void ResetKeywords(Scintilla p_editor)
    {
        // Set keywords
        p_editor.SetKeywords(3, "include define if else endif ifdef ifndef pragma");
    }

    /// <summary>
    /// The character just before the caret is checked first and wins over the one at the caret; a
    /// brace with a partner gets BraceLight on both, one without gets BraceBad, and if neither spot
    /// holds a brace the highlight is cleared with -1, -1. Example: text "(a)" with the caret at 3
    /// highlights positions 2 and 0.
    /// </summary>
    public static void HighlightBraces(Scintilla p_editor)
    {
        // Check for matching braces
        int pos = p_editor.CurrentPosition;
        // At position 0 there is no previous character, so only the character at the caret is
        // checked.
        if (pos > 0)
        {
            if (IsBrace(p_editor.GetCharAt(pos - 1)) == true)
            {
                int braceMatch = p_editor.BraceMatch(pos - 1);
                if (braceMatch != -1)
                {
                    p_editor.BraceHighlight(pos - 1, braceMatch);
                }
                else
                {
                    p_editor.BraceBadLight(pos - 1);
                }

                return;
            }
        }

        // The length check keeps GetCharAt from reading past the end when the caret sits at the
        // end of the text.
        if (pos < p_editor.TextLength && IsBrace(p_editor.GetCharAt(pos)) == true)
        {
            int braceMatch = p_editor.BraceMatch(pos);
            if (braceMatch != -1)
            {
                p_editor.BraceHighlight(pos, braceMatch);
            }
            else
            {
                p_editor.BraceBadLight(pos);
            }

            return;
        }

        p_editor.BraceHighlight(-1, -1);
    }

    /// <summary>
    /// Only round and curly braces count; square brackets are not matched or highlighted.
    /// </summary>
    private static bool IsBrace(int ch)
    {
        if (ch == '(' || ch == ')' || ch == '{' || ch == '}')
        {
            return true;
        }

        return false;
    }
}
