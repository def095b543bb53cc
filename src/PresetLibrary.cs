/*
 * Loads preset descriptions from .ficf files next to the executable. It serves them by
 * Description, optionally with a Revision, or fills a combo box with the matches sorted by Title.
 * LoadPresets must run first; until then every lookup finds nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

public sealed class PresetLibrary
{
    private List<ConfigInfo> presets = new List<ConfigInfo>();

    public PresetLibrary()
    {
    }

    public List<ConfigInfo> FindAllByName(string e)
    {
        List<ConfigInfo> list = new List<ConfigInfo>();
        foreach (ConfigInfo item in presets)
        {
            if (item.Description.Equals(e, StringComparison.OrdinalIgnoreCase))
            {
                list.Add(item);
            }
        }
        return list;
    }

    public ConfigInfo FindPreset(int e, string p)
    {
        foreach (ConfigInfo item in presets)
        {
            // Returns the first match in file order, or null when no preset matches both
            // Description and Revision.
            if (item.Description.Equals(p, StringComparison.OrdinalIgnoreCase) && item.Revision == e)
            {
                return item;
            }
        }
        return null;
    }

    public void ExportByName(ref FenleLin.ECUGuiCtrl.LinkedComboBox e, string p)
    {
        List<ConfigInfo> list = FindAllByName(p);
        // Sorts a fresh list, so the stored presets stay in file order.
        list.Sort((ConfigInfo ea, ConfigInfo pa) => ea.Title.CompareTo(pa.Title));
        foreach (ConfigInfo item in list)
        {
            e.AddOption(item.Title, item.Revision, default(ParameterSlot));
        }
    }

    public void LoadPresets()
    {
        string[] files = Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath) + ".\\Presets\\HUD", "*.ficf");
        // Cleared only after GetFiles succeeds, so a missing folder throws and leaves the previous
        // presets in place.
        presets.Clear();
        string[] array = files;
        foreach (string fileName in array)
        {
            ConfigInfo preset = new ConfigInfo();
            // Files that ReadXml rejects are skipped without any message.
            if (preset.ReadXml(fileName))
            {
                presets.Add(preset);
            }
        }
        if (presets.Count == 0)
        {
            MessageBoxHelper.ShowMessage("Warning, no widget presets found. Please reinstall this program.", "INVALID", MessageBoxButtons.OK, MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, null, null, null);
        }
    }
}
