/*
 * Shows MessageDialog2 message boxes through DialogShadowHelper with fixed shadow arguments,
 * disposing each dialog once it closes and returning the chosen button.
 */
using System.Windows.Forms;

public static class MessageBoxHelper
{
    /// <summary>
    /// Has no owner form and lets callers set each button's text and style.
    /// </summary>
    public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string button1Text, string button2Text, string button3Text, CaltaVex.DialogButton.ButtonStyle? button1Style = null, CaltaVex.DialogButton.ButtonStyle? button2Style = null, CaltaVex.DialogButton.ButtonStyle? button3Style = null)
    {
        using (MessageDialog2 dialog = new MessageDialog2(text, caption, buttons, icon, button1Text, button2Text, button3Text, button1Style, button2Style, button3Style))
        {
            return DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true);
        }
    }

    /// <summary>
    /// Takes an owner and leaves button texts and styles null.
    /// </summary>
    public static DialogResult ShowMessage(Form owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        using (MessageDialog2 dialog = new MessageDialog2(text, caption, buttons, icon, null, null, null, null, null, null))
        {
            return DialogShadowHelper.ShowShadowedDialog(dialog, owner, 15, 0.5, 2, null, true);
        }
    }
}
