using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenleLin.ECUCom;
using System.Drawing;
using FenleLin.ECUGuiCtrl;
using main;
using System.ComponentModel;

namespace CaltaVex
{
    /// <summary>
    /// Builds a settings form inside a parent control. Items are placed into the most recently
    /// added group box and laid out vertically by ArangeControls. Every item has a hide group
    /// number; 0 means no hide group.
    /// </summary>
    public class AutoFormGenerator
    {
		/// <summary>
		/// Parent Control for all the controls in the form
		/// </summary>
        private System.Windows.Forms.Control _Parent;

        /// <summary>
        /// Fixed hide group numbers for rows that several pages share.
        /// </summary>
        public enum Groups
        {
            CheckboxRow = 1000,
            AsInCheckBoxRow = 1001
        }

        private static int testCntr2;
        private static int testCntr;

        /// <summary>
        /// _SetGUIList and _SetGUIListHideGroup are parallel lists: entry i of one belongs to entry
        /// i of the other, so every add must append to both.
        /// </summary>
        private List<SettingGUIBase> _SetGUIList = new List<SettingGUIBase>();
        public List<SettingGUIBase> SetGUIList { get { return _SetGUIList; } }

        private List<int> _SetGUIListHideGroup = new List<int>();

        private List<DynSettingsGroupBox> grpBoxList = new List<DynSettingsGroupBox>();

        private DynSettingsGroupBox AddGrpBox(string grpName)
        {
            DynSettingsGroupBox newGrp = new DynSettingsGroupBox();
            newGrp.Text = grpName;
            // Group boxes are added to the parent in creation order, and their index in grpBoxList
            // is the GroupNr stored on each item.
            _Parent.Controls.Add(newGrp);
            grpBoxList.Add(newGrp);
            return newGrp;
        }

        private int GetCurrentGroupNr()
        {
            // Items added before any AddGroupBox call go into an untitled default group at index
            // 0.
            if (grpBoxList.Count == 0) //if no group is set, create default group with no text
            {
                AddGrpBox("");
            }

            return grpBoxList.Count - 1; //return 0 based index, to match index of List<DynSettingsGroupBox>
        }

        /// <summary>
        /// Starts true so the first real layout is always done.
        /// </summary>
        private bool needRearrange = true;

        public AutoFormGenerator(Control parent)
        {
            _Parent = parent;
            // The parent's existing controls are cleared, so the generator owns everything inside
            // it.
            _Parent.Controls.Clear();
            if (_Parent.GetType() == typeof(SettingsPanelPage))
            {
                SettingsPanelPage mspp = (SettingsPanelPage)_Parent;
                mspp.FormGenerator = this;
            }
        }

        public event EventHandler GUIUpdatedEvent;

        /// <summary>
        /// Whether the parent scrolls the generated form (SettingsPanelPage starts with true).
        /// </summary>
        public bool AutoScroll
        {
            get { return ((ScrollableControl)_Parent).AutoScroll; }
            set { ((ScrollableControl)_Parent).AutoScroll = value; }
        }

        /// <summary>
        /// Size of the generated form, which is the size of its parent.
        /// </summary>
        public Size Size
        {
            get { return _Parent.Size; }
            set { _Parent.Size = value; }
        }

        private bool forceMouseWeel;
        /// <summary>
        /// When true the parent takes the focus as the mouse enters it, so the mouse wheel goes to
        /// it rather than to the control that last had the focus.
        /// </summary>
        public bool ForceMouseWeel
        {
            get { return forceMouseWeel; }
            set
            {
                if (value && !forceMouseWeel) _Parent.MouseEnter += OnParentMouseEnter;
                if (!value && forceMouseWeel) _Parent.MouseEnter -= OnParentMouseEnter;
                forceMouseWeel = value;
            }
        }

        private void OnParentMouseEnter(object sender, EventArgs e)
        {
            _Parent.Focus();
        }

