using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Settings kept as elements under a settings root in one XML file; every successful setter writes
/// the whole document back to disk at once.
/// </summary>
public sealed class XmlSettings
{
    /// <summary>
    /// List values are stored as one string joined with semicolons, so an item that holds a
    /// semicolon is split apart on reading.
    /// </summary>
    private readonly char[] separator = new char[] { ';' };
    public XmlDocument Document = new();
    public string FilePath;

    /// <summary>
    /// When set, the setters neither change nor save the document
    /// </summary>
    public bool IsReadOnly;

    public XmlSettings(string sLocalAppStoragePath = "")
    {
        if (sLocalAppStoragePath == string.Empty)
        {
            // Default location is a FenleLin folder under the roaming application data folder.
            FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "FenleLin", "settings.xml");
            string szLegacy = Path.GetDirectoryName(Application.ExecutablePath) + "\\settings.xml";
            string szOldAppDataStorageFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "settings.xml");

            // First migration: the older application data file is moved, being copied before it is
            // deleted so the settings survive a failed delete.
            if (!File.Exists(FilePath) && File.Exists(szOldAppDataStorageFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.Copy(szOldAppDataStorageFile, FilePath);
                try
                {
                    // A failed delete is ignored; the copy already exists, so the next start skips
                    // this step.
                    File.Delete(szOldAppDataStorageFile);
                }
                catch (Exception)
                {
                }
            }

            // Second migration runs only when the first found nothing; the file beside the
            // executable is copied and left in place.
            if (!File.Exists(FilePath) && File.Exists(szLegacy))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.Copy(szLegacy, FilePath);
            }
        }
        else
        {
            FilePath = sLocalAppStoragePath;
        }

        try
        {
            // Any load failure, missing file or bad XML alike, falls back to a fresh root so reads
            // return their defaults.
            Document.Load(FilePath);
        }
        catch (Exception ex)
        {
            // A file that exists but cannot be read is not overwritten by the empty document.
            if (File.Exists(FilePath) && !(ex is XmlException))
                IsReadOnly = true;
            // If the input file does not exist or does not contain valid xml, set the root node.
            // This results in all values requested from this class to just return the default value tagged.
            // When done, the internal settings document is saved to this file, thus file prepared to be used.
            Document.LoadXml(StringLookup.GetString(-766295059));
        }
    }

    public System.Version GetVersion()
    {
        if (Document == null)
            return null;

        XmlElement root = Document.DocumentElement;
        // Only a document whose root carries the expected name is asked for a version.
        if (root == null || root.Name != StringLookup.GetString(-766240239))
            return null;

        string s = root.Attributes?["version"]?.Value;
        if (string.IsNullOrWhiteSpace(s))
            return null;

        // A missing, blank or unparsable version attribute gives null instead of throwing.
        if (!System.Version.TryParse(s, out var v))
            return null;

        return v;
    }

    /// <summary>
    /// Get a setting, integer type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="defaultValue">Value to return if a setting with the specified name does not exist.</param>
    /// <returns>The value if exists, or the supplied default value if not existing.</returns>
    public int GetInt(string name, int defaultValue)
    {
        // A stored value that is not a whole number throws here; no default is used in that case.
        return Convert.ToInt32(GetString(name, Convert.ToString(defaultValue)));
    } // GetInt

    /// <summary>
    /// Get a setting, double type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="defaultValue">Value to return if a setting with the specified name does not exist.</param>
    /// <returns>The value if exists, or the supplied default value if not existing.</returns>
    public double GetDouble(string name, double defaultValue)
    {
        // Invariant culture matches SetDouble, so "1.5" reads the same on any machine locale; an
        // unparsable value gives the default.
        if (double.TryParse(GetString(name, Convert.ToString(defaultValue)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var result))
        {
            return result;
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Set a setting, integer type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="value">The value to set</param>
    public void SetInt(string name, int value)
    {
        // Written in invariant culture so a comma-decimal locale cannot change the stored text.
        SetString(name, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value));
    } // SetInt

    /// <summary>
    /// Set a setting, double type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="value">The value to set</param>
    public void SetDouble(string name, double value)
    {
        SetString(name, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value));
    } // SetDouble

    /// <summary>
    /// Get a setting, boolean type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="defaultValue">Value to return if a setting with the specified name does not exist.</param>
    /// <returns>The value if exists, or the supplied default value if not existing.</returns>
    public bool GetBool(string name, bool defaultValue)
    {
        // Only the text true or false in any case parses; anything else throws instead of
        // returning the default.
        return Convert.ToBoolean(GetString(name, Convert.ToString(defaultValue)));
    } // GetBool

    /// <summary>
    /// Set a setting, bool type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="value">The value to set</param>
    public void SetBool(string name, bool value)
    {
        SetString(name, Convert.ToString(value));
    } // SetBool

    /// <summary>
    /// Get a setting, string array type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="defaultValue">Value to return if a setting with the specified name does not exist.</param>
    /// <returns>The value if exists, or the supplied default value if not existing.</returns>
    public List<string> GetStringList(string name, List<string> defaultValue)
    {
        List<string> valueArray = new List<string>();
        // The default goes through the same join and split as a stored value. An empty stored
        // value yields a list with one empty string, not an empty list.
        string value = GetString(name, string.Join(";", defaultValue));
        valueArray.AddRange(value.Split(separator));
        return valueArray;
    } // GetStringList

    public void SetStringList(string name, List<string> value)
    {
        SetString(name, string.Join(";", value));
    } // SetStringList

    private List<string> FromIntToString(List<int> value)
    {
        List<string> result = new List<string>();

        foreach (int valueITem in value)
        {
            result.Add(Convert.ToString(valueITem));
        }

        return result;
    }

    private List<int> FromStringToInt(List<string> entry)
    {
        string value = string.Empty;

        List<int> result = new List<int>();

        foreach (string entryItem in entry)
        {
            value = entryItem;

            // Empty entries are skipped, so the single empty item from an empty setting gives an
            // empty list.
            if (value != string.Empty)
            {
                result.Add(Convert.ToInt32(value));
            }
        }

        return result;
    }

    public List<int> GetIntList(string name, List<int> defaultValue)
    {
        return FromStringToInt(GetStringList(name, FromIntToString(defaultValue)));
    }

    public void SetIntList(string name, List<int> value)
    {
        SetStringList(name, FromIntToString(value));
    } // SetIntList

    /// <summary>
    /// Get a setting, string type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="defaultValue">Value to return if a setting with the specified name does not exist.</param>
    /// <returns>The value if exists, or the supplied default value if not existing.</returns>
    public string GetString(string name, string defaultValue)
    {
        // The name is an XPath relative to the settings root, so a slash reaches nested elements.
        XmlNode node = Document.SelectSingleNode("settings/" + name);
        // An existing but empty element returns an empty string, not the default.
        return node?.InnerText ?? defaultValue;
    } // GetString

    /// <summary>
    /// Get a setting of a non-primitive type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="defaultValue">Value to return if a setting with the specified name does not exist.</param>
    /// <typeparam name="T">The type to retrieve</typeparam>
    /// <returns></returns>
    public T GetValue<T>(string name, T defaultValue)
    {
        try
        {
            //Locate the node
            XmlNode node = Document.SelectSingleNode("settings/" + name);

            //Does the fully qualified setting exist?
            if (node is null)
                return defaultValue;

            //if the type is boxed bool, the custom deserializer may fail or an issue spawns, so convert it here.
            if (typeof(T) == typeof(bool))
            {
                // Booleans bypass the serializer. Besides the looked-up word, "true" in any case
                // and "1" count as true, and everything else counts as false.
                string value = (node.InnerText ?? string.Empty).Trim();
                string x = value;
                return (T)(object)(x.Equals("true", StringComparison.OrdinalIgnoreCase) || x == "1"
                    || x.Equals(StringLookup.GetString(-766295151), StringComparison.OrdinalIgnoreCase));
            }

            // The root name is taken from the found node so the serializer accepts an element with
            // any setting name.
            XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(node.Name));
            using XmlNodeReader snippet = new XmlNodeReader(node);
            return (T)serializer.Deserialize(snippet);
        }
        catch (Exception)
        {
            // Any failure only beeps and returns the default, so callers never see the exception.
            System.Media.SystemSounds.Beep.Play();
        }

        return defaultValue;
    }

    /// <summary>
    /// Set a setting of a non-primitive type.
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="value">the value to set</param>
    /// <typeparam name="T">the type of the value, must be supported by the xml serializer</typeparam>
    public void SetValue<T>(string name, T value)
    {
        if (IsReadOnly)
            return;

        XmlNode node;

        //To locate (or create) data, seek search tag elements deep buildup of a path structure.
        string[] names = name.Split('/');
        // Unlike SetString, the path here is relative to the root element and must not start with
        // settings.
        node = Document.DocumentElement;

        // Every segment but the last is found or created, so the target's parents always exist
        // before it is inserted.
        for (int i = 0; i < names.Length - 1; i++)
        {
            //Locate/image the xml path including unknowns
            string segment = names[i];
            XmlNode temp = node.SelectSingleNode(segment);
            if (temp == null)
            {
                //No exists, create
                temp = Document.CreateElement(segment);
                node.AppendChild(temp);
            }

            node = temp;
        }

        //Setup XmlNode target by name, and remove any already pre-existing node.
        //Then convert from target to xml, and then to XmlNode. to allow it being inserted into the target.
        string elementName = names[names.Length - 1];
        XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(elementName));
        using StringWriter textWriter = new StringWriter();

        XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
        // An empty namespace mapping keeps xmlns attributes off the written element.
        namespaces.Add(string.Empty, string.Empty);

        serializer.Serialize(textWriter, value, namespaces);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(textWriter.ToString());

        //Remove old, that may exist
        XmlNode x = node.SelectSingleNode(elementName);
        if (x != null)
        {
            // The old element is removed before appending, so the name holds one value and is not
            // duplicated.
            node.RemoveChild(x);
        }

        //Insert target into xml
        XmlNode imported = Document.ImportNode(doc.DocumentElement, true);
        node.AppendChild(imported);

        // Not wrapped in a try, so serialization or save errors reach the caller, unlike
        // SetString.
        Document.Save(FilePath);
    }

    /// <summary>
    /// Set a setting, string type
    /// </summary>
    /// <param name="name">The identifying name, i.e. a path in the settings xml document</param>
    /// <param name="value">The value to set</param>
    /// <remarks>Path setting will be created if not existing</remarks>
    public void SetString(string name, string value)
    {
        if (IsReadOnly)
            return;

        try
        {
            XmlNode node = Document.SelectSingleNode("settings/" + name);

            if (node is null)
            {
                // Missing elements along the path are created first, so a new setting always gets
                // a node to hold its text.
                node = AddPretaggedXmlValue("settings/" + name);
            }

            node.InnerText = value;

            // Each single write saves the file, so many writes in a row cost one disk write
            // apiece.
            Document.Save(FilePath);
        }
        catch (Exception)
        {
            System.Media.SystemSounds.Beep.Play();
        }
    } // SetString

    /// <summary>
    /// Save the loaded document to the given path
    /// </summary>
    /// <param name="path">The file path</param>
    public void SaveAs(string path)
    {
        Document.Save(path);
    }

    /// <summary>
    /// Replace the loaded document with the one from the given file and store it
    /// </summary>
    /// <param name="path"></param>
    public void LoadFrom(string path)
    {
        try
        {
            // The file is read into a separate document first; if that load fails the current
            // content is kept and nothing is saved.
            XmlDocument loaded = new XmlDocument();
            loaded.Load(path);
            Document.RemoveAll();
            Document.LoadXml(loaded.OuterXml);
            // The imported settings are saved to this instance's own file, not back to the source
            // path.
            Document.Save(FilePath);
        }
        catch (Exception)
        {
            System.Media.SystemSounds.Beep.Play();
        }
    } // LoadFrom

    /// <summary>
    /// Create the elements along the given path that do not exist yet and return the last one.
    /// </summary>
    /// <param name="xpath">The search path</param>
    /// <returns></returns>
    private XmlNode AddPretaggedXmlValue(string xpath)
    {
        string[] names = xpath.Split('/');

        string xpathStep = string.Empty;
        // Building begins at the root node that has the expected name.
        XmlNode node = Document.SelectSingleNode(StringLookup.GetString(-766240239));

        foreach (var name in names)
        {
            // The path grows one step at a time, "settings", then "settings/a", each checked from
            // the document top.
            xpathStep = xpathStep + name;

            //Locate the xml tag node: simply make a buildup of a path structure, where every stage allows XmlNode to operate.
            if (Document.SelectSingleNode(xpathStep) is null)
            {
                //Set up an element for the missing path step
                node.InnerXml = node.InnerXml + "<" + name + StringLookup.GetString(-766295133) + name + ">";
            }

            // Selected again after each step because replacing inner XML swaps out the child
            // nodes.
            node = Document.SelectSingleNode(xpathStep);
            xpathStep = xpathStep + "/";
        }

        return node;
    }

    /// <summary>
    /// Make a backup copy of the settings file, when the stored version is older than the running application.
    /// </summary>
    public void CheckForUpdate()
    {
        try
        {
            Version build = new Version(GetString("application/version", "1.0.0.0"));

            // Only major and minor compare here, so builds that change just the revision parts
            // never trigger a backup.
            if (AppUtilities.GetMajorMinorVersion() > build)
            {
                var verCurrent = build.ToString(2);

                var verUpgrade = AppUtilities.GetMajorMinorVersion().ToString(2);

                // 1.0 is considered as master, this perform syntax cleanup ( 1.0.0.0 ==> 1.0 )
                if (build == new Version(1, 0))
                    verCurrent = "1.0";

                //Make a backup copy of the settings as the replacement could erase some important customizations...
                MakeSettingsFileCopy(verCurrent, verUpgrade);
            }
        }
        catch
        {
        }
    }

    private void MakeSettingsFileCopy(string currentVersion, string version)
    {
        //Copy the current settings.xml to upgrade folder, if it exist...
        try
        {
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
                return;

            string potentialUpgradeLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                "FenleLin", "upgrade");

            if (string.IsNullOrEmpty(potentialUpgradeLocation))
                return;

            Directory.CreateDirectory(potentialUpgradeLocation);

            //Build a timestamp +formating 
            DateTime timeStamp = DateTime.Now;
            string b = currentVersion + "_upgraded_to_" + version;
            string fileName = Path.GetFileNameWithoutExtension(FilePath);
            // Example: settings-2024-03-05-143007_from_v1.2_upgraded_to_1.3.xml, with local time
            // to the second.
            string backupName = string.Format("{0}-{1:0000}-{2:00}-{3:00}-{4:00}{5:00}{6:00}_from_v{7}.xml", fileName, timeStamp.Year,
                timeStamp.Month, timeStamp.Day, timeStamp.Hour, timeStamp.Minute, timeStamp.Second, b);
            string backupFilePath = Path.Combine(potentialUpgradeLocation, backupName);

            //Copy old settings if exists, does not overwrite, so folder could be checked old for leftowers if
            //needed, or clean up folder if too many numbers stack up, when the aplication is upgraded many times..
            if (!File.Exists(backupFilePath))
            {
                File.Copy(FilePath, backupFilePath, false);
            }
        }
        catch (Exception)
        {
        }
    }
} // Settings
