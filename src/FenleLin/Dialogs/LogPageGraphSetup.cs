/*
 * Holds one log page's plot layout in a form XmlSerializer can save and load: page name, id,
 * standard flag, plot area count, real-time value displays and a flat list of channel DTOs. The
 * live LogPlotSeries bindings are not serialized. RebuildRawChannels turns the primary bindings
 * back into DTOs, and CopyFrom copies bindings one by one into new lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FenleLin.Controls.LogPlotControl;

namespace FenleLin.Dialogs;

public sealed class LogPageGraphSetup
{
	private int plotAreaCount;

	private int id;

	private bool isStandard;

	/// <summary>
	/// Live series for the page, left out of the XML; RebuildRawChannels is the step here that
	/// turns them into the persisted RawChannels.
	/// </summary>
	[XmlIgnore]
	public List<LogPlotSeries> ChannelBindings = new List<LogPlotSeries>();

	/// <summary>
	/// Also left out of the XML, and RebuildRawChannels does not include them, so CopyFrom copies
	/// them but RawChannels never carries them.
	/// </summary>
	[XmlIgnore]
	public List<LogPlotSeries> SecondaryBindings = new List<LogPlotSeries>();

	[XmlArray]
	[XmlArrayItem("RTValue")]
	public List<RTValueDisplay> RTValues = new List<RTValueDisplay>();

	[XmlAttribute("Name")]
	public string PageName = StringLookup.GetString(-766012636);

	[XmlArray]
	[XmlArrayItem("Channels")]
	public List<LogPlotSeriesDTO> RawChannels = new List<LogPlotSeriesDTO>();

	[XmlAttribute]
	public int PlotAreaCount
	{
		get
		{
			// A stored 0 is read as 1 and the getter writes that back, so a page built with
			// PlotAreaCount = 0, or from an empty group array, reports one plot area.
			if (plotAreaCount == 0)
			{
				PlotAreaCount = 1;
			}
			return plotAreaCount;
		}
		set
		{
			plotAreaCount = value;
		}
	}

	[XmlAttribute]
	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	[XmlAttribute]
	public bool IsStandard
	{
		get
		{
			return isStandard;
		}
		set
		{
			isStandard = value;
		}
	}

	public LogPageGraphSetup()
	{
	}

	/// <summary>
	/// Takes the id but not IsStandard from the source page; CopyFrom then supplies layout, values
	/// and bindings.
	/// </summary>
	public LogPageGraphSetup(string newName, LogPageGraphSetup copyFrom)
	{
		PageName = newName;
		Id = copyFrom.Id;
		CopyFrom(copyFrom);
	}

	public LogPageGraphSetup(string newName, int id, ChannelGroup[] groups, RTValueDisplay[] rtValues = null)
	{
		PageName = newName;
		Id = id;
		RawChannels = new List<LogPlotSeriesDTO>();
		foreach (ChannelGroup channelGroup in groups)
		{
			RawChannels.AddRange(channelGroup.Series);
		}
		if (rtValues != null)
		{
			RTValues = new List<RTValueDisplay>(rtValues);
		}
		// One plot area per group; for example, three groups give PlotAreaCount 3.
		PlotAreaCount = groups.Length;
	}

	public LogPageGraphSetup(string newName, int id)
	{
		PageName = newName;
		Id = id;
		PlotAreaCount = 0;
	}

	public void AddChannels(int plotArea, IEnumerable<int> ids)
	{
		RawChannels ??= new List<LogPlotSeriesDTO>();
		foreach (int item in ids)
		{
			RawChannels.Add(new LogPlotSeriesDTO(item, plotArea));
		}
	}

	public void CopyFrom(LogPageGraphSetup other)
	{
		// Clearing first makes CopyFrom replace, not append to, any bindings this page already
		// had.
		ChannelBindings.Clear();
		SecondaryBindings.Clear();
		PlotAreaCount = other.PlotAreaCount;
		RTValues = new List<RTValueDisplay>(other.RTValues);
		RawChannels = new List<LogPlotSeriesDTO>(other.RawChannels);
		foreach (LogPlotSeries channelBinding in other.ChannelBindings)
		{
			// Bindings are copied one by one with the LogPlotSeries copy constructor.
			ChannelBindings.Add(new LogPlotSeries(channelBinding));
		}
		foreach (LogPlotSeries secondaryBinding in other.SecondaryBindings)
		{
			SecondaryBindings.Add(new LogPlotSeries(secondaryBinding));
		}
	}

	internal void RebuildRawChannels()
	{
		// Rewrites the persisted list from ChannelBindings alone, in binding order, keeping each
		// series' data index and plot area; entries added earlier through AddChannels or the
		// constructors are dropped.
		RawChannels.Clear();
		RawChannels.AddRange(ChannelBindings.Select((LogPlotSeries s) => new LogPlotSeriesDTO(s.GraphSettings.DataIndex, s.GraphSettings.PlotArea)));
	}

	public bool ReadIsStandard()
	{
		return IsStandard;
	}

	/// <summary>
	/// Pairs one plot area with the channel ids drawn in it; the params overload lets callers list
	/// ids inline, e.g. new ChannelGroup(0, 3, 5).
	/// </summary>
	public sealed class ChannelGroup
	{
		public readonly List<LogPlotSeriesDTO> Series;

		public ChannelGroup(int plotArea, IEnumerable<int> ids)
		{
			Series = new List<LogPlotSeriesDTO>();
			foreach (int item in ids)
			{
				Series.Add(new LogPlotSeriesDTO(item, plotArea));
			}
		}

		public ChannelGroup(int plotArea, params int[] ids)
		{
			Series = new List<LogPlotSeriesDTO>();
			foreach (int item in ids)
			{
				Series.Add(new LogPlotSeriesDTO(item, plotArea));
			}
		}
	}
}
