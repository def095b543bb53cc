/*
 * Builds a line-indexed outline of the script text in a Scintilla editor, so callers can ask which
 * names and function blocks are in scope at a given zero-based line. ParseDocument must run first:
 * it clears and refills a list of DiagnosticEntry symbols (variables, parameters, loop variables)
 * and a list of ProfileInfo function blocks, each stamped with a start line, a nesting depth and
 * an end line. Scopes are tracked with a stack of OpenScope records that openers push and each
 * _endRegex match pops, and the pops assign end lines. The query methods then filter those lists
 * by line and either format, deduplicate and sort names or return status text for one block.
 */
using ScintillaNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public sealed class OutlineParser {
    private readonly Scintilla _editor;
    /// <summary>
    /// Symbols in parse order. GetCode is the start line, GetGroup the depth the symbol lives at,
    /// and GetSlot the end line.
    /// </summary>
    private List<DiagnosticEntry> _symbols = new List<DiagnosticEntry>();
    /// <summary>
    /// Function blocks in parse order. GetWidth is the start line, GetHeight the depth outside the
    /// function, GetSelectedIndex the end line, and IsEnabled decides whether GetBlocks honours
    /// that end line.
    /// </summary>
    private List<ProfileInfo> _blocks = new List<ProfileInfo>();

    public OutlineParser(Scintilla editor) {
        _editor = editor;
    }

    // Shared regex instances across editors
    private static readonly Regex _localVar = new Regex(StringLookup.GetString(-766047886), RegexOptions.Compiled);
    /// <summary>
    /// Each pattern comes from StringLookup and is compiled once for the process. ParseDocument
    /// tries the patterns in a fixed order, and the first one that matches a line decides how that
    /// line is handled.
    /// </summary>
    private static readonly Regex _funcHeader = new Regex(StringLookup.GetString(-766047766), RegexOptions.Compiled);
    private static readonly Regex _memberFunc = new Regex(StringLookup.GetString(-766047836), RegexOptions.Compiled);
    private static readonly Regex _localFunc = new Regex(StringLookup.GetString(-766047622), RegexOptions.Compiled);
    private static readonly Regex _numericFor = new Regex(StringLookup.GetString(-766047546), RegexOptions.Compiled);
    private static readonly Regex _genericFor = new Regex(StringLookup.GetString(-766047489), RegexOptions.Compiled);
    private static readonly Regex _blockStart = new Regex(StringLookup.GetString(-766047564), RegexOptions.Compiled);
    private static readonly Regex _endRegex = new Regex(StringLookup.GetString(-766047384), RegexOptions.Compiled);

    /// <summary>
    /// Rebuilds both lists from scratch on every call. nestingLevel always equals openBlocks.Count,
    /// because every push increments it and every pop decrements it.
    /// </summary>
    public void ParseDocument() {
        _symbols.Clear();
        _blocks.Clear();

        string text = _editor.Text;
        // Empty text leaves both lists empty, so every query afterwards returns an empty list or
        // null.
        if (string.IsNullOrEmpty(text)) return;

        // Splits on '\n' only. The index i is the zero-based line number stored in every entry.
        var lines = text.Split('\n');
        var openBlocks = new Stack<OpenScope>();
        int nestingLevel = 0;
        string currentFunction = null;

        for (int i = 0; i < lines.Length; i++) {
            string rawLine = lines[i];
            // Patterns run on the stripped line, so text after an unquoted comment marker and
            // anything changed by the two replacements never reaches them.
            string line = StripStringAndComments(rawLine);

            // End of block
            foreach (Match m in _endRegex.Matches(line)) {
                // An end with nothing open is ignored, which keeps nestingLevel from going below
                // zero.
                if (openBlocks.Count > 0) {
                    var start = openBlocks.Pop();
                    nestingLevel--;

                    // A symbol is closed by this end only if it was recorded one level inside the
                    // popped scope's depth on or after its opening line and is still open; the -1
                    // slot marks "no end line yet".
                    foreach (var symbol in _symbols) {
                        if (symbol.GetGroup() == start.Depth + 1 &&
                            symbol.GetCode() >= start.Line &&
                            symbol.GetSlot() == -1) {
                            symbol.SetSlot(i);
                        }
                    }

                    // Blocks record the depth before their own push, so they match start.Depth
                    // itself, while their parameters were recorded one level deeper. Example: a
                    // function at depth 0 pushes Depth 0, its parameters get group 1, and its end
                    // closes both.
                    foreach (var block in _blocks) {
                        if (block.GetHeight() == start.Depth &&
                            block.GetWidth() >= start.Line &&
                            block.GetSelectedIndex() == -1 &&
                            start.IsBlock) {

                            block.SetSelectedIndex(i);
                        }
                    }

                    // Closing a function restores the enclosing function name saved when it
                    // opened. Loop and other scopes saved the current name, so closing them
                    // changes nothing.
                    if (start.IsBlock) {
                        currentFunction = start.Owner;
                    }
                }
            }

            // Global function start
            var funcMatch = _funcHeader.Match(line);
            // Ends on this line were already applied, and the continue below means _blockStart is
            // not scanned for a line that opened a function.
            if (funcMatch.Success) {
                string fname = funcMatch.Groups[StringLookup.GetString(-766047362)].Value;
                string paramsRaw = funcMatch.Groups[StringLookup.GetString(-766047479)].Value;
                List<string> parsed = ParseParameterNames(paramsRaw);

                var symbol = new DiagnosticEntry();
                symbol.SetTitle(fname);
                symbol.SetLevel(Severity.Info);
                symbol.SetCode(i);
                symbol.SetGroup(nestingLevel);
                symbol.SetSource(StringLookup.GetString(-766047482));
                // Detail holds the enclosing function name, which is null at top level.
                symbol.SetDetail(currentFunction);
                _symbols.Add(symbol);

                var block = new ProfileInfo();
                block.SetLabel(fname);
                block.SetDetail(fname);
                block.SetOwner(paramsRaw.Trim());
                block.SetTags(parsed);
                // Enabled blocks disappear from GetBlocks after their end line.
                block.SetEnabled(true);
                block.SetVisible(false);
                block.SetWidth(i);
                block.SetHeight(nestingLevel);
                block.SetNote(currentFunction);
                _blocks.Add(block);

                // Depth is the level before the increment. The end handler uses it to find this
                // block and the symbols declared inside it.
                openBlocks.Push(new OpenScope {
                    Depth = nestingLevel,
                    Line = i,
                    IsBlock = true,
                    Owner = currentFunction
                });

                currentFunction = fname;
                nestingLevel++;

                // Called after the increment, so the parameters sit one level deeper and are
                // closed by this function's own end.
                AddHoverForFunc(paramsRaw, i, nestingLevel, fname);
                continue;
            }

            // Member or method function start
            var memberMatch = _memberFunc.Match(line);
            if (memberMatch.Success) {
                string fname = memberMatch.Groups[StringLookup.GetString(-766047362)].Value;
                string paramsRaw = memberMatch.Groups[StringLookup.GetString(-766047479)].Value;
                List<string> parsed = ParseParameterNames(paramsRaw);
                // A name containing the looked-up separator is treated as a method: its block is
                // marked visible and it gets an extra symbol below.
                bool isMethod = fname.Contains(StringLookup.GetString(-766035221));
                string shortName = fname;
                // Takes the part after the last '.' or ':'. For example, "a.b:c" gives "c".
                int separator = fname.LastIndexOfAny(new[] { '.', ':' });
                if (separator >= 0)
                    shortName = fname.Substring(separator + 1);

                var block = new ProfileInfo();
                block.SetLabel(fname);
                block.SetDetail(shortName);
                block.SetOwner(paramsRaw.Trim());
                block.SetTags(parsed);
                // Disabled blocks stay listed by GetBlocks from their start line to the end of the
                // document, whatever their end line.
                block.SetEnabled(false);
                block.SetVisible(isMethod);
                block.SetWidth(i);
                block.SetHeight(nestingLevel);
                block.SetNote(currentFunction);
                _blocks.Add(block);

                openBlocks.Push(new OpenScope {
                    Depth = nestingLevel,
                    Line = i,
                    IsBlock = true,
                    Owner = currentFunction
                });

                currentFunction = fname;
                nestingLevel++;

                // The extra symbol is recorded at the inner level, so it lives and ends with the
                // method body like a parameter.
                if (isMethod) {
                    var self = new DiagnosticEntry();
                    self.SetTitle(StringLookup.GetString(-766047444));
                    self.SetLevel(Severity.Warning);
                    self.SetCode(i);
                    self.SetGroup(nestingLevel);
                    self.SetDetail(fname);
                    _symbols.Add(self);
                }

                AddHoverForFunc(paramsRaw, i, nestingLevel, fname);
                continue;
            }

            // Local function start
            var localMatch = _localFunc.Match(line);
            if (localMatch.Success) {
                string fname = localMatch.Groups[StringLookup.GetString(-766047362)].Value;
                string paramsRaw = localMatch.Groups[StringLookup.GetString(-766047479)].Value;
                // Whether the optional group matched decides if a scoped symbol is added and if
                // the block is end-limited.
                bool isLocal = localMatch.Groups[StringLookup.GetString(-766032249)].Success;
                List<string> parsed = ParseParameterNames(paramsRaw);
                string shortName = fname;
                // Only '.' separates the short name here, unlike the member branch.
                int dot = fname.LastIndexOf('.');
                if (dot >= 0)
                    shortName = fname.Substring(dot + 1);

                if (isLocal) {
                    var symbol = new DiagnosticEntry();
                    symbol.SetTitle(fname);
                    symbol.SetLevel(Severity.Info);
                    symbol.SetCode(i);
                    symbol.SetGroup(nestingLevel);
                    symbol.SetSource(StringLookup.GetString(-766047482));
                    symbol.SetDetail(currentFunction);
                    _symbols.Add(symbol);
                }

                var block = new ProfileInfo();
                block.SetLabel(fname);
                block.SetDetail(shortName);
                block.SetOwner(paramsRaw.Trim());
                block.SetTags(parsed);
                block.SetEnabled(isLocal);
                block.SetVisible(false);
                block.SetWidth(i);
                block.SetHeight(nestingLevel);
                block.SetNote(currentFunction);
                _blocks.Add(block);

                openBlocks.Push(new OpenScope {
                    Depth = nestingLevel,
                    Line = i,
                    IsBlock = true,
                    Owner = currentFunction
                });

                currentFunction = fname;
                nestingLevel++;

                AddHoverForFunc(paramsRaw, i, nestingLevel, fname);
                continue;
            }

            // Loop with a single variable
            var forMatch = _numericFor.Match(line);
            // Loop scopes have IsBlock false, so their end closes symbols but no block and leaves
            // currentFunction unchanged.
            if (forMatch.Success) {
                openBlocks.Push(new OpenScope {
                    Depth = nestingLevel,
                    Line = i,
                    IsBlock = false,
                    Owner = currentFunction
                });
                nestingLevel++;

                // Created after the increment, so the loop's own end closes it. Loop variables are
                // tagged Error, parameters Warning, and other names Info.
                var loopVar = new DiagnosticEntry();
                loopVar.SetTitle(forMatch.Groups[StringLookup.GetString(-766047449)].Value);
                loopVar.SetLevel(Severity.Error);
                loopVar.SetCode(i);
                loopVar.SetGroup(nestingLevel);
                loopVar.SetDetail(currentFunction);
                _symbols.Add(loopVar);
                continue;
            }

            // Loop with a list of variables
            var forInMatch = _genericFor.Match(line);
            if (forInMatch.Success) {
                openBlocks.Push(new OpenScope {
                    Depth = nestingLevel,
                    Line = i,
                    IsBlock = false,
                    Owner = currentFunction
                });
                nestingLevel++;

                // One symbol for each name that passes ParseParameterNames. The loop still opens a
                // scope even if no name passes.
                foreach (var name in ParseParameterNames(forInMatch.Groups[StringLookup.GetString(-766047439)].Value)) {
                    var loopVar = new DiagnosticEntry();
                    loopVar.SetTitle(name);
                    loopVar.SetLevel(Severity.Error);
                    loopVar.SetCode(i);
                    loopVar.SetGroup(nestingLevel);
                    loopVar.SetDetail(currentFunction);
                    _symbols.Add(loopVar);
                }
                continue;
            }

            // Variable assignment
            var localVarMatch = _localVar.Match(line);
            if (localVarMatch.Success) {
                string namesRaw = localVarMatch.Groups[StringLookup.GetString(-766047284)].Value;
                Group valueGroup = localVarMatch.Groups[StringLookup.GetString(-766047272)];
                // Without a value group the source stays null for every name.
                string value = valueGroup.Success ? valueGroup.Value.Trim() : null;
                List<string> names = ParseParameterNames(namesRaw);

                for (int k = 0; k < names.Count; k++) {
                    string source = null;
                    if (value != null) {
                        // A single name gets the prefix plus at most 40 characters of the value.
                        // Several names share one fixed text, since the value cannot be split
                        // among them.
                        if (names.Count == 1)
                            source = StringLookup.GetString(-766047275) + ShortenText(value, 40);
                        else
                            source = StringLookup.GetString(-766047250);
                    }

                    var variable = new DiagnosticEntry();
                    variable.SetTitle(names[k]);
                    variable.SetLevel(Severity.Info);
                    variable.SetCode(i);
                    variable.SetGroup(nestingLevel);
                    variable.SetSource(source);
                    variable.SetDetail(currentFunction);
                    _symbols.Add(variable);
                }
                continue;
            }

            // Other block openers
            foreach (Match m in _blockStart.Matches(line)) {
                // Matches whose first group equals the looked-up string open nothing. Every other
                // match pushes its own scope, so two openers on one line nest two levels.
                if (m.Groups[1].Value != StringLookup.GetString(-766032149)) {
                    openBlocks.Push(new OpenScope {
                        Depth = nestingLevel,
                        Line = i,
                        IsBlock = false,
                        Owner = currentFunction
                    });
                    nestingLevel++;
                }
            }
        }

        // Fill end line for everything left open
        int lastLine = lines.Length - 1;
        // Anything no end closed runs to the last line. A trailing newline makes that the empty
        // element after it.
        foreach (var symbol in _symbols) {
            if (symbol.GetSlot() == -1)
                symbol.SetSlot(lastLine);
        }
        foreach (var block in _blocks) {
            if (block.GetSelectedIndex() == -1)
                block.SetSelectedIndex(lastLine);
        }
    }

    public List<DiagnosticEntry> GetSymbols(int line) {
        var byName = new Dictionary<string, DiagnosticEntry>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in _symbols) {
            if (f.GetCode() > line)
                continue;
            if (f.GetSlot() == -1 || f.GetSlot() >= line)
                byName[f.GetTitle()] = f;
        }

        return byName.Values.ToList();
    }

    /// <summary>
    /// Each title is formatted with the looked-up template and index, then deduplicated
    /// case-insensitively and sorted.
    /// </summary>
    public List<string> GetSymbolNames(int line, int index) {
        return GetSymbols(line)
            .Select(f => string.Format(StringLookup.GetString(-766035235), f.GetTitle(), index))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Returns the string form of the visible symbol with this name, or null if none matches.
    /// </summary>
    public string FindSymbol(string name, int line) {
        return GetSymbols(line)
            .LastOrDefault(f => f.GetTitle().Equals(name, StringComparison.OrdinalIgnoreCase))?
            .ToString();
    }

    /// <summary>
    /// End-limited (enabled) blocks count only between their start and end lines. Other blocks
    /// count from their start line onward. A later block with the same label replaces an earlier
    /// one.
    /// </summary>
    public List<ProfileInfo> GetBlocks(int line) {
        var byName = new Dictionary<string, ProfileInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in _blocks) {
            if (f.IsEnabled()) {
                if (f.GetWidth() <= line) {
                    if (f.GetSelectedIndex() == -1 || f.GetSelectedIndex() >= line)
                        byName[f.GetLabel()] = f;
                }
                continue;
            }

            if (f.GetWidth() > line)
                continue;
            byName[f.GetLabel()] = f;
        }

        return byName.Values.ToList();
    }

    /// <summary>
    /// Labels are formatted with the same template as GetSymbolNames and sorted case-insensitively.
    /// </summary>
    public List<string> GetBlockLabels(int line, int index) {
        var result = new List<string>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in GetBlocks(line)) {
            string label = f.GetLabel();
            if (seen.Add(label))
                result.Add(string.Format(StringLookup.GetString(-766035235), label, index));
        }
        result.Sort(StringComparer.OrdinalIgnoreCase);
        return result;
    }

    /// <summary>
    /// Leaves out labels containing either looked-up separator, so only unqualified function names
    /// remain.
    /// </summary>
    public List<string> GetTopLevelLabels(int line, int index) {
        var result = new List<string>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var f in GetBlocks(line)) {
            if (!f.GetLabel().Contains(StringLookup.GetString(-766025016)) &&
                !f.GetLabel().Contains(StringLookup.GetString(-766035221)) &&
                seen.Add(f.GetLabel())) {
                result.Add(string.Format(StringLookup.GetString(-766035235), f.GetLabel(), index));
            }
        }
        result.Sort(StringComparer.OrdinalIgnoreCase);
        return result;
    }

    /// <summary>
    /// A label match wins over a short-name match. The second pass runs only when no label matched.
    /// </summary>
    public string FindBlockText(string name, int line) {
        var blocks = GetBlocks(line);
        var found = blocks.LastOrDefault(b => b.GetLabel().Equals(name, StringComparison.OrdinalIgnoreCase));
        if (found == null)
            found = blocks.LastOrDefault(b => b.GetDetail().Equals(name, StringComparison.OrdinalIgnoreCase));
        return found?.BuildStatusText();
    }

    /// <summary>
    /// With a scope, only the two qualified forms joined by each separator are tried. Without one,
    /// the label and the short name are checked together.
    /// </summary>
    public string FindScopedBlockText(string name, string scope, int line) {
        var blocks = GetBlocks(line);
        if (scope != null) {
            string qualifiedName = scope + StringLookup.GetString(-766025016) + name;
            string suffixName = scope + StringLookup.GetString(-766035221) + name;
            var found = blocks.LastOrDefault(b =>
                b.GetLabel().Equals(qualifiedName, StringComparison.OrdinalIgnoreCase) ||
                b.GetLabel().Equals(suffixName, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                return found.BuildStatusText();
        } else {
            // This takes the last block matching either field, so a later short-name match can
            // beat an earlier label match, unlike FindBlockText.
            var found = blocks.LastOrDefault(b =>
                b.GetLabel().Equals(name, StringComparison.OrdinalIgnoreCase) ||
                b.GetDetail().Equals(name, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                return found.BuildStatusText();
        }
        return null;
    }

    /// <summary>
    /// Wraps the live list, so the view shows whatever the most recent ParseDocument left in it.
    /// </summary>
    public IReadOnlyList<ProfileInfo> ReadOnlyBlocks() {
        return _blocks.AsReadOnly();
    }

    public IReadOnlyList<DiagnosticEntry> ReadOnlySymbols() {
        return _symbols.AsReadOnly();
    }

    /// <summary>
    /// Adds one Warning symbol for each usable parameter, all starting on the function's line at
    /// levelIndex. Blank lists add nothing.
    /// </summary>
    private void AddHoverForFunc(string paramList, int startLineIndex, int levelIndex, string owner) {
        if (string.IsNullOrWhiteSpace(paramList))
            return;

        foreach (var name in ParseParameterNames(paramList)) {
            // The name equal to this looked-up string gets no symbol.
            if (name == StringLookup.GetString(-766047350))
                continue;
            if (!string.IsNullOrEmpty(name)) {
                var param = new DiagnosticEntry();
                param.SetTitle(name);
                param.SetLevel(Severity.Warning);
                param.SetCode(startLineIndex);
                param.SetGroup(levelIndex);
                param.SetDetail(owner);
                _symbols.Add(param);
            }
        }
    }

    /// <summary>
    /// Splits on commas, trims, and keeps only non-empty pieces that match the looked-up pattern.
    /// Empty input yields an empty list.
    /// </summary>
    private List<string> ParseParameterNames(string paramList) {
        return paramList.Split(',')
            .Select(p => p.Trim())
            .Where(name => !string.IsNullOrEmpty(name) && Regex.IsMatch(name, StringLookup.GetString(-766047891)))
            .ToList();
    }

    // -------------------------------------------
    // Tokenizing helpers for a single line
    // -------------------------------------------

    private string StripStringAndComments(string line) {
        // Only the first occurrence of the comment marker is considered.
        int comStart = line.IndexOf(StringLookup.GetString(-766047356));
        if (comStart >= 0) {
            bool killComment = false;
            char quoteChar = '\0';
            for (int i = 0; i < comStart; i++) {
                char c = line[i];
                if (!killComment) {
                    // The continue stops the opening quote from being read as its own closing
                    // quote.
                    if (c == '"' || c == '\'') {
                        killComment = true;
                        quoteChar = c;
                        continue;
                    }
                }
                if (killComment && c == quoteChar) {
                    // A quote preceded by a backslash does not close the string.
                    if (i == 0 || line[i - 1] != '\\') {
                        killComment = false;
                    }
                }
            }
            // The line is cut only when the marker lies outside any quote.
            if (!killComment)
                line = line.Substring(0, comStart);
        }

        // Both replacements run on the whole remaining line, in this order, after comment removal.
        line = Regex.Replace(line, StringLookup.GetString(-766047331), StringLookup.GetString(-766047300));
        line = Regex.Replace(line, StringLookup.GetString(-766047307), StringLookup.GetString(-766047148));
        return line;
    }

    /// <summary>
    /// Longer text keeps maxLen - 3 characters plus the looked-up suffix. Example: a 50-character
    /// value with maxLen 40 keeps 37 characters.
    /// </summary>
    private string ShortenText(string txt, int maxLen) {
        string t = txt;
        if (t.Length <= maxLen)
            return t;
        else
            return t.Substring(0, maxLen - 3) + StringLookup.GetString(-766047350);
    }

    /// <summary>
    /// One open scope: its depth before the push, its opening line, whether it is a function, and
    /// the enclosing function name to restore when it closes.
    /// </summary>
    private sealed class OpenScope { public int Depth; public int Line; public bool IsBlock; public string Owner; }
}
