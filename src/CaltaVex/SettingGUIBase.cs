using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;

namespace CaltaVex
{
    /// <summary>
    /// One item of an AutoFormGenerator form (a one-line setting row or a table block): the
    /// controls it owns inside its group box, its group number, its hide flag and the setting it
    /// shows. ArangeControl places the item at YPos and advances YPos past it.
    /// </summary>
    public interface SettingGUIBase
    {
        bool Hide { get; set; }

        int GroupNr { get; set; }

        List<Control> ControlList { get; set; }

        ECUSetting Setting { get; }

        void ArangeControl(ref int YPos);
    }
}
