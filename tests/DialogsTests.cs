using System.Windows.Forms;
using Xunit;

public class DialogsTests
{
    [Fact]
    public void CheckingAGroupInThePickerSkipsTheChoicesThatDoNotApply()
    {
        // The tree shows check boxes through state images, and the control is created before any
        // node is checked.
        using (CheckTreeView tree = new CheckTreeView())
        {
            tree.UseStateCheckBoxes = true;
            TreeNode group = new TreeNode("Outputs");
            ChannelGroupNode applies = new ChannelGroupNode("Fan", "Cooling fan relay");
            ChannelGroupNode dimmed = new ChannelGroupNode("Water pump", "Not on this ECU");
            dimmed.IsDimmed = true;
            group.Nodes.Add(applies);
            group.Nodes.Add(dimmed);
            tree.Nodes.Add(group);
            tree.CreateControl();

            // Checking the group checks its children but passes over the dimmed one.
            group.Checked = true;
            Assert.True(applies.Checked);
            Assert.False(dimmed.Checked);

            // A dimmed choice cannot be checked on its own either.
            dimmed.Checked = true;
            Assert.False(dimmed.Checked);
            // A channel node is shown by its second constructor argument, the description, not by
            // its name.
            Assert.Equal("Cooling fan relay", tree.GetNodeDisplayText(applies));
        }
    }
}
