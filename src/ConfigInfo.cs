public sealed class ConfigInfo
{
	public int Revision;

	public string Title;

	public string Description;

	public string Source;

	/// <summary>
	/// Returns true only if a revision element was read; title and description are optional. A
	/// non-numeric revision makes int.Parse throw; the reader is closed in either case.
	/// </summary>
	public bool ReadXml(string path)
	{
		bool result = false;
		Source = path;
		using (System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(path))
		{
		// A null resolver stops external entities and DTDs from being fetched.
		xmlTextReader.XmlResolver = null;
		xmlTextReader.Read();
		while (!xmlTextReader.EOF)
		{
			if (xmlTextReader.NodeType != System.Xml.XmlNodeType.Element)
			{
				xmlTextReader.Read();
				continue;
			}
			if (xmlTextReader.Name.Equals(StringLookup.GetString(-766191380), System.StringComparison.OrdinalIgnoreCase))
			{
				Revision = int.Parse(xmlTextReader.ReadElementString());
				result = true;
			}
			else if (xmlTextReader.Name.Equals(StringLookup.GetString(-766191374), System.StringComparison.OrdinalIgnoreCase))
			{
				Description = xmlTextReader.ReadElementString();
			}
			else if (xmlTextReader.Name.Equals(StringLookup.GetString(-766191464), System.StringComparison.OrdinalIgnoreCase))
			{
				Title = xmlTextReader.ReadElementString();
			}
			else
			{
				xmlTextReader.Read();
			}
		}
		}
		return result;
	}
}
