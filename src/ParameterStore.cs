/*
 * Keeps four in-memory lists of parameter entries, one per category, filled from XML files in a
 * Config folder beside the executable and kept in step with those files when values are saved.
 * Each item element becomes a ParameterSlot keyed by its name attribute or, when that is empty, by
 * its integer id attribute, with the element's cleaned-up text as its label. After loading, and
 * again after each save, reference tokens in every label are replaced with the labels of other
 * entries in the same list, giving the resolved text that the TryGet methods return. Saves write
 * the file first, then update the entry, re-resolve its list and raise the changed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

public sealed class ParameterStore
{
	/// <summary>
	/// None has no file or list, so GetFileName and GetEntries throw ArgumentOutOfRangeException
	/// for it.
	/// </summary>
	public enum ParameterCategory
	{
		None,
		DIN,
		Output,
		AIN,
		RTValue
	}

	/// <summary>
	/// Carries the category and the entry a save just updated; the entry is the same instance held
	/// in the store's list.
	/// </summary>
	public sealed class ParameterChangedEventArgs : EventArgs
	{
		private readonly ParameterCategory category;

		private readonly ParameterSlot entry;

		public ParameterChangedEventArgs(ParameterCategory docType, ParameterSlot projectVariable)
		{
			this.category = docType;
			this.entry = projectVariable;
		}

		public ParameterCategory Category()
		{
			return this.category;
		}

		public ParameterSlot Entry()
		{
			return this.entry;
		}
	}

	/// <summary>
	/// Created on the first GetInstance call; the constructor is public, so other instances with
	/// their own lists can also exist.
	/// </summary>
	private static ParameterStore instance;

	private EventHandler<ParameterChangedEventArgs> changed;

	/// <summary>
	/// Each list holds named entries (text set, number -1) and numbered entries (text null, number
	/// from the id attribute); lookups keep the two key spaces apart.
	/// </summary>
	private List<ParameterSlot> dinEntries = new List<ParameterSlot>();

	private List<ParameterSlot> ainEntries = new List<ParameterSlot>();

	private List<ParameterSlot> outputEntries = new List<ParameterSlot>();

	private List<ParameterSlot> rtValueEntries = new List<ParameterSlot>();

	/// <summary>
	/// Construction reads all four files from disk.
	/// </summary>
	public ParameterStore()
	{
		this.LoadAllCategories();
	}

	public static ParameterStore GetInstance()
	{
		if (instance == null)
		{
			instance = new ParameterStore();
		}
		return instance;
	}

	/// <summary>
	/// These accessors return the live lists, so changes made through them are seen by later
	/// lookups and saves.
	/// </summary>
	public List<ParameterSlot> DinEntries()
	{
		return dinEntries;
	}

	private void SetDinEntries(List<ParameterSlot> projectVariables)
	{
		dinEntries = projectVariables;
	}

	public List<ParameterSlot> AinEntries()
	{
		return ainEntries;
	}

	private void SetAinEntries(List<ParameterSlot> projectVariables)
	{
		ainEntries = projectVariables;
	}

	public List<ParameterSlot> OutputEntries()
	{
		return outputEntries;
	}

	private void SetOutputEntries(List<ParameterSlot> projectVariables)
	{
		outputEntries = projectVariables;
	}

	public List<ParameterSlot> RtValueEntries()
	{
		return rtValueEntries;
	}

	private void SetRtValueEntries(List<ParameterSlot> projectVariables)
	{
		rtValueEntries = projectVariables;
	}

	/// <summary>
	/// Adds a handler without a lock: it combines with a snapshot and swaps only if the field still
	/// holds that snapshot; otherwise CompareExchange returns the newer value and the loop retries
	/// from it.
	/// </summary>
	public void AddChangedHandler(EventHandler<ParameterChangedEventArgs> value)
	{
		EventHandler<ParameterChangedEventArgs> current = changed;
		EventHandler<ParameterChangedEventArgs> expected;
		do
		{
			expected = current;
			EventHandler<ParameterChangedEventArgs> updated = (EventHandler<ParameterChangedEventArgs>)Delegate.Combine(expected, value);
			current = Interlocked.CompareExchange(ref changed, updated, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// Same retry loop as AddChangedHandler, using Delegate.Remove.
	/// </summary>
	public void RemoveChangedHandler(EventHandler<ParameterChangedEventArgs> value)
	{
		EventHandler<ParameterChangedEventArgs> current = changed;
		EventHandler<ParameterChangedEventArgs> expected;
		do
		{
			expected = current;
			EventHandler<ParameterChangedEventArgs> updated = (EventHandler<ParameterChangedEventArgs>)Delegate.Remove(expected, value);
			current = Interlocked.CompareExchange(ref changed, updated, expected);
		}
		while (current != expected);
	}

	/// <summary>
	/// References are resolved only after every file is read, so targets are already in the lists.
	/// Calling this again updates existing entries and adds new ones, but keeps entries whose items
	/// were removed from the files.
	/// </summary>
	public void LoadAllCategories()
	{
		LoadCategory(ParameterCategory.Output);
		LoadCategory(ParameterCategory.DIN);
		LoadCategory(ParameterCategory.AIN);
		LoadCategory(ParameterCategory.RTValue);
		ResolveAllReferences();
	}

	private static string GetFileName(ParameterCategory docType)
	{
		switch (docType)
		{
		case ParameterCategory.DIN:
			return "din.xml";
		case ParameterCategory.AIN:
			return "ain.xml";
		case ParameterCategory.Output:
			return "output.xml";
		case ParameterCategory.RTValue:
			return "rt_value.xml";
		default:
			throw new ArgumentOutOfRangeException("docType", docType, null);
		}
	}

	/// <summary>
	/// Builds the executable's folder plus Config plus the file name, for example Config/din.xml
	/// for DIN.
	/// </summary>
	private static string GetFilePath(ParameterCategory docType)
	{
		string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
		string item = "Config";
		ParameterCategory docType2 = docType;
		return Path.Combine(directoryName, item, GetFileName(docType2));
	}

	private List<ParameterSlot> GetEntries(ParameterCategory docType)
	{
		switch (docType)
		{
		case ParameterCategory.DIN:
			return DinEntries();
		case ParameterCategory.AIN:
			return AinEntries();
		case ParameterCategory.Output:
			return OutputEntries();
		case ParameterCategory.RTValue:
			return RtValueEntries();
		default:
			throw new ArgumentOutOfRangeException("docType", docType, null);
		}
	}

	/// <summary>
	/// Splits on CRLF, LF or CR, trims each line, drops blank lines and rejoins with the platform
	/// newline; null gives an empty string. For example "\n  a \r\n\r\n b\n" becomes "a" and "b" on
	/// two lines.
	/// </summary>
	private static string NormalizeText(string value)
	{
		string newLine = Environment.NewLine;
		return string.Join(newLine, (from s in (value ?? string.Empty).Split(new string[3] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
			select s.Trim() into item
			where !string.IsNullOrWhiteSpace(item)
			select item).ToArray());
	}

	/// <summary>
	/// Items are matched to existing entries by key, so a reload updates them in place. Any
	/// exception, such as a missing file or malformed XML, is caught and ignored, keeping the
	/// entries read up to that point.
	/// </summary>
	private void LoadCategory(ParameterCategory docType)
	{
		ParameterSlot entry = null;
		XmlTextReader xmlTextReader = null;
		List<ParameterSlot> variableList = GetEntries(docType);
		string path = GetFilePath(docType);
		try
		{
			XmlTextReader xmlTextReader2 = (xmlTextReader = new XmlTextReader(path));
			// DTDs are ignored and no resolver is set, so no external resources are fetched while
			// reading.
			xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
			xmlTextReader.XmlResolver = null;
			try
			{
				bool positioned = false;
				while (positioned || xmlTextReader.Read())
				{
					positioned = false;
					if (xmlTextReader.NodeType == XmlNodeType.Element && !(xmlTextReader.Name != "item"))
					{
						string name = xmlTextReader.GetAttribute("name");
						// A non-empty name attribute takes priority; the id attribute is then
						// ignored and the entry gets number -1.
						if (!string.IsNullOrEmpty(name))
						{
							entry = variableList.Find((ParameterSlot x) => x.GetText() == name);
							if (entry == null)
							{
								entry = new ParameterSlot(null);
								entry.SetNumber(-1);
								entry.SetText(name);
								entry.SetKind(docType);
								variableList.Add(entry);
							}
						}
						else
						{
							int id;
							// Items with neither a name nor an integer id are skipped.
							if (!int.TryParse(xmlTextReader.GetAttribute("id"), out id))
							{
								continue;
							}
							entry = variableList.Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == id);
							if (entry == null)
							{
								entry = new ParameterSlot(null);
								entry.SetNumber(id);
								entry.SetKind(docType);
								variableList.Add(entry);
							}
						}
						// This reads the element content and moves the reader past the end tag, so
						// the loop examines the node it now sits on before reading further. A later
						// item with the same key overwrites the label of the earlier one.
						entry.SetLabel(NormalizeText(xmlTextReader.ReadElementContentAsString()));
						positioned = true;
					}
				}
			}
			finally
			{
				xmlTextReader2?.Dispose();
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Each category resolves against its own list only, so tokens never reach entries of another
	/// category.
	/// </summary>
	private void ResolveAllReferences()
	{
		ResolveReferences(OutputEntries());
		ResolveReferences(DinEntries());
		ResolveReferences(AinEntries());
		ResolveReferences(RtValueEntries());
	}

	/// <summary>
	/// Rebuilds UnitName from the label for each entry with a non-empty label; other entries keep
	/// their current UnitName. Substitution is one level deep, because a token becomes the target's
	/// raw label. Example: label "A &lt;InputRef&gt;#7#&lt; B" with numbered entry 7 labelled
	/// "Pump" gives "A Pump B".
	/// </summary>
	private static void ResolveReferences(List<ParameterSlot> projectVariables)
	{
		using (List<ParameterSlot>.Enumerator enumerator = projectVariables.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ParameterSlot entry = enumerator.Current;
				if (!string.IsNullOrEmpty(entry.GetLabel()))
				{
					entry.SetUnitName(Regex.Replace(entry.GetLabel(), "<(?:InputRef|OutputRef|NamedValueRef)>#(.+?)#<", (Match match) => ReplaceReference(match, entry, projectVariables)));
				}
			}
		}
	}

	private static void ResolveReferences(ParameterSlot element, List<ParameterSlot> srcList)
	{
		if (!string.IsNullOrEmpty(element.GetUnitName()))
		{
			element.SetUnitName(Regex.Replace(element.GetUnitName(), "<(?:InputRef|OutputRef|NamedValueRef)>#(.+?)#<", (Match match) => ReplaceMatch(match, element, srcList)));
		}
	}

	/// <summary>
	/// A token that int.TryParse accepts looks up a numbered entry, so a named entry whose name is
	/// digits can't be referenced; other tokens are looked up by name, untrimmed. A missing target,
	/// a self-reference or a null target label leaves the token as written.
	/// </summary>
	private static string ReplaceReference(Match match, ParameterSlot current, List<ParameterSlot> entries)
	{
		string name = match.Groups[1].Value;
		int index;
		ParameterSlot target;
		if (int.TryParse(name, out index))
		{
			target = entries.Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == index);
		}
		else
		{
			target = entries.Find((ParameterSlot x) => x.GetText() == name);
		}
		if (target == null || ReferenceEquals(target, current) || target.GetLabel() == null)
		{
			return match.Value;
		}
		return target.GetLabel();
	}

	/// <summary>
	/// Works like ReplaceReference but trims the token and substitutes the target's UnitName
	/// instead of its label.
	/// </summary>
	private static string ReplaceMatch(Match match, ParameterSlot current, List<ParameterSlot> entries)
	{
		string name = match.Groups[1].Value.Trim();
		int index;
		ParameterSlot target;
		if (int.TryParse(name, out index))
		{
			target = entries.Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == index);
		}
		else
		{
			target = entries.Find((ParameterSlot x) => x.GetText() == name);
		}
		if (target == null || ReferenceEquals(target, current) || target.GetUnitName() == null)
		{
			return match.Value;
		}
		return target.GetUnitName();
	}

	/// <summary>
	/// Finds the stored entry with the same kind and key as the given one and returns its resolved
	/// UnitName; false when none is found or the text is null or empty.
	/// </summary>
	public bool TryGetTextByEntry(ParameterSlot element, out string value)
	{
		if (element == null)
		{
			value = null;
			return false;
		}
		if (element.GetText() != null)
		{
			value = GetEntries(element.GetKind()).Find((ParameterSlot x) => x.GetText() != null && x.GetText() == element.GetText())?.GetUnitName();
		}
		else
		{
			value = GetEntries(element.GetKind()).Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == element.GetNumber())?.GetUnitName();
		}
		return !string.IsNullOrEmpty(value);
	}

	/// <summary>
	/// Only int keys (numbered) and string keys (named) are accepted; any other type, ushort
	/// included, yields null and false.
	/// </summary>
	public bool TryGetTextByKey(object key, ParameterCategory docType, out string value)
	{
		if (key is int)
		{
			int num = (int)key;
			value = GetEntries(docType).Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == num)?.GetUnitName();
		}
		else
		{
			string name = key as string;
			if (name != null)
			{
				value = GetEntries(docType).Find((ParameterSlot x) => x.GetText() != null && x.GetText() == name)?.GetUnitName();
			}
			else
			{
				value = null;
			}
		}
		return !string.IsNullOrEmpty(value);
	}

	/// <summary>
	/// Returns the raw label with tokens unresolved, not the UnitName. A ushort key is compared as
	/// a number, so 3 and (ushort)3 find the same entry.
	/// </summary>
	public string GetValueByKey(object key, ParameterCategory docType)
	{
		if (key is int)
		{
			int id = (int)key;
			return GetEntries(docType).Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == id)?.GetLabel();
		}
		object obj = key;
		if (obj is ushort)
		{
			ushort id2 = (ushort)obj;
			return GetEntries(docType).Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == id2)?.GetLabel();
		}
		string name = key as string;
		if (name != null)
		{
			return GetEntries(docType).Find((ParameterSlot x) => x.GetText() != null && x.GetText() == name)?.GetLabel();
		}
		return null;
	}

	/// <summary>
	/// Exceptions from Load or Save propagate before the list is touched or any event is raised.
	/// The file gets a leading newline plus the raw script, while the entry stores the normalized
	/// script.
	/// </summary>
	public void SaveNumberedValue(int id, string script, ParameterCategory docType)
	{
		string path = GetFilePath(docType);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(path);
		XmlElement xmlElement = null;
		IEnumerator enumerator = xmlDocument.GetElementsByTagName("item").GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement2 = (XmlElement)enumerator.Current;
				// Only items without a name are considered, matching how LoadCategory keys
				// numbered entries.
				if (string.IsNullOrEmpty(xmlElement2.GetAttribute("name")) && xmlElement2.GetAttribute("id") == id.ToString())
				{
					xmlElement = xmlElement2;
					break;
				}
			}
		}
		finally
		{
			(enumerator as IDisposable)?.Dispose();
		}
		if (xmlElement == null)
		{
			xmlElement = xmlDocument.CreateElement("item");
			xmlElement.SetAttribute("id", id.ToString());
			xmlDocument.DocumentElement.AppendChild(xmlElement);
		}
		XmlElement xmlElement3 = xmlElement;
		xmlElement3.InnerText = Environment.NewLine + script;
		xmlDocument.Save(path);
		List<ParameterSlot> variableList = GetEntries(docType);
		ParameterSlot entry = variableList.Find((ParameterSlot x) => x.GetText() == null && x.GetNumber() == id);
		if (entry == null)
		{
			entry = new ParameterSlot(null);
			entry.SetNumber(id);
			entry.SetKind(docType);
			variableList.Add(entry);
		}
		// This UnitName survives only when the normalized script is empty; otherwise
		// ResolveReferences rebuilds it from the label. Re-resolving the whole list also refreshes
		// entries whose tokens point at this one.
		entry.SetLabel(NormalizeText(script));
		entry.SetUnitName(NormalizeText(script));
		ResolveReferences(variableList);
		// Raised on the calling thread after the file, the list and resolution are all updated.
		this.changed?.Invoke(this, new ParameterChangedEventArgs(docType, entry));
	}

	/// <summary>
	/// Follows the same order as SaveNumberedValue; a null or empty name throws ArgumentException
	/// before the file is read.
	/// </summary>
	public void SaveNamedValue(string name, string script, ParameterCategory docType)
	{
		if (string.IsNullOrEmpty(name))
		{
			throw new ArgumentException(StringLookup.GetString(-766071730), StringLookup.GetString(-766071703));
		}
		string path = GetFilePath(docType);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(path);
		XmlElement xmlElement = null;
		IEnumerator enumerator = xmlDocument.GetElementsByTagName("item").GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement2 = (XmlElement)enumerator.Current;
				// Matches the first item with this name, whatever its id attribute.
				if (xmlElement2.GetAttribute("name") == name)
				{
					xmlElement = xmlElement2;
					break;
				}
			}
		}
		finally
		{
			(enumerator as IDisposable)?.Dispose();
		}
		if (xmlElement == null)
		{
			xmlElement = xmlDocument.CreateElement("item");
			xmlElement.SetAttribute("name", name);
			xmlDocument.DocumentElement.AppendChild(xmlElement);
		}
		xmlElement.InnerText = Environment.NewLine + script;
		xmlDocument.Save(path);
		List<ParameterSlot> variableList = GetEntries(docType);
		ParameterSlot entry = variableList.Find((ParameterSlot x) => x.GetText() == name);
		if (entry == null)
		{
			entry = new ParameterSlot(null);
			entry.SetNumber(-1);
			entry.SetText(name);
			entry.SetKind(docType);
			variableList.Add(entry);
		}
		entry.SetLabel(NormalizeText(script));
		entry.SetUnitName(NormalizeText(script));
		ResolveReferences(variableList);
		this.changed?.Invoke(this, new ParameterChangedEventArgs(docType, entry));
	}
}
