/// <summary>
/// Describes one value by kind, label, scale, index and count; ToString omits the scale.
/// </summary>
internal struct ValueDescriptor
{
    public TokenKind ValueType;

    public string Label;

    public double Scale;

    public int Index;

    public int Count;

    public override string ToString()
    {
        return string.Format(StringLookup.GetString(-766292435), ValueType, Label, Index, Count);
    }
}
