/*
 * Draws a row of rounded boxes, one per channel index in a list, each showing the channel name and
 * its current value from an ECURealtimeDataHandler, with values drawn in red on alternate blink
 * phases when a warning interface reports them above a limit. Data, connect and disconnect events
 * from the handler set the connection flag and request repaints, and every sixth data event
 * appends channels that currently have warnings. A right click on a box opens a menu to add or
 * remove channels or set that channel's filter length, and a left drag reorders boxes. Both the
 * menu and the drag depend on a hit test that records the clicked box and which half of it was
 * hit. SettingsWarningLevelHandler supplies the warnings by comparing fixed channel indexes
 * against limits read from an ECUSettingsHandler.
 */
using FenleLin.Dialogs;
using FenleLin.ECUCom;
using FenleLin.Helpers;
using FenleLin.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;


/*
 *      Control for realtime data numbers listing.
 */
namespace CaltaVex
{
    public class FenleLinRTDataControl : UserControl
    {
        #region public

        /// <summary>
        /// Null until RtDataHandler is set; painting then shows only a message instead of boxes.
        /// </summary>
        private ECURealtimeDataHandler rtDataHandler;
        /// <summary>
        /// Ordered channel indexes, one box per entry, left to right; drag, add, remove and the
        /// warning scan all edit this list in place.
        /// </summary>
        private List<int> itemsIndexList = new List<int>();
        public List<int> ItemsIndexList { get { return itemsIndexList; } set { itemsIndexList = value; } }

        public int BoxSpacing{get;set;}
        public int BorderRadius { get; set; }
        public int BorderWidth { get; set; }
        public bool DontShowExistingItemsInAddList { get; set; }
        public Color BorderColor { get; set; }
        public Color FillColor { get; set; }
        public Color TextColor { get; set; }

        /// <summary>
        /// Optional; when null, no warning channels are added and no value is drawn in red.
        /// </summary>
        public IWarningLevelInterface warningInterface = null;
        /// <summary>
        /// Blink phase toggled by the timer; red value text is only used while it is true.
        /// </summary>
        bool HighlightWarning = false;

        private System.ComponentModel.IContainer components = null;


        public FenleLinRTDataControl()
        {
            InitializeComponent();
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer lets OnPaint draw
            // everything into a buffer, and ResizeRedraw repaints the boxes when the width changes
            // and their size is recomputed.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            //start with some items on it..
            itemsIndexList.Add(61);
            itemsIndexList.Add(21);
            itemsIndexList.Add(19);
            itemsIndexList.Add(20);

           
            //Some defaults..
            this.BoxSpacing = 4;
            this.BorderRadius = 10;
            this.BorderWidth = 2;
            // Both formats must be configured before the first paint: names align to the left of
            // their strip, values are centered in the box.
            topStringFormat.Alignment = StringAlignment.Near;
            topStringFormat.LineAlignment = StringAlignment.Center;
            valueStringFormat.Alignment = StringAlignment.Center;
            valueStringFormat.LineAlignment = StringAlignment.Center;

            BorderColor = Color.Red;
            FillColor = Color.Turquoise;
            TextColor = Color.White;
            DontShowExistingItemsInAddList = true;

            //Timer to keep the warning highlight blinking..
            Timer myTimer = new System.Windows.Forms.Timer();
            myTimer.Tick += new EventHandler(Timer_Tick);
            myTimer.Interval = 250;
            // The tick only flips HighlightWarning and does not repaint, so the changed phase
            // appears on the next repaint, such as the one after each data event.
            myTimer.Enabled = true;

            // Maps menu text to FilterLength values; the Filter menu is built from these keys and
            // SetFilterClick looks the clicked text up here.
            filterLevels.Add("None", 1);
            filterLevels.Add("Low", 6);
            filterLevels.Add("Medium", 12);
            filterLevels.Add("High", 24);


        }

        private void Timer_Tick(Object sender, EventArgs eArgs)
        {
            if (HighlightWarning) HighlightWarning = false;
            else HighlightWarning = true;
        }

