/*
 * Builds and handles the chart's right-click menu. Each right-click inside a plot area creates a
 * new ContextMenuStrip. Its items depend on whether Log is exactly a RealtimeDataPlotLogHandler or
 * a FilePlotLogHandler, and on the current range and compare state. The handlers below share
 * several pieces of state: deletedPlotArea (the area index recorded at the right-click), the
 * parallel lists Labels and AreaDataIndexes (named channel groups), PlotSeries, and
 * RangeStart/RangeEnd. Most handlers change that state and then call LoadData, LayoutPlotAreas or
 * RequestRepaint to redraw. Handlers that use deletedPlotArea depend on the right-click having set
 * it first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Controls.LogPlotControl;
using FenleLin.Dialogs;

public sealed partial class DataChartControl : System.Windows.Forms.UserControl
{
    /// <summary>
    /// Nothing happens when no log is attached or the click is not a right-click. A menu only opens
    /// when the click lands on a plot area. The menu is rebuilt on every click, so check marks and
    /// enabled states always reflect the state at the moment of the click.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);
        if (Log == null)
        {
            return;
        }
        if (e.Button == MouseButtons.Right)
        {
            // FindPlotAreaAt returns -1 when the point lies outside every plot area; in that case
            // no menu is shown.
            int rightClickOnArea = FindPlotAreaAt(e.Location);
            if (rightClickOnArea != -1)
            {
                // The handlers that add, replace or pick channels (AddChannelsFromPage,
                // RemoveChannelsFromPlot, ApplyPageSetup, AddNewPage) read this field later to
                // know which area was right-clicked.
                deletedPlotArea = rightClickOnArea;
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                ToolStripMenuItem pageSetupMenuItem = new ToolStripMenuItem(StringLookup.GetString(-765987207));
                pageSetupMenuItem.Image = ImageResources.GetBitmap64();
                pageSetupMenuItem.Click += new EventHandler(ApplyPageSetup);
                contextMenu.Items.Add(pageSetupMenuItem);

                ToolStripMenuItem channelOrderMenuItem = new ToolStripMenuItem(StringLookup.GetString(-765987326));
                channelOrderMenuItem.Image = ImageResources.GetBitmap23();
                channelOrderMenuItem.Click += new EventHandler(EditChannelOrder);
                contextMenu.Items.Add(channelOrderMenuItem);

                ToolStripMenuItem loggablesMenu = new ToolStripMenuItem(StringLookup.GetString(-765987287));
                ToolStripMenuItem newPageMenu = new ToolStripMenuItem(StringLookup.GetString(-765987265));
                newPageMenu.Click += new EventHandler(AddNewPage);
                loggablesMenu.DropDownItems.Add(newPageMenu);
                // Each stored label gets a submenu with four actions: replace, add,
                // add-as-new-area and remove. Every item carries the label in Tag, so the shared
                // handlers can find the matching entry in Labels and AreaDataIndexes by text.
                foreach (string item in Labels)
                {
                    ToolStripMenuItem categroyMenu = new ToolStripMenuItem(item);
                    ToolStripMenuItem replaceCategoryMenu = new ToolStripMenuItem(StringLookup.GetString(-765987131));
                    replaceCategoryMenu.Click += new EventHandler(RemoveChannelsFromPlot);
                    replaceCategoryMenu.Tag = item;
                    categroyMenu.DropDownItems.Add(replaceCategoryMenu);
                    ToolStripMenuItem addCategoryMenu = new ToolStripMenuItem(StringLookup.GetString(-765987104));
                    addCategoryMenu.Click += new EventHandler(AddChannelsFromPage);
                    addCategoryMenu.Tag = item;
                    categroyMenu.DropDownItems.Add(addCategoryMenu);
                    ToolStripMenuItem addAreaCategoryMenu = new ToolStripMenuItem(StringLookup.GetString(-765987189));
                    addAreaCategoryMenu.Click += new EventHandler(AddPlotArea);
                    addAreaCategoryMenu.Tag = item;
                    categroyMenu.DropDownItems.Add(addAreaCategoryMenu);
                    ToolStripMenuItem removeCategoryMenu = new ToolStripMenuItem(StringLookup.GetString(-765987183));
                    removeCategoryMenu.Click += new EventHandler(RemovePage);
                    removeCategoryMenu.Tag = item;
                    categroyMenu.DropDownItems.Add(removeCategoryMenu);
                    loggablesMenu.DropDownItems.Add(categroyMenu);
                }
                // The type checks compare exact runtime types, so a subclass of either handler
                // matches neither branch. For non-realtime logs the label menu goes straight onto
                // the top level. For realtime logs it is renamed and nested inside the pages menu
                // built below.
                if (Log.GetType() != typeof(RealtimeDataPlotLogHandler))
                {
                    loggablesMenu.Image = ImageResources.GetBitmap43();
                    contextMenu.Items.Add(loggablesMenu);
                }
                if (Log.GetType() == typeof(RealtimeDataPlotLogHandler))
                {
                    ToolStripMenuItem pagesMenu = new ToolStripMenuItem(StringLookup.GetString(-765987139));
                    pagesMenu.Image = ImageResources.GetBitmap43();
                    pagesMenu.Click += new EventHandler(OnDropDownClick);
                    loggablesMenu.Text = StringLookup.GetString(-765986995);
                    pagesMenu.DropDownItems.Add(loggablesMenu);
                    ToolStripMenuItem addPageMenu = new ToolStripMenuItem(StringLookup.GetString(-765986976));
                    addPageMenu.Image = ImageResources.GetBitmap74();
                    addPageMenu.Click += delegate
                    {
                        TextInputDialog nameDialog = new TextInputDialog();
                        nameDialog.Text = StringLookup.GetString(-765987257);
                        nameDialog.SetText(StringLookup.GetString(-765987224));
                        if (DialogShadowHelper.ShowShadowedDialog(nameDialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
                        {
                            // The new page id is one more than the largest existing id, or 0 when
                            // the list is empty. For example, ids 0, 3 and 5 give the new page id
                            // 6; gaps are never reused.
                            GraphSetups.Add(new LogPageGraphSetup(nameDialog.GetText(), (GraphSetups.Count > 0) ? (GraphSetups.Select((LogPageGraphSetup ct) => ct.Id).Max() + 1) : 0));
                            pageManager.OnPageRemoved(GraphSetups[GraphSetups.Count - 1]);
                            // The page just appended at the end of GraphSetups is registered with
                            // pageManager, saved, and then shown.
                            LogPageGraphSetup newPage = GraphSetups[GraphSetups.Count - 1];
                            pageManager.AddPage(newPage);
                            pageManager.SaveAll();
                            SelectPage(newPage);
                        }
                    };
                    pagesMenu.DropDownItems.Add(addPageMenu);
                    for (int j = 0; j < GraphSetups.Count; j++)
                    {
                        // Each page gets its own GraphSetupHandlers instance holding that page's
                        // setup. The edit, open, remove and duplicate handlers therefore act on
                        // the page whose submenu was clicked, not on a shared loop variable.
                        GraphSetupHandlers pageHandlers = new GraphSetupHandlers();
                        pageHandlers.Owner = this;
                        pageHandlers.Setup = GraphSetups[j];
                        // isCurrentPage marks the page currently shown. Its edit item changes caption and is
                        // disabled, and so is its delete item, so the active page cannot be
                        // removed from this menu.
                        bool isCurrentPage = pageHandlers.Setup.Id == GetPageSetup().Id;
                        bool isStandard = pageHandlers.Setup.IsStandard;
                        ToolStripMenuItem conMenu = new ToolStripMenuItem(pageHandlers.Setup.PageName + StringLookup.GetString(-766034436) + (isCurrentPage ? StringLookup.GetString(-765987072) : string.Empty));
                        ToolStripMenuItem sswMenu = new ToolStripMenuItem(StringLookup.GetString(-765987041));
                        sswMenu.Text = (isCurrentPage ? StringLookup.GetString(-765987034) : StringLookup.GetString(-765987041));
                        sswMenu.Click += new EventHandler(pageHandlers.OnEditSetup);
                        sswMenu.Tag = pageHandlers.Setup.PageName;
                        sswMenu.Enabled = !isCurrentPage;
                        sswMenu.Image = ImageResources.GetBitmap2();
                        conMenu.DropDownItems.Add(sswMenu);
                        ToolStripMenuItem renMenu = new ToolStripMenuItem(StringLookup.GetString(-765986880));
                        renMenu.Image = ImageResources.GetBitmap61();
                        renMenu.Click += new EventHandler(pageHandlers.OnOpenSetup);
                        // Standard pages keep the open item disabled; the duplicate item stays
                        // enabled for every page.
                        renMenu.Enabled = !isStandard;
                        conMenu.DropDownItems.Add(renMenu);
                        ToolStripMenuItem delMenu = new ToolStripMenuItem(StringLookup.GetString(-765986858));
                        delMenu.Image = ImageResources.GetBitmap20();
                        delMenu.Click += new EventHandler(pageHandlers.OnRemoveSetup);
                        delMenu.Enabled = !isCurrentPage;
                        conMenu.DropDownItems.Add(delMenu);
                        ToolStripMenuItem expMenu = new ToolStripMenuItem(StringLookup.GetString(-765986832));
                        expMenu.Image = ImageResources.GetBitmap78();
                        expMenu.Click += new EventHandler(pageHandlers.OnDuplicateSetup);
                        conMenu.DropDownItems.Add(expMenu);
                        pagesMenu.DropDownItems.Add(conMenu);
                    }
                    contextMenu.Items.Add(pagesMenu);
                }
                ToolStripMenuItem plotMenu = new ToolStripMenuItem(StringLookup.GetString(-765986918));
                plotMenu.Image = ImageResources.GetBitmap19();
                ToolStripMenuItem rangeStartMenu = new ToolStripMenuItem(StringLookup.GetString(-765986902));
                rangeStartMenu.Image = ImageResources.GetBitmap32();
                rangeStartMenu.Click += new EventHandler(SetReferenceToCurrentPage);
                plotMenu.DropDownItems.Add(rangeStartMenu);
                // The range-end item is offered only after a start has been set. RangeStart 0
                // counts as set, while a negative value hides the item.
                if (RangeStart >= 0)
                {
                    ToolStripMenuItem menu = new ToolStripMenuItem(StringLookup.GetString(-765986896));
                    menu.Image = ImageResources.GetBitmap47();
                    menu.Click += delegate
                    {
                        // The end of the range is the page index shown when the item is clicked,
                        // which is not necessarily the page that was shown when the menu opened.
                        RangeEnd = currentPageIndex;
                        LoadData();
                    };
                    plotMenu.DropDownItems.Add(menu);
                }
                // The reset, calibration, value-collection and graph-changed items need both ends
                // of the range. Because RangeEnd must be greater than 0, a range that ends at page
                // 0 does not show them.
                if (RangeStart >= 0 && RangeEnd > 0)
                {
                    ToolStripMenuItem menu = new ToolStripMenuItem(StringLookup.GetString(-765986748));
                    menu.Click += new EventHandler(ResetPlotState);
                    plotMenu.DropDownItems.Add(menu);
                    ToolStripMenuItem menu2 = new ToolStripMenuItem(StringLookup.GetString(-765986720));
                    menu2.Click += new EventHandler(ApplyCalibrationTable);
                    plotMenu.DropDownItems.Add(menu2);
                    ToolStripMenuItem menu3 = new ToolStripMenuItem(StringLookup.GetString(-765986786));
                    menu3.Click += new EventHandler(CollectChannelValues);
                    plotMenu.DropDownItems.Add(menu3);
                    ToolStripMenuItem graphChangedMenu = new ToolStripMenuItem(StringLookup.GetString(-765986784));
                    graphChangedMenu.Image = ImageResources.GetBitmap73();
                    graphChangedMenu.Click += new EventHandler(OnGraphChangedAsync);
                    plotMenu.DropDownItems.Add(graphChangedMenu);
                    if (Log.GetType() == typeof(RealtimeDataPlotLogHandler))
                    {
                        ToolStripMenuItem logViewerMenu = new ToolStripMenuItem(StringLookup.GetString(-765986600));
                        logViewerMenu.Image = ImageResources.GetBitmap59();
                        logViewerMenu.Click += new EventHandler(OpenInLogViewer);
                        plotMenu.DropDownItems.Add(logViewerMenu);
                    }
                }
                contextMenu.Items.Add(plotMenu);
                ToolStripMenuItem verticalScalingMenu = new ToolStripMenuItem(StringLookup.GetString(-765986565));
                verticalScalingMenu.Image = ImageResources.GetBitmap94();
                bool matched = false;
                double[] array = ScaleFactors;
                foreach (double element in array)
                {
                    // The caption is the factor formatted with a looked-up format string, followed
                    // by a suffix. The click handler below reverses this to recover the factor.
                    ToolStripMenuItem zoomMenu = new ToolStripMenuItem(element.ToString(StringLookup.GetString(-765986688)) + StringLookup.GetString(-765986662));
                    zoomMenu.Click += delegate (object sender, EventArgs args)
                    {
                        // The factor is read back from the item's own caption: the suffix is
                        // removed and the rest is parsed with double.TryParse under the current
                        // culture. For example, if the factor 2 is shown as "2" plus the suffix,
                        // removing the suffix and parsing gives 2.0. If the formatted text does
                        // not parse back, the click does nothing.
                        if (sender.GetType() == typeof(ToolStripMenuItem) && double.TryParse(((ToolStripMenuItem)sender).Text.Replace(StringLookup.GetString(-765986662), string.Empty), out var argValue))
                        {
                            ZoomPlot(argValue);
                            LoadData();
                        }
                    };
                    verticalScalingMenu.DropDownItems.Add(zoomMenu);
                }
                if (!matched)
                {
                    // A disabled, checked entry shows the visible time span from
                    // GetVisibleTimeSpan as information; it cannot be clicked.
                    ToolStripMenuItem currentZoomItem = new ToolStripMenuItem(StringLookup.GetString(-765986667) + GetVisibleTimeSpan().ToString() + StringLookup.GetString(-765986651));
                    currentZoomItem.Checked = !matched;
                    currentZoomItem.Enabled = false;
                    verticalScalingMenu.DropDownItems.Add(currentZoomItem);
                }
                contextMenu.Items.Add(verticalScalingMenu);
                ToolStripMenuItem tickMarks = new ToolStripMenuItem(StringLookup.GetString(-765988340));
                tickMarks.Image = ImageResources.GetBitmap6();
                ToolStripMenuItem outsideGraphMenu = new ToolStripMenuItem(StringLookup.GetString(-765986639));
                ToolStripMenuItem onTimeAxisMenu = new ToolStripMenuItem(StringLookup.GetString(-765986472));
                // The two items work as a pair of radio options driven by GetAllowZoom: exactly
                // one of them ends up checked. The first item turns the setting off through
                // SetCompareEnabled(false).
                if (!GetAllowZoom())
                {
                    outsideGraphMenu.Checked = true;
                    onTimeAxisMenu.Checked = false;
                }
                outsideGraphMenu.Click += delegate
                {
                    SetCompareEnabled(false);
                };
                tickMarks.DropDownItems.Add(outsideGraphMenu);
                if (GetAllowZoom())
                {
                    outsideGraphMenu.Checked = false;
                    onTimeAxisMenu.Checked = true;
                }
                onTimeAxisMenu.Click += new EventHandler(OnShowAllClick);
                tickMarks.DropDownItems.Add(onTimeAxisMenu);
                contextMenu.Items.Add(tickMarks);
                ToolStripMenuItem plotLegendMenu = new ToolStripMenuItem(StringLookup.GetString(-765986449));
                ToolStripMenuItem visibleOnLegendMenu = new ToolStripMenuItem(StringLookup.GetString(-765986444));
                ToolStripMenuItem showAllOnLeightsMenu = new ToolStripMenuItem(StringLookup.GetString(-765986536));
                // The same radio-pair pattern, driven by GetAllowPan. The second item switches the
                // setting on and re-lays out the areas before reloading.
                if (!GetAllowPan())
                {
                    visibleOnLegendMenu.Checked = true;
                    showAllOnLeightsMenu.Checked = false;
                }
                visibleOnLegendMenu.Click += new EventHandler(OnHideAllClick);
                plotLegendMenu.DropDownItems.Add(visibleOnLegendMenu);
                if (GetAllowPan())
                {
                    visibleOnLegendMenu.Checked = false;
                    showAllOnLeightsMenu.Checked = true;
                }
                showAllOnLeightsMenu.Click += delegate
                {
                    SetAllowPan(true);
                    LayoutPlotAreas();
                    LoadData();
                };
                plotLegendMenu.DropDownItems.Add(showAllOnLeightsMenu);
                contextMenu.Items.Add(plotLegendMenu);
                ToolStripMenuItem primaryYAxisMenu = new ToolStripMenuItem(StringLookup.GetString(-765986513));
                primaryYAxisMenu.Image = ImageResources.GetBitmap26();
                ToolStripMenuItem visibleMenu = new ToolStripMenuItem(StringLookup.GetString(-765986512));
                ToolStripMenuItem badcMenu = new ToolStripMenuItem(StringLookup.GetString(-765986364));
                // The same pattern again, driven by GetShowLabels. The second item only calls
                // SetShowLabels(true) and does not reload the data itself.
                if (!GetShowLabels())
                {
                    visibleMenu.Checked = true;
                    badcMenu.Checked = false;
                }
                visibleMenu.Click += new EventHandler(OnClearSelectionClick);
                primaryYAxisMenu.DropDownItems.Add(visibleMenu);
                if (GetShowLabels())
                {
                    visibleMenu.Checked = false;
                    badcMenu.Checked = true;
                }
                badcMenu.Click += delegate
                {
                    SetShowLabels(true);
                };
                primaryYAxisMenu.DropDownItems.Add(badcMenu);
                contextMenu.Items.Add(primaryYAxisMenu);
                if (Log.GetType() == typeof(RealtimeDataPlotLogHandler))
                {
                    RealtimeDataPlotLogHandler realtimeLog = Log as RealtimeDataPlotLogHandler;
                    ToolStripMenuItem memoryBufferSizeMenu = new ToolStripMenuItem(StringLookup.GetString(-765986326));
                    memoryBufferSizeMenu.Image = ImageResources.GetBitmap87();
                    // These are the fixed buffer lengths in minutes. The entry equal to the
                    // handler's current MemoryLogDurationMinuites is checked. If the current value
                    // is not in this list, no entry is checked.
                    int[] bufferMinutes = new int[4] { 10, 20, 30, 60 };
                    foreach (int needele in bufferMinutes)
                    {
                        ToolStripMenuItem memoryBufferTimeMenu = new ToolStripMenuItem(needele.ToString() + StringLookup.GetString(-765986316));
                        if (realtimeLog.MemoryLogDurationMinuites == needele)
                        {
                            memoryBufferTimeMenu.Checked = true;
                        }
                        // The minute count is stored as a boxed int in Tag; SetMemoryLogDuration
                        // unboxes it with an (int) cast.
                        memoryBufferTimeMenu.Tag = needele;
                        memoryBufferTimeMenu.Click += new EventHandler(SetMemoryLogDuration);
                        memoryBufferSizeMenu.DropDownItems.Add(memoryBufferTimeMenu);
                    }
                    contextMenu.Items.Add(memoryBufferSizeMenu);
                }
                if (Log.GetType() == typeof(RealtimeDataPlotLogHandler))
                {
                    ToolStripMenuItem mbcMenu = new ToolStripMenuItem(StringLookup.GetString(-765986417));
                    mbcMenu.Image = ImageResources.GetBitmap20();
                    mbcMenu.Click += new EventHandler(ClearRealtimeData);
                    contextMenu.Items.Add(mbcMenu);
                }
                if (Log.GetType() == typeof(FilePlotLogHandler))
                {
                    FileMenuState fileMenuState = new FileMenuState();
                    fileMenuState.Owner = this;
                    fileMenuState.LogHandler = (FilePlotLogHandler)Log;
                    // The -1 entry is the default and keeps its looked-up caption. Every other
                    // value is treated as a channel index. It is listed only if Log.IsChValid
                    // accepts it, and it is captioned with that channel's name, so the submenu can
                    // have fewer than seven items.
                    int[] referenceChannels = new int[7] { -1, 124, 69, 215, 216, 217, 260 };
                    ToolStripMenuItem coMenu = new ToolStripMenuItem(StringLookup.GetString(-765986401));
                    coMenu.Image = ImageResources.GetBitmap88();
                    ToolStripMenuItem referenceTimeMenu = new ToolStripMenuItem(StringLookup.GetString(-765986396));
                    coMenu.DropDownItems.Add(referenceTimeMenu);
                    for (int k = 0; k < referenceChannels.Length; k++)
                    {
                        // Each entry gets its own ChannelMenuState holding its channel value, all
                        // sharing one FileMenuState. The entry equal to the file handler's
                        // RefTimeDataItem is shown checked.
                        ChannelMenuState channelMenuState = new ChannelMenuState();
                        channelMenuState.LogHandler = fileMenuState;
                        string caption = StringLookup.GetString(-765986383);
                        channelMenuState.RefTime = referenceChannels[k];
                        if (channelMenuState.RefTime != -1)
                        {
                            if (!Log.IsChValid(channelMenuState.RefTime))
                            {
                                continue;
                            }
                            caption = Log.GetChName(channelMenuState.RefTime);
                        }
                        ToolStripMenuItem tc = new ToolStripMenuItem(caption);
                        tc.Click += new EventHandler(channelMenuState.OnCompareRequested);
                        if (channelMenuState.RefTime == channelMenuState.LogHandler.LogHandler.RefTimeDataItem)
                        {
                            tc.Checked = true;
                        }
                        referenceTimeMenu.DropDownItems.Add(tc);
                    }
                    ToolStripMenuItem ctm = new ToolStripMenuItem(StringLookup.GetString(-765986209));
                    ctm.Click += new EventHandler(fileMenuState.OnPlotWindowShown);
                    coMenu.DropDownItems.Add(ctm);
                    ToolStripMenuItem cat = new ToolStripMenuItem(StringLookup.GetString(-765986192));
                    cat.Click += new EventHandler(fileMenuState.OnPlotWindowHidden);
                    coMenu.DropDownItems.Add(cat);
                    contextMenu.Items.Add(coMenu);
                }
                ToolStripMenuItem timeAxisMenu = new ToolStripMenuItem(StringLookup.GetString(-765986262));
                timeAxisMenu.Image = ImageResources.GetBitmap23();
                // Clicking the parent time-axis item itself flips FollowLatest and redraws,
                // without saving options. The auto sub-item sets FollowLatest to true and also
                // calls SaveOptions.
                timeAxisMenu.Click += delegate
                {
                    FollowLatest = !FollowLatest;
                    LayoutPlotAreas();
                    LoadData();
                };
                ToolStripMenuItem autoMenu = new ToolStripMenuItem(StringLookup.GetString(-765986255));
                ToolStripMenuItem manuelMenu = new ToolStripMenuItem(StringLookup.GetString(-765986108));
                if (!GetShowLabels())
                {
                    autoMenu.Checked = !FollowLatest;
                    manuelMenu.Checked = FollowLatest;
                }
                autoMenu.Click += delegate
                {
                    FollowLatest = true;
                    LayoutPlotAreas();
                    LoadData();
                    SaveOptions();
                };
                timeAxisMenu.DropDownItems.Add(autoMenu);
                if (GetShowLabels())
                {
                    autoMenu.Checked = FollowLatest;
                    manuelMenu.Checked = !FollowLatest;
                }
                manuelMenu.Click += new EventHandler(OnDiscardClick);
                timeAxisMenu.DropDownItems.Add(manuelMenu);
                contextMenu.Items.Add(timeAxisMenu);
                ToolStripMenuItem settingsMenu = new ToolStripMenuItem(StringLookup.GetString(-765986095));
                settingsMenu.Image = ImageResources.GetBitmap1();
                settingsMenu.Click += new EventHandler(AddPlotArea2);
                contextMenu.Items.Add(settingsMenu);
                ToolStripMenuItem clearMenu = new ToolStripMenuItem(StringLookup.GetString(-765986075));
                clearMenu.Image = ImageResources.GetBitmap21();
                clearMenu.Click += new EventHandler(RemovePlotArea);
                contextMenu.Items.Add(clearMenu);
                ToolStripMenuItem reloadMenu = new ToolStripMenuItem(StringLookup.GetString(-765986164));
                reloadMenu.Image = ImageResources.GetBitmap73();
                reloadMenu.Click += new EventHandler(OnReloadClick);
                contextMenu.Items.Add(reloadMenu);
                if (Log.GetType() == typeof(FilePlotLogHandler))
                {
                    ToolStripMenuItem openFileMenu = new ToolStripMenuItem(StringLookup.GetString(-765986141));
                    openFileMenu.Image = ImageResources.GetBitmap12();
                    openFileMenu.Click += new EventHandler(OpenLogFileAsync);
                    contextMenu.Items.Add(openFileMenu);
                }
                // The item that clears a loaded file is only offered while a compare log is
                // present.
                if (CompareLog != null)
                {
                    ToolStripMenuItem clearFileMenu = new ToolStripMenuItem(StringLookup.GetString(-765985960));
                    clearFileMenu.Image = ImageResources.GetBitmap55();
                    clearFileMenu.Click += new EventHandler(ClearLoadedFile);
                    contextMenu.Items.Add(clearFileMenu);
                }
                if (Log.GetType() == typeof(FilePlotLogHandler))
                {
                    TopMostMenuState topMostState = new TopMostMenuState();
                    // FindForm is called on Parent, so this branch needs the control to be placed
                    // inside a container. The check mark mirrors the host form's current TopMost
                    // value.
                    topMostState.Host = Parent.FindForm();
                    ToolStripMenuItem onTopMenu = new ToolStripMenuItem(StringLookup.GetString(-765985951));
                    onTopMenu.Image = ImageResources.GetBitmap71();
                    onTopMenu.Click += new EventHandler(topMostState.OnToggleTopMost);
                    onTopMenu.Checked = topMostState.Host.TopMost;
                    contextMenu.Items.Add(onTopMenu);
                }
                // The menu is shown at the click point, given in this control's client
                // coordinates.
                contextMenu.Show(this, new Point(e.X, e.Y));
            }
        }
    }

    /// <summary>
    /// The zoom flag is switched first, so the LoadData call that follows redraws with the new
    /// setting.
    /// </summary>
    private void SetCompareEnabled(bool enabled)
    {
        SetAllowZoom(enabled);
        LoadData();
    }

    private void OnDropDownClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Setting the reference frame to 0 reloads the data before the compare data is added back to
    /// the log.
    /// </summary>
    private void ClearReferenceTime(FilePlotLogHandler fileLog)
    {
        fileLog.RefTimeFrameNr = 0;
        LoadData();
        fileLog.AddCompareDataToLog();
    }

    /// <summary>
    /// Uses the current index as the reference frame, with the same order of steps as
    /// ClearReferenceTime: set the frame, reload, then add the compare data.
    /// </summary>
    private void SetReferenceTime(FilePlotLogHandler fileLog)
    {
        fileLog.RefTimeFrameNr = GetCurrentIndex();
        LoadData();
        fileLog.AddCompareDataToLog();
    }

    /// <summary>
    /// The start of the range is the page index shown at click time. A value of 0 is a valid start,
    /// as the checks in the menu builder show.
    /// </summary>
    private void SetReferenceToCurrentPage(object sender, EventArgs e)
    {
        RangeStart = currentPageIndex;
        LoadData();
    }

    /// <summary>
    /// Expects a menu item whose Tag holds a boxed int, as set when the buffer menu is built. It
    /// also assumes Log is a RealtimeDataPlotLogHandler, which holds because that menu is only
    /// built for that type.
    /// </summary>
    private void SetMemoryLogDuration(object sender, EventArgs e)
    {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
            RealtimeDataPlotLogHandler rt = Log as RealtimeDataPlotLogHandler;
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            int minutes = (int)menuItem.Tag;
            rt.MemoryLogDurationMinuites = minutes;
        }
    }

    /// <summary>
    /// The direct cast needs Log to be a RealtimeDataPlotLogHandler; this item is only added to the
    /// menu for that log type. Data is cleared before reloading so the plot empties at once.
    /// </summary>
    private void ClearRealtimeData(object sender, EventArgs e)
    {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
            ((RealtimeDataPlotLogHandler)Log).ClearAllData();
            LoadData();
        }
    }

    /// <summary>
    /// Saves the channels currently in the right-clicked area as a named group. The DataIndex of
    /// every series in deletedPlotArea goes into a new list, and its name goes to Labels at the
    /// same position, which keeps the two parallel lists aligned. Cancelling the dialog changes
    /// nothing. An area with no series produces an empty group.
    /// </summary>
    private void AddNewPage(object sender, EventArgs e)
    {
        TextInputDialog dialog = new TextInputDialog();
        dialog.Text = StringLookup.GetString(-765987257);
        if (DialogShadowHelper.ShowShadowedDialog(dialog, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            List<int> indexes = new List<int>();
            foreach (LogPlotSeries series in PlotSeries)
            {
                if (series.Settings.PlotArea == deletedPlotArea)
                {
                    indexes.Add(series.Settings.DataIndex);
                }
            }
            AreaDataIndexes.Add(indexes);
            Labels.Add(dialog.GetText());
        }
    }

    /// <summary>
    /// Adds one series per stored data index of the group named in the sender's Tag, all placed in
    /// deletedPlotArea and coloured from ColorPalette. Channels already plotted are not checked, so
    /// adding a group twice creates duplicate series.
    /// </summary>
    private void AddChannelsFromPage(object sender, EventArgs e)
    {
        foreach (int tagData in GetPageDataIndexes(sender))
        {
            PlotSeries.Add(new LogPlotSeries(tagData, deletedPlotArea, Log, ColorPalette));
        }
        LoadData();
    }

    private void RemoveChannelsFromPlot(object sender, EventArgs e)
    {
        // Walking backwards means each removal only shifts elements that have already been
        // visited. For example, removing index 2 of 4 leaves index 3 checked before the loop
        // reaches index 1.
        for (int i = PlotSeries.Count - 1; i >= 0; i--)
        {
            if (PlotSeries[i].Settings.PlotArea == deletedPlotArea)
            {
                PlotSeries.Remove(PlotSeries[i]);
            }
        }
        // Replacing a group means clearing the area first and then running the normal add path.
        AddChannelsFromPage(sender, e);
    }

    /// <summary>
    /// Appends one plot area and lays the areas out again. It then points deletedPlotArea at the
    /// new last area, so the added channels go there rather than into the clicked area. For
    /// example, 3 areas become 4 and the channels go to area index 3.
    /// </summary>
    private void AddPlotArea(object sender, EventArgs e)
    {
        int areaCount = GetPlotAreaCount();
        SetPlotAreaCount(areaCount + 1);
        LayoutPlotAreas();
        deletedPlotArea = GetPlotAreaCount() - 1;
        AddChannelsFromPage(sender, e);
    }

    /// <summary>
    /// Finds the group whose label equals the sender's Tag and returns that stored list object
    /// itself. Callers should not change it. A sender that is not exactly a ToolStripMenuItem, or a
    /// label with no match, yields a new empty list.
    /// </summary>
    private List<int> GetPageDataIndexes(object sender)
    {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
            string label = ((ToolStripMenuItem)sender).Tag as string;
            for (int i = 0; i < Labels.Count; i++)
            {
                // Only the first matching label is used, so a later group with a duplicate name
                // cannot be reached from here.
                if (Labels[i] == label)
                {
                    return AreaDataIndexes[i];
                }
            }
        }
        return new List<int>();
    }

    /// <summary>
    /// Removes the first group whose label matches the Tag, deleting the label and its index list
    /// at the same position so Labels and AreaDataIndexes stay aligned. Series already plotted from
    /// that group stay on the chart.
    /// </summary>
    private void RemovePage(object sender, EventArgs e)
    {
        if (sender.GetType() == typeof(ToolStripMenuItem))
        {
            string item = ((ToolStripMenuItem)sender).Tag as string;
            for (int i = 0; i < Labels.Count; i++)
            {
                if (Labels[i] == item)
                {
                    Labels.RemoveAt(i);
                    AreaDataIndexes.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The settings dialog edits a separate list built from new LogPlotSeries objects created from
    /// PlotSeries. PlotSeries is only replaced when the dialog returns OK, so cancelling leaves the
    /// current series in place.
    /// </summary>
    private void EditChannelOrder(object sender, EventArgs e)
    {
        GraphSettingsForm settingsForm = new GraphSettingsForm();
        List<LogPlotSeries> list = new List<LogPlotSeries>();
        foreach (LogPlotSeries item in PlotSeries)
        {
            list.Add(new LogPlotSeries(item));
        }
        // If no series has a sort order yet (all are -1), the series are numbered 0, 1, 2 and so
        // on within each plot area, in their current order. For example, area 0 holding s1 and s2
        // and area 1 holding s3 get 0, 1 and 0.
        if (list.All((LogPlotSeries vc) => vc.Settings.SortIndex == -1))
        {
            IGrouping<int, LogPlotSeries>[] source = list.GroupBy((LogPlotSeries vc) => vc.Settings.PlotArea).ToArray();
            foreach (IGrouping<int, LogPlotSeries> areaGroup in source)
            {
                int sortIndex = 0;
                foreach (LogPlotSeries series in areaGroup)
                {
                    series.Settings.SortIndex = sortIndex;
                    sortIndex++;
                }
            }
        }
        settingsForm.Plots = list;
        settingsForm.DataContext = Log;
        settingsForm.PendingIndex = HighlightChannel;
        settingsForm.PlotAreaCount = GetPlotAreaCount();
        settingsForm.PlotColors = ColorPalette;
        if (DialogShadowHelper.ShowShadowedDialog(settingsForm, null, 15, 0.5, 2, null, true) == DialogResult.OK)
        {
            // OrderBy is stable, so equal sort indices from different areas keep their relative
            // list order. With the example above the result is s1, s3, s2. Each series' settings
            // are then stored in the saved graph setups.
            PlotSeries = list.OrderBy((LogPlotSeries v) => v.Settings.SortIndex).ToList();
            foreach (LogPlotSeries series in PlotSeries)
            {
                main.Main.SavedGraphSetups.PutSetup(series.Settings);
            }
            // Page setups are only saved for a realtime log. For a file log the resize flag is set
            // instead after the layout pass.
            if (Log is RealtimeDataPlotLogHandler)
            {
                pageManager.SaveAll();
            }
            LayoutPlotAreas();
            RequestRepaint();
            if (Log is FilePlotLogHandler)
            {
                IsResized = true;
            }
        }
    }

    /// <summary>
    /// Opens the channel picker for the right-clicked area, working on PlotSeries directly. On OK
    /// with a realtime log, the page's RawChannels are rebuilt from scratch, one entry per series
    /// with its data index and area, so the saved page matches the chart.
    /// </summary>
    private void ApplyPageSetup(object sender, EventArgs e)
    {
        if (SelectLogChannelsDialog.ShowChannelDialog(PlotSeries, deletedPlotArea, Log, ColorPalette) == DialogResult.OK)
        {
            if (Log is RealtimeDataPlotLogHandler)
            {
                GetPageSetup().RawChannels.Clear();
                foreach (LogPlotSeries series in PlotSeries)
                {
                    GetPageSetup().RawChannels.Add(new LogPlotSeriesDTO(series.Settings.DataIndex, series.Settings.PlotArea));
                }
            }
            LoadData();
            LayoutPlotAreas();
        }
    }

    /// <summary>
    /// Hides the cursor and sets both range ends to 0, which hides the range-dependent items
    /// because they need RangeEnd &gt; 0. Only a repaint is requested; the data is not reloaded.
    /// </summary>
    private void ResetPlotState(object sender, EventArgs e)
    {
        cursorVisible = false;
        RangeStart = 0;
        RangeEnd = 0;
        RequestRepaint();
    }
}
