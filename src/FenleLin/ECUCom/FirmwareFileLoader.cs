/*
 * Finds and loads firmware packages stored as XML files in a firmware folder next to the
 * executable. LoadLatestFenleLinFirmware scans the matching files and reads only the Build element
 * of each through LoadBuildNrFromXMLFile. It picks the file with the highest build and then reads
 * that whole file with LoadFromXMLFile into the shared fwFile instance. fwValid is set to true
 * only after that full load succeeds, and each failure is reported to the user in a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace FenleLin.ECUCom
{
    public class FirmwareFileLoader
    {
        /// <summary>
        /// Holds one parsed package: the two firmware data strings as read from the XML text, the
        /// target name, and the version both with and without the build number.
        /// </summary>
        public class FirmwareFile
        {
            public Version version;
            public Version versionNoBuild;
            public String fwData1;
            public String fwData2;
            internal string target;
        }

        public FirmwareFile fwFile = new FirmwareFile();

        public bool fwValid = false;

        /// <summary>
        /// Reads elements in document order up to the first Build element and converts its text. A
        /// read or conversion error returns 0, and so does a file without a Build element, which
        /// the caller treats as unusable.
        /// </summary>
        public static int LoadBuildNrFromXMLFile(String filePath)
        {
            XmlTextReader xmlReader = new XmlTextReader(filePath);
            // With no resolver set, external resources referenced by the XML are not fetched.
            xmlReader.XmlResolver = null;
            
            int buildNr = 0;

            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Name.Equals("Build", StringComparison.OrdinalIgnoreCase))
                        {
                            buildNr = Convert.ToInt32(xmlReader.ReadElementString());
                            break;
                        }
                    }
                }
            }
            catch
            {
                return 0;
            }

            xmlReader.Close();

            return buildNr;
        }

        public void LoadLatestFenleLinFirmware(String fileNameStart)
        {
            //Get all files in firmware folder that match the fileNameStart
            string firmwareFolderPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\firmware\\";
            string[] fileList = Directory.GetFiles(firmwareFolderPath, fileNameStart + "*.firmware");

            int highestBuildNr = 0;
            String filePath = "";

            //Look for one with highest build nr
            foreach(String file in fileList)
            {
                int buildNr = LoadBuildNrFromXMLFile(file);
                // The comparison is strict, so when two files share a build number the first one
                // returned by GetFiles is kept, and a file with build 0 or below is never picked.
                if (buildNr > highestBuildNr)
                {
                    filePath = file;
                    highestBuildNr = buildNr;
                }
            }

            // Zero here covers both the case where no file matched and the case where no file's
            // build number could be read.
            if (highestBuildNr == 0)
            {
                MessageBox.Show("Can't find firmware file!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                //Load
                if (!LoadFromXMLFile(filePath))
                {
                    MessageBox.Show("Can't load firmware file!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                    fwValid = true;
            }
        }

        /// <summary>
        /// Walks every element and keeps the last value seen for each known name. Version, Build
        /// and FWTarget fall back to 1.0, 0 and ECU when they are absent.
        /// </summary>
        public bool LoadFromXMLFile(String filePath)
        {
            XmlTextReader xmlReader = new XmlTextReader(filePath);
            xmlReader.XmlResolver = null;

            string version = "1.0";
            string build = "0";
            string fwTarget = "ECU";

            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.Name.Equals("Build", StringComparison.OrdinalIgnoreCase))
                        {
                            build = xmlReader.ReadElementString();
                        }
                        else if (xmlReader.Name.Equals("Version", StringComparison.OrdinalIgnoreCase))
                        {
                            version = xmlReader.ReadElementString();
                        }
                        else if (xmlReader.Name.Equals("FWTarget", StringComparison.OrdinalIgnoreCase))
                        {
                            fwTarget = xmlReader.ReadElementString();
                        }
                        else if (xmlReader.Name.Equals("FirmwareData", StringComparison.OrdinalIgnoreCase))
                        {
                            // Firmware data is written into fwFile as it is read, before the
                            // version fields are set.
                            fwFile.fwData1 = xmlReader.ReadElementString();
                        }
                        else if (xmlReader.Name.Equals("FirmwareData2", StringComparison.OrdinalIgnoreCase))
                        {
                            fwFile.fwData2 = xmlReader.ReadElementString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            // Example: Version 2.3 and Build 45 give 2.3.45 and 2.3. These lines run outside the
            // try block, so malformed version text raises an exception to the caller instead of
            // returning false.
            fwFile.version = new Version(version + "." + build);
            fwFile.versionNoBuild = new Version(version);
            fwFile.target = fwTarget;

            xmlReader.Close();

            return true;
        }
    }
}
