/*
 * Runs a file dialog through an editor after marking the editor for saving or opening by the
 * dialog's type, and reduces every result other than OK to Ignore.
 */
using System.Windows.Forms;

public static class FileDialogExtensions
{
    public static DialogResult ShowFileDialog(this FileDialog dialog, EditorBase editor, IWin32Window owner)
    {
        editor.DialogKind = dialog is SaveFileDialog ? FileDialogKind.Save : FileDialogKind.Open;
        if (editor.RunFileDialog(dialog, owner) == DialogResult.OK)
            return DialogResult.OK;
        // Cancel, Abort and any other non-OK result all come back as Ignore, so callers only need
        // to test for OK.
        return DialogResult.Ignore;
    }
}
