/*
 * Orders strings by splitting both into regex tokens and comparing them pair by pair: numerically
 * when both tokens start with a digit, otherwise case-insensitively by current culture.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal sealed class NaturalStringComparer : IComparer<string> {
  private static readonly Regex Regex = new Regex(StringLookup.GetString(-766160442), RegexOptions.Compiled);

  public int Compare(string a, string b) {
    // Null input is treated as empty and yields no tokens.
    MatchCollection matches = NaturalStringComparer.Regex.Matches(a ?? string.Empty);
    MatchCollection otherMatches = NaturalStringComparer.Regex.Matches(b ?? string.Empty);
    for (int i = 0; i < System.Math.Min(matches.Count, otherMatches.Count); i++) {
      string value = matches[i].Value;
      string otherValue = otherMatches[i].Value;
      int compare = char.IsDigit(value[0]) && char.IsDigit(otherValue[0])
                            ? NumericCompare(value, otherValue)
                            : string.Compare(value, otherValue, System.StringComparison.CurrentCultureIgnoreCase);
      if (compare != 0) {
        return compare;
      }
    }

    // When all shared tokens are equal, the string with fewer tokens sorts first.
    return matches.Count.CompareTo(otherMatches.Count);
  }

  /// <summary>
  /// Leading zeros are dropped, then the shorter digit run is smaller; for "007" against "12" the
  /// lengths 1 and 2 decide, giving -1, while "000" and "0" both become empty and compare equal.
  /// </summary>
  private static int NumericCompare(string a, string b) {
    a = a.TrimStart('0');
    b = b.TrimStart('0');
    int lengthCompare = a.Length.CompareTo(b.Length);
    return lengthCompare == 0 ? string.CompareOrdinal(a, b) : lengthCompare;
  }
}
