#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ScintillaNET;

#endregion

/// <summary>
/// Autocomplete manager for the Scintilla script editor.
/// Provides keyword, field and command suggestions, member lists, call tips and hover text.
/// </summary>
public sealed class CompletionProvider
{
    private readonly Scintilla _scintilla;
    private readonly TokenCounter _tokenCounter;
    private readonly OutlineParser _outlineParser;
    private readonly ItemCatalog _library;
    private List<string> _autocompleteList;
    private Dictionary<string, List<string>> _memberLists;

    // Command entries and their catalog items, used to insert templates
    private List<string> _commandList;
    private Dictionary<string, CatalogItem> _commandMetadata;
    private int _autocompleteStartPosition;
    private bool _isMemberListActive;
    private bool _memberListIsLocalsOnly;
    private string _lastCallTipText;
    // Command names offered as commands, with no other entry of the same name, in the last root list
    private HashSet<string> _offeredCommandNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public CompletionProvider(Scintilla scintilla, TokenCounter tokenCounter)
    {
        _scintilla = scintilla;
        _tokenCounter = tokenCounter;
        _outlineParser = new OutlineParser(scintilla);
        // Keys are exact-case here, so ShowMemberLists finds a member list only when the text
        // before the dot matches a group name exactly.
        _memberLists = new Dictionary<string, List<string>>();
        _autocompleteList = new List<string>();
        _library = new ItemCatalog();
        _commandList = new List<string>();
        // Case-insensitive so that a command the user picks is found however the list shows its
        // name.
        _commandMetadata = new Dictionary<string, CatalogItem>(StringComparer.OrdinalIgnoreCase);

        _scintilla.AutoCSeparator = ' ';
        _scintilla.AutoCIgnoreCase = true;
        _scintilla.AutoCAutoHide = true;
        // With this set, picking an entry in the middle of a word replaces the rest of that word,
        // so a template is not followed by the old tail.
        _scintilla.AutoCDropRestOfWord = true;
        _scintilla.AutoCCancelAtStart = false;
        // HandleAutoCompleted relies on _autocompleteStartPosition and _isMemberListActive, which
        // are set just before each AutoCShow call.
        _scintilla.AutoCCompleted += HandleAutoCompleted;

        // Runs before RegisterImages, so the icon type numbers inside the entries stay unresolved
        // until images are registered.
        RebuildCompletionData();
    }

    // Matches numbered placeholders in command templates
    private static readonly System.Text.RegularExpressions.Regex _placeholderRegex =
        new System.Text.RegularExpressions.Regex(StringLookup.GetString(-766035447),
            System.Text.RegularExpressions.RegexOptions.Compiled);

    /// <summary>
    /// Exposes the command catalog.
    /// </summary>
    public ItemCatalog GetLibrary()
    {
        return _library;
    }

