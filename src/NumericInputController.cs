/*
 * Starts editing a grid cell that has an editor but is not yet editing when a digit, minus, comma,
 * period or asterisk is typed.
 */
using System.Windows.Forms;
using SourceGrid;

public sealed class NumericInputController : SourceGrid.Cells.Controllers.ControllerBase
{

    public override void OnKeyPress(CellContext context, KeyPressEventArgs keyArgs)
    {
        base.OnKeyPress(context, keyArgs);
        if ((char.IsNumber(keyArgs.KeyChar) || keyArgs.KeyChar == '-' || keyArgs.KeyChar == ',' || keyArgs.KeyChar == '.' || keyArgs.KeyChar == 8 || keyArgs.KeyChar == '*') && context.Cell.Editor != null && !context.IsEditing() && !char.IsControl(keyArgs.KeyChar))
        {
            keyArgs.Handled = true;
            context.StartEdit();
            // Forwards the key that started the edit so it becomes the editor's first character.
            context.Cell.Editor.SendCharToEditor(keyArgs.KeyChar);
        }
    }
}