        /// <summary>
        /// Makes a button for an item row; it is placed when it is passed as an extra control of
        /// AddOneLineItem.
        /// </summary>
        public Control addSingleControl(string text, int width)
        {
            FormGenButton button = new FormGenButton();
            button.Text = text;
            button.SetFixedWidth(width);
            return button;
        }

        /// <summary>
        /// defines a internal group (for hide/show or just to describe your group). Has to be added before the respective controls.
        /// </summary>
        /// <param name="Name">text for the group title</param>
        public DynSettingsGroupBox AddGroupBox(string Name)
        {
            return (AddGroupBox(Name, 0)); //0 = no hide group
        }

        /// <summary>
        /// HideGroup is not stored for the box itself; hiding works through the numbers passed to
        /// the item adders.
        /// </summary>
        public DynSettingsGroupBox AddGroupBox(string Name, int HideGroup)
        {
            return AddGrpBox(Name);
        }

        /// <summary>
        /// Adds a Control to the Form with it's description, setting etc.
        /// has to be of type CheckBox, TextBox or LTableControler
        /// </summary>
        /// <param name="Ctrl">Control (CheckBox, TextBox or LTableControler) to add with an setting link</param>
        /// <param name="Name">Name of the setting to display as description</param>
        /// <param name="Desc">Description text. use "^" for line break</param>
        public void AddOneLineItem(Control Ctrl, string Name = "", string Desc = "", params Control[] extraControls)
        {
            AddOneLineItem(Ctrl, Name, Desc, 0, extraControls);
        }

        private bool firstGUIUpdateEventFired = false;
        /// <summary>
        /// Adds a Control to the Form with it's description, setting etc. and assigns it to a group (for showing/hiding)
        /// has to be of type CheckBox, TextBox or LTableControler
        /// </summary>
        /// <param name="Ctrl">Control (CheckBox, TextBox or LTableControler) to add with an setting link</param>
        /// <param name="Name">Name of the setting to display as description</param>
        /// <param name="Desc">Description text. use "^" for line break</param>
        /// <param name="itemGroupId">Hide group nr.</param>
        public SettingGUIOneLineControl AddOneLineItem(Control Ctrl, string Name, string Desc, int itemGroupId, params Control[] extraControls)
        {
            // The item joins the last created group box, so AddGroupBox must be called before the
            // items that belong to it.
            int groupNr = GetCurrentGroupNr();
            DynSettingsGroupBox curGrp = grpBoxList[groupNr];
            SettingGUIOneLineControl setGui = new SettingGUIOneLineControl(Ctrl, curGrp, Name, Desc, groupNr);

            for (int i = 0; i < extraControls.Length; i++) //setup extra controls
                if (extraControls[i] != null)
                    setGui.AddExtraControl(extraControls[i]);

            // The exact type is checked, so subclasses of these controls do not get the back link.
            if (Ctrl.GetType() == typeof(LinkedComboBox))
            {
                LinkedComboBox tmpLComboBox = (LinkedComboBox)Ctrl;
                tmpLComboBox.guiItem = setGui;     //make sure the LinkedComboBox has a link to the surrounding SettingGUIOneLineControl, for updating when things change
            }
            if (Ctrl.GetType() == typeof(LinkedOutputSelectControl))
            {
                LinkedOutputSelectControl linkedOutputSelectControl = (LinkedOutputSelectControl)Ctrl;
                linkedOutputSelectControl.guiItem = setGui;     //make sure the LinkedOutputSelectControl has a link to the surrounding SettingGUIOneLineControl, for updating when things change
            }

            _SetGUIList.Add(setGui);

            // Appended right after the item so the parallel index stays aligned.
            _SetGUIListHideGroup.Add(itemGroupId);
            return setGui;
        }

