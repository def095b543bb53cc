/*
 * Reads a predefined-file description from an XML file, filling Index, Class and Name from
 * matching elements at any depth, and reports whether an index element was present.
 */
using System;
using System.Xml;

namespace FenleLin
{
    public class PredefFile
    {
		public int Index = 0;
		public string Name;
		public string Class;
		public string FilePath;

		/// <summary>
		/// Element names match case-insensitively; a repeated element overwrites the earlier value,
		/// and a non-numeric index makes Int32.Parse throw.
		/// </summary>
		public bool LoadFromXMLFile(string filePath)
		{
			bool predefFileIndexFound = false;
			bool nodeAlreadyRead = false;

			this.FilePath = filePath;

			using (XmlTextReader xmlReader = new XmlTextReader(filePath))
			{
				xmlReader.XmlResolver = null;
				// ReadElementString leaves the reader on the node after the element, so the next
				// Read is skipped to avoid missing an adjacent element.
				while (nodeAlreadyRead || xmlReader.Read())
				{
					nodeAlreadyRead = false;
					if (xmlReader.NodeType == XmlNodeType.Element)
					{
						if (xmlReader.Name.Equals("PredefFileIndex", StringComparison.OrdinalIgnoreCase))
						{
							this.Index = Int32.Parse(xmlReader.ReadElementString());
							predefFileIndexFound = true;
							nodeAlreadyRead = true;
						}
						else if (xmlReader.Name.Equals("PredefFileClass", StringComparison.OrdinalIgnoreCase))
						{
							this.Class = xmlReader.ReadElementString();
							nodeAlreadyRead = true;
						}
						else if (xmlReader.Name.Equals("PredefFileName", StringComparison.OrdinalIgnoreCase))
						{
							this.Name = xmlReader.ReadElementString();
							nodeAlreadyRead = true;
						}
					}
				}
			}
			return predefFileIndexFound;
		}
    }
}
