public sealed partial class Record
{
    /// <summary>
    /// The handle a record is filed under. Records only store and hand back their handle
    /// (GetHandle/SetHandle); nothing reads inside it.
    /// </summary>
    public sealed class Token
    {
    }
}
