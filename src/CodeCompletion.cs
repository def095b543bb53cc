/*
 * Provides autocompletion, call tips and hover text for a ScintillaNET editor, drawing names from
 * EntryCatalog, ValueTable and the error parser. Typed characters go to OnCharAdded, which chooses
 * between member completion after "motec.", ordinary word completion and call tips. Opening a list
 * records completionStart, and OnAutoCompleted later reads it to remove leftover typed text or to
 * expand a macro body with selectable markers. RebuildItems must fill the item lists before any
 * list is shown; the constructor does this. Two small types at the end carry a changed document
 * with a locality flag, and a parse message with its line and column.
 */
using System;
using System.Drawing;
using System.Linq;

public sealed class CodeCompletion {
    private readonly ScintillaNET.Scintilla editor;
    private readonly EditorErrorParser errorParser;
    private System.Collections.Generic.List<string> entryItems;
    private System.Collections.Generic.List<string> motecItems;
    private System.Collections.Generic.Dictionary<string, ChannelDescriptor> entries;
    /// <summary>
    /// Document position where the word being completed begins. ShowCompletion and
    /// ShowMotecCompletion set it, and OnAutoCompleted uses it to work out how many characters to
    /// delete.
    /// </summary>
    private int completionStart;
    public CodeCompletion(ScintillaNET.Scintilla editor, EditorErrorParser analyzer)
    {
        this.editor = editor;
        errorParser = analyzer;
        // Lists are built with string.Join on a space, so the separator must stay ' ' to match.
        this.editor.AutoCSeparator = ' ';
        this.editor.AutoCIgnoreCase = true;
        this.editor.AutoCAutoHide = true;
        this.editor.AutoCDropRestOfWord = true;
        this.editor.AutoCCancelAtStart = false;
        this.editor.AutoCCompleted += OnAutoCompleted;
        RebuildItems();
    }
    /// <summary>
    /// Matches "&amp;_{text}" or "&amp;T_{text}"; group 2 is the inner text that ExpandMarkers
    /// keeps. For example, "f(&amp;_{x})" expands to "f(x)" with a marker at offset 2 of length 1.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex MarkerRegex = new System.Text.RegularExpressions.Regex(@"&(T?_\{([^}]+)\})", System.Text.RegularExpressions.RegexOptions.Compiled);
    /// <summary>
    /// Rebuilds entries, entryItems and motecItems from scratch. A repeated catalog name overwrites
    /// the earlier one in entries, but both still get a row in entryItems.
    /// </summary>
    public void RebuildItems()
    {
        entryItems = new System.Collections.Generic.List<string>();
        entries = new System.Collections.Generic.Dictionary<string, ChannelDescriptor>(System.StringComparer.OrdinalIgnoreCase);
        foreach (var entry in EntryCatalog.GetAllEntries())
        {
            entries[entry.GetName()] = entry;
            entryItems.Add(FormatItem(entry.GetName(), GetImageIndex(entry.GetKind())));
        }

        if (ValueTable.IsLoaded())
        {
            // The "motec" group entry is added only when ValueTable is loaded, so member
            // completion can only be reached from the list when values exist.
            entries["motec"] = new ChannelDescriptor("motec", "Predefined macros for MoTeC's Analysis software.", EntryKind.Group, null);
            entryItems.Add(FormatItem("motec", 5));
        }

        entryItems.Sort(System.StringComparer.OrdinalIgnoreCase);

        motecItems = ValueTable.GetNames().Select(name => FormatItem(name, 5)).ToList();
        motecItems.Sort(System.StringComparer.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Re-runs parsing on the same parser that ShowCompletion and GetHoverText query for per-line
    /// names.
    /// </summary>
    public void ResetProvider() => errorParser.ParseErrors();
    /// <summary>
    /// The order matters: "(" and ")" return early, the "motec." check runs before plain word
    /// completion, and a "." outside a motec context does nothing because it is not a word
    /// character.
    /// </summary>
    public void OnCharAdded(char ch)
    {
        if (ch == '(') { ShowCallTip(); return; }
        if (ch == ')')
        {
            if (editor.CallTipActive) editor.CallTipCancel();
            return;
        }

        if (ch == '.' || char.IsLetterOrDigit(ch) || ch == '_')
        {
            if (TryGetMotecPrefix(out string motecPrefix))
            {
                ShowMotecCompletion(motecPrefix);
                return;
            }
        }

        if (char.IsLetterOrDigit(ch) || ch == '_')
        {
            var prefix = GetWordPrefix();
            if (prefix.Length < 1) return;
            ShowCompletion(prefix);
        }
    }
    /// <summary>
    /// Walks left over identifier characters to find where the member starts, requires a "." just
    /// before it, then walks left again and compares the whole identifier with "motec". Typing
    /// "x+motec.rp" gives the prefix "rp", whereas "mymotec.rp" fails. Right after "motec." the
    /// prefix is empty.
    /// </summary>
    private bool TryGetMotecPrefix(out string motecPrefix)
    {
        motecPrefix = string.Empty;
        int pos = editor.CurrentPosition;
        int p = pos - 1;
        while (p >= 0) { char c = editor.GetCharAt(p); if (!char.IsLetterOrDigit(c) && c != '_') break; p--; }
        int memberStart = p + 1;
        if (p < 0 || editor.GetCharAt(p) != '.') return false;
        int q = p - 1;
        while (q >= 0) { char c = editor.GetCharAt(q); if (!char.IsLetterOrDigit(c) && c != '_') break; q--; }
        int dollarStart = q + 1;
        if (!editor.GetTextRange(dollarStart, p - dollarStart).Equals("motec", StringComparison.OrdinalIgnoreCase)) return false;
        motecPrefix = editor.GetTextRange(memberStart, pos - memberStart);
        return true;
    }
    /// <summary>
    /// AutoCShow gets prefix.Length, so Scintilla itself replaces the typed member prefix on
    /// selection. completionStart is set to the same point, which leaves nothing for
    /// OnAutoCompleted to delete.
    /// </summary>
    private void ShowMotecCompletion(string prefix)
    {
        if (motecItems == null || motecItems.Count == 0) { if (editor.AutoCActive) editor.AutoCCancel(); return; }
        var matches = FilterItems(motecItems, prefix);
        if (matches.Count == 0) { if (editor.AutoCActive) editor.AutoCCancel(); return; }
        var list = string.Join(' '.ToString(), matches);
        completionStart = editor.CurrentPosition - prefix.Length;
        editor.AutoCShow(prefix.Length, list);
    }
    /// <summary>
    /// Merges the names the parser reports up to this line (image 3) with catalog items, dropping
    /// any catalog item whose name matches a parser name so that each name appears once.
    /// </summary>
    private void ShowCompletion(string prefix)
    {
        int line = editor.CurrentLine;
        var perLine = errorParser.GetErrorsUpTo(line).Select(c => FormatItem(c.GetName(), 3)).ToList();
        var active = new System.Collections.Generic.HashSet<string>(errorParser.GetErrorsUpTo(line).Select(c => c.GetName()), System.StringComparer.OrdinalIgnoreCase);
        var pool = new System.Collections.Generic.List<string>(perLine);
        foreach (var g in entryItems) { if (!active.Contains(StripType(g))) pool.Add(g); }
        pool.Sort(System.StringComparer.OrdinalIgnoreCase);
        var matches = FilterItems(pool, prefix);
        if (matches.Count == 0) { if (editor.AutoCActive) editor.AutoCCancel(); return; }
        var list = string.Join(' '.ToString(), matches);
        int wordStart = editor.WordStartPosition(editor.CurrentPosition, true);
        completionStart = wordStart;
        // The length passed is 0, so Scintilla inserts the chosen name after the typed prefix
        // rather than over it; OnAutoCompleted then removes the prefix using completionStart.
        editor.AutoCShow(0, list);
    }
    /// <summary>
    /// Matches on the bare name without its "?n" suffix, ignoring case. Prefix matches come first
    /// and substring matches second, each keeping the input order. With the prefix "in", "int?0"
    /// comes before "print?1". An empty prefix returns a copy of every item.
    /// </summary>
    private static System.Collections.Generic.List<string> FilterItems(System.Collections.Generic.List<string> items, string prefix)
    {
        if (string.IsNullOrEmpty(prefix)) return new System.Collections.Generic.List<string>(items);
        var starts = new System.Collections.Generic.List<string>();
        var contains = new System.Collections.Generic.List<string>();
        foreach (var item in items)
        {
            var bare = StripType(item);
            if (bare.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) starts.Add(item);
            else if (bare.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) >= 0) contains.Add(item);
        }
        starts.AddRange(contains);
        return starts;
    }
    /// <summary>
    /// Runs after Scintilla has inserted the choice, so CurrentPosition is just past the chosen
    /// text. With the prefix "pr" and the choice "print", the text reads "prprint"; the leftover
    /// count is the position minus 5 minus the start, which is 2, and those 2 characters are
    /// deleted.
    /// </summary>
    private void OnAutoCompleted(object sender, ScintillaNET.AutoCSelectionEventArgs args)
    {
        var chosen = args.Text;
        if (chosen.Equals("motec", StringComparison.OrdinalIgnoreCase))
        {
            int expiredLength = editor.CurrentPosition - chosen.Length - completionStart;
            if (expiredLength > 0 && completionStart >= 0)
            {
                editor.DeleteRange(completionStart, expiredLength);
            }

            // Makes sure a "." follows the caret without doubling an existing one, then reopens
            // the list of channel names.
            int s = editor.CurrentPosition;
            if (!(s < editor.TextLength && editor.GetCharAt(s) == '.'))
            {
                editor.InsertText(s, ".");
                editor.GotoPosition(s + 1);
            }
            else editor.GotoPosition(s + 1);
            ShowMotecCompletion(string.Empty);
            return;
        }

        // Names that come only from the parser are not in the catalog, so choice is null and they
        // fall through to the plain prefix removal below.
        var choice = EntryCatalog.GetAllEntries().FirstOrDefault(x => x.GetName().Equals(chosen, StringComparison.OrdinalIgnoreCase));
        if (choice != null && choice.GetKind() == EntryKind.Macro)
        {
            // This count covers both the typed prefix and the inserted name, so the whole word is
            // removed before the macro body replaces it.
            var typed = editor.CurrentPosition - completionStart;
            if (typed > 0 && completionStart >= 0) editor.DeleteRange(completionStart, typed);

            var body = EntryCatalog.LookupLabel(choice.GetName());
            if (!string.IsNullOrEmpty(body)) InsertMacro(body, completionStart);
            return;
        }

        int replaced = editor.CurrentPosition - chosen.Length - completionStart;
        if (replaced > 0) editor.DeleteRange(completionStart, replaced);
    }
    /// <summary>
    /// Puts the current line's leading whitespace in place of each "&lt;i&gt;" and converts line
    /// endings to the editor's EOL. Afterwards it selects the first marker's text, or puts the
    /// caret at the "&amp;^" point, or at the end of the inserted text.
    /// </summary>
    private void InsertMacro(string body, int insertPos)
    {
        int line = editor.LineFromPosition(insertPos);
        var lineText = editor.Lines[line].Text;
        var indent = GetIndent(lineText);

        body = body.Replace("<i>", indent);

        var eol = GetEol();
        // Converting "\r\n" first stops it from turning into two line breaks when lone "\r" is
        // mapped next.
        body = body
            .Replace("\r\n", "\n")
            .Replace("\r", "\n")
            .Replace("\n", eol);

        var markers = new System.Collections.Generic.List<(int InsertOffset, int Length)>();
        int plainCaret = -1;
        var plain = ExpandMarkers(body, markers, out plainCaret);
        editor.InsertText(insertPos, plain);

        if (markers.Count > 0)
        {
            int firstMarkerPos = insertPos + markers[0].InsertOffset;
            // The caret goes to the end of the marker text and the anchor to its start, so typing
            // replaces the placeholder.
            editor.SetSelection(firstMarkerPos + markers[0].Length, firstMarkerPos);
        }
        else
        {
            if (plainCaret >= 0) editor.GotoPosition(insertPos + plainCaret);
            else editor.GotoPosition(insertPos + plain.Length);
        }
    }
    /// <summary>
    /// Copies the text between marker matches and replaces each marker with its inner text,
    /// recording its offset in the output and its length. The body "if (&amp;_{c}) {&amp;^}"
    /// becomes "if (c) {}" with the marker (4,1) and a caret at 8.
    /// </summary>
    private static string ExpandMarkers(string body, System.Collections.Generic.List<(int InsertOffset, int Length)> markers, out int plainCaret)
    {
        plainCaret = -1;
        var result = new System.Text.StringBuilder(body.Length);
        int copyFrom = 0;
        foreach (System.Text.RegularExpressions.Match m in MarkerRegex.Matches(body))
        {
            result.Append(body, copyFrom, m.Index - copyFrom);
            string content = m.Groups[2].Value;
            markers.Add((result.Length, content.Length));
            result.Append(content);
            copyFrom = m.Index + m.Length;
        }
        result.Append(body, copyFrom, body.Length - copyFrom);
        var text = result.ToString();

        // Only the first "&^" is treated as the caret point. Markers after it move left by the 2
        // removed characters.
        int caret = text.IndexOf("&^", StringComparison.Ordinal);
        if (caret >= 0)
        {
            plainCaret = caret;
            text = text.Remove(caret, 2);

            for (int i = 0; i < markers.Count; i++)
            {
                if (markers[i].InsertOffset > caret)
                    markers[i] = (markers[i].InsertOffset - 2, markers[i].Length);
            }
        }
        return text;
    }
    /// <summary>
    /// Called right after "(" is typed, so the character before the caret is the parenthesis.
    /// Whitespace is skipped so that "max (" still finds "max". A tip is shown only for Function
    /// entries.
    /// </summary>
    private void ShowCallTip()
    {
        int parenthesis = editor.CurrentPosition - 1;
        if (parenthesis < 1) return;

        int w = parenthesis - 1;
        while (w >= 0 && char.IsWhiteSpace(editor.GetCharAt(w))) w--;
        if (w < 0) return;

        int wordEnd = w + 1;
        int wordStart = editor.WordStartPosition(w, true);
        var head = editor.GetTextRange(wordStart, wordEnd - wordStart);

        if (entries.TryGetValue(head, out var calltip) && calltip.GetKind() == EntryKind.Function)
        {
            editor.CallTipShow(parenthesis, calltip.GetTitle());
            editor.CallTipSetForeHlt(Color.FromArgb(255, 220, 100));
        }
    }
    /// <summary>
    /// Checks the motec channel first, then the parser's result for the word on this line, then the
    /// catalog title. It returns null when none of them match. A word after "motec." that is not a
    /// channel falls through to the later lookups.
    /// </summary>
    public string GetHoverText(int pos)
    {
        int wordStart = editor.WordStartPosition(pos, true);
        int wordEnd = editor.WordEndPosition(pos, true);
        var word = editor.GetTextRange(wordStart, wordEnd - wordStart);
        if (string.IsNullOrEmpty(word)) return null;

        if (wordStart >= 1 && editor.GetCharAt(wordStart - 1) == '.')
        {
            int dollar = wordStart - 1;
            int p = dollar - 1;
            while (p >= 0 && (char.IsLetterOrDigit(editor.GetCharAt(p)) || editor.GetCharAt(p) == '_')) p--;
            if (editor.GetTextRange(p + 1, dollar - (p + 1)).Equals("motec", StringComparison.OrdinalIgnoreCase))
            {
                if (ValueTable.TryGetValueByName(word, out int channel)) return $"motec.{word}: Reference to Motec Channel {channel}";
            }
        }


        var lineIndex = editor.LineFromPosition(pos);
        var fromLiveAnalysis = errorParser.FindError(word, lineIndex);
        if (fromLiveAnalysis != null) return fromLiveAnalysis;

        if (entries.TryGetValue(word, out var entry)) return entry.GetTitle();

        return null;
    }
    /// <summary>
    /// Image indices must match the "?n" suffixes: 0 keyword, 1 function, 2 group, 3 parser or
    /// other, 4 macro, 5 motec. The constructor does not call this method.
    /// </summary>
    public void RegisterImages()
    {
        editor.RegisterRgbaImage(0, CreateIcon(EditorTheme2.KeywordColor));
        editor.RegisterRgbaImage(1, CreateIcon(EditorTheme2.FunctionColor));
        editor.RegisterRgbaImage(2, CreateIcon(EditorTheme2.TypeColor));
        editor.RegisterRgbaImage(3, CreateIcon(EditorTheme2.PrimaryText));
        editor.RegisterRgbaImage(4, CreateIcon(EditorTheme2.NumberColor));
        editor.RegisterRgbaImage(5, CreateIcon(EditorTheme2.TypeColor));
    }
    /// <summary>
    /// Draws a 12x12 filled square on a transparent 16x16 bitmap. The 11x11 outline drawn with a
    /// 1px pen covers the same pixels as the fill.
    /// </summary>
    private static System.Drawing.Bitmap CreateIcon(System.Drawing.Color color)
    {
        var bitmap = new System.Drawing.Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        using (var g = System.Drawing.Graphics.FromImage(bitmap))
        {
            g.Clear(System.Drawing.Color.Transparent);
            using (var fill = new System.Drawing.SolidBrush(color)) g.FillRectangle(fill, 2, 2, 12, 12);
            using (var outline = new System.Drawing.Pen(System.Drawing.Color.FromArgb(100, 255, 255, 255), 1f)) g.DrawRectangle(outline, 2, 2, 11, 11);
        }
        return bitmap;
    }
    private string GetWordPrefix()
    {
        int pos = editor.CurrentPosition;
        int start = editor.WordStartPosition(pos, true);
        return editor.GetTextRange(start, pos - start);
    }
    /// <summary>
    /// "name?n" is Scintilla's syntax for an item with an image, using its default "?" type
    /// separator; for example, "print?1".
    /// </summary>
    private static string FormatItem(string name, int type) => $"{name}?{type}";
    private static string StripType(string item)
    {
        int qmark = item.IndexOf('?');
        return qmark < 0 ? item : item.Substring(0, qmark);
    }
    /// <summary>
    /// Macro maps to 4; Variable and any other kind share image 3 with the parser items.
    /// </summary>
    private static int GetImageIndex(EntryKind type)
    {
        switch (type)
        {
            case EntryKind.Keyword: return 0;
            case EntryKind.Function: return 1;
            case EntryKind.Group: return 2;
            case EntryKind.Macro: return 4;
            default: return 3;
        }
    }
    /// <summary>
    /// Only spaces and tabs count as indentation, and an empty line gives an empty string.
    /// </summary>
    private static string GetIndent(string text)
    {
        int i = 0;
        while (i < text.Length && (text[i] == ' ' || text[i] == '\t')) i++;
        return text.Substring(0, i);
    }
    /// <summary>
    /// Any EOL mode not listed falls back to the platform newline.
    /// </summary>
    private string GetEol()
    {
        switch (editor.EolMode)
        {
            case ScintillaNET.Eol.Cr: return "\r";
            case ScintillaNET.Eol.Lf: return "\n";
            case ScintillaNET.Eol.CrLf: return "\r\n";
            default: return System.Environment.NewLine;
        }
    }
}

/// <summary>
/// Immutable carrier for a changed document and whether the change was local.
/// </summary>
public sealed class ItemChangedEventArgs : System.EventArgs
{
    private readonly EditorDocument source;
    private readonly bool isLocal;
    public ItemChangedEventArgs(EditorDocument source, bool isLocal)
    {
        this.source = source;
        this.isLocal = isLocal;
    }
    public EditorDocument GetSource() => source;
    public bool GetIsLocal() => isLocal;
}

/// <summary>
/// Carries the position of a parse problem in public fields that callers can set.
/// </summary>
internal sealed class ParseException2 : System.Exception
{
    public int Line;
    public int Column;
    public ParseException2(string message, int line, int column) : base(message) { Line = line; Column = column; }
}
