public sealed partial class SettingsCatalog
{
    /// <summary>
    /// The identifier a catalogue entry is built with (its index). None (0) is the index shared by
    /// the entries that differ only by scope, so TryGetItem looks them up by scope instead.
    /// </summary>
    public enum SettingId
    {
        None = 0,
    }

    /// <summary>
    /// Where an entry is asked for; an entry's filter (SettingDescriptor.SetFilter) decides the
    /// scopes it appears in.
    /// </summary>
    public enum SettingScope
    {
        ScopeZero,
        ScopeOne,
        ScopeTwo,
        ScopeThree,
        ScopeFour,
        ScopeFive,
    }
}