        /// <summary>
        /// Adds a LTable controller to the Form with it's description, his etc.
        /// </summary>
        /// <param name="Ctrl">LTableController (for filling/editing base tables) to add with an setting link</param>
        /// <param name="Name">Name of the setting to display as description</param>
        /// <param name="DataText">Y axis description</param>
        /// <param name="XAxisText">X axis description</param>
        public void AddTableController(LinkedTableController Ctrl, string Name, string DataText, string XAxisText, string YAxisText)
        {
            AddTableController(Ctrl, Name, DataText, XAxisText, YAxisText, 0);
        }
        public void AddTableController(LinkedTableController Ctrl, string Name, string DataText, string XAxisText = "")
        {
            AddTableController(Ctrl, Name, DataText, XAxisText, "", 0);
        }

        /// <summary>
        /// Adds a LTable controller to the Form with it's description, setting etc assigns it to a group (for showing/hiding)
        /// </summary>
        /// <param name="Ctrl">LTableController (for filling/editing base tables) to add with an setting link</param>
        /// <param name="Name">Name of the setting to display as description</param>
        /// <param name="DataText">Y axis description</param>
        /// <param name="XAxisText">X axis description</param>
        /// <param name="itemGroupId">Hide group nr.</param>
        public void AddTableController(LinkedTableController Ctrl, string Name, string DataText, string XAxisText, int itemGroupId)
        {
            AddTableController(Ctrl, Name, DataText, XAxisText, "", itemGroupId);
        }

        public void AddTableController(LinkedTableController Ctrl, string Name, string DataText, string XAxisText, string YAxisText, int itemGroupId)
        {
            Ctrl.XAxisText = XAxisText;
            Ctrl.YAxisText = YAxisText;
            Ctrl.Name = Name;
            Ctrl.DataText = DataText;

            int groupNr = GetCurrentGroupNr();
            DynSettingsGroupBox curGrp = grpBoxList[groupNr];
            _SetGUIList.Add(new SettingGUITableController(Ctrl, curGrp, Name, DataText, XAxisText, YAxisText, groupNr));
            _SetGUIListHideGroup.Add(itemGroupId);

            // Any size change of a fixed table triggers a full relayout.
            Ctrl.SizeChanged += delegate (Object a, EventArgs b)
            {
                ArangeControls();
            };
        }

        public void AddTableController(LinkedTableControllerDynamicTable Ctrl, string Name, string DataText, string XAxisText, string YAxisText)
        {
            AddTableController(Ctrl, Name, DataText, XAxisText, YAxisText, 0);
        }
        public void AddTableController(LinkedTableControllerDynamicTable Ctrl, string Name, string DataText, string XAxisText = "")
        {
            AddTableController(Ctrl, Name, DataText, XAxisText, "", 0);
        }
        public void AddTableController(LinkedTableControllerDynamicTable Ctrl, string Name, string DataText, string XAxisText, int itemGroupId)
        {
            AddTableController(Ctrl, Name, DataText, XAxisText, "", itemGroupId);
        }
        public void AddTableController(LinkedTableControllerDynamicTable Ctrl, string Name, string DataText, string XAxisText, string YAxisText, int itemGroupId)
        {
            Ctrl.XAxisText = XAxisText;
            Ctrl.YAxisText = YAxisText;
            Ctrl.Name = Name;
            Ctrl.DataText = DataText;

            int groupNr = GetCurrentGroupNr();
            DynSettingsGroupBox curGrp = grpBoxList[groupNr];
            _SetGUIList.Add(new SettingGUITableController(Ctrl, curGrp, Name, DataText, XAxisText, YAxisText, groupNr));
            _SetGUIListHideGroup.Add(itemGroupId);

            // The closure keeps the last seen height per control, so a change in width only skips
            // the relayout.
            int lastHeight = 0;
            Ctrl.SizeChanged += delegate (Object a, EventArgs b)
            {
                if (lastHeight == Ctrl.Height) return; //dev changed width only

                lastHeight = Ctrl.Height;

                System.Diagnostics.Debug.WriteLine("SizeChanged event, ArangeControls, for LinkedTableControllerDynamicTable " + testCntr2++);
                ArangeControls();
            };
        }