    /// <summary>
    /// Rebuild the root autocomplete list, the command list and the member lists.
    /// </summary>
    public void RebuildCompletionData()
    {
        // Clear existing data
        _memberLists.Clear();
        // Everything is rebuilt from scratch, so calling this again after the token counter
        // changes leaves no stale or doubled entries.
        _autocompleteList.Clear();
        _commandList.Clear();
        _commandMetadata.Clear();

        List<string> root = new List<string>();

        // 1. Keywords
        foreach (string keyword in FieldTables.Keywords)
        {
            root.Add(FormatEntry(keyword, 0));
        }

        // 2. Top-level fields
        foreach (WifiProfile field in FieldTables.TopLevelFields)
        {
            root.Add(FormatEntry(field.GetSsid(), 1));
        }

        // 3. Top-level groups
        foreach (WifiProfile group in FieldTables.TopLevelGroups)
        {
            root.Add(FormatEntry(group.GetSsid(), 2));
        }

        // 4. Extra groups
        foreach (WifiProfile group in FieldTables.ExtraGroups)
        {
            root.Add(FormatEntry(group.GetSsid(), 2));
        }

        // 5. Counted groups that are not already present
        foreach (string groupName in _tokenCounter.GetGroupNames())
        {
            // A counted group is skipped when any entry already begins with its name plus the
            // separator, so a name the tables already list shows only once.
            if (!root.Any(entry => entry.StartsWith(groupName + StringLookup.GetString(-766035343))))
            {
                // Type 5 gives counted groups the variable icon, unlike table groups, which use
                // type 2.
                root.Add(FormatEntry(groupName, 5));
            }
        }

        // Finalize root list
        root.Sort(StringComparer.OrdinalIgnoreCase);
        // The list is replaced instead of filled in place, so a list handed out earlier is not
        // changed.
        _autocompleteList = root;

        // Build command list and metadata from the catalog
        foreach (CatalogItem item in _library.GetItems())
        {
            string commandName = item.GetName();
            string entry = FormatEntry(commandName, 7);
            _commandList.Add(entry);
            // If two catalog items share a name regardless of case, the later one wins the
            // metadata while both list entries remain.
            _commandMetadata[commandName] = item;
        }
        _commandList.Sort(StringComparer.OrdinalIgnoreCase);

        // Member lists for each field table
        foreach (string groupName in FieldTables.CollectNames())
        {
            List<WifiProfile> fields = FieldTables.LookupFields(groupName);
            // A table with no fields gets no member list, so typing a dot after that name shows
            // nothing.
            if (fields != null && fields.Count > 0)
            {
                List<string> members = fields
                    .Select(field => FormatField(field))
                    .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                    .ToList();
                _memberLists[groupName] = members;
            }
        }

        // Merge counted group items into the member lists
        foreach (string groupName in _tokenCounter.GetGroupNames())
        {
            List<WifiProfile> items = _tokenCounter.GetGroupItems(groupName);
            if (items.Count > 0)
            {
                List<string> members = items
                    .Select(item => FormatGroupItem(item))
                    .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // Counted items are added to a table's own members, not in place of them, then the
                // whole list is sorted again.
                if (_memberLists.ContainsKey(groupName))
                {
                    _memberLists[groupName].AddRange(members);
                    _memberLists[groupName].Sort(StringComparer.OrdinalIgnoreCase);
                }
                else
                {
                    _memberLists[groupName] = members;
                }
            }
        }
    }

    /// <summary>
    /// Re-parse the document outline.
    /// </summary>
    public void ResetDocumentState()
    {
        _outlineParser.ParseDocument();
    }

    /// <summary>
    /// Filter a command list by the typed prefix and return the results.
    /// Splits entries on '?' and performs StartsWith (priority) then
    /// Contains (secondary) matching.
    /// </summary>
    private List<string> FilterAutocompleteList(
        List<string> commands, string word)
    {
        // An empty prefix returns a copy, so a caller can change the result without touching the
        // cached list.
        if (string.IsNullOrEmpty(word))
            return new List<string>(commands);

        var startsWithMatches = new List<string>();
        var containsMatches = new List<string>();

        foreach (var item in commands)
        {
            string displayText = StripIconType(item);

            // Only the display text is matched, so the type number after '?' never causes a match.
            if (displayText.StartsWith(word,
                StringComparison.OrdinalIgnoreCase))
            {
                startsWithMatches.Add(item);
            }
            else if (displayText.IndexOf(word,
                StringComparison.OrdinalIgnoreCase) >= 0)
            {
                containsMatches.Add(item);
            }
        }

        var results = new List<string>(startsWithMatches.Count
                                       + containsMatches.Count);
        // Prefix matches come first, then substring matches; each group keeps the sorted order of
        // the input.
        results.AddRange(startsWithMatches);
        results.AddRange(containsMatches);
        return results;
    }

    /// <summary>
    /// Strip the '?type' suffix from an autocomplete entry, returning
    /// only the command text.
    /// </summary>
    private string StripIconType(string entry)
    {
        int separatorIndex = entry.IndexOf('?');
        // An entry with no '?' is returned unchanged.
        return separatorIndex < 0 ? entry : entry.Substring(0, separatorIndex);
    }

