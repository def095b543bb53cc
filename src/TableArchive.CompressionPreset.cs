public sealed partial class TableArchive
{
    /// <summary>
    /// How hard saved archives are compressed (SetCompressionPreset); None saves uncompressed.
    /// </summary>
    public enum CompressionPreset
    {
        None,
        Fast,
        High,
        Maximum
    }
}
