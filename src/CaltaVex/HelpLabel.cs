using System.Drawing;
using System.Windows.Forms;

namespace CaltaVex
{
    /// <summary>
    /// The small "?" marker placed before a setting; HelpHandler gives it the setting's help text
    /// as a tooltip, colours it and disables it when there is no help.
    /// </summary>
    public class HelpLabel : Label
    {
        public HelpLabel()
        {
            Text = "?";
            AutoSize = false;
            TextAlign = ContentAlignment.MiddleCenter;
            Font = new Font("Verdana", 8f, FontStyle.Bold);
            BackColor = Color.Transparent;
            Cursor = Cursors.Help;
        }
    }
}
