using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenleLin.ECUCom;
using FenleLin.ECUGuiCtrl;

namespace CaltaVex
{
    /// <summary>
    /// Item of an AutoFormGenerator form holding one table controller (LinkedTableController or
    /// LinkedTableControllerDynamicTable). The controller draws its own title, axis texts and help
    /// marker, so this item only places it in its group box, below the item before it, and hides
    /// or shows it.
    /// </summary>
    public class SettingGUITableController : SettingGUIBase
    {
        private Control ctrl;
        private DynSettingsGroupBox parentGroupBox;
        private List<Control> controlList = new List<Control>();
        private bool hide;
        private int groupNr;

        public SettingGUITableController(Control Ctrl, DynSettingsGroupBox Parent, string Name, string DataText, string XAxisText, string YAxisText, int grpNr)
        {
            ctrl = Ctrl;
            parentGroupBox = Parent;
            GroupNr = grpNr;
            // Starts hidden; ArangeControl shows it once it has been placed.
            ctrl.Visible = false;
            controlList.Add(ctrl);
            Parent.Controls.Add(ctrl);
        }

        public bool Hide
        {
            get { return hide; }
            set { hide = value; }
        }

        public int GroupNr
        {
            get { return groupNr; }
            set { groupNr = value; }
        }

        public List<Control> ControlList
        {
            get { return controlList; }
            set { controlList = value; }
        }

        public ECUSetting Setting
        {
            get
            {
                LinkedTableController tableController = ctrl as LinkedTableController;
                if (tableController != null)
                    return tableController.DataTableSettObj;
                LinkedTableControllerDynamicTable dynamicTable = ctrl as LinkedTableControllerDynamicTable;
                if (dynamicTable != null)
                    return dynamicTable.DynamicTableSetting;
                return null;
            }
        }

        public bool CompareCtrl(Control Ctrl)
        {
            return ctrl.Equals(Ctrl);
        }

        public void UpdateColorForVersionMismatch(bool versionMismatch)
        {
            if (versionMismatch)
                ctrl.BackColor = Color.FromArgb(200, 255, 0, 0);
            else
                ctrl.BackColor = Color.Transparent;
        }

        /// <summary>
        /// A hidden table takes no space and leaves YPos unchanged; a shown one is placed at YPos,
        /// as wide as its group box allows, and YPos moves below it.
        /// </summary>
        public void ArangeControl(ref int YPos)
        {
            if (Hide)
            {
                ctrl.Visible = false;
                return;
            }
            ctrl.Left = ScaleManager.ScaleInt(10);
            ctrl.Top = YPos;
            int width = parentGroupBox.ClientSize.Width - ScaleManager.ScaleInt(20);
            if (width > 0 && ctrl.Width != width)
                ctrl.Width = width;
            if (!ctrl.Visible)
                ctrl.Visible = true;
            YPos = ctrl.Bottom + ScaleManager.ScaleInt(4);
        }
    }
}
