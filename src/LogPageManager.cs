/*
 * Keeps the working list of log page graph setups, and links it to a chart control, a tab host and
 * an XML settings store. Callers subscribe to page and tab notifications through paired Add and
 * Remove methods. The On methods raise those notifications, so other code decides when they fire.
 * SaveAll copies each tab's value displays back into the matching setup before writing the chart's
 * setups to settings. The PlotGraph and TabHost fields must be assigned before any method that
 * reads them is called.
 */
using FenleLin.Controls.LogPlotControl;
using FenleLin.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

public sealed class LogPageManager
{
    /// <summary>
    /// Null until SetPages or AddPage supplies a list; GetPages hands out this same reference, not
    /// a copy.
    /// </summary>
    private List<LogPageGraphSetup> _setups;

    /// <summary>
    /// Each handler field is a private multicast delegate in place of an event. It becomes null
    /// again when its last handler is removed, which is why every raise checks for null first.
    /// </summary>
    private EventHandler<int> PageIndexChanged = null;
    private EventHandler<TabPage> TabPageSelected = null;
    private EventHandler<TabPage> TabPageRemoved = null;
    private EventHandler<int> PageDeleted = null;

    private EventHandler<LogPageGraphSetup> PageAdded = null;
    private EventHandler<LogPageGraphSetup> PageModified = null;
    private EventHandler<LogPageGraphSetup> PageRemoved = null;

    private EventHandler<int> PageListChanged = null;

    /// <summary>
    /// Holds the store that LoadSavedFlag reads and SaveAll writes; it is supplied by the
    /// constructor.
    /// </summary>
    private XmlSettings _settings = null;
    public DataChartControl PlotGraph;
    public CaltaVex.FenleLinTabControl TabHost;
    /// <summary>
    /// Only SetUnsavedChanges changes this flag; SaveAll reads it to decide whether to write the
    /// saved flag.
    /// </summary>
    private bool _unsavedChanges = false;


    public LogPageManager(XmlSettings e_settings)
    {
        _settings = e_settings;
    }

    public List<LogPageGraphSetup> GetPages()
    {
        return _setups;
    }

    public void SetPages(List<LogPageGraphSetup> e_use_setup)
    {
        this._setups = e_use_setup;
    }


    public void AddPageIndexChanged(EventHandler<int> handler)
    {
        // Delegate.Combine appends the handler to the invocation list, so adding the same handler
        // twice makes it run twice per raise.
        this.PageIndexChanged = (EventHandler<int>)Delegate.Combine(this.PageIndexChanged, handler);
    }

    public void RemovePageIndexChanged(EventHandler<int> handler)
    {
        // Delegate.Remove drops the last matching occurrence and leaves the list unchanged if the
        // handler is absent.
        this.PageIndexChanged = (EventHandler<int>)Delegate.Remove(this.PageIndexChanged, handler);
    }


    public void AddTabPageSelected(EventHandler<TabPage> handler)
    {
        this.TabPageSelected = (EventHandler<TabPage>)Delegate.Combine(this.TabPageSelected, handler);
    }

    public void RemoveTabPageSelected(EventHandler<TabPage> handler)
    {
        this.TabPageSelected = (EventHandler<TabPage>)Delegate.Remove(this.TabPageSelected, handler);
    }


    public void AddTabPageRemoved(EventHandler<TabPage> handler)
    {
        this.TabPageRemoved = (EventHandler<TabPage>)Delegate.Combine(this.TabPageRemoved, handler);
    }

    public void RemoveTabPageRemoved(EventHandler<TabPage> handler)
    {
        this.TabPageRemoved = (EventHandler<TabPage>)Delegate.Remove(this.TabPageRemoved, handler);
    }


    public void AddPageDeleted(EventHandler<int> handler)
    {
        this.PageDeleted = (EventHandler<int>)Delegate.Combine(this.PageDeleted, handler);
    }

    public void RemovePageDeleted(EventHandler<int> handler)
    {
        this.PageDeleted = (EventHandler<int>)Delegate.Remove(this.PageDeleted, handler);
    }


    /// <summary>
    /// Sets IsStandard from an Id match on every page. For ids 1, 2 and 3, MarkStandardPage(2)
    /// leaves only page 2 standard. An id that matches no page clears the flag on all of them.
    /// </summary>
    public void MarkStandardPage(int e_id)
    {
        foreach (LogPageGraphSetup setup in this.GetPages())
        {
            if (setup.Id == e_id)
            {
                setup.IsStandard = true;
            }
            else
            {
                setup.IsStandard = false;
            }
        }
    }


    public void AddPageAdded(EventHandler<LogPageGraphSetup> handler)
    {
        this.PageAdded = (EventHandler<LogPageGraphSetup>)Delegate.Combine(this.PageAdded, handler);
    }

    public void RemovePageAdded(EventHandler<LogPageGraphSetup> handler)
    {
        this.PageAdded = (EventHandler<LogPageGraphSetup>)Delegate.Remove(this.PageAdded, handler);
    }


