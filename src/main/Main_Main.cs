/*
 * Shared state for the settings pages of the main form: the settings handler, the output-pin and
 * digital-input-pin setting lists, and a dev-build flag.
 */
using FenleLin.ECUCom;
using System.Collections.Generic;
using System.Windows.Forms;

namespace main
{
    public partial class Main : Form
    {
        public ECUSettingsHandler settingsHandler;
        public List<ECUSetting> allOutputPinsSettingsList;
        public List<ECUSetting> allDINPinsSettingsList;

        public static bool IsDevBuild = false;
    }
}
