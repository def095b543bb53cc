/// <summary>
/// What the user chose in the firmware UpdateDialog: nothing yet, flash the selected file (OK),
/// use the generated image (Retry), or stop (Cancel).
/// </summary>
public enum UpdateChoice
{
    None,
    OK,
    Cancel,
    Retry,
}