    public void AddPageModified(EventHandler<LogPageGraphSetup> handler)
    {
        this.PageModified = (EventHandler<LogPageGraphSetup>)Delegate.Combine(this.PageModified, handler);
    }

    public void RemovePageModified(EventHandler<LogPageGraphSetup> handler)
    {
        this.PageModified = (EventHandler<LogPageGraphSetup>)Delegate.Remove(this.PageModified, handler);
    }


    public void AddPageRemoved(EventHandler<LogPageGraphSetup> handler)
    {
        this.PageRemoved = (EventHandler<LogPageGraphSetup>)Delegate.Combine(this.PageRemoved, handler);
    }

    public void RemovePageRemoved(EventHandler<LogPageGraphSetup> handler)
    {
        this.PageRemoved = (EventHandler<LogPageGraphSetup>)Delegate.Remove(this.PageRemoved, handler);
    }


    public void AddPageListChanged(EventHandler<int> handler)
    {
        this.PageListChanged = (EventHandler<int>)Delegate.Combine(this.PageListChanged, handler);
    }

    public void RemovePageListChanged(EventHandler<int> handler)
    {
        this.PageListChanged = (EventHandler<int>)Delegate.Remove(this.PageListChanged, handler);
    }


    /// <summary>
    /// Settings key under which SaveAll stores the chart's graph setups.
    /// </summary>
    private String GraphSetupsKey()
    {
        return StringLookup.GetString(-765988781);
    }

    public bool HasUnsavedChanges()
    {
        return this._unsavedChanges;
    }

    public void SetUnsavedChanges(bool e)
    {
        this._unsavedChanges = e;
    }

    /// <summary>
    /// Reads the same key that SaveAll sets to true, defaulting to false when the key is absent.
    /// </summary>
    public bool LoadSavedFlag()
    {
        return this._settings.GetBool(StringLookup.GetString(-765988738), false);
    }

    private LogPageGraphSetup GetLogPageGraphSetupByUI(int e_index)
    {
        // Returns the first page whose Id equals the argument, or null when none does.
        return this.GetPages().FirstOrDefault((LogPageGraphSetup e) => e.Id == e_index);
    }

    /// <summary>
    /// Removes by the list's equality check. PageListChanged is raised with the setup's Id even
    /// when it was not in the list.
    /// </summary>
    public void RemovePage(LogPageGraphSetup e)
    {
        this.GetPages().Remove(e);

        if (this.PageListChanged != null)
        {
            this.PageListChanged((Object)this, e.Id);
        }
    }

    public void DeletePage(int e_uiindex)
    {
        // Replaces the working list with a fresh copy of the chart's setups. The removal below
        // then affects only that copy, not PlotGraph.GraphSetups.
        this.SetPages(new List<LogPageGraphSetup>(this.PlotGraph.GraphSetups));
        LogPageGraphSetup e = this.GetLogPageGraphSetupByUI(e_uiindex);
        // An unknown id returns early, and PageDeleted is not raised.
        if (e == null)
        {
            return;
        }
        this.GetPages().Remove(e);

        if (this.PageDeleted != null)
        {
            this.PageDeleted((Object)this, e_uiindex);
        }
    }

    public void OnPageIndexChanged(int e_index)
    {
        if (this.PageIndexChanged != null)
        {
            this.PageIndexChanged((Object)this, e_index);
        }
    }

    public void OnPageAdded(LogPageGraphSetup e_setup)
    {
        if (this.PageAdded != null)
        {
            this.PageAdded((Object)this, e_setup);
        }
    }

    public void OnTabPageSelected(TabPage e_tp)
    {
        if (this.TabPageSelected != null)
        {
            this.TabPageSelected((Object)this, e_tp);
        }
    }

    public void OnPageModified(LogPageGraphSetup e_setup)
    {
        if (this.PageModified != null)
        {
            this.PageModified((Object)this, e_setup);
        }
    }

    public void OnTabPageRemoved(TabPage e_tp)
    {
        if (this.TabPageRemoved != null)
        {
            this.TabPageRemoved((Object)this, e_tp);
        }
    }

    public void OnPageRemoved(LogPageGraphSetup e_setup)
    {
        if (this.PageRemoved != null)
        {
            this.PageRemoved((Object)this, e_setup);
        }
    }

    /// <summary>
    /// Ignores null, creates the list on first use and skips a setup the list already contains, so
    /// repeated calls add it once.
    /// </summary>
    public void AddPage(LogPageGraphSetup e_setup)
    {
        if (e_setup == null)
            return;

        if (this.GetPages() == null)
        {
            this.SetPages(new List<LogPageGraphSetup>());
        }

        if (this.GetPages().Contains(e_setup) == false)
        {
            this.GetPages().Add(e_setup);
        }
    }

