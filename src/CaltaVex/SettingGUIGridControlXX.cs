/*
 * Wraps a table-grid control together with a name label, a centred data caption, an X axis label,
 * an optional vertical Y axis label and a help label, and adds all of them, hidden, to the given
 * group box when constructed. ArangeControl later places these parts around the grid, starting at
 * a running vertical position passed by reference, then shows them and moves that position below
 * the block so the next setting stacks underneath. When Hide is set, ArangeControl hides every
 * part and leaves the position unchanged. Setting reads the table setting back from the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CaltaVex
{
    [CLSCompliant(false)]
    public class SettingGUIGridControlXX : SettingGUIBase
    {
        private Control _Ctrl;
        private DynSettingsGroupBox _Parent;
        private Label _NameLabel;
        private Label _DataLabel;
        private Label _XAxisLabel;
        private VerticalLabel _YAxisLabel;
        private HelpLabel _HelpLabel;
        /// <summary>
        /// When true, ArangeControl hides every part and leaves YPos untouched, so the setting
        /// takes no vertical space.
        /// </summary>
        private bool _Hide;

        public bool Hide
        {
            get { return _Hide; }
            set { _Hide = value; }
        }

        /// <summary>
        /// Stored from the constructor argument; nothing in this class reads it.
        /// </summary>
        private int _GroupNr;

        public int GroupNr
        {
            get { return _GroupNr; }
            set { _GroupNr = value; }
        }


        /// <summary>
        /// Create fills this with the grid, data label, X label, optional Y label, name label and
        /// help label, in that order, and adds each to the parent in that order. Assigning a new
        /// list does not remove controls already added to the parent.
        /// </summary>
        List<Control> controlList = new List<Control>();

        public List<Control> ControlList
        {
            get { return controlList; }
            set { controlList = value; }
        }
        public bool CompareCtrl(Control ctrl)
        {
            return _Ctrl.Equals(ctrl);
        }

        /// <summary>
        /// Uses a safe cast, so a wrapped control that is not a ValueTableGrid yields null rather
        /// than an exception.
        /// </summary>
        public FenleLin.ECUCom.ECUSetting Setting
        {
            get
            {
                ValueTableGrid grid = _Ctrl as ValueTableGrid;
                return grid != null ? grid.GetTableSetting() : null;
            }
        }



        /// <summary>
        /// Passes null Y text, so no Y label is ever created and SetYText does nothing for this
        /// instance.
        /// </summary>
        public SettingGUIGridControlXX(Control Ctrl, DynSettingsGroupBox Parent, string Name, string DataAxisText, string XAxisText, int grpNr)
        {
            Create(Ctrl, Parent, Name, DataAxisText, XAxisText, null, grpNr);
        }

        public SettingGUIGridControlXX(Control Ctrl, DynSettingsGroupBox Parent, string Name, string DataAxisText, string XAxisText, string YAxisText, int grpNr)
        {
            Create(Ctrl, Parent, Name, DataAxisText, XAxisText, YAxisText, grpNr);
        }

        /// <summary>
        /// Width is the measured text plus 10 pixels; text measuring 80 pixels gives 90.
        /// ArangeControl relies on this width to centre the label under the grid.
        /// </summary>
        public void SetXText(string text)
        {
            if (_XAxisLabel == null) return;

            _XAxisLabel.Text = text;
            _XAxisLabel.TextAlign = ContentAlignment.TopCenter;
            _XAxisLabel.Width = TextRenderer.MeasureText(_XAxisLabel.Text, _XAxisLabel.Font).Width + 10;
        }

        /// <summary>
        /// The measured text width sets the Height, because the text is drawn bottom-up; a string
        /// 60 pixels wide gives a height of 70.
        /// </summary>
        public void SetYText(string text)
        {
            if (_YAxisLabel == null) return;

            _YAxisLabel.Text = text;
            _YAxisLabel.TextDrawMode = DrawMode.BottomUp;
            _YAxisLabel.Height = TextRenderer.MeasureText(_YAxisLabel.Text, _YAxisLabel.Font).Width + 10;
        }

        /// <summary>
        /// Every part starts hidden, so nothing shows at its default position until ArangeControl
        /// has placed it.
        /// </summary>
        private void Create(Control Ctrl, DynSettingsGroupBox Parent, string Name, string DataAxisText, string XAxisText, string YAxisText, int grpNr)
        {
            this._Ctrl = Ctrl;
            this._Parent = Parent;

            Graphics g = Parent.CreateGraphics();

            GroupNr = grpNr;

            _NameLabel = new Label();
            _NameLabel.Text = Name;
            _NameLabel.TextAlign = ContentAlignment.MiddleLeft;
            // Width is the measured text plus 40 pixels, and the help label is later placed 5
            // pixels past its right edge.
            _NameLabel.Width = TextRenderer.MeasureText(_NameLabel.Text, _NameLabel.Font).Width + 40;
            _NameLabel.BackColor = Color.Transparent;

            _DataLabel = new Label();
            _DataLabel.Text = DataAxisText;
            _DataLabel.Width = TextRenderer.MeasureText(_DataLabel.Text, _DataLabel.Font).Width + 40;
            _DataLabel.Height = 14;
            _DataLabel.BackColor = Color.Transparent;

            _HelpLabel = new HelpLabel();
            _HelpLabel.Width = 15;
            _HelpLabel.BackColor = Color.Transparent;

            _XAxisLabel = new Label();
            SetXText(XAxisText);
            _XAxisLabel.BackColor = Color.Transparent;

            // Only a null Y text skips the label; an empty string still creates one.
            if (YAxisText != null)
            {
                _YAxisLabel = new VerticalLabel();
                SetYText(YAxisText);
            }

            string helpkey = "";
            // The exact type is compared, so a subclass of ValueTableGrid gets no help key and no
            // tooltip.
            if (_Ctrl.GetType() == typeof(ValueTableGrid))
            {
                ValueTableGrid grd = (_Ctrl as ValueTableGrid);
                helpkey = grd.GetTableSetting().Name;
            }
            // The tooltip is attached only when the grid's setting name is not empty.
            if (helpkey != "")
                FenleLin.Helpers.HelpHandler.AddDynamicHelpToolTipToCtrl(_HelpLabel, helpkey);


            _NameLabel.Visible = false;
            _DataLabel.Visible = false;
            _XAxisLabel.Visible = false;
            if (YAxisText != null)
                _YAxisLabel.Visible = false;
            _Ctrl.Visible = false;
            _HelpLabel.Visible = false;


            controlList.Add(_Ctrl);
            controlList.Add(_DataLabel);
            controlList.Add(_XAxisLabel);
            if (YAxisText != null)
                controlList.Add(_YAxisLabel);

            controlList.Add(_NameLabel);
            controlList.Add(_HelpLabel);

            foreach (Control KC in controlList)
            {
                Parent.Controls.Add(KC);
            }
        }

        /// <summary>
        /// YPos is read as the top of this block and rewritten as the next free row.
        /// </summary>
        public void ArangeControl(ref int YPos)
        {
            if (Hide)
            {
                _NameLabel.Visible = false;
                _DataLabel.Visible = false;
                _XAxisLabel.Visible = false;
                if (_YAxisLabel != null)
                    _YAxisLabel.Visible = false;
                _Ctrl.Visible = false;
                _HelpLabel.Visible = false;
            }
            else
            {
                _NameLabel.Top = YPos;
                _NameLabel.Left = 10;

                // This cast throws if the wrapped control is not a ValueTableGrid, even though the
                // constructor accepts any Control.
                ValueTableGrid GridControl = (ValueTableGrid)_Ctrl;
                // With YPos 100 and a grid 200 high, the grid top is 130, the data label top is
                // 111 and the X label top is 335.
                GridControl.Top = YPos + 30;
                GridControl.Left = 35;

                if (_YAxisLabel != null)
                {
                    // Centres the Y label on the grid's vertical middle; a label 70 high gives 100
                    // + 30 + 100 - 35 = 195.
                    _YAxisLabel.Top = YPos + 30 + GridControl.Height / 2 - _YAxisLabel.Height / 2;
                    _YAxisLabel.Left = 10;
                }

                _XAxisLabel.Top = YPos + GridControl.Height + 35;
                _XAxisLabel.Left = 35 + GridControl.Width / 2 - _XAxisLabel.Width / 2;

                _DataLabel.Top = YPos + 11;
                // The label is centred over the grid, then shifted 100 pixels to the right.
                _DataLabel.Left = 35 + GridControl.Width / 2 - _DataLabel.Width / 2 + 100;

                _HelpLabel.Top = YPos;
                _HelpLabel.Left = _NameLabel.Right + 5;


                // The help label is shown only while it is enabled; the other parts are always
                // shown.
                if (_HelpLabel.Enabled)
                    _HelpLabel.Visible = true;

                _NameLabel.Visible = true;
                _DataLabel.Visible = true;
                _Ctrl.Visible = true;
                _XAxisLabel.Visible = true;
                if (_YAxisLabel != null)
                    _YAxisLabel.Visible = true;

                // The next setting starts 4 pixels below the X axis label.
                YPos = _XAxisLabel.Bottom + 4;
            }
        }
    }
}
