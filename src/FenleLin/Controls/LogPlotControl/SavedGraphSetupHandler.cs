/*
 * Stores plot settings for many channels, one per data index when entries are added through
 * PutSetup, and turns the whole set into a Base64 string of its XML form and back. Lookups fall
 * back to a fresh default for channels with no stored entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;





namespace FenleLin.Controls.LogPlotControl
{
    public class SavedGraphSetupHandler
    {
        public static int DINCounter = 0;
        public List<SavedGraphSettings> SetupList = new List<SavedGraphSettings>();

        public SavedGraphSetupHandler()
        {
        }

        /// <summary>
        /// Returns the stored instance itself, so changes to it alter the list; a default built for
        /// an unknown index is not added.
        /// </summary>
        public SavedGraphSettings GetSetupForDataIndex(int dataIndex)
        {
            SavedGraphSettings toGet_ = null;
            foreach (var val in SetupList)
            {
                if (val.DataIndex == dataIndex)
                {
                    toGet_ = val;
                    break;
                }
            }
            return (toGet_ is null) ? SavedGraphSettings.GetDefault(dataIndex) : toGet_;
        }

        /// <summary>
        /// An existing entry with the same DataIndex is replaced, and the new one goes to the end
        /// of the list.
        /// </summary>
        public void PutSetup(SavedGraphSettings newChSetup)
        {
            SavedGraphSettings toRemove_ = null;
            foreach (var saveInfo in SetupList)
            {
                if (saveInfo.DataIndex == newChSetup.DataIndex)
                {
                    toRemove_ = saveInfo;
                    break;
                }
            }

            if (toRemove_ != null)
            {
                SetupList.Remove(toRemove_);
            }
            SetupList.Add(newChSetup);

        }

        public static string SerializeBase64(SavedGraphSetupHandler p)
        {
            string p1 = String.Empty;
            // XmlSerializer writes public fields and properties, so SetupList is what ends up in
            // the string.
            XmlSerializer xmlSerializer = new XmlSerializer(p.GetType());
            StringWriter stringWriter = new StringWriter();
            try
            {
                xmlSerializer.Serialize(stringWriter, p);
                p1 = stringWriter.ToString();
            }
            finally
            {
                stringWriter.Dispose();
            }
            return AppUtilities.EncodeToBase64(p1);
        }

        public static SavedGraphSetupHandler Deserialize(string serializedDataBase64)
        {
            XmlSerializer xmlSerializer;
            TextReader textReader;
            SavedGraphSetupHandler result = default(SavedGraphSetupHandler);

            // Any failure in Base64 decoding or XML reading gives an empty handler instead of an
            // exception, so callers cannot tell bad input from an empty setup.
            try
            {
                string serializedData = AppUtilities.DecodeFromBase64(serializedDataBase64);
                xmlSerializer = new XmlSerializer(typeof(SavedGraphSetupHandler));
                textReader = new StringReader(serializedData);
                try
                {        
                    return (SavedGraphSetupHandler)xmlSerializer.Deserialize(textReader);
                }
                finally
                {
                    textReader?.Dispose();
                }
            }
            catch (Exception)
            {
                result = new SavedGraphSetupHandler();
            }

            return result;
        }
    }
}