        public ECURealtimeDataHandler RtDataHandler
        {
            get { return rtDataHandler; }
            set
            {
                rtDataHandler = value;
                if (rtDataHandler == null)
                    return;

                // NewRTData serves both data updates and availability changes, so either one can
                // trigger the warning scan and a repaint.
                rtDataHandler.UpdateEvent += new EventHandler(this.NewRTData);
                rtDataHandler.DisconnectedEvent += new EventHandler(this.RTDataDisconnect);
                rtDataHandler.ConnectedEvent += new EventHandler(this.RTDataConnect);
                rtDataHandler.ItemAvailabilityUpdateEvent += new EventHandler(this.NewRTData);

            }
        }

        public ECUSettingsHandler SettingsHandler { get; set; }

        int dataCntr = 0;
        /// <summary>
        /// Starts false, so values show "---" until the handler raises ConnectedEvent.
        /// </summary>
        bool connected = false;

        /// <summary>
        /// Repaints on every event and scans for warnings on every sixth: the counter is compared
        /// before it is incremented, so values 0 to 4 fail, 5 passes and resets it to 0. Warning
        /// channels are appended to the end of the list only if absent and are not removed here.
        /// </summary>
        private void NewRTData(object sender, EventArgs eArgs)
        {
            if (dataCntr++ > 4)
            {
                dataCntr = 0;
                if (warningInterface != null)
                {
                    List<int> lstOfV = warningInterface.GetListOfIndexesWithWarnings();
                    foreach (int warnV in lstOfV)
                    {
                        if(!itemsIndexList.Contains(warnV))
                            itemsIndexList.Add(warnV);
                    }
                }
                
            }

            this.Invalidate();
        }


        private void RTDataDisconnect(object sender, EventArgs eArgs)
        {
            this.connected = false;
            this.Invalidate();
        }


        private void RTDataConnect(object sender, EventArgs eArgs)
        {
            this.connected = true;
            this.Invalidate();
        }


       



        StringFormat topStringFormat = new StringFormat();
        StringFormat valueStringFormat = new StringFormat();

        /// <summary>
        /// Small helper function to calculate appropriate font size to fit a string into a rect..
        /// </summary>
        /// <param name="familyName"></param>
        /// <param name="emSize"></param>
        /// <param name="style"></param>
        /// <param name="textToFit"></param>
        /// <param name="widthToFit"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        private Font getFontToFitRect(String familyName, float emSize, FontStyle style,
                String textToFit, int widthToFit, Graphics g)
        {
            Font chkFont = null;
            while (true)
            {
                chkFont = new Font(familyName, emSize, style);
                SizeF size = g.MeasureString(textToFit, chkFont);
                if (widthToFit > (int)(size.Width + 2))
                {
                    return chkFont;
                }
                if (emSize > 12)
                {
                    emSize -= 0.5f;
                }
                else
                {
                    emSize -= 0.25f;
                }
                if (emSize <= 2)
                {
                    return chkFont;
                }
                chkFont.Dispose();
            }
        }

        /// <summary>
        /// Splits the client width evenly by list count, then trims 1 pixel at each side,
        /// BoxSpacing and the border. With width 400, 4 items, spacing 4 and border 2, box 1 starts
        /// at 100, becomes (101,0,98,H-1), then X 103 width 94, then inflating by -2 gives X 105, Y
        /// 2, width 90, height H-5. Callers loop over the list, so the division only runs with a
        /// nonzero count.
        /// </summary>
        private Rectangle calcRectForIndex(int i)
        {
            // Multiplying before dividing keeps rounding from accumulating: width 11 with 3 items
            // puts box 2 at 22/3 = 7 rather than 2*3 = 6.
            int boxPos = i * (this.ClientRectangle.Width) / itemsIndexList.Count;
            int boxWidth = (this.ClientRectangle.Width) / itemsIndexList.Count;
            Rectangle boxRect = new Rectangle(boxPos+1, 0, boxWidth - 2, this.ClientRectangle.Height - 1);
            boxRect.Width -= this.BoxSpacing;
            boxRect.X += this.BoxSpacing / 2;
            // Integer division truncates toward zero, so BorderWidth 3 gives -1, the same as 2.
            int BordW = -this.BorderWidth / 2;
            boxRect.Inflate(BordW * 2, BordW * 2);
            return boxRect;
        }