        /// <summary>
        /// Change the description text (displayed next to control) for a giving control, which should normally be a CheckBox
        /// </summary>
        /// <param name="ctrl">The (CheckBox) control</param>
        /// <param name="Desc">the description</param>
        public void ChangeDescText(Control ctrl, string Desc)
        {
            // Only the first item whose control matches is changed.
            foreach (SettingGUIBase setGuiBase in _SetGUIList)
            {
                if (setGuiBase.GetType() == typeof(SettingGUIOneLineControl))
                {
                    SettingGUIOneLineControl setGui = (SettingGUIOneLineControl)setGuiBase;
                    if (setGui.CompareCtrl(ctrl))
                    {
                        setGui.DescString = Desc;
                        setGui.UpdateNameAndDescLabels();
                        break;
                    }
                }
            }
        }

        public void AddControlAfterDescText(Control ctrl, Control ctrlToAdd)
        {
            foreach (SettingGUIBase setGuiBase in _SetGUIList)
            {
                if (setGuiBase.GetType() == typeof(SettingGUIOneLineControl))
                {
                    SettingGUIOneLineControl setGui = (SettingGUIOneLineControl)setGuiBase;
                    if (setGui.CompareCtrl(ctrl))
                    {
                        setGui.AddExtraControlAfterDesc(ctrlToAdd);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Set hide flag for all controllers assigned with a specific group number, use for groups created with AddGroupBox and ShowGroup and HideGroup for easy show and hide.
        /// </summary>
        public void SetGroupHide(int Group, bool Hide)
        {
            // In show-all mode hide requests are ignored, so every item stays visible.
            if (Main.ShowAllSettings) return;

            for (int i = 0; i < _SetGUIList.Count; i++)
            {
                if (_SetGUIListHideGroup[i] == Group)
                {
                    if (_SetGUIList[i].Hide != Hide)
                    {
                        needRearrange = true; //if at least one setting changed, we need to redo the GUI, else its no need
                    }
                    // The flag only marks that a relayout is needed; nothing is redrawn until
                    // ArangeControls runs.
                    _SetGUIList[i].Hide = Hide; //we always need to set the hide since the item might be already hidden, but it still should be show afterwards (needRearrange flag not reliable in that case)
                }
            }
        }

        /// <summary>
        /// Hides Controllers of the Group. Same as SetGroupHide but better readble
        /// </summary>
        public void HideItemGroup(int Group)
        {
            SetGroupHide(Group, true);
        }

        /// <summary>
        /// Shows Controllers of the Group. Same as SetGroupHide but better readble
        /// </summary>
        public void ShowItemGroup(int Group)
        {
            SetGroupHide(Group, false);
        }

        /// <summary>
        /// Sets visability <param name="vis"></param> of a Controller Group <param name="Group"></param>
        /// </summary>
        public void SetVisability(int Group, bool vis)
        {
            if (vis)
                ShowItemGroup(Group);
            else
                HideItemGroup(Group);
        }

        /// <summary>
        /// Only the first item of the group decides the result; the group is assumed to be hidden
        /// or shown as a whole. A group number with no items reports visible.
        /// </summary>
        public bool GetHideGrpVisability(int hideGrp)
        {
            for (int i = 0; i < _SetGUIList.Count; i++)
            {
                if (_SetGUIListHideGroup[i] == hideGrp)
                {
                    if (!_SetGUIList[i].Hide)
                        return true;
                    else
                        return false;
                }
            }

            return true; //if no control found, we should return any way
        }

        /// <summary>
        /// Forms with any table controller are always laid out again, because tables can change
        /// height.
        /// </summary>
        private bool hasDynamicSizedItems()
        {
            foreach (SettingGUIBase setGuiBase in _SetGUIList)
            {
                if (setGuiBase.GetType() == typeof(SettingGUITableController))
                {
                    return true;
                }
            }
            return false;
        }

        public bool FirstShown = false; //set true after first real show, ArangeControls() gets called again, later also for set invisible, so it is important we check this...

        /// <summary>
        /// Rearange the settings controls in the parent GUI control.
        /// Normally after every control was added and/or after AddSetting of AddControler
        /// </summary>
        public void ArangeControls()
        {
            // Layout before the first show would use the parent's early size, so calls before that
            // are dropped.
            if (!FirstShown) return; //without this, we start very width (or mostly none) controllers

            if (!needRearrange && !hasDynamicSizedItems())
            {
                testCntr++;
                System.Diagnostics.Debug.Print("ArangeControls ignored {0}", testCntr);

                if (GUIUpdatedEvent != null)
                {
                    // On the skip path GUIUpdatedEvent fires only once, so listeners still get the
                    // first notification.
                    if (!firstGUIUpdateEventFired)
                    {
                        firstGUIUpdateEventFired = true;
                        GUIUpdatedEvent(this, EventArgs.Empty);
                    }
                }
                return; //Optimize, only new GUIPost when needed, always new when we have dynamic sized items (like tables)
            }

            // Cleared before the layout so a hide change raised during the layout requests another
            // pass.
            needRearrange = false;

            UpdateVersionColoring();

            int nextGrpYStart = 4;
            ScrollableControl scrollCtrl = (ScrollableControl)_Parent;
            // AutoScrollPosition.Y is zero or negative while scrolled, so group tops are set
            // relative to the visible area. Example: scrolled 120 down gives a start of 4 - 120 =
            // -116.
            nextGrpYStart += scrollCtrl.AutoScrollPosition.Y;

            // All one-line items share the widest name width, so their controls line up across
            // every group.
            CalcAndSetLongestText();

            for (int grpNr = 0; grpNr < grpBoxList.Count; grpNr++)
            {
                int nextSetGuiYStart = AutoFormGeneratorSettings.GroupBoxContentTopPad;
                int visibleItemCnt = 0;
                DynSettingsGroupBox curGrp = grpBoxList[grpNr];

                // Counts the visible items first to decide the group's visibility; hidden items
                // are still passed to ArangeControl below.
                foreach (SettingGUIBase setGui in _SetGUIList)
                {
                    if (setGui.GroupNr != grpNr)
                        continue;

                    // Every head button of the group is laid out at EqualButtonLength, grown here
                    // to the widest one's own size.
                    SettingGUIOneLineControl oneLine = setGui as SettingGUIOneLineControl;
                    FormGenButton button = oneLine != null ? oneLine.HeadControl as FormGenButton : null;
                    if (button != null)
                        curGrp.EqualButtonLength = Math.Max(curGrp.EqualButtonLength, button.CalculatedSize.Width);

                    if (!setGui.Hide)
                    {
                        visibleItemCnt++;
                    }
                }

                if (visibleItemCnt == 0)
                {
                    curGrp.Visible = false;
                }
                else
                {
                    curGrp.Visible = true;
                }

                foreach (SettingGUIBase setGui in _SetGUIList)
                {
                    if (setGui.GroupNr != grpNr)
                        continue;

                    setGui.ArangeControl(ref nextSetGuiYStart);
                }

                if (visibleItemCnt != 0)
                {
                    // The box is widened only when the parent is more than 100 pixels wider than
                    // it. Example: parent 800, box 600 gives a new width of 770.
                    if (scrollCtrl.Width - 100 > curGrp.Width) curGrp.Width = scrollCtrl.Width - 30;
                    curGrp.Top = nextGrpYStart;
                    curGrp.Height = nextSetGuiYStart + AutoFormGeneratorSettings.GroupBoxContentBottomPad;
                    // Hidden groups take no vertical space and no spacing.
                    nextGrpYStart += curGrp.Height + AutoFormGeneratorSettings.GroupBoxSpacing;
                }
            }

            if (_Parent.GetType() == typeof(SettingsPanelPage)) {
                SettingsPanelPage mspp = (SettingsPanelPage)_Parent;
                // FormGenHeight is the total content height, including the scroll offset added at
                // the start.
                mspp.FormGenHeight = nextGrpYStart;
            }

            if (GUIUpdatedEvent != null)
            {
                GUIUpdatedEvent(this, EventArgs.Empty);
            }
        }

        private void CalcAndSetLongestText()
        {
            // 20 is the minimum shared name width, used even when every name is shorter.
            int maxWidth = 20;

            foreach (SettingGUIBase setGui in _SetGUIList)
            {
                if (setGui.GetType() == typeof(SettingGUIOneLineControl))
                {
                    SettingGUIOneLineControl tmpGui = (SettingGUIOneLineControl)setGui;
                    if (tmpGui.NameTextWidth > maxWidth) maxWidth = tmpGui.NameTextWidth;
                }
            }

            foreach (SettingGUIBase setGui in _SetGUIList)
            {
                if (setGui.GetType() == typeof(SettingGUIOneLineControl))
                {
                    SettingGUIOneLineControl tmpGui = (SettingGUIOneLineControl)setGui;
                    tmpGui.NameTextWidth = maxWidth;
                }
            }
        }

        private int GetYFromParentSettingsPanel(Control ctrl)
        {
            for (Control ctrlLocal = ctrl; ctrlLocal != null; ctrlLocal = ctrlLocal.Parent)
            {
                if (ctrlLocal.GetType() == typeof(SettingsPanelPage))
                {
                    SettingsPanelPage mspp = (SettingsPanelPage)ctrlLocal;
                    return (mspp.AutoScrollPosition.Y);
                }
            }

            return (0);
        }

        public Point CtrlPointToPanelPoint(Point inPt, Control refCtrl)
        {
            foreach (SettingGUIBase setGui in _SetGUIList)
            {
                foreach (Control ctrl in setGui.ControlList)
                {
                    if (refCtrl.Equals(ctrl))
                    {
                        // Only the group box location is added, so inPt must already be relative
                        // to that group box. An unknown control gives (0, 0).
                        int retX = grpBoxList[setGui.GroupNr].Location.X + inPt.X;
                        int retY = grpBoxList[setGui.GroupNr].Location.Y + inPt.Y;
                        return new Point(retX, retY);
                    }
                }
            }
            return new Point(0, 0);
        }

        /// <summary>
        /// Lays out again the visible dynamic tables of the form's table items.
        /// </summary>
        internal void RefreshSettingControls()
        {
            foreach (SettingGUIBase setGui in _SetGUIList)
            {
                if (!(setGui is SettingGUITableController))
                    continue;
                foreach (Control ctrl in setGui.ControlList)
                {
                    LinkedTableControllerDynamicTable dynamicTable = ctrl as LinkedTableControllerDynamicTable;
                    if (dynamicTable != null && dynamicTable.Visible)
                        dynamicTable.UpdateGUI();
                }
            }
        }

        public void UpdateVersionColoring()
        {
            SettingsPanelPage mspp = _Parent as SettingsPanelPage;
            // Coloring is only applied when the parent is a SettingsPanelPage, because the
            // firmware version is read through its mainForm.
            if (mspp != null)   //if parent is page and not GroupBox
            {
                foreach (SettingGUIBase setGui in _SetGUIList)
                {
                    bool versionMatch = false;

                    // versionMatch is true when the setting is newer than the connected unit's
                    // firmware, not when the versions are equal.
                    if ((setGui.Setting != null) &&
                        (setGui.Setting.newInVersion > mspp.mainForm.settingsHandler.ecuVersion.fwVersionNoBuild))
                    {
                        versionMatch = true;
                    }

                    //this can probably be greatly improved
                    SettingGUIOneLineControl setGuiOL = setGui as SettingGUIOneLineControl;
                    if (setGuiOL != null)
                        setGuiOL.UpdateColorForVersionMismatch(versionMatch);
                    else
                    {
                        SettingGUITableController setGuiTC = setGui as SettingGUITableController;
                        if (setGuiTC != null)
                            setGuiTC.UpdateColorForVersionMismatch(versionMatch);
                    }
                }
            }
        }
    }
}
