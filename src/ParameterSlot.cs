/// <summary>
/// Holds one parameter's number, text, label, unit name and ParameterStore category through plain
/// get/set pairs with no checks. The constructor takes an optional object: an int is stored as the
/// number and a string as the text. Null or any other type leaves the number at 0 and the text at
/// null. Label, unit name and kind keep their defaults until set.
/// </summary>
public sealed class ParameterSlot
{
    private int number;
    private string text;
    private string label;
    private string unitName;
    private ParameterStore.ParameterCategory kind;

    public ParameterSlot(object deviceFamily = null)
    {
        if (deviceFamily != null)
        {
            if (deviceFamily is int)
            {
                var familyValue = (int)deviceFamily;
                SetNumber(familyValue);
            }
            else
            {
                var familyValueText = deviceFamily as string;
                if (familyValueText != null)
                {
                    SetText(familyValueText);
                }
            }
        }
    }

    public int GetNumber()
    {
        return this.number;
    }

    public void SetNumber(int value)
    {
        number = value;
    }

    public string GetText()
    {
        return this.text;
    }

    public void SetText(string value)
    {
        text = value;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public string GetUnitName()
    {
        return this.unitName;
    }

    public void SetUnitName(string value)
    {
        unitName = value;
    }

    public ParameterStore.ParameterCategory GetKind()
    {
        return this.kind;
    }

    public void SetKind(ParameterStore.ParameterCategory value)
    {
        kind = value;
    }
}