        /// <summary>
        /// Allocates the pen and brushes once per paint and disposes them on both branches. Each
        /// box's outline is built from four arcs whose width and height are BorderRadius, then
        /// filled and stroked, with the name on a 14 pixel strip at the top and the value below it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            Pen borderPen = new Pen(BorderColor, (float)this.BorderWidth);
            Brush textBrush = new SolidBrush(this.TextColor);
            Brush textErrorBrush = new SolidBrush(Color.Red);
            Brush fillBrush = new SolidBrush(FillColor);

            if (rtDataHandler == null)
            {
                e.Graphics.FillRectangle(fillBrush, this.ClientRectangle);
                e.Graphics.DrawString("Ingen dataHandler kopplad!", this.Font, textBrush, this.ClientRectangle, valueStringFormat);
                fillBrush.Dispose();
                textBrush.Dispose();
                borderPen.Dispose();
                textErrorBrush.Dispose();
            }
            else
            {
                for (int i = 0; i < itemsIndexList.Count; i++)
                {
                    Rectangle boxRect = calcRectForIndex(i);
                    GraphicsPath path = new GraphicsPath();
                    // Top-right arc
                    path.AddArc(boxRect.X + boxRect.Width - this.BorderRadius, boxRect.Y, this.BorderRadius, this.BorderRadius, 270, 90);
                    // Bottom-right arc
                    path.AddArc(boxRect.X + boxRect.Width - this.BorderRadius, boxRect.Y + boxRect.Height - this.BorderRadius, this.BorderRadius, this.BorderRadius, 0, 90);
                    // Bottom-left arc
                    path.AddArc(boxRect.X, boxRect.Y + boxRect.Height - this.BorderRadius, this.BorderRadius, this.BorderRadius, 90, 90);
                    // Top-left arc
                    path.AddArc(boxRect.X, boxRect.Y, this.BorderRadius, this.BorderRadius, 180, 90);
                    path.CloseFigure();

                    e.Graphics.FillPath(fillBrush, path);
                    e.Graphics.DrawPath(borderPen, path);


                    int chIndex = itemsIndexList[i];
                    // The name is always drawn with textBrush; only the value can switch to the
                    // red brush.
                    String textString = rtDataHandler[chIndex].Name;



                    String dataString;
                    Brush textUseBrush = textBrush;
                    if (connected)
                    {
                        EcuParameter urItem = rtDataHandler[chIndex];
                        dataString = urItem.ToStringFiltered();
                        // The limit is only tested during the true blink phase, so a value above
                        // its limit alternates between red and normal color with each repaint that
                        // lands in a different phase.
                        if (warningInterface != null && HighlightWarning)
                        {
                            if (warningInterface.IsAboveLimit(chIndex, urItem.Value))
                            {
                                textUseBrush = textErrorBrush;
                            }
                        }
                    }
                    else
                    {
                        dataString = "---";
                    }


                    // The name may use the box width minus 8 and starts at 8 pt; the value may use
                    // the width minus both borders and starts at 18 pt, so a long value shrinks
                    // instead of being clipped.
                    Font chkFit = getFontToFitRect("Inconsolata-ExtraBold", 8f, FontStyle.Regular, textString, boxRect.Width - 8, e.Graphics);
                    Font dataChkFit = getFontToFitRect("Inconsolata-ExtraBold", 18f, FontStyle.Bold, dataString, boxRect.Width - this.BorderWidth * 2, e.Graphics);
                    Rectangle topStringRect = boxRect;
                    topStringRect.Y += this.BorderWidth;
                    topStringRect.X += 4;
                    topStringRect.Width = boxRect.Width - 4;
                    topStringRect.Height = 14;
                    e.Graphics.DrawString(textString, chkFit, textBrush, topStringRect, topStringFormat);

                    Rectangle dataStringRect = boxRect;
                    dataStringRect.Y += topStringRect.Height + 2;
                    // Uses the already shifted Y, so with a box at Y 2 and height 50 the value
                    // area starts at 18 and is 32 high.
                    dataStringRect.Height = boxRect.Height - dataStringRect.Y;
                    e.Graphics.DrawString(dataString, dataChkFit, textUseBrush, dataStringRect, valueStringFormat);

                    chkFit.Dispose();
                    dataChkFit.Dispose();
                    path.Dispose();
                }
                fillBrush.Dispose();
                textBrush.Dispose();
                textErrorBrush.Dispose();
                borderPen.Dispose();
            }
        }

        /// <summary>
        /// Returns the index of the box containing pt, or -1 for a point in the gaps between boxes
        /// or outside them. As a side effect it sets leftHit to whether pt is in the left half,
        /// which the drag logic and the add dialog read afterwards.
        /// </summary>
        private int hitTestRects(Point pt)
        {
            for (int i = 0; i < itemsIndexList.Count; i++)
            {
                Rectangle rectAtIdx = calcRectForIndex(i);
                if (rectAtIdx.Contains(pt))
                {
                    if (pt.X > rectAtIdx.X + rectAtIdx.Width / 2)
                    {
                        leftHit = false;
                    }
                    else
                    {
                        leftHit = true;
                    }
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index into itemsIndexList of the box last right-clicked; the filter and remove menu
        /// handlers act on this entry.
        /// </summary>
        int lastItemSelectedByMenu = 0;
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // The menu is rebuilt on each right click over a box, and lastItemSelectedByMenu is
            // stored before FillFilterMenu runs because the filter menu reads it to mark the
            // current setting.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                int hitIndex = hitTestRects(e.Location);
                if (hitIndex != -1)
                {
                    lastItemSelectedByMenu = hitIndex;
                    ContextMenuStrip cmsMenu = new ContextMenuStrip();
                    System.Windows.Forms.ToolStripMenuItem chItem = new System.Windows.Forms.ToolStripMenuItem("Add/remove items...");
                    chItem.Image = FenleLin.Properties.Resources.Plus_16;
                    chItem.Click += new EventHandler(this.AddItemMenuDialogClick);
                    cmsMenu.Items.Add(chItem);

                    System.Windows.Forms.ToolStripMenuItem chItem2 = new System.Windows.Forms.ToolStripMenuItem("Remove item");
                    chItem2.Image = FenleLin.Properties.Resources.Minus_16;
                    chItem2.Click += new EventHandler(this.RemoveItemMenuClick);
                    cmsMenu.Items.Add(chItem2);

                    ToolStripMenuItem filterMenu = new ToolStripMenuItem("Filter");
                    filterMenu.Image = FenleLin.Properties.Resources.Audio_Wave_Filled_16;
                    FillFilterMenu(ref filterMenu);
                    cmsMenu.Items.Add(filterMenu);
                    //Show the context menu near the Control
                    cmsMenu.Show((Control)this, new Point(e.X, e.Y));
                }
            }
        }


        /// <summary>
        /// Position of the box being dragged, or -1 when no left-button drag started on a box.
        /// </summary>
        int itemToMove = -1;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                itemToMove = hitTestRects(e.Location);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                itemToMove = -1;
            }
        }



        private bool leftHit;
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (itemToMove != -1)
                {
                    int hitIndex = hitTestRects(e.Location);
                    if (hitIndex != -1)
                    {
                        // A box moves only once the pointer is in the far half of the target: the
                        // right half when dragging right, the left half when dragging left. After
                        // the move the dragged item sits at hitIndex, so later move events over
                        // the same box hit itemToMove itself and change nothing.
                        if (hitIndex > itemToMove)
                        {
                            if (!leftHit)
                            {
                                MoveItem(itemToMove, hitIndex);
                                Invalidate();
                                itemToMove = hitIndex;
                            }
                        }
                        else if (itemToMove > hitIndex)
                        {
                            if (leftHit)
                            {
                                MoveItem(itemToMove, hitIndex);
                                Invalidate();
                                itemToMove = hitIndex;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Removing first shifts later entries down, so inserting at newPos leaves the item exactly
        /// at newPos: moving 0 to 3 in [a,b,c,d] gives [b,c,d] and then [b,c,d,a].
        /// </summary>
        private void MoveItem(int itemToMove, int newPos)
        {
            int itemToMoveType = itemsIndexList[itemToMove];
            itemsIndexList.RemoveAt(itemToMove);
            itemsIndexList.Insert(newPos, itemToMoveType);
        }

        Dictionary<String, int> filterLevels = new Dictionary<string, int>();
        /// <summary>
        /// Adds one checked-or-unchecked entry per filter level, checking the one whose value
        /// equals the FilterLength of the right-clicked channel; it needs lastItemSelectedByMenu to
        /// be a valid list position.
        /// </summary>
        public void FillFilterMenu(ref ToolStripMenuItem menuToFill)
        {
            foreach (var kvpIdx in filterLevels)
            {
                System.Windows.Forms.ToolStripMenuItem chItem2 = new System.Windows.Forms.ToolStripMenuItem(kvpIdx.Key);
                chItem2.Click += new EventHandler(this.SetFilterClick);
                if (rtDataHandler[itemsIndexList[lastItemSelectedByMenu]].FilterLength == kvpIdx.Value) chItem2.Checked = true;
                menuToFill.DropDownItems.Add(chItem2);
            }
        }
        private void SetFilterClick(object sender, EventArgs e)
        {
          if(sender.GetType() == typeof(System.Windows.Forms.ToolStripMenuItem))
          {
              System.Windows.Forms.ToolStripMenuItem filterMIOrg = (System.Windows.Forms.ToolStripMenuItem)sender;
              int filterSize = 1;
              // The menu entries are created from the dictionary keys, so the clicked text is
              // always found here.
              filterLevels.TryGetValue(filterMIOrg.Text, out filterSize);
              rtDataHandler[itemsIndexList[lastItemSelectedByMenu]].FilterLength = filterSize;
          }
        }

        /// <summary>
        /// The dialog edits a copy; on OK, channels new in the copy are inserted next to the
        /// right-clicked box, before it if its left half was clicked and after it otherwise, then
        /// channels missing from the copy are removed. With [61,21,19,20], a right-half click on
        /// box 1 and a result of [61,21,5,20], 5 goes in at 2 giving [61,21,5,19,20], then 19 is
        /// removed giving [61,21,5,20].
        /// </summary>
        private void AddItemMenuDialogClick(object sender, EventArgs e)
        {
            List<int> itemListCopy = new List<int>(itemsIndexList);
            if (SelectLogChannelsDialog.OpenMutipleSelectionDialog(rtDataHandler, ref itemListCopy, false, false, 32) == System.Windows.Forms.DialogResult.OK)
            {
                int insertIndex = 0;
                if (!leftHit) insertIndex = 1;

                IEnumerable<int> toAdd = itemListCopy.Where(x => !itemsIndexList.Contains(x));
                itemsIndexList.InsertRange(lastItemSelectedByMenu + insertIndex, toAdd);

                IEnumerable<int> toRem = itemsIndexList.Where(x => !itemListCopy.Contains(x));
                // ToList materializes the removals first, since removing from itemsIndexList while
                // the lazy query still enumerates it would throw.
                toRem.ToList().ForEach(x => itemsIndexList.Remove(x));

                Invalidate();
            }
        }
        private void RemoveItemMenuClick(object sender, EventArgs e)
        {
            // Refuses to remove the last remaining box, so this path never empties the list.
            if (itemsIndexList.Count >= 2)
            {
                itemsIndexList.RemoveAt(lastItemSelectedByMenu);
                Invalidate();
            }
        }




        /// <summary>
        /// Returns the handler's index for a named parameter, or 0 when the name is not found.
        /// </summary>
        public int getChFromName(String strName)
        {
            EcuParameter item = rtDataHandler.GetItemFromName(strName);
            if(item != null)
            {
                return item.Index;
            }
            return 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FenleLinRTDataControl";
        }
        #endregion
    }


    /// <summary>
    /// Decides warnings from limits stored in ECUSettingsHandler entries, reading live values from
    /// the realtime handler for the channels whose checks depend on other channels.
    /// </summary>
    public class SettingsWarningLevelHandler : IWarningLevelInterface
    {
        ECUSettingsHandler settHandler;
        ECURealtimeDataHandler rtDataHandler;
        public SettingsWarningLevelHandler(ECUSettingsHandler settHandler_, ECURealtimeDataHandler rtHandler_)
        {
            settHandler = settHandler_;
            rtDataHandler = rtHandler_;
        }

        /// <summary>
        /// Tests a fixed set of channel indexes in a fixed order and returns those above their
        /// limits. The loop covers 128 to 135 (127 plus 1 to 8); channel 130, for example, is only
        /// included when the "EGT CH3 Enable" setting equals 1, and that setting is only read after
        /// the limit test passes.
        /// </summary>
        public List<int> GetListOfIndexesWithWarnings()
        {
            List<int> ret = new List<int>();
            if (TestChNr(61)) ret.Add(61);
            if (TestChNr(20)) ret.Add(20);
            if (TestChNr(21)) ret.Add(21);
            if (TestChNr(5)) ret.Add(5);
            for (int egtNr = 1; egtNr <= 8; egtNr++)
            { //egt channels, only when enabled
                int egtCh = 127 + egtNr;
                if (TestChNr(egtCh) && settHandler["EGT CH" + egtNr + " Enable"].ValueIntNoScaleNativeUnit == 1) ret.Add(egtCh);
            }
            if (TestChNr(18)) ret.Add(18);
            if (TestChNr(64)) ret.Add(64);

            return ret;
        }

        /// <summary>
        /// Returns false for an index the handler has no entry for, otherwise delegates to
        /// IsAboveLimit with the channel's current value.
        /// </summary>
        private bool TestChNr(int chNr)
        {
            if (rtDataHandler[chNr] != null)
            {
                return IsAboveLimit(chNr, rtDataHandler[chNr].Value);
            }
            return false;
        }

        /// <summary>
        /// Returns false when either handler is missing and for any channel not listed below; each
        /// listed channel warns only when its value is strictly greater than its limit setting.
        /// </summary>
        public bool IsAboveLimit(int chNr, double val)
        {
            if (rtDataHandler == null) return false;
            if (settHandler == null) return false;
            if (chNr == 61)
            { //rpm
                if (val > settHandler["Warning RPM"].ValueDouble)
                {
                    return true;
                }
            }
            else if (chNr == 20)
            { //map
                if (val > settHandler["Warning MAP"].ValueDouble)
                {
                    return true;
                }
            }
            else if (chNr == 21)
            { //vbat
                if (val > settHandler["Warning VBAT"].ValueDouble)
                {
                    return true;
                }
            }
            else if (chNr == 5)
            { //lambda
                // Channel 5 and the 128 to 136 range are only tested while the "MAP" value exceeds
                // 90 and "RPM" exceeds 1200. For channel 5 the limit is relative: with "Lambda
                // target" 0.85 and "Warning Lambda" 0.1 it warns above 0.95.
                if (rtDataHandler["MAP"].Value > 90 && rtDataHandler["RPM"].Value > 1200)
                {
                    if (val > (rtDataHandler["Lambda target"].Value + settHandler["Warning Lambda"].ValueDouble))
                    {
                        return true;
                    }
                }
            }
            else if (chNr >= 128 && chNr <= 136)
            { //egt
                if (rtDataHandler["MAP"].Value > 90 && rtDataHandler["RPM"].Value > 1200)
                {
                    if (val > settHandler["Warning EGT"].ValueDouble)
                    {
                        return true;
                    }
                }
            }
            else if (chNr == 18)
            { //clt
                if (val > settHandler["Warning CLT"].ValueDouble)
                {
                    return true;
                }
            }
            else if (chNr == 64)
            { //duty
                if (val > settHandler["Warning Duty"].ValueDouble)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
