// Stands in for the file-dialog extender the option panels (CheckBoxPanel, DelayedSelectorEditor)
// derive from: on Windows it hosts the panel inside the common file dialog. Here ShowModal shows
// the plain file dialog; the panel is not shown inside it, so its options keep the values the
// caller set.
using System.Windows.Forms;

/// <summary>
/// Where the panel sits in the dialog.
/// </summary>
public enum PanelPlacement
{
    None,
    Right,
    Bottom
}

public enum FileDialogKind
{
    Open,
    Save
}

public class EditorBase : UserControl
{
    /// <summary>
    /// The dialog's filter ("text|*.ext|...").
    /// </summary>
    public string DialogFilter = string.Empty;

    /// <summary>
    /// The file name shown first, and the one chosen once the dialog closes with OK.
    /// </summary>
    public string FileName = string.Empty;

    /// <summary>
    /// The filter in use once the dialog has closed, and its 1-based index.
    /// </summary>
    public string Filter = string.Empty;
    public int FilterIndex = 1;

    public string Title = string.Empty;
    public PanelPlacement Placement;
    public FileDialogKind DialogKind;
    public bool CheckFileExists;
    public bool AddExtension;

    /// <summary>
    /// Raised with the filter index when the dialog opens and when it closes with OK.
    /// </summary>
    public event System.Action<IWin32Window, int> FilterChanged;

    public DialogResult ShowModal()
    {
        using (FileDialog dialog = DialogKind == FileDialogKind.Save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
        {
            dialog.Filter = DialogFilter;
            dialog.FilterIndex = FilterIndex;
            dialog.FileName = FileName;
            dialog.Title = Title;
            dialog.CheckFileExists = CheckFileExists;
            dialog.AddExtension = AddExtension;
            FilterChanged?.Invoke(null, dialog.FilterIndex);
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                FileName = dialog.FileName;
                Filter = dialog.Filter;
                FilterIndex = dialog.FilterIndex;
                FilterChanged?.Invoke(null, FilterIndex);
            }
            return result;
        }
    }
}
