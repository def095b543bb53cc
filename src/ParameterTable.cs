/// <summary>
/// Holds a fixed table of named entries, each with a numeric Id and Category, and answers lookups
/// both ways: by name through a case-insensitive dictionary and by Id through a linear scan of the
/// array. The static constructor fills the array first and then builds the dictionary from it, so
/// both views hold the same entries.
/// </summary>
internal static class ParameterTable {
    /// <summary>
    /// Twenty-three entries whose Id equals their array index (0 to 22), with names fetched from
    /// StringLookup.GetString during type initialization.
    /// </summary>
    public static readonly FunctionInfo[] Parameters;
    /// <summary>
    /// Keys compare with OrdinalIgnoreCase, so name lookups ignore letter case.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, FunctionInfo> ParametersByName;
    static ParameterTable() {
        Parameters = new FunctionInfo[] {
            new FunctionInfo { Name = StringLookup.GetString(-766294912), Id = 0, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294886), Id = 1, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294892), Id = 2, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294866), Id = 3, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294856), Id = 4, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294861), Id = 5, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294707), Id = 6, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294713), Id = 7, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294701), Id = 8, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294674), Id = 9, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294662), Id = 10, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294667), Id = 11, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294783), Id = 12, Category = 2 },
            new FunctionInfo { Name = StringLookup.GetString(-766294757), Id = 13, Category = 2 },
            new FunctionInfo { Name = StringLookup.GetString(-766294763), Id = 14, Category = 2 },
            new FunctionInfo { Name = StringLookup.GetString(-766294737), Id = 15, Category = 3 },
            new FunctionInfo { Name = StringLookup.GetString(-766294725), Id = 16, Category = 3 },
            new FunctionInfo { Name = StringLookup.GetString(-766294730), Id = 17, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294592), Id = 18, Category = 2 },
            new FunctionInfo { Name = StringLookup.GetString(-766294566), Id = 19, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766294571), Id = 20, Category = 2 },
            new FunctionInfo { Name = StringLookup.GetString(-766294558), Id = 21, Category = 1 },
            new FunctionInfo { Name = StringLookup.GetString(-766050317), Id = 22, Category = 5 }
        };
        // This must run after Parameters is assigned, because BuildLookup enumerates that array;
        // reversing the order would throw NullReferenceException during type initialization.
        ParametersByName = BuildLookup();
    }
    private static System.Collections.Generic.Dictionary<string, FunctionInfo> BuildLookup() {
        System.Collections.Generic.Dictionary<string, FunctionInfo> lookup = new System.Collections.Generic.Dictionary<string, FunctionInfo>(System.StringComparer.OrdinalIgnoreCase);
        foreach (FunctionInfo parameter in Parameters) {
            // The indexer is used instead of Add, so if two names match ignoring case, the later
            // entry silently replaces the earlier one rather than throwing.
            lookup[parameter.Name] = parameter;
        }
        return lookup;
    }
    public static bool TryFindParameter(string name, out FunctionInfo parameter) {
        // Returns false with parameter left at its default when no name matches; a null name makes
        // the dictionary throw ArgumentNullException.
        return ParametersByName.TryGetValue(name, out parameter);
    }
    public static string GetNameById(byte id) {
        // Scans in array order and returns the first match, so Id 5 yields the sixth entry's name;
        // any byte above 22 falls through to the fallback string below.
        foreach (FunctionInfo parameter in Parameters) {
            if (parameter.Id == id) {
                return parameter.Name;
            }
        }
        return StringLookup.GetString(-766035343);
    }
}
