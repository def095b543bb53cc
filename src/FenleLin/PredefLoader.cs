/*
 * Holds PredefFile objects loaded from XML files and serves them filtered by their Class value,
 * compared without regard to case. LoadFromFiles must run first to fill the list; the other
 * methods only read it. A file's Index identifies it both in GetPredefFile and as the value stored
 * in the combo box.
 */
using FenleLin.ECUGuiCtrl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FenleLin
{
    public class PredefLoader
    {
        /// <summary>
        /// Cleared and refilled by each LoadFromFiles call, so a second call replaces the list
        /// instead of adding to it.
        /// </summary>
        private List<PredefFile> preDefFiles = new List<PredefFile>();

        public PredefLoader()
        {
        }

        public List<PredefFile> GetListForClass(String strClass)
        {
            List<PredefFile> subList = new List<PredefFile>();

            foreach (PredefFile pdf in preDefFiles)
            {
                if (String.Equals(pdf.Class, strClass, StringComparison.OrdinalIgnoreCase))
                {
                    subList.Add(pdf);
                }
            }
            return subList;
        }
        /// <summary>
        /// Returns the first file matching both class and index, or null when none does.
        /// </summary>
        public PredefFile GetPredefFile(int Index, String strClass)
        {
            foreach (PredefFile pdf in preDefFiles)
            {
                if (String.Equals(pdf.Class, strClass, StringComparison.OrdinalIgnoreCase))
                {
                    if (pdf.Index == Index)
                    {
                        return pdf;
                    }
                }
            }
            return null;
        }

        public void AddPredefToCombo(ref LinkedComboBox combo, String strClass)
        {
            List<PredefFile> predefs = GetListForClass(strClass);
            // Sorts by name using a culture-aware comparison. The combo keeps each file's index
            // as its value, so the display order does not affect selection.
            predefs.Sort(delegate(PredefFile p1, PredefFile p2) { return String.Compare(p1.Name, p2.Name); });
            foreach(PredefFile pdf in predefs)
            {
                combo.AddOption(pdf.Name, pdf.Index);
            }
        }

        public void LoadFromFiles()
        {
            String path = Path.GetDirectoryName(Application.ExecutablePath) + "\\predef\\";
            // Directory.GetFiles throws DirectoryNotFoundException when the predef folder is
            // absent; only top-level *.xml files are read.
            String[] files = Directory.GetFiles(path, "*.xml");
            preDefFiles.Clear();
            foreach(String file in files)
            {
                PredefFile preDef = new PredefFile();
                // A file whose load returns false is skipped without a message.
                if(preDef.LoadFromXMLFile(file))
                {
                    preDefFiles.Add(preDef);
                }
            }
            // An empty result only shows an error box; the list stays empty.
            if(preDefFiles.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("Hittade inga sensorfiler", "Error",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
