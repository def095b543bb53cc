/*
 * Themed group box: the constructor sets a red one-pixel border, a dark fill, white Verdana text
 * and tabbed style, then narrows the box by 16 pixels and anchors it. Three layout flags can be
 * read publicly but changed only through internal setters, so only code in the same assembly can
 * change them. EqualButtonLength is the one layout value that can be set publicly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaltaVex
{
    public class DynSettingsGroupBox : main.FenleLinGroupBox
    {
        internal int layoutSpacing;
        private int EqualButtonLengthPrivate = 0;
        private bool aligneExtraControlsPrivate = false;
        /// <summary>
        /// Equal button lengths are on by default; the other two flags start off.
        /// </summary>
        private bool useEqualButtonLengthPrivate = true;
        private bool fullscreenPrivate = false;

        public DynSettingsGroupBox()
        {
            this.SetBorderColor(Color.Red);
            this.BackColor = Color.Transparent;
            this.SetFillColor(ThemeApplier.DarkBackColor);
            this.ForeColor = Color.White;
            this.Font = new Font("Verdana", 8f);
            this.BorderWidth = 1;
            this.SetTabbed(true);
            // Subtracts from whatever width the base class set, so the result depends on the base
            // default.
            this.Width -= 16;
            // With no bottom anchor, the box stretches horizontally with its parent but keeps its
            // own height.
            this.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
        }

        public int EqualButtonLength
        {
            get
            {
                return EqualButtonLengthPrivate;
            }
            set
            {
                EqualButtonLengthPrivate = value;
            }
        }

        public bool AligneExtraControls
        {
            get
            {
                return aligneExtraControlsPrivate;
            }
        }

        internal void SetAlignExtraControls(bool value)
        {
            aligneExtraControlsPrivate = value;
        }

        public bool UseEqualButtonLength
        {
            get
            {
                return useEqualButtonLengthPrivate;
            }
        }

        internal void SetUseEqualLength(bool value)
        {
            useEqualButtonLengthPrivate = value;
        }

        public bool Fullscreen
        {
            get
            {
                return fullscreenPrivate;
            }
        }

        internal void SetFullscreen(bool value)
        {
            fullscreenPrivate = value;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
    }
}
