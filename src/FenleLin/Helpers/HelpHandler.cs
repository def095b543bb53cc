/*
 * Keeps help texts for settings in two language dictionaries, Swedish and English, which are
 * loaded from and saved to XML, and a static reference selects the active one. Controls registered
 * through AddDynamicHelpToolTipToCtrl get a tooltip and a text colour from the active dictionary
 * and are remembered by setting name, so ReloadHelpText can repaint them all after a language
 * switch or an edit. A click with Ctrl held, read from KeyMessageFilter's key table, opens a
 * dialog that edits both languages at once. All state is static and shared by every instance.
 * HelpDictionary is null until the constructor, SetSwe or SetEng has run, so one of them must come
 * before any registration or reload.
 */
using FenleLin.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace FenleLin.Helpers
{
    public class HelpHandler
    {

        /// <summary>
        /// Set when the edit dialog is confirmed. While it is false, SaveToXML returns without
        /// writing, and nothing here clears it again.
        /// </summary>
        private static bool helpChanged = false;

        /// <summary>
        /// Keyed by the XML name attribute, using the default case-sensitive comparer.
        /// </summary>
        private static Dictionary<String, String> HelpDictionarySwe = new Dictionary<string, string>();
        private static Dictionary<String, String> HelpDictionaryEng = new Dictionary<string, string>();
        /// <summary>
        /// One entry per setting name. The first control and tooltip registered under a name stay,
        /// so a later control with the same name gets its tooltip but is not repainted by
        /// ReloadHelpText.
        /// </summary>
        private static Dictionary<String, ToolTip> ToolTipDictionary = new Dictionary<string, ToolTip>();
        private static Dictionary<String, Control> ControlDictionary = new Dictionary<string, Control>();

        /// <summary>
        /// Refers to one of the two language dictionaries rather than a copy, so edits made through
        /// the dialog show up at once.
        /// </summary>
        private static Dictionary<string, String> HelpDictionary;

        public HelpHandler()
        {
            // Every new instance resets the shared selection to Swedish.
            HelpDictionary = HelpDictionarySwe;
        }

        public void LoadFromXML_Swe(string fileName)
        {
            LoadFromXML(fileName, HelpDictionarySwe,false);
        }

        public void LoadFromXML_Eng(string fileName)
        {
            LoadFromXML(fileName, HelpDictionaryEng,false);
        }

        public void SetSwe()
        {
            HelpDictionary = HelpDictionarySwe;
        }

        public void SetEng()
        {
            HelpDictionary = HelpDictionaryEng;
        }

        /// <summary>
        /// Reads every HelpDef element's name attribute and trimmed text into the given dictionary.
        /// With WriteExtHelpFile set, it also writes each entry as NAME=text to helpDefExported.txt
        /// beside the executable.
        /// </summary>
        private void LoadFromXML(string fileName, Dictionary<string, string> _HelpDict, bool WriteExtHelpFile)
        {
            // Clearing first makes a reload replace the contents rather than merge them.
            _HelpDict.Clear();

            var reader = new XmlTextReader(fileName);
            string[] text = new string[32000];
            int countLines = 0;
            // ReadElementString already leaves the reader on the node after the element. Calling
            // Read again would skip that node, so a HelpDef directly following another would be
            // lost; the flag makes the loop look at the current node first.
            bool advanced = false;
            using (reader)
                while (advanced || reader.Read())
                {
                    advanced = false;
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name.Equals("HelpDef", StringComparison.OrdinalIgnoreCase))
                        {
                            string helpName = reader.GetAttribute("name");
                            string helpContent = reader.ReadElementString();
                            advanced = true;
                            helpContent = helpContent.Trim();
                            // Dictionary.Add throws on a duplicate name or a missing name
                            // attribute (null key), which aborts the load part-way.
                            _HelpDict.Add(helpName, helpContent);
                            if (WriteExtHelpFile)
                            {
                                // Line breaks are removed so each help text fits on one NAME=text
                                // line.
                                text[countLines] = helpName.ToUpper() + "=" + helpContent.Replace("\r", "").Replace("\n", "");
                                countLines++;
                            }
                        }
                    }
                }
            if (WriteExtHelpFile)
            {
                System.IO.File.WriteAllLines(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\helpDefExported.txt", text);
                System.Diagnostics.Debug.WriteLine("wrote " + countLines.ToString() + " lines of text to file");
             }
        }

        /// <summary>
        /// Writes the same layout that LoadFromXML reads: a FenleLinHelpfile root holding one
        /// HelpDef element per entry, with the key in the name attribute and the text as content,
        /// encoded as Windows-1252.
        /// </summary>
        private void SaveToXML(string fileName, Dictionary<string, string> _HelpDict)
        {
            if (!helpChanged)
                return;

            var xmlSettings = new XmlWriterSettings();
            xmlSettings.Encoding = Encoding.GetEncoding("Windows-1252");
            xmlSettings.Indent = true;
            using (XmlWriter xmlWriter = XmlWriter.Create(fileName, xmlSettings))
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("FenleLinHelpfile");
                foreach (KeyValuePair<String, String> helpPair in _HelpDict)
                {
                    xmlWriter.WriteStartElement("HelpDef");
                    xmlWriter.WriteAttributeString("name", helpPair.Key);
                    xmlWriter.WriteString(helpPair.Value);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
            }
        }

        public void SaveToXML_Swe(string fileName)
        {
            SaveToXML(fileName, HelpDictionarySwe);
        }

        public void SaveToXML_Eng(string fileName)
        {
            SaveToXML(fileName, HelpDictionaryEng);
        }

        /// <summary>
        /// A control whose name is in the active dictionary turns blue and shows that text;
        /// otherwise it turns gray and its tooltip is emptied. Controls disabled at registration
        /// are not re-enabled here.
        /// </summary>
        public static void ReloadHelpText()
        {
            foreach (KeyValuePair<string, Control> controlKey in ControlDictionary)
            {
                if (HelpDictionary.ContainsKey(controlKey.Key))
                {
                    controlKey.Value.ForeColor = System.Drawing.Color.DeepSkyBlue;
                    if (ToolTipDictionary.ContainsKey(controlKey.Key))
                    {
                        ToolTipDictionary[controlKey.Key].SetToolTip(controlKey.Value, HelpDictionary[controlKey.Key]);
                    }
                }
                else
                {
                    controlKey.Value.ForeColor = System.Drawing.Color.Gray;
                    if (ToolTipDictionary.ContainsKey(controlKey.Key))
                    {
                        ToolTipDictionary[controlKey.Key].SetToolTip(controlKey.Value, "");
                    }
                }
            }
        }

        public static void AddDynamicHelpToolTipToCtrl(Control ctrl, String settingName)
        {
            ToolTip toolTip1 = new ToolTip();
            toolTip1.ShowAlways = true;
            // Keeps the tooltip visible for 10000 ms.
            toolTip1.AutoPopDelay = 10000;

            if (HelpDictionary.ContainsKey(settingName))
            {
                toolTip1.SetToolTip(ctrl, HelpDictionary[settingName]);
                ctrl.ForeColor = System.Drawing.Color.DeepSkyBlue;
            }
            else
            {
                ctrl.ForeColor = System.Drawing.Color.Gray;

                // Outside development builds, a control without help text is disabled. That also
                // blocks the Ctrl-click editor from opening for it.
                if (!main.Main.IsDevBuild)
                    ctrl.Enabled = false;
            }


            if (!ToolTipDictionary.ContainsKey(settingName))
            {
                ToolTipDictionary.Add(settingName, toolTip1);
            }
            if (!ControlDictionary.ContainsKey(settingName))
            {
                ControlDictionary.Add(settingName, ctrl);
            }
            ctrl.MouseEnter += (sender, e) => {
                toolTip1.Active = false;
                toolTip1.Active = true;
            };
            ctrl.MouseClick += (object sender, MouseEventArgs e) =>
            {
                // Ctrl state comes from KeyMessageFilter. The entry is cleared before the dialog
                // opens, so afterwards Ctrl reads as released until a new key-down is seen.
                if (KeyMessageFilter.IsKeyPressed(Keys.ControlKey))
                {
                    KeyMessageFilter.KeyTable[Keys.ControlKey] = false;
                    Dialogs.EditHelpDlg dlgAddSetting = new Dialogs.EditHelpDlg();
                    dlgAddSetting.helpName = settingName;
                    if (HelpDictionarySwe.ContainsKey(settingName))
                        dlgAddSetting.helpTextSwe = HelpDictionarySwe[settingName];
                    else
                        dlgAddSetting.helpTextSwe = "";
                    if (HelpDictionaryEng.ContainsKey(settingName))
                        dlgAddSetting.helpTextEng = HelpDictionaryEng[settingName];
                    else
                        dlgAddSetting.helpTextEng = "";
                    // On OK both languages are stored, and missing keys are added. An empty text
                    // still counts as present, so the control turns blue with an empty tooltip.
                    if (dlgAddSetting.ShowDialog() == DialogResult.OK)
                    {
                        if (HelpDictionarySwe.ContainsKey(settingName))
                            HelpDictionarySwe[settingName] = dlgAddSetting.helpTextSwe;
                        else
                            HelpDictionarySwe.Add(settingName, dlgAddSetting.helpTextSwe);

                        if (HelpDictionaryEng.ContainsKey(settingName))
                            HelpDictionaryEng[settingName] = dlgAddSetting.helpTextEng;
                        else
                            HelpDictionaryEng.Add(settingName, dlgAddSetting.helpTextEng);
                        helpChanged = true;
                        HelpHandler.ReloadHelpText();
                    }
                }
            };
        }
    }
}
