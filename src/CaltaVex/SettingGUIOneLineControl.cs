/*
 * Lays out one settings row inside a DynSettingsGroupBox: a head control with a name label to its
 * left, a description label after it, an optional help marker, optional extra controls and an
 * optional control after the description. The constructor takes the ECUSetting from the head
 * control when its type is one of the known linked types, creates the labels, adds every part
 * hidden to the parent and measures the texts. ArangeControl later places all parts on one line at
 * a running Y position and advances it, or hides every part when Hide is set. The widthctrl field
 * carries the running right edge from ArangeControl to the SizeChanged handler, which realigns the
 * description label. Grids are resized from the size first seen for them, so repeated layouts
 * start from the same base.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;
using FenleLin.Helpers;
using SourceGrid;

namespace CaltaVex
{
    public class SettingGUIOneLineControl : SettingGUIBase
    {
        /// <summary>
        /// Controls placed to the right of the head control, in list order. Each one is also in
        /// ControlListInternal and in the parent's Controls.
        /// </summary>
        public List<Control> ExtraCtrlList = new List<Control>();
        /// <summary>
        /// Help markers made for combo box extras, keyed by setting name. Entries are only added,
        /// never removed.
        /// </summary>
        public Dictionary<string, HelpLabel> ExtraCtrlListHelpLabels = new Dictionary<string, HelpLabel>();
        Control ctrl;
        Label label;
        Label desclabel;
        HelpLabel helpDesclabel;
        DynSettingsGroupBox parentGroupBox;
        /// <summary>
        /// Filled only when the head control's exact type is one of the linked types checked in the
        /// constructor, and null otherwise.
        /// </summary>
        private ECUSetting SettingInternal;
        /// <summary>
        /// Every control that belongs to this row, in the order it was added.
        /// </summary>
        List<Control> ControlListInternal = new List<Control>();
        int GroupNrInt = 0;
        bool hide = false;
        int textWidth = 0;
        int textHeight = 0;
        string NString;
        string DString;
        float scaling = 0;


        /// <summary>
        /// Placed right of the description label. Only the control from the latest
        /// AddExtraControlAfterDesc call is kept here.
        /// </summary>
        Control thirdControl = null;
        /// <summary>
        /// Running right edge of the head control and the extras during layout. ctrl_SizeChanged
        /// reuses the value left by the last ArangeControl.
        /// </summary>
        int widthctrl = 0;
        /// <summary>
        /// Size each grid had when first seen. Each layout scales from this base instead of from
        /// the size left by the last layout.
        /// </summary>
        Dictionary<Control, Size> baseControlSize = new Dictionary<Control, Size>();

        /// <summary>
        /// Every part starts hidden, so nothing shows until ArangeControl runs. Parent must also be
        /// the box that AddExtraControl later uses through ParentGroupBox.
        /// </summary>
        public SettingGUIOneLineControl(Control Ctrl, DynSettingsGroupBox Parent, string Name, string Desc, int grpNr)
        {
            ctrl = Ctrl;
            this.ParentGroupBox = Parent;
            this.GroupNr = grpNr;
            label = new Label();
            label.TextAlign = ContentAlignment.MiddleLeft;
            desclabel = new Label();
            desclabel.TextAlign = ContentAlignment.MiddleLeft;
            this.NameString = Name;
            this.DescString = Desc;
            label.Visible = false;
            desclabel.Visible = false;
            ctrl.Visible = false;
            Graphics g = Parent.CreateGraphics();
            // Exact type checks: a subclass of these types does not match here, so it keeps a null
            // setting and falls through to the IHelpTextProvider path.
            if (ctrl.GetType() == typeof(LinkedCheckBox))
            {
                LinkedCheckBox mxc = ctrl as LinkedCheckBox;
                SettingInternal = mxc.Setting;

            }
            else if (ctrl.GetType() == typeof(LinkedComboBox))
            {
                LinkedComboBox mxc = ctrl as LinkedComboBox;
                SettingInternal = mxc.Setting;

            }
            else if (ctrl.GetType() == typeof(LinkedTextBox))
            {
                LinkedTextBox mxc = ctrl as LinkedTextBox;
                SettingInternal = mxc.Setting;

            }
            else if (ctrl.GetType() == typeof(LinkedNumericTextBox))
            {
                LinkedNumericTextBox mxc = ctrl as LinkedNumericTextBox;
                SettingInternal = mxc.Setting;

            }
            else if (ctrl.GetType() == typeof(LinkedRTSelectControl))
            {
                LinkedRTSelectControl mxc = ctrl as LinkedRTSelectControl;
                SettingInternal = mxc.Setting;

            }
            else if (ctrl.GetType() == typeof(LinkedOutputSelectControl))
            {
                LinkedOutputSelectControl mxc = ctrl as LinkedOutputSelectControl;
                SettingInternal = mxc.Setting;
            }

            // With a setting, the tooltip is keyed by the setting name. Without one, only a
            // non-empty help text from IHelpTextProvider gives a marker. Otherwise helpDesclabel
            // stays null, and every later use checks for that.
            if (SettingInternal != null)
            {
                helpDesclabel = new HelpLabel();
                helpDesclabel.Visible = false;
                HelpHandler.AddDynamicHelpToolTipToCtrl(helpDesclabel, SettingInternal.Name);
            }
            else
            {
                if (ctrl is IHelpTextProvider && !string.IsNullOrEmpty(((IHelpTextProvider)ctrl).GetHelpText()))
                {
                    helpDesclabel = new HelpLabel() { Visible = false };
                    HelpHandler.AddDynamicHelpToolTipToCtrl(helpDesclabel, ((IHelpTextProvider)ctrl).GetHelpText());
                }
            }
            ControlListInternal.Add(ctrl);
            ControlListInternal.Add(desclabel);
            ControlListInternal.Add(label);
            if (helpDesclabel != null)
            {
                ControlListInternal.Add(helpDesclabel);                
            }
            foreach (var control in ControlListInternal)
                Parent.Controls.Add(control);
            // Measures now so NameTextWidth and NameTextHeight are set before the first layout.
            UpdateNameAndDescLabels();
            if (helpDesclabel != null)
            {
                helpDesclabel.Width = ScaleManager.ScaleInt(15);
            }
            
        }

        public Control HeadControl
        {
            get { return ctrl; }
        }

        public DynSettingsGroupBox ParentGroupBox
        {
            get { return parentGroupBox; }
            set { parentGroupBox = value; }
        }

        /// <summary>
        /// Write-only: yellow name text marks a difference, white clears it.
        /// </summary>
        public bool compare_HasDifferences
        {
            set
            {
                if (label == null)
                    return;

                if (value)
                    label.ForeColor = Color.Yellow;
                else
                    label.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Red background with alpha 200 marks a mismatch, and a transparent background clears it.
        /// </summary>
        public void UpdateColorForVersionMismatch(bool versionMismatch)
        {
            if (label == null)
                return;

            if (versionMismatch)
                label.BackColor = Color.FromArgb(200, 255, 0, 0);
            else
                label.BackColor = Color.Transparent;
        }


        public ECUSetting Setting
        {
            get { return SettingInternal; }
            set { SettingInternal = value; }
        }

        /// <summary>
        /// Replacing the list makes later Add and Replace calls work on the new list.
        /// </summary>
        public List<Control> ControlList
        {
            get { return ControlListInternal; }
            set { ControlListInternal = value; }

        }

        public int GroupNr
        {
            get { return GroupNrInt; }
            set { GroupNrInt = value; }
        }

        /// <summary>
        /// The parameter hides the field, so this.ctrl is needed to reach the head control.
        /// </summary>
        public bool CompareCtrl(Control ctrl)
        {
            return this.ctrl.Equals(ctrl);
        }

        public bool Hide
        {
            get { return hide; }
            set { hide = value; }
        }

        public int NameTextWidth
        {
            get { return textWidth; }
            set { textWidth = value; }
        }

        public int NameTextHeight
        {
            get { return textHeight; }
            set { textHeight = value; }
        }

        public string NameString
        {
            get { return NString; }
            set { NString = value; }
        }

        public string DescString
        {
            get { return DString; }
            set { DString = value; }
        }

        public void UpdateTexts()
        {
            UpdateNameAndDescLabels();
        }

        /// <summary>
        /// Measures with each label's font as it is at call time. Example: a name 60 px wide gives
        /// NameTextWidth 80 at scale 1, because 20 scaled is added. The description first has its
        /// unit placeholders replaced, and its width gets 10 scaled added.
        /// </summary>
        public void UpdateNameAndDescLabels()
        {
            label.Text = NameString;
            desclabel.Text = UnitSettings.ReplaceUnitPlaceholders(DescString);
            Size s = TextRenderer.MeasureText(label.Text, label.Font);
            NameTextWidth = s.Width + ScaleManager.ScaleInt(20);
            s = TextRenderer.MeasureText(label.Text, label.Font);
            NameTextHeight = s.Height;
            desclabel.Width = TextRenderer.MeasureText(desclabel.Text, desclabel.Font).Width + ScaleManager.ScaleInt(10);
        }

        /// <summary>
        /// The new control is not positioned until the next ArangeControl.
        /// </summary>
        public void AddExtraControl(Control extraCtrl)
        {
            ExtraCtrlList.Add(extraCtrl);
            ControlListInternal.Add(extraCtrl);
            ParentGroupBox.Controls.Add(extraCtrl);
        }

        /// <summary>
        /// Keeps the old control's slot in ExtraCtrlList, so layout order stays the same. The new
        /// control goes to the end of ControlList. An oldCtrl that is not an extra leaves
        /// everything unchanged.
        /// </summary>
        public void ReplaceExtraControl(Control oldCtrl, Control newCtrl)
        {
            var idx = ExtraCtrlList.IndexOf(oldCtrl);
            if (idx != -1)
            {
                ExtraCtrlList[idx] = newCtrl;
                ControlListInternal.Remove(oldCtrl);
                ParentGroupBox.Controls.Remove(oldCtrl);
                ControlListInternal.Add(newCtrl);
                ParentGroupBox.Controls.Add(newCtrl);
            }
        }

        public void AddExtraControlAfterDesc(Control ctrl)
        {
            this.thirdControl = ctrl;
            ControlListInternal.Add(ctrl);
            ParentGroupBox.Controls.Add(ctrl);
            
        }
        /// <summary>
        /// YPos is the row's top on entry and the next row's top on return.
        /// </summary>
        public void ArangeControl(ref int YPos)
        {
            HelpLabel helpdecriptionlabel;
            // A hidden row leaves YPos unchanged, so it takes no vertical space.
            if (Hide)
            {
                label.Visible = false;
                desclabel.Visible = false;
                ctrl.Visible = false;
                if (helpDesclabel != null)
                    helpDesclabel.Visible = false;
                if (this.thirdControl != null)
                {
                    this.thirdControl.Visible = false;
                }
                foreach (HelpLabel extraHelpLabel in ExtraCtrlListHelpLabels.Values)
                    extraHelpLabel.Visible = false;
                foreach (Control extraCtrl in ExtraCtrlList)
                {
                    extraCtrl.Visible = false;
                    
                }
            }
            else
            {
                // Grids are resized first because their heights feed ctrlHeight below.
                Grid ctrlAsGrid = ctrl as Grid;
                if (ctrlAsGrid != null)
                {
                    AdjustGridHeight(ctrlAsGrid);
                }
                foreach(Control t in ExtraCtrlList.Where(e => e is Grid))
                {
                    Grid g2 = (Grid)t;

                    AdjustGridHeight(g2);
                }
                // Buttons take the group box's shared width when equal button length is on.
                FormGenButton button = ctrl as FormGenButton;
                if (button != null)
                {
                    if (ParentGroupBox.UseEqualButtonLength)
                    {
                        button.SetPadding(12);
                        button.SetFixedWidth(ParentGroupBox.EqualButtonLength);
                    }
                }

                // The row height is the tallest of the head control and its extras, and each part
                // is centred in it. Example: head 20 and extra 30 give ctrlHeight 30, and ctrl.Top
                // = YPos + 5.
                int ctrlHeight = ctrl.Height;
                if (ExtraCtrlList.Count > 0)
                    ctrlHeight = Math.Max(ctrlHeight, ExtraCtrlList.Max(e => e.Height));

                if(helpDesclabel != null)
                {
                    helpDesclabel.Top = YPos;
                }

                if(ctrl.GetType() == typeof(LinkedCheckBox))
                {
                    ctrl.Top += ScaleManager.ScaleInt(3);
                }

                // NameTextWidth comes from UpdateNameAndDescLabels, and 5 scaled is added to it
                // here.
                label.Font = ThemeApplier.Fonts.SmallFont;
                label.Width = NameTextWidth + ScaleManager.ScaleInt(5);
                label.Height = NameTextHeight;
                label.Left = ScaleManager.ScaleInt(10);
                label.Top = YPos + (ctrlHeight - label.Height) / 2;
                ctrl.Top = YPos + (ctrlHeight - ctrl.Height) / 2;
                desclabel.Height = NameTextHeight;
                desclabel.Top = label.Top;
                // With an empty name, the head control sits at a fixed 20 scaled indent and the
                // help marker is not moved or shown. Otherwise the head control follows the label
                // with a 25 scaled gap, and the marker sits in the 20 scaled slot just before it.
                // The marker is shown only when it is enabled.
                if (label.Text == string.Empty)
                {
                    ctrl.Left = ScaleManager.ScaleInt(20);
                }
                else
                {
                    ctrl.Left = label.Right + ScaleManager.ScaleInt(5) + ScaleManager.ScaleInt(20);
                    if(helpDesclabel != null)
                    {
                        helpDesclabel.Left = ctrl.Left - ScaleManager.ScaleInt(20);
                        helpDesclabel.Height = ctrl.Height - ScaleManager.ScaleInt(2);
                        if (helpDesclabel.Enabled && !helpDesclabel.Visible)
                            helpDesclabel.Visible = true;
                    }
                }
                // When layoutSpacing is set and extras exist, the extras start at a fixed distance
                // from the head's left edge, whatever its width. Example: ctrl.Left 100 and
                // spacing 150 give widthctrl 250.
                widthctrl = ctrl.Right;
                if (ParentGroupBox.layoutSpacing > 0 && ExtraCtrlList.Count > 0)
                {
                    widthctrl = ctrl.Left + ParentGroupBox.layoutSpacing;
                }
                // Each extra starts at widthctrl + offset + 10 scaled, and widthctrl then moves
                // past it. Example at scale 1: widthctrl 250, offset 10 and width 80 give Left 270
                // and a new widthctrl of 350.
                foreach (Control extraCtrl in ExtraCtrlList)
                {
                    extraCtrl.Top = YPos + (ctrlHeight - extraCtrl.Height) / 2;
                    int offset = ScaleManager.ScaleInt(10);
                    LinkedComboBox comboBox = extraCtrl as LinkedComboBox;
                    if (comboBox != null)
                    {
                        // For a combo box with a setting, the marker sits at widthctrl + 25, and
                        // offset becomes marker width + 18. At scale 1 that is 15 + 18 = 33, so
                        // the combo box starts at widthctrl + 43, just right of the marker, which
                        // ends at + 40.
                        int leftoffset = ScaleManager.ScaleInt(25);
                        int topoffset = offset + ScaleManager.ScaleInt(8);
                        // Combo extras get their own help marker, keyed by setting name, so
                        // re-layout reuses it instead of adding duplicates. It copies
                        // helpDesclabel's height and top when that marker exists, and two
                        // combos with the same setting name share one marker.
                        if (comboBox.Setting != null)
                        {
                            helpdecriptionlabel = new HelpLabel() { Width = ScaleManager.ScaleInt(15) };
                            if (!ExtraCtrlListHelpLabels.ContainsKey(comboBox.Setting.Name))
                            {
                                HelpHandler.AddDynamicHelpToolTipToCtrl(helpdecriptionlabel, comboBox.Setting.Name);
                                ExtraCtrlListHelpLabels.Add(comboBox.Setting.Name, helpdecriptionlabel);
                                ParentGroupBox.Controls.Add(helpdecriptionlabel);
                            }
                            else
                            {
                                helpdecriptionlabel = ExtraCtrlListHelpLabels[comboBox.Setting.Name];
                            }
                            helpdecriptionlabel.Height = helpDesclabel != null ? helpDesclabel.Height : ctrl.Height - ScaleManager.ScaleInt(2);
                            helpdecriptionlabel.Left = widthctrl + leftoffset;
                            helpdecriptionlabel.Top = helpDesclabel != null ? helpDesclabel.Top : YPos;
                            offset = helpdecriptionlabel.Width + topoffset;
                            if (helpdecriptionlabel.Enabled && !helpdecriptionlabel.Visible)
                                helpdecriptionlabel.Visible = true;
                        }
                    }
                    extraCtrl.Left = widthctrl + offset + ScaleManager.ScaleInt(10);
                    widthctrl += (extraCtrl.Width + offset + ScaleManager.ScaleInt(10));
                    if (!extraCtrl.Visible)
                        extraCtrl.Visible = true;
                }
                // The description follows the last extra, or the head control, with a 4 scaled
                // gap.
                desclabel.Left = widthctrl + ScaleManager.ScaleInt(4);
                if (!label.Visible)
                    label.Visible = true;
                // Only shows a non-empty description here. ctrl_SizeChanged hides it when its text
                // is empty.
                if (desclabel.Text != string.Empty)
                    desclabel.Visible = true;
                if (!ctrl.Visible)
                    ctrl.Visible = true;

                // Removing the handler before adding it keeps one subscription over repeated
                // layouts.
                ctrl.SizeChanged -= ctrl_SizeChanged;
                ctrl.SizeChanged += ctrl_SizeChanged;
                ctrl.BringToFront();

                // Placed from desclabel.Right, so it depends on the description width set in
                // UpdateNameAndDescLabels.
                if (this.thirdControl != null)
                {
                    this.thirdControl.Top = YPos + (ctrlHeight - this.thirdControl.Height) / 2;
                    if (!this.thirdControl.Visible)
                        this.thirdControl.Visible = true;
                    this.thirdControl.Left = desclabel.Right + ScaleManager.ScaleInt(10);
                }
                // Checkbox rows advance a fixed 20 scaled, whatever their height. Other rows
                // advance by the row height plus 5 scaled.
                if(ctrl.GetType() == typeof(LinkedCheckBox))
                    YPos = YPos + ScaleManager.ScaleInt(20);
                else
                    YPos = YPos + ctrlHeight + ScaleManager.ScaleInt(5);
            }
        }

        /// <summary>
        /// Uses the widthctrl from the last layout, so only the description moves and the extras
        /// stay where they are.
        /// </summary>
        void ctrl_SizeChanged(object sender, EventArgs e)
        {
            if (desclabel.Text != string.Empty)
            {
                desclabel.Left = widthctrl + ScaleManager.ScaleInt(4);
                if (!desclabel.Visible)
                    desclabel.Visible = true;
            }
            else
            {
                desclabel.Visible = false;
            }
        }

        /// <summary>
        /// Gives back the grid's scaled base size on each layout. Row heights are reset to the
        /// scaled default only when no row already has that height. Example: DefaultHeight 20 at
        /// scale 1.5 gives 30. If any row is 30, no row changes.
        /// </summary>
        void AdjustGridHeight(Grid grid)
        {
            if (!baseControlSize.ContainsKey(grid))
                baseControlSize.Add(grid, grid.Size);
            // Removing the handler before adding it keeps one subscription per grid over repeated
            // layouts.
            grid.Rows.RowsAdded -= new IndexRangeEventHandler(Rows_RowsAdded);
            grid.Rows.RowsAdded += new IndexRangeEventHandler(Rows_RowsAdded);
            grid.Size = ScaleManager.ScaleSize(baseControlSize[grid]);
            if (grid.Rows.All(e => e.Height != ScaleManager.ScaleInt(grid.DefaultHeight)))
            {
                foreach (SourceGrid.RowInfo r in grid.Rows)
                {
                    r.Height = ScaleManager.ScaleInt(grid.DefaultHeight);
                }
            }
        }
        /// <summary>
        /// Sets only the last row's height, whatever index range the event reports.
        /// </summary>
        private void Rows_RowsAdded(object sender, IndexRangeEventArgs e)
        {
            GridRows r = sender as GridRows;
            if (r != null)
            {
                r.LastOrDefault().Height = ScaleManager.ScaleInt(r.Grid.DefaultHeight);
            }
        }

        /// <summary>
        /// Purple background, which replaces any color set by UpdateColorForVersionMismatch.
        /// </summary>
        internal void HighlightDifference()
        {
            if (label == null)
                return;

            label.BackColor = Color.Purple;
        }
    }
}
