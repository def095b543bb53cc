public sealed partial class Record
{
    /// <summary>
    /// Starts as null until SetLabel is called, and SetLabel stores any value, null included,
    /// without checks.
    /// </summary>
    private string label;
    /// <summary>
    /// Starts at zero, and SetPriority stores any int, negatives included, without a range check.
    /// </summary>
    private int priority;
    private Record.Token handle;

    public string GetLabel() { return label; }
    public void SetLabel(string value) { label = value; }
    public int GetPriority() { return priority; }
    public void SetPriority(int value) { priority = value; }
    public Record.Token GetHandle() { return handle; }
    public void SetHandle(Record.Token value) { handle = value; }
}
