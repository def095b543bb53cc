/*
 * Lays out setting rows inside a scrollable container by stacking group boxes vertically and
 * arranging each group's controls row by row. Callers add a group, then one-line or table
 * controls; each control joins the most recently created group, and a hide-group number is
 * recorded alongside it. Relayout walks every group, sizes shared columns, arranges the rows and
 * positions the boxes. It skips the expensive pass unless something requested it, and it notifies
 * subscribers through a changed handler. Hiding and showing by hide group only flags a relayout
 * when a control's state actually changes.
 */
using CaltaVex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public sealed class SettingsLayout
{
    private Control container;
    private EventHandler changedHandler;
    private List<SettingControlBase> settingControls = new List<SettingControlBase>();
    private List<int> hideGroups = new List<int>();
    private List<DynSettingsGroupBox> groupBoxes = new List<DynSettingsGroupBox>();
    /// <summary>
    /// Static, so the count of skipped relayouts is shared across every instance.
    /// </summary>
    private static int skippedRelayoutCount; //repaint counter
    /// <summary>
    /// Starts true so the first Relayout after construction always runs a full layout pass.
    /// </summary>
    private bool relayoutRequested = true;
    /// <summary>
    /// Once set, the skipped-relayout path raises the changed event no more; nothing shown resets
    /// it.
    /// </summary>
    private bool changedEventRaised;
    /// <summary>
    /// Relayout does nothing until a caller sets this to true.
    /// </summary>
    public bool LayoutEnabled;
    /// <summary>
    /// Forces the next Relayout past its skip check even when no table or hide change asks for one.
    /// </summary>
    public bool RelayoutPending;

    /// <summary>
    /// Clears any controls already in the container. When the container is exactly a DataPanel, it
    /// also registers this layout with the panel.
    /// </summary>
    public SettingsLayout(Control parent)
    {
        container = parent;
        container.Controls.Clear();
        if (container.GetType() == typeof(DataPanel))
        {
            ((DataPanel)container).plotController = this;
        }
    }

    public List<SettingControlBase> GetControls()
    {
        // Returns the live list, not a copy, so callers see later additions.
        List<SettingControlBase> controls = settingControls;

        return controls;
    }

    /// <summary>
    /// Adds the box to the container and to groupBoxes, so its index equals the group number given
    /// to later controls. Each fullscreen box subscribes the container's visibility and size events
    /// again, so two fullscreen boxes mean two calls per event.
    /// </summary>
    private DynSettingsGroupBox CreateGroupBox(string title, bool alignExtraControls, bool fullscreen)
    {
        DynSettingsGroupBox groupBox = new DynSettingsGroupBox();
        groupBox.Text = title;
        groupBox.SetAlignExtraControls(alignExtraControls);
        groupBox.SetFullscreen(fullscreen);
        if (fullscreen)
        {
            container.VisibleChanged += new EventHandler(OnContainerChanged);
            container.SizeChanged += new EventHandler(OnContainerChanged);
        }
        container.Controls.Add(groupBox);
        groupBoxes.Add(groupBox); //store pointer
        return groupBox;
    }

    private void OnContainerChanged(object sender, EventArgs args)
    {
        // A hidden container is not laid out; the pending flag stays untouched until it becomes
        // visible again.
        if (!container.Visible)
        {
            return;
        }
        RelayoutPending = true;
        Relayout(); //force repaint
    }

    /// <summary>
    /// Controls always go into the last created box. If none exists yet, an untitled,
    /// non-fullscreen box is created first, so the result is never negative.
    /// </summary>
    private int GetCurrentGroupIndex()
    {
        if (groupBoxes.Count == 0)
        {
            CreateGroupBox(string.Empty, false, false);
        }
        return (groupBoxes.Count - 1);
    }

    /// <summary>
    /// This is a lock-free combine. If another thread replaced changedHandler between the read and
    /// CompareExchange, the exchange returns the newer value, and the loop retries with it instead
    /// of losing that update.
    /// </summary>
    public void AddChangedHandler(EventHandler handler)
    {
        EventHandler current = changedHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref changedHandler, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Same compare-and-swap retry as AddChangedHandler, but it removes the handler; removing one
    /// that is not present leaves the delegate unchanged.
    /// </summary>
    public void RemoveChangedHandler(EventHandler handler)
    {
        EventHandler current = changedHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref changedHandler, remaining, previous);
        }
        while (current != previous);
    }

    public DynSettingsGroupBox AddGroup(string title, bool alignExtraControls, bool fullscreen)
    {
        return this.AddGroup(title, 0, alignExtraControls, fullscreen);
    }

    /// <summary>
    /// The box is appended as the next group regardless of the groupNr passed in.
    /// </summary>
    public DynSettingsGroupBox AddGroup(string title, int groupNr, bool alignExtraControls, bool fullscreen)
    {
        return this.CreateGroupBox(title, alignExtraControls, fullscreen);
    }

    public void AddOneLineControl(Control control, string name, string description, Control[] extraControls)
    {
        this.CreateOneLineControl(control, name, description, 0, extraControls);
    }

    /// <summary>
    /// settingControls and hideGroups are parallel lists: each add appends to both, so index i in
    /// one matches index i in the other. Null entries in extraControls are skipped, but the array
    /// itself must not be null.
    /// </summary>
    public SettingGUIOneLineControl CreateOneLineControl(Control control, string name, string description, int hideGroup, Control[] extraControls)
    {
        int groupNr = GetCurrentGroupIndex();

        DynSettingsGroupBox groupBox = groupBoxes[groupNr];

        SettingGUIOneLineControl oneLine = new SettingGUIOneLineControl(control, groupBox, name, description, groupNr);
        for (int i = 0; i < extraControls.Length; i++)
        {
            if (extraControls[i] != null)
            {
                oneLine.AddExtraControl(extraControls[i]);
            }
        }
        // Exact type checks, so subclasses of these controls do not get the back reference.
        if (control.GetType() == typeof(SettingComboBox2))
        {
            ((SettingComboBox2)control).OneLineControl = oneLine;
        }
        if (control.GetType() == typeof(SettingSelectorControl))
        {
            ((SettingSelectorControl)control).SettingControl = oneLine;
        }
        settingControls.Add(oneLine); //store in array
        hideGroups.Add(hideGroup); //store hide
        return oneLine;
    }

    public void AddTableControl(EcuSettingPanel control, string name, string description, string topNote, string bottomNote)
    {
        AddTableControl(control, name, description, topNote, bottomNote, 0);
    }

    public void AddTableControl(EcuSettingPanel control, string name, string description, string topNote)
    {
        AddTableControl(control, name, description, topNote, string.Empty, 0);
    }

    public void AddTableControl(EcuSettingPanel control, string name, string description, string topNote, int hideGroup)
    {
        AddTableControl(control, name, description, topNote, string.Empty, hideGroup);
    }

    /// <summary>
    /// Every size change of the panel triggers Relayout, and because tables exist, that Relayout
    /// never takes the skip path.
    /// </summary>
    public void AddTableControl(EcuSettingPanel control, string name, string description, string topNote, string bottomNote, int hideGroup)
    {
        control.SetTopNote(topNote);
        control.SetBottomNote(bottomNote);
        control.Name = name; //field name
        control.SetTitle(description);
        int groupNr = GetCurrentGroupIndex(); //groupbox nr
        DynSettingsGroupBox groupBox = groupBoxes[groupNr]; //pointer to groupbox
        settingControls.Add(new SettingGUITableController(control, groupBox, name, description, topNote, bottomNote, groupNr)); //add to list
        hideGroups.Add(hideGroup); //hide group nr
        control.SizeChanged += (object sender, EventArgs args) => // event will recalc the whole ensemble
        Relayout();
    }

    public void AddTableControl(SettingsDisplayControl control, string name, string description, string hint, string leftText)
    {
        AddTableControl(control, name, description, hint, leftText, 0);
    }

    public void AddTableControl(SettingsDisplayControl control, string name, string description, string hint)
    {
        AddTableControl(control, name, description, hint, string.Empty, 0);
    }

    public void AddTableControl(SettingsDisplayControl control, string name, string description, string hint, int hideGroup)
    {
        AddTableControl(control, name, description, hint, string.Empty, hideGroup);
    }

    /// <summary>
    /// Unlike the panel overload, this relayouts only when the height changes. lastHeight is
    /// captured per control and starts at 0, so the first non-zero height triggers a pass and
    /// width-only changes do not.
    /// </summary>
    public void AddTableControl(SettingsDisplayControl control, string name, string description, string hint, string leftText, int hideGroup)
    {
        control.SetHintText(hint);
        control.SetLeftText(leftText);
        control.Name = name;
        control.SetTitleText(description);
        int groupNr = GetCurrentGroupIndex();
        DynSettingsGroupBox groupBox = groupBoxes[groupNr];
        settingControls.Add(new SettingGUITableController(control, groupBox, name, description, hint, leftText, groupNr));
        hideGroups.Add(hideGroup);
        int lastHeight = 0;
        control.SizeChanged += delegate (object sender, EventArgs args)
        {
            if (lastHeight == control.Height)
            {
                return;
            }
            lastHeight = control.Height;
            Relayout();
        };
    }

    /// <summary>
    /// Updates the first one-line row whose control matches and refreshes its labels. If no row
    /// matches, nothing happens. The type check is exact, so subclasses are skipped.
    /// </summary>
    public void SetDescription(Control control, string description)
    {
        SettingControlBase setting;
        CaltaVex.SettingGUIOneLineControl oneLine;
        using (List<SettingControlBase>.Enumerator enumerator = settingControls.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                setting = enumerator.Current;
                if (setting.GetType() != typeof(CaltaVex.SettingGUIOneLineControl))
                {
                    continue;
                }
                oneLine = (CaltaVex.SettingGUIOneLineControl)setting;
                if (!oneLine.CompareCtrl(control))
                {
                    continue;
                }
                oneLine.DescString = description;
                oneLine.UpdateNameAndDescLabels();
                return;
            }
        }
    }

    /// <summary>
    /// Attaches descriptionControl to the first matching one-line row only; with no match the
    /// control is not placed anywhere.
    /// </summary>
    public void SetDescriptionControl(Control control, Control descriptionControl)
    {
        SettingControlBase setting;
        CaltaVex.SettingGUIOneLineControl oneLine;
        using (List<SettingControlBase>.Enumerator enumerator = settingControls.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                setting = enumerator.Current;
                if (setting.GetType() != typeof(CaltaVex.SettingGUIOneLineControl))
                {
                    continue;
                }
                oneLine = (CaltaVex.SettingGUIOneLineControl)setting;
                if (!oneLine.CompareCtrl(control))
                {
                    continue;
                }
                oneLine.AddExtraControlAfterDesc(descriptionControl);
                return;
            }
        }
    }

    public void SetGroupHidden(int group, bool hide)
    {
        // When the global show-all option is on, hide requests are ignored entirely, so every
        // control keeps its current state.
        if (main.Main.ShowAllSettings)
        {
            return;
        }
        int i = 0;
        while (i < settingControls.Count)
        {
            if (hideGroups[i] == group)
            {
                // Only a real state change requests a relayout, so repeated hide calls for an
                // already hidden group let Relayout take its cheap path.
                if (settingControls[i].Hide != hide)
                {
                    relayoutRequested = true;
                }
                settingControls[i].Hide = hide;
            }
            i++;
        }
    }

    public void HideGroup(int group)
    {
        SetGroupHidden(group, true);
    }

    public void ShowGroup(int group)
    {
        SetGroupHidden(group, false);
    }

    public void SetGroupVisible(int group, bool visible)
    {
        if (visible)
        {
            ShowGroup(group);
            return;
        }
        HideGroup(group);
    }

    /// <summary>
    /// The answer comes from the first control registered with that hide group alone. A group with
    /// no controls counts as visible.
    /// </summary>
    public bool IsGroupVisible(int group)
    {
        int i = 0;
        while (i < settingControls.Count)
        {
            if (hideGroups[i] == group)
            {
                if (!settingControls[i].Hide)
                {
                    return true;
                }
                return false;
            }
            i++;
        }
        return true;
    }

    private bool ContainsTable()
    {
        foreach (SettingControlBase setting in settingControls)
        {
            if (setting.GetType() == typeof(SettingGUITableController))
            {
                return true;
            }
        }
        return false;
    }

    public void Relayout()
    {
        if (!LayoutEnabled)
        {
            return;
        }
        // This is the cheap path: no hide change, no tables and nothing pending. It only counts
        // the skip and raises the changed event the first time it is reached.
        if (!relayoutRequested && !ContainsTable() && !RelayoutPending)
        {
            skippedRelayoutCount++;
            if (this.changedHandler != null)
            {
                if (!changedEventRaised)
                {
                    this.changedEventRaised = true;
                    this.changedHandler(this, EventArgs.Empty);
                }
            }
            return;
        }
        relayoutRequested = false;
        RelayoutPending = false;
        UpdateVersionColors(); //update colors
        int top = 0;
        // The container must be a ScrollableControl or this cast throws.
        ScrollableControl scrollContainer = (ScrollableControl)container;
        Point scrollPosition = scrollContainer.AutoScrollPosition;
        int visibleCount;
        // AutoScrollPosition.Y is zero or negative when scrolled, so layout starts above the
        // viewport. For example, scrolled 50 pixels down, the first visible box gets Top -50,
        // which keeps positions consistent with the scrolled view.
        top = (top + scrollPosition.Y);
        UpdateNameColumnWidth(); //find label width!
        CaltaVex.DynSettingsGroupBox groupBox;
        // Each box is handled in two passes over all controls. The first pass widens shared column
        // measures and counts visible members. The second pass arranges rows, advancing rowTop.
        for (int groupNr = 0; groupNr < groupBoxes.Count; groupNr++)
        {
            visibleCount = 0;
            int rowTop = ScaleManager.ScaleInt(LayoutConstants.RowHeight);
            groupBox = groupBoxes[groupNr];

            int fullscreenHeight = 0;
            using (List<SettingControlBase>.Enumerator enumerator = settingControls.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SettingControlBase setting = enumerator.Current;
                    if (setting.GroupNr == groupNr)
                    {
                        if (setting.GetType() == typeof(SettingGUIOneLineControl))
                        {
                            CaltaVex.SettingGUIOneLineControl oneLine = (CaltaVex.SettingGUIOneLineControl)setting;
                            // When aligning extra controls, layoutSpacing grows to the widest head
                            // control in the group. It only ever grows, so narrowing a control
                            // later does not shrink it.
                            if (groupBox.AligneExtraControls && oneLine.HeadControl != null && oneLine.HeadControl.Width > groupBox.layoutSpacing)
                            {
                                groupBox.layoutSpacing = oneLine.HeadControl.Width;
                            }
                            AutoSizeButton button = oneLine.HeadControl as AutoSizeButton;
                            if (button != null)
                            {
                                groupBox.EqualButtonLength = Math.Max(groupBox.EqualButtonLength, button.opt.Width);
                            }
                        }

                        if (!setting.Hide)
                        {
                            visibleCount++;
                        }
                    }
                }
            }

            //show group if it contains at least one visible element
            if (visibleCount != 0)
            {
                groupBox.Visible = true;
            }
            else
            {
                groupBox.Visible = false;
            }

            using (List<SettingControlBase>.Enumerator enumerator = settingControls.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SettingControlBase setting = enumerator.Current;
                    if (setting.GroupNr == groupNr)
                    {
                        // ArangeControl receives rowTop by reference and moves it down past the
                        // row it placed. After the loop, rowTop holds the content height of the
                        // group.
                        setting.ArangeControl(ref rowTop);
                        if (groupBox.Fullscreen)
                        {
                            SettingGUIOneLineControl oneLine = setting as SettingGUIOneLineControl;
                            if (oneLine != null)
                            {
                                // For fullscreen groups, this adds up each one-line head control's
                                // minimum height plus two rows, giving the least height the box
                                // may take.
                                fullscreenHeight += oneLine.HeadControl.MinimumSize.Height + LayoutConstants.RowHeight * 2;
                            }
                        }
                    }
                }
            }

            int widthMargin = ScaleManager.ScaleInt(100);
            int widthAdjust = ScaleManager.ScaleInt(30);
            int bottomGap = ScaleManager.ScaleInt(LayoutConstants.ColumnGap);
            int groupGap = ScaleManager.ScaleInt(LayoutConstants.pdf);
            if (visibleCount != 0)
            {
                Trace.WriteLine(string.Format(StringLookup.GetString(-766282769), new object[] { groupBox.Text, groupBox.Width, scrollContainer.Width, widthMargin, groupBox.Width < scrollContainer.Width - widthMargin }));
                // A box narrower than the container minus the margin is stretched to the container
                // width minus the smaller adjust. With a container of 800, a box of 600, a margin
                // of 100 and an adjust of 30, 700 > 600, so the width becomes 770; a box of 720
                // stays unchanged.
                if (scrollContainer.Width - widthMargin > groupBox.Width)
                {
                    groupBox.Width = scrollContainer.Width - widthAdjust;
                }
                groupBox.Top = top;
                groupBox.Height = rowTop + bottomGap;
                // A fullscreen box fills the rest of the viewport below its top, but never less
                // than fullscreenHeight. With a container height of 600, top 200 and
                // fullscreenHeight 300, the height becomes max(400, 300) = 400.
                if (groupBox.Fullscreen && scrollContainer.Height - top > 0)
                {
                    groupBox.Height = Math.Max(scrollContainer.Height - top, fullscreenHeight);
                }
                // Hidden groups do not advance top, so visible boxes close up without gaps.
                top += groupBox.Height + groupGap;
            }
        }
        // top now holds the bottom of the last visible box plus a gap, in scrolled coordinates,
        // and is passed to the panel.
        if (container.GetType() == typeof(DataPanel))
        {
            ((DataPanel)container).SetIndex(top);
        }
        this.changedHandler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Two passes. The first finds the widest name label among visible one-line rows, starting from
    /// 20. The second gives all of them that width, so names 80 and 120 wide both become 120.
    /// Hidden rows are neither measured nor changed.
    /// </summary>
    private void UpdateNameColumnWidth()
    {
        int maxWidth = 20;

        using (IEnumerator<SettingControlBase> enumerator = Enumerable.Where<SettingControlBase>(settingControls, (SettingControlBase e) => !e.Hide).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.GetType() != typeof(SettingGUIOneLineControl))
                    continue;

                SettingGUIOneLineControl oneLine = (SettingGUIOneLineControl)enumerator.Current;
                oneLine.UpdateNameAndDescLabels();
                if (oneLine.NameTextWidth > maxWidth)
                {
                    maxWidth = oneLine.NameTextWidth;
                }
            }
        }
        foreach (SettingControlBase set in Enumerable.Where<SettingControlBase>(settingControls, (SettingControlBase e) => !e.Hide))
        {
            if (set.GetType() == typeof(SettingGUIOneLineControl))
            {
                ((SettingGUIOneLineControl)set).NameTextWidth = maxWidth;
            }
        }
    }

    /// <summary>
    /// Returns the containing group box's location shifted by offset, not the control's own
    /// position inside the box. If the control belongs to no setting, it returns (0,0).
    /// </summary>
    public Point GetControlLocation(Point offset, Control control)
    {
        foreach (SettingControlBase set in settingControls)
        {
            using (List<Control>.Enumerator list = set.ControlList.GetEnumerator())
            {
                while (list.MoveNext())
                {
                    Control current = list.Current;
                    if (!control.Equals(current))
                    {
                        continue;
                    }
                    Point location = groupBoxes[set.GroupNr].Location;
                    int x = location.X + offset.X;
                    location = groupBoxes[set.GroupNr].Location;
                    return new Point(x, location.Y + offset.Y);
                }
            }
        }
        return new Point(0, 0);
    }

    /// <summary>
    /// Applies only when the container is a DataPanel. A setting is flagged when it was introduced
    /// in a newer firmware version than the connected one: newInVersion 5 against version 4 is
    /// flagged, and 4 against 4 is not. Rows without a Setting are never flagged.
    /// </summary>
    public void UpdateVersionColors()
    {
        DataPanel panel = this.container as DataPanel;
        if (panel == null)
        {
            return;
        }
        foreach (SettingControlBase setGUIControl in settingControls)
        {
            bool flag = false;
            if (setGUIControl.Setting != null && setGUIControl.Setting.newInVersion > panel.Project.SettingsHandler.ecuVersion.fwVersionNoBuild)
            {
                flag = true;
            }

            if (setGUIControl is SettingGUIOneLineControl mySettingGUIOneLineControl)
            {
                mySettingGUIOneLineControl.UpdateColorForVersionMismatch(flag);
            }
            else if (setGUIControl is SettingGUITableController tableController)
            {
                tableController.UpdateColorForVersionMismatch(flag);
            }
        }
    }

    internal void RefreshSettingControls()
    {
        // Only visible display controls inside table rows are refreshed; hidden ones keep their
        // old layout until refreshed later.
        foreach (var current in (from e in settingControls
                                 where e is CaltaVex.SettingGUITableController
                                 select e))
        {
            foreach (var current2 in (from e in current.ControlList
                                      where e is SettingsDisplayControl && e.Visible
                                      select e))
            {
                ((SettingsDisplayControl)current2).RefreshLayout();
            }
        }
    }
}
