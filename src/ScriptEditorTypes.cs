using System;
using System.Collections.Generic;
using System.Linq;

// Small types the script editor and its completion lists share: entry and field kinds, the
// completion tables, the command catalog item and the MoTeC channel table.

/// <summary>Which source an event is about: the primary one, the secondary one, or both.</summary>
public enum EditorDocument
{
    Primary = 1,
    Secondary = 2,
    Both = 3,
    /// <summary>Raised for a change of both lists; the same value as Both, which the listeners test.</summary>
    All = Both,
}

/// <summary>Kind of a symbol the outline parser finds: a variable or function, a parameter, or a loop variable.</summary>
public enum Severity
{
    Info,
    Warning,
    Error,
}

/// <summary>Kind of a completion field; it picks the icon shown beside the entry.</summary>
public enum FieldKind
{
    Keyword,
    Function,
    Type,
    Number,
    Text,
    Variable,
    Method,
    ControlKeyword,
    Constant,
    Group,
}

/// <summary>
/// Kind of a catalog or registry entry. Registry entries (ItemRegistry) are Default, Optional,
/// Extended, Custom or Special; editor catalog entries (EntryCatalog) are Keyword, Mode,
/// Function, Macro or Group.
/// </summary>
public enum EntryKind
{
    Default,
    Optional,
    Extended,
    Custom,
    Special,
    Keyword,
    Mode,
    Function,
    Macro,
    Group,
}

/// <summary>
/// The completion tables of the script language, read from the editor catalog (EntryCatalog):
/// its keywords, its built-in functions as top-level fields, and its mode names as extra groups.
/// </summary>
public static class FieldTables
{
    public static IEnumerable<string> Keywords => EntryCatalog.BaseKeys;

    /// <summary>The built-in functions; each field's text is the function's description.</summary>
    public static readonly List<WifiProfile> TopLevelFields = EntryCatalog.TypeEntries
        .Select(entry => new WifiProfile(entry.GetName(), entry.GetTitle(), FieldKind.Function, entry.GetDisplayName()))
        .ToList();

    /// <summary>Groups whose members are listed after a dot; the catalog defines none.</summary>
    public static readonly List<WifiProfile> TopLevelGroups = new List<WifiProfile>();

    public static readonly List<WifiProfile> ExtraGroups = EntryCatalog.ModeEntries
        .Select(entry => new WifiProfile(entry.GetName(), entry.GetTitle(), FieldKind.Group, entry.GetDisplayName()))
        .ToList();

    /// <summary>Member tables by group name; the catalog defines no group members, so it is empty.</summary>
    private static readonly Dictionary<string, List<WifiProfile>> GroupFields = new Dictionary<string, List<WifiProfile>>();

    /// <summary>Names of the groups that have a member table.</summary>
    public static List<string> CollectNames()
    {
        return GroupFields.Keys.ToList();
    }

    /// <summary>Members of a group, or null for a name that has no member table.</summary>
    public static List<WifiProfile> LookupFields(string group)
    {
        if (group == null) return null;
        GroupFields.TryGetValue(group, out List<WifiProfile> fields);
        return fields;
    }
}

/// <summary>One command of the editor's command catalog: its name, signature, description and insert template.</summary>
public sealed class CatalogItem
{
    private readonly string name;
    private readonly string signature;
    private readonly string description;
    private readonly string template;

    public CatalogItem(string name, string signature, string description, string template)
    {
        this.name = name;
        this.signature = signature;
        this.description = description;
        this.template = template;
    }

    public string GetName() => name;

    public string GetSignature() => signature;

    public string GetDescription() => description;

    public string GetTemplate() => template;
}

/// <summary>
/// MoTeC channel names and their channel numbers, offered after "motec." in the editor. No file
/// of them is in this tree and nothing fills the table, so it stays empty and the group is not offered.
/// </summary>
public static class ValueTable
{
    private static readonly Dictionary<string, int> channels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    public static bool IsLoaded()
    {
        return channels.Count > 0;
    }

    public static IEnumerable<string> GetNames()
    {
        return channels.Keys.ToList();
    }

    public static bool TryGetValueByName(string name, out int channel)
    {
        return channels.TryGetValue(name ?? string.Empty, out channel);
    }
}