    public void SaveAll()
    {
        // Each tab's Tag must hold a boxed int page Id for the cast to succeed. Tabs with no
        // matching page are skipped.
        foreach (TabPage tabPage in this.TabHost.Pages)
        {
            List<RTValueDisplay> values = this.TabHost.GetPageDisplays(tabPage);
            LogPageGraphSetup logPage = this.GetPages().FirstOrDefault((LogPageGraphSetup e) => e.Id == (int)tabPage.Tag);
            if (logPage == null)
            {
                continue;
            }
            logPage.RTValues = values;
        }
        // Channels are rebuilt for every page, including pages without a tab.
        foreach (LogPageGraphSetup setup in this.GetPages())
        {
            setup.RebuildRawChannels();
        }
        // The saved flag is only ever set to true here, never cleared.
        if (this.HasUnsavedChanges())
        {
            this._settings.SetBool(StringLookup.GetString(-765988738), true);
        }
        // What gets persisted is the chart's own setup list, not the working list, so a page
        // reaches settings only if PlotGraph.GraphSetups holds it.
        this._settings.SetValue<List<LogPageGraphSetup>>(this.GraphSetupsKey(), this.PlotGraph.GraphSetups);
    }

    private void ReLoadPerTabSetups()
    {
        // Reads how many pages to create (default 1) and the index of the standard page (default
        // -1, which matches no i).
        int indD = this._settings.GetInt(StringLookup.GetString(-765988840), 1);
        int indS = this._settings.GetInt(StringLookup.GetString(-765988808), -1);
        List<LogPageGraphSetup> channellist = this.GetPages();
        // New ids continue after the highest existing id. With existing ids 0 and 3, the loaded
        // pages get 4, 5 and so on.
        int i_int = channellist.Max((LogPageGraphSetup e) => e.Id) + 1;

        for (int i = 0; i < indD; i++)
        {
            // Per-page key prefix built from the loop index i, so each page reads its own settings
            // entries.
            String hv_uh = StringLookup.GetString(-765988665) + i.ToString() + StringLookup.GetString(-766021639);
            int numOfPlots = this._settings.GetInt(hv_uh + StringLookup.GetString(-765988627), this.PlotGraph.GetPlotAreaCount());
            // Default page name uses the one-based number i + 1.
            String uh = StringLookup.GetString(-765988623) + (i + 1).ToString();
            LogPageGraphSetup specs = new LogPageGraphSetup(this._settings.GetString(hv_uh + StringLookup.GetString(-765988722), uh), i_int);
            ++i_int;
            for (int j_int = 0; j_int < numOfPlots; j_int++)
            {
                // When a plot area has no stored channel list, it takes the data indexes the chart
                // currently shows in that area.
                List<int> presetChans = this._settings.GetIntList(hv_uh + StringLookup.GetString(-765988711) + j_int.ToString(), DataChartControl.GetDataIndexes(this.PlotGraph.PlotSeries, j_int));
                specs.AddChannels(j_int, presetChans);
            }
            specs.PlotAreaCount = numOfPlots;
            this.GetPages().Add(specs);
            if (i == indS)
            {
                // MarkStandardPage clears IsStandard on every other page, including pages that
                // existed before the reload.
                this.MarkStandardPage(specs.Id);
            }
        }
    }

    internal void ResetChannelListAndPlots()
    {
        // Clears the tabs and raises PageRemoved for each setup, but the setup list itself is left
        // intact.
        this.TabHost.Pages.Clear();

        foreach (LogPageGraphSetup item in this.GetPages())
        {
            this.OnPageRemoved(item);
        }
    }

    private void AddOrUpdatePageGraphSetupsForTabPages()
    {
        foreach (LogPageGraphSetup item in this.GetPages())
        {
            List<LogPlotSeriesDTO> vefore_edit = item.RawChannels;
            // Groups the page's raw channels by plot area so each area's data indexes are
            // reassigned in one call against the active log.
            foreach (IGrouping<int, LogPlotSeriesDTO> item2 in from e in vefore_edit
                                                               group e by e.PlotArea)
            {
                DataChartControl.ReassignSeries(item, this.PlotGraph.ActiveLog, (from e in item2
                                                                                 select e.DataIndex).ToList(), item2.Key);
            }
            this.PlotGraph.GraphSetups.Add(item);
        }
    }

    internal IEnumerable<RTValueDisplay> GetRTValues()
    {
        // Flattens the displays of all pages and drops those whose Filter is 1. The query is
        // deferred, so it reflects changes made before it is enumerated.
        return this.GetPages().SelectMany((LogPageGraphSetup e) => e.RTValues).Where((RTValueDisplay e) => e.Filter != 1);
    }

    /// <summary>
    /// Applies the filter to every display of the channel on every page; a value of 1 hides them
    /// from GetRTValues.
    /// </summary>
    internal void SetChannelFilter(int e_filter, int e_channel)
    {
        foreach (LogPageGraphSetup setup in this.GetPages())
        {
            foreach (RTValueDisplay value in setup.RTValues.Where((RTValueDisplay e) => e.Channel == e_channel))
            {
                value.Filter = e_filter;
            }
        }
    }

    /// <summary>
    /// An unknown id leaves all pages unchanged.
    /// </summary>
    internal void RenamePage(int e_id, string e_name)
    {
        LogPageGraphSetup setup = this.GetPages().FirstOrDefault((LogPageGraphSetup e) => e.Id == e_id);
        if (setup != null)
        {
            setup.PageName = e_name;
        }
    }
}
