public sealed class ConfigInfo
{
	public int Revision;

	public string Title;

	public string Description;

	public string Source;

	/// <summary>
	/// Returns true only if a revision element was read; title and description are optional. A
	/// non-numeric revision makes int.Parse throw, and the reader is never closed.
	/// </summary>
	public bool ReadXml(string path)
	{
		bool result = false;
		Source = path;
		System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(path);
		// A null resolver stops external entities and DTDs from being fetched.
		xmlTextReader.XmlResolver = null;
		while (xmlTextReader.Read())
		{
			if (xmlTextReader.NodeType != System.Xml.XmlNodeType.Element)
			{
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
		}
		return result;
	}
}
