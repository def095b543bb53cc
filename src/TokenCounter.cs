using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Holds name-to-number definitions read from a file; names containing a dot are also grouped by
/// the text before the first dot.
/// </summary>
public sealed class TokenCounter
{
    private Dictionary<string, int> counts;

    private Dictionary<string, Dictionary<string, int>> pairCounts;

    public TokenCounter()
    {
        SetCounts(new Dictionary<string, int>());
        SetPairCounts(new Dictionary<string, Dictionary<string, int>>());
        Initialize();
    }

    public Dictionary<string, int> GetCounts()
    {
        return counts;
    }

    private void SetCounts(Dictionary<string, int> value)
    {
        counts = value;
    }

    public Dictionary<string, Dictionary<string, int>> GetPairCounts()
    {
        return pairCounts;
    }

    private void SetPairCounts(Dictionary<string, Dictionary<string, int>> value)
    {
        pairCounts = value;
    }

    private void Initialize()
    {
    }

    /// <summary>
    /// A repeated name overwrites the earlier value. Names with no dot, or a dot at index 0, are
    /// stored only in the flat table.
    /// </summary>
    public void Record(string name, int value)
    {
        GetCounts()[name] = value;
        int num = name.IndexOf('.');
        if (num <= 0)
        {
            return;
        }
        // Splits at the first dot only: "a.b.c" becomes group "a", key "b.c".
        string text = name.Substring(0, num);
        string key = name.Substring(num + 1);
        if (!GetPairCounts().ContainsKey(text))
        {
            GetPairCounts()[text] = new Dictionary<string, int>();
        }
        GetPairCounts()[text][key] = value;
    }

    /// <summary>
    /// Missing file is ignored. Blank lines and lines with either comment prefix are skipped;
    /// matched lines need group 1 as the name and group 2 as the number.
    /// </summary>
    public void LoadFromFile(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }
        string[] array = File.ReadAllLines(path);
        Regex regex = new Regex(StringLookup.GetString(-766034323));
        foreach (string text in array)
        {
            string trimmed = text.Trim();
            if (string.IsNullOrEmpty(trimmed) || trimmed.StartsWith(StringLookup.GetString(-766034389)) || trimmed.StartsWith(StringLookup.GetString(-766021939)))
            {
                continue;
            }
            Match match = regex.Match(trimmed);
            if (match.Success)
            {
                string name = match.Groups[1].Value;
                // int.Parse throws if the captured text is not a valid int or overflows.
                int value = int.Parse(match.Groups[2].Value);
                Record(name, value);
            }
        }
    }

    public List<string> GetGroupNames()
    {
        return GetPairCounts().Keys.ToList();
    }

    public List<WifiProfile> GetGroupItems(string group)
    {
        if (!GetPairCounts().ContainsKey(group))
        {
            return new List<WifiProfile>();
        }
        // Each entry uses the key as name and a formatted text of group, key and value; entries
        // are sorted by name.
        IEnumerable<WifiProfile> source = GetPairCounts()[group].Select(pair => new WifiProfile(pair.Key, string.Format(StringLookup.GetString(-766034343), group, pair.Key, pair.Value), FieldKind.Constant, null, pair.Key, group));
        return source.OrderBy(item => item.GetSsid()).ToList();
    }

    public List<WifiProfile> GetAllGroups()
    {
        return GetPairCounts().Keys.Select(CreateGroupEntry).ToList();
    }

    public string ReplaceTokens(string text)
    {
        // Longest names go first so a short name never replaces part of a longer name that
        // contains it.
        foreach (KeyValuePair<string, int> current in GetCounts().OrderByDescending(pair => pair.Key.Length))
        {
            // The same delimiter pattern is put on both sides of the escaped name to restrict
            // matches.
            string pattern = StringLookup.GetString(-766034397) + Regex.Escape(current.Key) + StringLookup.GetString(-766034397);
            text = Regex.Replace(text, pattern, current.Value.ToString());
        }
        return text;
    }

    private WifiProfile CreateGroupEntry(string group)
    {
        // Group entry text includes the number of keys in the group.
        string format = StringLookup.GetString(-766034372);
        return new WifiProfile(group, string.Format(format, group, GetPairCounts()[group].Count), FieldKind.Group, null, null, null);
    }
}
