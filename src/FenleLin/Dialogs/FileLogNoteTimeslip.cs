/*
 * Holds a note plus timeslip times and speeds, and converts it to and from a text form by
 * XML-serializing the public properties and passing the XML through the application's base64
 * helpers. DeserializeCreate reverses SerializeBase64. It never throws on bad input, and falls
 * back to a default instance instead.
 */
namespace FenleLin.Dialogs
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    public class FileLogNoteTimeslip
    {
        private string notes;
        private double time60;
        private double time330;
        private double time660;
        private double time1000;
        private double time1320;
        private double speed660;
        private double speed1320;
        private bool dataChanged;

        public FileLogNoteTimeslip()
        {
            // Starting Notes as empty rather than null means that a new instance, including the
            // fallback from DeserializeCreate, always has a non-null note.
            this.Notes = string.Empty;
        }

        public string Notes
        {
            get { return this.notes; }
            set { this.notes = value; }
        }

        public double Time60
        {
            get { return this.time60; }
            set { this.time60 = value; }
        }

        public double Time330
        {
            get { return this.time330; }
            set { this.time330 = value; }
        }

        public double Time660
        {
            get { return this.time660; }
            set { this.time660 = value; }
        }

        public double Time1000
        {
            get { return this.time1000; }
            set { this.time1000 = value; }
        }

        public double Time1320
        {
            get { return this.time1320; }
            set { this.time1320 = value; }
        }

        public double Speed660
        {
            get { return this.speed660; }
            set { this.speed660 = value; }
        }

        public double Speed1320
        {
            get { return this.speed1320; }
            set { this.speed1320 = value; }
        }
        
        /// <summary>
        /// XmlIgnore keeps this flag out of the XML, so an instance built by DeserializeCreate
        /// always reads false here.
        /// </summary>
        [XmlIgnore]
        public bool DataChanged
        {
            get { return this.dataChanged; }
            set { this.dataChanged = value; }
        }

        public static string SerializeBase64(FileLogNoteTimeslip p)
        {
            string xml = string.Empty;
            // Passing p.GetType() serializes the runtime type, and a null p throws
            // NullReferenceException at this point.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(p.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, p);
                xml = writer.ToString();
            }

            return AppUtilities.EncodeToBase64(xml);
        }

        public static FileLogNoteTimeslip DeserializeCreate(string serializedDataBase64)
        {
            try
            {
                string serializedData = AppUtilities.DecodeFromBase64(serializedDataBase64);

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(FileLogNoteTimeslip));
                using (TextReader textReader = new StringReader(serializedData))
                {
                    // XmlSerializer rebuilds the object through the public parameterless
                    // constructor and the public property setters, so removing either would break
                    // this round trip.
                    return (FileLogNoteTimeslip)xmlSerializer.Deserialize(textReader);
                }
            }
            catch (Exception)
            {
            }

            // This is reached after any exception from decoding or deserializing, and gives empty
            // notes with every time and speed at zero.
            return new FileLogNoteTimeslip();
        }
    }
}