    /// <summary>
    /// Handle character added event for trigger character detection
    /// Triggers: '.' for member access, '(' for method signature, ')' to cancel
    /// </summary>
    public void OnCharTyped(char ch)
    {
        if (ch == '.')
        {
            // Show member list for object
            ShowMemberLists();
        }
        else if (ch == '(')
        {
            // Show method signature
            ShowMethodSignature();
        }
        else if (ch == ')')
        {
            // Cancel call tip when closing parenthesis is typed
            if (_scintilla.CallTipActive)
            {
                _scintilla.CallTipCancel();
            }
        }
        else if (char.IsLetterOrDigit(ch) || ch == '_')
        {
            // While typing an identifier, keep the suggestion list up to date.
            string word = GetCurrentWordBeforeCaret();
            // Suggestions wait for two characters, so a single letter does not open the list.
            if (word.Length >= 2)
            {
                int wordStart = _scintilla.WordStartPosition(_scintilla.CurrentPosition - 1, true);
                // An identifier that follows a dot is treated as a member name and filtered
                // against the member list, not the commands.
                if (wordStart > 0 && _scintilla.GetCharAt(wordStart - 1) == '.')
                {
                    ShowMemberLists();
                }
                else
                {
                    ShowCommandSuggestions(word);
                }
            }
        }
    }

    /// <summary>
    /// Show suggestions based on current word, combining document symbols,
    /// root entries and commands.
    /// </summary>
    private void ShowCommandSuggestions(string word)
    {
        // An empty root list shows nothing, even when document symbols or commands exist.
        if (_autocompleteList == null || _autocompleteList.Count == 0)
            return;

        int currentLine = _scintilla.CurrentLine;
        List<string> symbols = _outlineParser.GetSymbolNames(currentLine, 4);
        List<string> labels = _outlineParser.GetTopLevelLabels(currentLine, 1);

        // Names defined in the document take precedence over root entries
        HashSet<string> documentNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (string entry in symbols)
        {
            // Names are compared without the '?type' suffix, so a document symbol hides a root
            // entry of the same name even with a different icon.
            documentNames.Add(StripIconType(entry));
        }
        foreach (string entry in labels)
        {
            documentNames.Add(StripIconType(entry));
        }

        List<string> candidates = new List<string>(symbols.Count + labels.Count + _autocompleteList.Count + _commandList.Count);
        candidates.AddRange(symbols);
        candidates.AddRange(labels);

        foreach (string entry in _autocompleteList)
        {
            string name = StripIconType(entry);
            if (!documentNames.Contains(name))
            {
                candidates.Add(entry);
            }
        }

        // Commands replace keyword entries of the same name
        HashSet<string> offeredCommands = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (string command in _commandList)
        {
            string commandName = StripIconType(command);
            if (!documentNames.Contains(commandName))
            {
                // A command removes only a same-named entry with the keyword icon (type 0), so the
                // keyword and the command never both show.
                candidates.RemoveAll(entry =>
                    StripIconType(entry).Equals(commandName, StringComparison.OrdinalIgnoreCase) &&
                    entry.Contains(StringLookup.GetString(-766035343) + "0"));
                if (!candidates.Any(entry =>
                    StripIconType(entry).Equals(commandName, StringComparison.OrdinalIgnoreCase)))
                {
                    offeredCommands.Add(commandName);
                }
                // Commands whose names the document defines are left out, so the document's own
                // definition shows instead.
                candidates.Add(command);
            }
        }

        // Sorting again keeps the merged list in order, because FilterAutocompleteList keeps the
        // input order inside each group.
        candidates.Sort(StringComparer.OrdinalIgnoreCase);

        var suggestions = FilterAutocompleteList(candidates, word);

        if (suggestions.Count == 0)
        {
            if (_scintilla.AutoCActive)
                _scintilla.AutoCCancel();
            return;
        }

        // Display autocomplete list
        string listStr = string.Join(' '.ToString(), suggestions);

        // Remember where the word started
        int wordStart = _scintilla.WordStartPosition(_scintilla.CurrentPosition, true);
        // Recorded before AutoCShow, since HandleAutoCompleted measures the typed prefix from this
        // position.
        _autocompleteStartPosition = wordStart;

        _isMemberListActive = false;
        _memberListIsLocalsOnly = false;
        _offeredCommandNames = offeredCommands;

        // Passing zero as the length makes Scintilla find the typed word itself, while the prefix
        // filtering here has already been done.
        _scintilla.AutoCShow(0, listStr);
    }

