public sealed partial class PackageLoader
{
    /// <summary>
    /// Which marker a firmware package's text carries (ReadContent, LoadContent): none (not a
    /// package), the embedded-package format, or the hex-package format.
    /// </summary>
    public enum ContentKind
    {
        None,
        PCMScanner,
        FenleLin,
    }
}
