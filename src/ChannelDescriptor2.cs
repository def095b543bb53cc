/*
 * Holds a channel's number, name and unit behind get/set pairs, and its ToString gives a display
 * label used wherever the object is shown as text.
 */
using System.Windows.Forms;

public sealed class ChannelDescriptor2
{
    public int GetNumber()
    {
        return this.number;
    }
    public void SetNumber(int p1)
    {
        this.number = p1;
    }      
    public string GetName()
    {
        return this.name;
    }
    public void SetName(string p1)
    {
        this.name = p1;
    }

    public string GetUnit()
    {
        return this.unit;
    }
    public void SetUnit(string p1)
    {
        this.unit = p1;
    }
    public override string ToString()
    {
        // Zero or negative numbers show a looked-up prefix plus the name only; positive numbers
        // are formatted together with the name through a looked-up format string.
        if (GetNumber() <= 0)
            return StringLookup.GetString(-766021158) + this.GetName();
        return string.Format(StringLookup.GetString(-766035324),this.GetNumber(),this.GetName());
    }
    private int number;
    private string name;
	private string unit;
}