    /// <summary>
    /// Show the member list for the word before the last dot.
    /// </summary>
    private void ShowMemberLists()
    {
        int currentPos = _scintilla.CurrentPosition;
        int dotPos = currentPos - 1;

        // This runs both right after a dot and while a member name is typed; in the second case
        // the dot sits before the word start.
        if (dotPos >= 0 && _scintilla.GetCharAt(dotPos) != '.')
        {
            // Caret is inside a member name: find the dot before it
            int wordStart = _scintilla.WordStartPosition(currentPos - 1, true);
            if (wordStart <= 0 || _scintilla.GetCharAt(wordStart - 1) != '.')
                return;
            dotPos = wordStart - 1;
        }

        // A dot at the start of the document has no root word, so nothing is shown.
        if (dotPos < 1)
            return;

        int rootStart = _scintilla.WordStartPosition(dotPos - 1, true);
        string root = _scintilla.GetTextRange(rootStart, dotPos - rootStart);
        if (string.IsNullOrEmpty(root))
            return;

        List<string> members;
        if (_memberLists.TryGetValue(root, out members))
        {
            // This is the member-name text typed after the dot; it is zero when the dot was just
            // typed.
            int typedLength = currentPos - dotPos - 1;
            if (typedLength < 0)
                typedLength = 0;

            string partialWord = typedLength > 0 ? _scintilla.GetTextRange(dotPos + 1, typedLength) : string.Empty;
            List<string> suggestions = FilterAutocompleteList(members, partialWord);

            if (suggestions.Count == 0)
            {
                if (_scintilla.AutoCActive)
                    _scintilla.AutoCCancel();
                return;
            }

            string listStr = string.Join(' '.ToString(), suggestions);
            _autocompleteStartPosition = dotPos + 1;
            // Setting this flag means a member that shares a command's name is inserted as is, not
            // expanded into a template.
            _isMemberListActive = true;
            _memberListIsLocalsOnly = false;
            _scintilla.AutoCShow(0, listStr);
        }
    }

    /// <summary>
    /// User has selected an autocomplete item. Commands are expanded into their
    /// template; other entries only have the typed prefix removed.
    /// </summary>
    private void HandleAutoCompleted(object sender, AutoCSelectionEventArgs e)
    {
        string selectedText = e.Text;
        int currentPos = _scintilla.CurrentPosition;

        CatalogItem item;
        // A template is used only for a command picked from the root list; member picks never
        // expand.
        if (!_isMemberListActive && _offeredCommandNames.Contains(selectedText) &&
            _commandMetadata.TryGetValue(selectedText, out item))
        {
            int start = _autocompleteStartPosition;
            // This removes the chosen entry, which Scintilla has already inserted, plus the typed
            // prefix, so the template replaces them both.
            int deleteCount = currentPos - start;
            if (deleteCount > 0 && start >= 0)
            {
                _scintilla.DeleteRange(start, deleteCount);
            }

            InsertCommandTemplate(item, start);
            return;
        }

        // Scintilla replaces only the part of the word it counted; this removes any typed text
        // still left before the inserted entry. For example, start 10, caret 18 and the
        // 5-character "Speed" give 3 characters to remove.
        int prefixLength = currentPos - selectedText.Length - _autocompleteStartPosition;
        if (prefixLength > 0)
        {
            _scintilla.DeleteRange(_autocompleteStartPosition, prefixLength);
        }
    }

    /// <summary>
    /// Insert a command template at the given position, using the line's indent
    /// and end-of-line mode, then place the caret or select the first placeholder.
    /// </summary>
    private void InsertCommandTemplate(CatalogItem item, int position)
    {
        int line = _scintilla.LineFromPosition(position);
        string lineText = _scintilla.Lines[line].Text;
        string currentIndent = GetLeadingWhitespace(lineText);

        string template = item.GetTemplate();
        // The indent marker is replaced first, so every template line takes the indent of the line
        // where the insert happens.
        template = template.Replace(StringLookup.GetString(-766035411), currentIndent);
        string newLine = GetEolString();
        // Every line ending is first reduced to a single form, then turned into the editor's own
        // ending, so mixed endings in a template come out the same.
        template = template
            .Replace(StringLookup.GetString(-766035397), StringLookup.GetString(-766035404))
            .Replace('\r', '\n')
            .Replace(StringLookup.GetString(-766035404), newLine);

        List<(int Order, int Offset, int Length, string Text)> placeholders = new List<(int Order, int Offset, int Length, string Text)>();
        int caretOffset;
        string text = ExpandPlaceholders(template, placeholders, out caretOffset);
        // Placeholder offsets are relative to the text, so they are added to the insert position
        // afterwards.
        _scintilla.InsertText(position, text);

        // A caret marker wins over placeholders: when both are present, no placeholder is
        // selected.
        if (caretOffset >= 0)
        {
            _scintilla.GotoPosition(position + caretOffset);
        }
        else if (placeholders.Count > 0)
        {
            // The placeholder with the lowest order number is selected even when it is not the
            // first in the text.
            var first = placeholders.OrderBy(p => p.Order).First();
            int selectionStart = position + first.Offset;
            // The anchor is the end and the caret the start, so the caret lands at the start of
            // the selected default text.
            _scintilla.SetSelection(selectionStart + first.Length, selectionStart);
        }
        else
        {
            _scintilla.GotoPosition(position + text.Length);
        }
    }

