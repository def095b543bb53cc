/*
 * Tree node carrying an extra integer, AddedIndex, that callers can set and read.
 */
using System.Windows.Forms;

namespace FenleLin.ECUGuiCtrl
{
    class TreeNodeExt : TreeNode
    {
        public TreeNodeExt() : base(){}
        public TreeNodeExt(string text) : base(text) { }

        public int AddedIndex { set; get; }
    }
}
