/// <summary>
/// A control that has help text of its own (not keyed by an ECU setting); a settings row shows a
/// help marker with that text when it is not empty.
/// </summary>
public interface IHelpTextProvider
{
    string GetHelpText();
}
