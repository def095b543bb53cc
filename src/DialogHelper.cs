/*
 * Shows a PasswordPromptForm as a shadowed dialog over the owner form and returns the entered
 * text, or an empty string when the dialog ends with Cancel.
 */
using System.Windows.Forms;

public static class DialogHelper
{
	public static string ShowInputDialog(string caption, string prompt, string defaultText, int? firstLimit, int? secondLimit, bool option, Form owner)
	{
		PasswordPromptForm passwordPromptForm = new PasswordPromptForm(caption, prompt, defaultText, firstLimit, secondLimit, option);
		if (DialogShadowHelper.ShowShadowedDialog(passwordPromptForm, owner, 15, 0.5, 2, null, true) == DialogResult.Cancel)
		{
			return string.Empty;
		}
		return passwordPromptForm.GetEnteredText();
	}
}