    /// <summary>
    /// Replace placeholders with their default text, record their positions and
    /// remove the caret marker, returning its offset (or -1).
    /// </summary>
    private string ExpandPlaceholders(string template, List<(int Order, int Offset, int Length, string Text)> placeholders, out int caretOffset)
    {
        caretOffset = -1;
        string text = template;
        StringBuilder builder = new StringBuilder(text.Length);
        MatchCollection matches = _placeholderRegex.Matches(text);

        int lastIndex = 0;
        foreach (Match match in matches)
        {
            // Offsets are taken from the builder, so they refer to the expanded text, after
            // earlier placeholders have been swapped for their defaults.
            builder.Append(text, lastIndex, match.Index - lastIndex);
            // int.Parse throws if the first group is not a whole number.
            int order = int.Parse(match.Groups[1].Value);
            string value = match.Groups[2].Value;
            int offset = builder.Length;
            builder.Append(value);
            placeholders.Add((order, offset, value.Length, value));
            lastIndex = match.Index + match.Length;
        }
        builder.Append(text, lastIndex, text.Length - lastIndex);
        text = builder.ToString();

        int caretMarker = text.IndexOf(StringLookup.GetString(-766035252), StringComparison.Ordinal);
        if (caretMarker >= 0)
        {
            caretOffset = caretMarker;
            // The marker is two characters long; removing it would leave later offsets two
            // characters too far on.
            text = text.Remove(caretMarker, 2);

            // Shift placeholders that follow the removed marker
            for (int i = 0; i < placeholders.Count; i++)
            {
                var placeholder = placeholders[i];
                // A placeholder that starts exactly at the marker keeps its offset, because the
                // removed text came after it.
                if (placeholder.Offset > caretMarker)
                {
                    placeholders[i] = (placeholder.Order, placeholder.Offset - 2, placeholder.Length, placeholder.Text);
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Return the leading spaces and tabs of a line.
    /// </summary>
    private string GetLeadingWhitespace(string lineText)
    {
        int count = 0;
        while (count < lineText.Length && (lineText[count] == ' ' || lineText[count] == '\t'))
        {
            count++;
        }
        return lineText.Substring(0, count);
    }

    /// <summary>
    /// Return the line terminator matching the editor's end-of-line mode.
    /// </summary>
    private string GetEolString()
    {
        switch (_scintilla.EolMode)
        {
            case Eol.CrLf:
                return StringLookup.GetString(-766035397);
            case Eol.Cr:
                return StringLookup.GetString(-766035259);
            case Eol.Lf:
                return StringLookup.GetString(-766035404);
        }
        // Any other mode falls back to the system line ending.
        return Environment.NewLine;
    }

    private void ShowMethodSignature()
    {
        // The '(' has just been typed, so CurrentPosition - 1 is the position of the '('.
        int currentPos = _scintilla.CurrentPosition - 1; // back up to before '('
        if (currentPos < 1)
            return;

        // Skip whitespace before the '('
        int checkPos = currentPos - 1;
        // Spaces between a name and its '(' are allowed, so "foo (" still shows a tip.
        while (checkPos >= 0 && char.IsWhiteSpace((char)_scintilla.GetCharAt(checkPos)))
            checkPos--;

        if (checkPos < 0)
            return;

        // Find the word immediately before the '(' — that is the function/method name.
        int wordEnd = checkPos + 1;
        int wordStart = _scintilla.WordStartPosition(checkPos, true);
        string funcNameOnly = _scintilla.GetTextRange(wordStart, wordEnd - wordStart);
        string rootKey = null;

        // If there's a dot before the function name, extract the root
        if (wordStart > 1 && _scintilla.GetCharAt(wordStart - 1) == '.')
        {
            int rootStart = _scintilla.WordStartPosition(wordStart - 2, true);
            rootKey = _scintilla.GetTextRange(rootStart, wordStart - 1 - rootStart);
        }

        int line = _scintilla.LineFromPosition(currentPos);
        // Blocks defined in the document come first; the static field tables are used only when
        // nothing in the document matches.
        string signature = _outlineParser.FindScopedBlockText(funcNameOnly, rootKey, line);
        if (string.IsNullOrEmpty(signature))
        {
            signature = FindFieldSignature(funcNameOnly, rootKey);
        }

        if (!string.IsNullOrEmpty(signature))
        {
            _lastCallTipText = signature;
            _scintilla.CallTipShow(currentPos, signature);
            // Only the highlight colour is set; no range is marked, so no part of the tip is
            // highlighted.
            _scintilla.CallTipSetForeHlt(System.Drawing.Color.FromArgb(255, 220, 100));
        }
    }

    /// <summary>
    /// Look up a field's signature in the root's field table, or among the
    /// top-level fields when there is no root.
    /// </summary>
    private string FindFieldSignature(string functionName, string rootKey)
    {
        if (rootKey != null)
        {
            // With a root, only that root's table is searched; top-level fields are not used as a
            // fallback.
            List<WifiProfile> fields = FieldTables.LookupFields(rootKey);
            if (fields != null)
            {
                WifiProfile match = fields.FirstOrDefault(field =>
                    field.GetSsid().Equals(functionName, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                    return match.GetPassword();
            }
        }
        else
        {
            WifiProfile match = FieldTables.TopLevelFields.FirstOrDefault(field =>
                field.GetSsid().Equals(functionName, StringComparison.OrdinalIgnoreCase));
            if (match != null)
                return match.GetPassword();
        }

        return null;
    }

    /// <summary>
    /// Return the current word under the caret (letters, digits, underscore).
    /// Used as the filter prefix for autocomplete suggestions.
    /// </summary>
    private string GetCurrentWordBeforeCaret()
    {
        int pos = _scintilla.CurrentPosition;
        int start = _scintilla.WordStartPosition(pos, true);
        return _scintilla.GetTextRange(start, pos - start);
    }

    /// <summary>
    /// Format autocomplete entry with icon type marker
    /// </summary>
    private string FormatEntry(string key, int type)
    {
        // An entry takes the form name, separator, type number; StripIconType and the icon lookup
        // depend on this layout.
        return string.Format(StringLookup.GetString(-766035235), key, type);
    }

    /// <summary>
    /// Map a field kind to its registered icon type.
    /// </summary>
    private int GetIconType(FieldKind kind)
    {
        switch (kind)
        {
            case FieldKind.Keyword:
                return 0;
            case FieldKind.Function:
                return 1;
            case FieldKind.Type:
                return 2;
            case FieldKind.Number:
                return 3;
            case FieldKind.Text:
                return 4;
            case FieldKind.Variable:
                return 5;
            case FieldKind.Method:
                return 6;
            case FieldKind.ControlKeyword:
                return 7;
            default:
                // Any field kind not listed gets the plain text icon.
                return 4;
        }
    }

    /// <summary>
    /// Register the coloured icons shown next to autocomplete entries.
    /// </summary>
    public void RegisterImages()
    {
        // These numbers must match the type numbers written by FormatEntry and GetIconType, or the
        // list shows no icon.
        _scintilla.RegisterRgbaImage(0, CreateIcon(EditorTheme2.KeywordColor));
        _scintilla.RegisterRgbaImage(1, CreateIcon(EditorTheme2.FunctionColor));
        _scintilla.RegisterRgbaImage(2, CreateIcon(EditorTheme2.TypeColor));
        _scintilla.RegisterRgbaImage(3, CreateIcon(EditorTheme2.NumberColor));
        _scintilla.RegisterRgbaImage(4, CreateIcon(EditorTheme2.PrimaryText));
        _scintilla.RegisterRgbaImage(5, CreateIcon(EditorTheme2.VariableColor));
        _scintilla.RegisterRgbaImage(6, CreateIcon(EditorTheme2.MethodColor));
        _scintilla.RegisterRgbaImage(7, CreateIcon(EditorTheme2.ControlKeywordColor));
    }

    private Bitmap CreateIcon(Color color)
    {
        Bitmap bitmap = new Bitmap(16, 16, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.Transparent);
            using (SolidBrush brush = new SolidBrush(color))
            {
                // A 2-pixel transparent border surrounds the colour square, so icons do not touch
                // the list text.
                graphics.FillRectangle(brush, 2, 2, 12, 12);
            }
            using (Pen pen = new Pen(Color.FromArgb(100, 255, 255, 255), 1f))
            {
                // DrawRectangle covers width + 1 pixels, so 11 gives an outline that matches the
                // 12-pixel fill.
                graphics.DrawRectangle(pen, 2, 2, 11, 11);
            }
        }
        return bitmap;
    }

    /// <summary>
    /// Return hover help text for the word at the given position, or null.
    /// </summary>
    public string GetHoverText(int position)
    {
        int wordStart = _scintilla.WordStartPosition(position, true);
        int wordEnd = _scintilla.WordEndPosition(position, true);
        string word = _scintilla.GetTextRange(wordStart, wordEnd - wordStart);
        if (string.IsNullOrEmpty(word))
            return null;

        int line = _scintilla.LineFromPosition(position);

        // A name with a dot before it tries document blocks, then field tables, then counted
        // tokens, and never falls through to the plain-word lookups below.
        if (wordStart > 1 && _scintilla.GetCharAt(wordStart - 1) == '.')
        {
            int rootStart = _scintilla.WordStartPosition(wordStart - 2, true);
            string root = _scintilla.GetTextRange(rootStart, wordStart - 1 - rootStart);

            string blockText = _outlineParser.FindBlockText(root + StringLookup.GetString(-766025016) + word, line);
            if (blockText == null)
                blockText = _outlineParser.FindBlockText(root + StringLookup.GetString(-766035221) + word, line);
            if (blockText != null)
                return blockText;

            List<WifiProfile> fields = FieldTables.LookupFields(root);
            if (fields != null)
            {
                // Unlike the completion lookups, hover matching here is case-sensitive.
                WifiProfile match = fields.FirstOrDefault(field => field.GetSsid() == word);
                if (match != null)
                    return match.GetPassword();
            }

            string qualifiedName = root + StringLookup.GetString(-766025016) + word;
            // A single lookup with TryGetValue would avoid fetching the counts twice.
            if (!_tokenCounter.GetCounts().ContainsKey(qualifiedName))
                return null;

            return string.Format(StringLookup.GetString(-766035229), qualifiedName, _tokenCounter.GetCounts()[qualifiedName]);
        }

        // Catalog commands come before document definitions, so a document block sharing a
        // command's name never shows its own hover text.
        CatalogItem item = _library.FindByName(word);
        if (item != null)
            return StringLookup.GetString(-766035213) + item.GetSignature() + StringLookup.GetString(-766035404) + item.GetDescription();

        string wordBlockText = _outlineParser.FindBlockText(word, line);
        if (wordBlockText != null)
            return wordBlockText;

        string symbol = _outlineParser.FindSymbol(word, line);
        if (symbol != null)
            return symbol;

        WifiProfile topLevelField = FieldTables.TopLevelFields.FirstOrDefault(field => field.GetSsid() == word);
        if (topLevelField != null)
            return topLevelField.GetPassword();

        WifiProfile group = FieldTables.TopLevelGroups.Concat(FieldTables.ExtraGroups).FirstOrDefault(field => field.GetSsid() == word);
        if (group != null)
            return group.GetPassword();

        return null;
    }

    private string FormatField(WifiProfile field)
    {
        return FormatEntry(field.GetSsid(), GetIconType(field.GetSecurity()));
    }

    private string FormatGroupItem(WifiProfile item)
    {
        return FormatEntry(item.GetSsid(), 5);
    }
}
