/// <summary>
/// Keeps an in-memory list of ChartData profiles loaded from XML files in a folder beside the
/// executable, and lets callers look them up by short name or by rank. LoadProfiles has to run
/// first; until it does, every lookup sees an empty list.
/// </summary>
internal sealed class ProfileCatalog
{
	private System.Collections.Generic.List<ChartData> profiles;

	public ProfileCatalog()
	{
		profiles = new System.Collections.Generic.List<ChartData>();
	}

	public void LoadProfiles()
	{
		// GetFiles runs before the Clear, so if it throws, the previous list is kept.
		string[] array = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + StringLookup.GetString(-766295290), StringLookup.GetString(-766191428));
		profiles.Clear();
		string[] array2 = array;
		foreach (string file in array2)
		{
			ChartData chart = new ChartData();
			// Files whose LoadXml returns false are skipped without any message.
			if (chart.LoadXml(file))
			{
				profiles.Add(chart);
			}
		}
		if (profiles.Count == 0)
		{
			MessageBoxHelper.ShowMessage(StringLookup.GetString(-766191288), StringLookup.GetString(-765994915), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, string.Empty, string.Empty, string.Empty, default(System.Nullable<CaltaVex.DialogButton.ButtonStyle>), default(System.Nullable<CaltaVex.DialogButton.ButtonStyle>), default(System.Nullable<CaltaVex.DialogButton.ButtonStyle>));
		}
	}

	public System.Collections.Generic.List<ChartData> FindByName(string name)
	{
		ChartData chart = null;
		System.Collections.Generic.List<ChartData> list = new System.Collections.Generic.List<ChartData>();
		foreach (ChartData item in profiles)
		{
			chart = item;
			// The match ignores case, and every match is returned in a new list, which is empty
			// when nothing matches.
			if (chart.GetShortName().Equals(name, System.StringComparison.OrdinalIgnoreCase))
			{
				list.Add(chart);
			}
		}
		return list;
	}

	public System.Collections.Generic.List<ChartData> GetProfiles()
	{
		// Returns the live list itself, so changes a caller makes to it alter the catalog.
		return profiles;
	}

	public ChartData FindByNumber(int number)
	{
		foreach (ChartData item in profiles)
		{
			if (item.GetRank() == number)
			{
				return item;
			}
		}
		// Reached only when no profile has that rank; otherwise the first profile with a matching
		// rank was returned.
		return null;
	}
}
