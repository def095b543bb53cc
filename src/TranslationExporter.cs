/*
 * Reads an HTML file, extracts its visible text blocks and a list of keyed entries, finds each
 * entry key in that text, and writes the result to a generated file. ExportFile drives the path:
 * ExtractText and ExtractEntries both work on the region GetBetween returns, or on the whole
 * document if a marker is absent. LocateEntries then turns keys into offsets, and BuildSource
 * emits the escaped text plus one line per located entry under a sanitized class name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

public static class TranslationExporter
{
    /// <summary>
    /// Returns without writing anything when the input file is missing. Keys get the same newline
    /// normalization as the text so that the ordinal search in LocateEntries can find them. The
    /// offsets it records refer to the normalized text that BuildSource embeds.
    /// </summary>
    public static void ExportFile(string inputPath, string outputPath, string className, string sourceLabel)
    {

        string text = default;
         if (!File.Exists(inputPath))
            return;

        string html = File.ReadAllText(inputPath, Encoding.UTF8);
        string extracted = ExtractText(html);

        text = extracted;
        string normalized = NormalizeNewlines(text);
        List<ExtractedEntry> entries = ExtractEntries(html);
        for (int index = 0; index < entries.Count; index++)
        {
            ExtractedEntry value = entries[index];
            value.Key = NormalizeNewlines(value.Key);
            entries[index] = value;
        }
        string directory;
        List<LocatedEntry> located = LocateEntries(normalized, entries);
        string source = BuildSource(className, normalized, located, sourceLabel);


        directory = Path.GetDirectoryName(outputPath);
        // GetDirectoryName gives an empty string for a bare file name, so nothing is created and
        // the file lands in the current directory.
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
        // UTF8Encoding(false) writes the output without a byte order mark.
        File.WriteAllText(outputPath, source, new UTF8Encoding(false));
    }

    private static string NormalizeNewlines(string value)
    {
        string input = value;

        // Null or empty input yields string.Empty; after the first replacement, any remaining
        // carriage return becomes a line feed.
        return !string.IsNullOrEmpty(input) ? value.Replace(StringLookup.GetString(-766035397), StringLookup.GetString(-766035404)).Replace('\r', '\n') : string.Empty;
    }

    private static List<ExtractedEntry> ExtractEntries(string html)
    {
        string entryValue = default;
        List<ExtractedEntry> entries = new List<ExtractedEntry>();
        IEnumerator matches;
        // Uses the marker-bounded region when both markers are found and otherwise the whole HTML,
        // the same input ExtractText uses.
        matches = Regex.Matches(GetBetween(html, StringLookup.GetString(-765989769), StringLookup.GetString(-765989844)) ?? html, StringLookup.GetString(-765989690), RegexOptions.IgnoreCase | RegexOptions.Singleline).GetEnumerator();
        try
        {
            while (matches.MoveNext())
            {
                Match match = (Match)matches.Current;
                entryValue = WebUtility.HtmlDecode(match.Groups[StringLookup.GetString(-765989759)].Value ?? string.Empty);
                string rawKey = match.Groups[StringLookup.GetString(-765989732)].Value;

                if (rawKey == null)
                    rawKey = string.Empty;
                // Tags are stripped before entities are decoded, and whitespace is collapsed and
                // trimmed; entries whose key ends up empty are dropped, while the value is only
                // entity-decoded.
                string key = CollapseWhitespace(WebUtility.HtmlDecode(StripTags(rawKey))).Trim();
                if (key.Length != 0)
                    entries.Add(new ExtractedEntry() { Value = entryValue, Key = key });
            }
        }
        finally
        {
            if (matches is IDisposable disposable)
                disposable.Dispose();
        }
        return entries;
    }

    private static string ExtractText(string html)
    {

        string body = GetBetween(html, StringLookup.GetString(-765989769), StringLookup.GetString(-765989844));

        body = body ?? html;
        // Both patterns are removed before block matching, so their content never reaches the
        // extracted text.
        body = Regex.Replace(body, StringLookup.GetString(-765989737), string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        body = Regex.Replace(body, StringLookup.GetString(-765989559), string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        string line;
        StringBuilder builder = new StringBuilder();
        foreach (object match in Regex.Matches(body, StringLookup.GetString(-765989527), RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string content = ((Match)match).Groups[StringLookup.GetString(-765989621)].Value ?? string.Empty;
            if (!Regex.IsMatch(content, StringLookup.GetString(-765989625), RegexOptions.IgnoreCase))
            {

                // Decoding before stripping means entity-encoded tags such as &lt;b&gt; become
                // real tags and are removed as well. Blocks that matched the skip pattern above
                // never get here.
                line = StripTags(WebUtility.HtmlDecode(content));
                line = CollapseWhitespace(line).Trim();
                if (line.Length != 0)
                {
                    builder.Append(line);
                    builder.Append('\n');
                }
            }
        }
        // Lines are separated by a single '\n', and the final Trim drops the trailing one; if
        // there are no blocks, the result is an empty string.
        return builder.ToString().Trim();
    }

    /// <summary>
    /// The search ignores case and returns null if text is null or either marker is missing, and
    /// the end marker is searched only after the start marker. For example, "&lt;A&gt;hi&lt;/a&gt;"
    /// with markers "&lt;a&gt;" and "&lt;/a&gt;" yields "hi", and adjacent markers yield an empty
    /// string.
    /// </summary>
    private static string GetBetween(string text, string startMarker, string endMarker)
    {
        if (text == null)
            return null;

        int start = text.IndexOf(startMarker, StringComparison.OrdinalIgnoreCase);
        if (start < 0)
            return null;

        start += startMarker.Length;
        int end = text.IndexOf(endMarker, start, StringComparison.OrdinalIgnoreCase);
        if (end < 0)
            return null;

        return text.Substring(start, end - start);
    }

    private static string StripTags(string value)
    {
        string input = value;



        return !string.IsNullOrEmpty(input) ? Regex.Replace(value, StringLookup.GetString(-765989570), string.Empty) : string.Empty;
    }

    private static string CollapseWhitespace(string value)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        // Carriage returns, line feeds and tabs become spaces, and empty pieces are then dropped,
        // so runs of whitespace and leading or trailing spaces vanish before joining.
        string[] parts = value.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        return string.Join(StringLookup.GetString(-766034436), parts);
    }

    /// <summary>
    /// Each key is searched ordinally from just past the previous match, so repeated keys map to
    /// successive occurrences. If that fails, the whole text is searched, and keys absent from the
    /// text are skipped. For example, "ab ab" with three "ab" keys gives offsets 0, 3 and then 0
    /// again.
    /// </summary>
    private static List<LocatedEntry> LocateEntries(string text, List<ExtractedEntry> entries)
    {
        int position;
        List<LocatedEntry> located = new List<LocatedEntry>();
        int searchFrom = 0;
        foreach (ExtractedEntry entry in entries)
        {
            position = text.IndexOf(entry.Key, searchFrom, StringComparison.Ordinal);
            if (position < 0)
            {
                position = text.IndexOf(entry.Key, StringComparison.Ordinal);
                if (position < 0)
                    continue;
            }
            located.Add(new LocatedEntry() { Offset = position, Length = entry.Key.Length, Value = entry.Value, Key = entry.Key });
            // After a fallback match the cursor moves back to that earlier position, so later keys
            // are searched from there.
            searchFrom = position + entry.Key.Length;
        }
        return located;
    }

    /// <summary>
    /// Writes each located entry as one line with its offset, length, escaped value and escaped
    /// key, in the order LocateEntries produced.
    /// </summary>
    private static string BuildSource(string className, string text, List<LocatedEntry> entries, string sourceLabel)
    {
        LocatedEntry current = default;
        string identifier = ToIdentifier(className);
        StringBuilder builder = new StringBuilder(StringLookup.GetString(-765989428));
        builder.AppendLine();
        builder.AppendLine(StringLookup.GetString(-765989400));
        builder.AppendLine();
        builder.AppendLine(StringLookup.GetString(-765989380) + sourceLabel);
        builder.AppendLine(StringLookup.GetString(-765989491));
        builder.AppendLine(StringLookup.GetString(-765989499));
        builder.AppendLine(StringLookup.GetString(-765989449));
        builder.AppendLine(StringLookup.GetString(-765989309) + identifier + StringLookup.GetString(-766034532));
        builder.AppendLine(StringLookup.GetString(-765989251));
        // The full normalized text is embedded after escaping, while entry offsets and lengths
        // refer to the unescaped text.
        builder.AppendLine(StringLookup.GetString(-765989363) + Escape(text) + StringLookup.GetString(-765989331));
        builder.AppendLine();
        builder.AppendLine(StringLookup.GetString(-765989338));
        foreach (LocatedEntry entry in entries)
        {
                current = entry;
                builder.Append(StringLookup.GetString(-765989155));
                builder.Append(current.Offset);
                builder.Append(StringLookup.GetString(-766025078));
                builder.Append(current.Length);
                builder.Append(StringLookup.GetString(-765989235));
                builder.Append(Escape(current.Value));
                builder.Append(StringLookup.GetString(-765989055));
                builder.Append(Escape(current.Key));
                builder.AppendLine(StringLookup.GetString(-765989027));
            
        }
        builder.AppendLine(StringLookup.GetString(-765989014));
        builder.AppendLine(StringLookup.GetString(-765988998));
        builder.AppendLine(StringLookup.GetString(-765989002));
        return builder.ToString();
    }

    private static string Escape(string value)
    {
        string escaped = value;

        if (escaped == null)
            escaped = string.Empty;

        return escaped.Replace(StringLookup.GetString(-766035059), StringLookup.GetString(-766047300));
    }

    /// <summary>
    /// Letters and digits are kept and every other character becomes an underscore, with an
    /// underscore prepended if the result starts with a digit; null or empty input returns a fixed
    /// looked-up name. For example, "3d-view" becomes "_3d_view".
    /// </summary>
    private static string ToIdentifier(string value)
    {
        if (string.IsNullOrEmpty(value))
            return StringLookup.GetString(-765989106);
        StringBuilder builder = new StringBuilder(value.Length);
        string input = value;
        for (int index = 0; index < input.Length; index++)
        {
            char character = input[index];

            if (char.IsLetterOrDigit(character))
                builder.Append(character);
            else
                builder.Append('_');

        }
        if (builder.Length > 0 && char.IsDigit(builder[0]))
            builder.Insert(0, '_');
        return builder.ToString();
    }

    /// <summary>
    /// Offset and Length locate Key within the normalized text, and Length always equals
    /// Key.Length.
    /// </summary>
    private sealed class LocatedEntry
    {
        public int Offset;
        public int Length;
        public string Value;
        public string Key;
    }
    /// <summary>
    /// Key is cleaned, newline-normalized HTML text, and Value is the entity-decoded text of its
    /// regex group.
    /// </summary>
    private sealed class ExtractedEntry
    {
        public string Value;
        public string Key;
    }
}
