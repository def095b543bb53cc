/*
 * Scans the text of a Scintilla editor for lines that match one compiled pattern and keeps one
 * ChannelLabel per match, with the named group, the zero-based line number and a shortened label.
 * ParseErrors must run first, because GetErrorsUpTo and FindError only read the list it builds and
 * never rescan the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public sealed class EditorErrorParser
{
    private readonly ScintillaNET.Scintilla _scintilla;
    private readonly List<ChannelLabel> _fileParams = new List<ChannelLabel>();

    public EditorErrorParser(ScintillaNET.Scintilla scintilla)
    {
        this._scintilla = scintilla;
    }

    private static readonly System.Text.RegularExpressions.Regex _parameterRegex = new System.Text.RegularExpressions.Regex(StringLookup.GetString(-766290208), System.Text.RegularExpressions.RegexOptions.Compiled);

    public void ParseErrors()
    {
        this._fileParams.Clear();
        int lineIndex;
        System.Text.RegularExpressions.Match match;
        string text = this._scintilla.Text;
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        // Splitting on newline alone leaves a trailing carriage return on each line of CRLF text,
        // and the pattern sees it.
        var lines = text.Split('\n');

        for (lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            // Text from the comment marker onward is dropped before matching, so a match inside a
            // comment is not recorded.
            string line = StripComments(lines[lineIndex]);
            match = _parameterRegex.Match(line);

            if (match.Success)
            {
                List<ChannelLabel> list = this._fileParams;
                ChannelLabel parameter = new ChannelLabel();
                parameter.SetName(match.Groups[StringLookup.GetString(-766047362)].Value);
                parameter.SetIndex(lineIndex);
                parameter.SetLabel(StringLookup.GetString(-766047275) + Shorten(match.Groups[StringLookup.GetString(-766023230)].Value.Trim(), 40));
                list.Add(parameter);
            }
        }
    }

    public List<ChannelLabel> GetErrorsUpTo(int currentLine)
    {
        ChannelLabel parameter;
        var dictionary = new Dictionary<string, ChannelLabel>();
        foreach (var item in _fileParams)
        {
            parameter = item;
            if (parameter.GetIndex() > currentLine) continue;
            dictionary[parameter.GetName()] = parameter;
        }
        return dictionary.Values.ToList<ChannelLabel>();
    }

    public string FindError(string name, int currentLine)
    {
        var context = new EditorErrorParser.ErrorKeyFilter();
        context.Key = name;
        // Returns null when no entry with that name lies at or before currentLine.
        return this.GetErrorsUpTo(currentLine).LastOrDefault(new Func<ChannelLabel, bool>(context.MatchesKey))?.ToString();
    }

    private static string StripComments(string line)
    {
        int index = line.IndexOf(StringLookup.GetString(-766047356));
        if (index < 0)
        {
            return line;
        }
        return line.Substring(0, index);
    }

    private static string Shorten(string s, int max)
    {
        if (s.Length <= max)
        {
            return s;
        }
        // Longer text keeps max - 3 characters plus the suffix; for example, 55 characters with
        // max 40 become 37 characters plus the suffix.
        return s.Substring(0, max - 3) + StringLookup.GetString(-766047350);
    }

    private sealed class ErrorKeyFilter
    {
        public string Key;

        internal bool MatchesKey(ChannelLabel p)
        {
            return p.GetName() == this.Key;
        }
    }
}
