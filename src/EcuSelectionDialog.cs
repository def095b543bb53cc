using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenleLin.ECUCom;

public sealed partial class EcuSelectionDialog
{
    /// <summary>
    ///     Show the selection window to the user. Note, that this function is blocking until the window is closed
    /// </summary>
    /// <param name="types">types to select from</param>
    /// <param name="initialType">The type that should be selected in the tree as default</param>
    /// <param name="settingsHandler">used to find out if the type is GEN2 or GEN1</param>
    /// <returns>the type the user selected, 10 if nothing was selected or -1 if the user closed the window</returns>
    public static int SelectSetting(List<FenleLin.Helpers.OutputFunctionTextIndex> types, int initialType,
        ECUSettingsHandler settingsHandler)
    {
        // Groups come back sorted naturally, and the tree is built in that order.
        var groups = GetGroups(types);

        var selectTypeWindow = new FenleLin.Dialogs.SelectLogChannelsDialog(null);

        foreach (var currentGroup in groups)
        {
            var branch = new TreeNode(currentGroup);

            foreach (var currentType in types)
            {
                if (currentType.Group != currentGroup)
                {
                    continue;
                }

                // The Tag holds the setting index. It is later matched against initialType and
                // read back as the result.
                var child = new ChannelGroupNode(currentType.NameWithUserText,
                    ParameterStore.GetInstance().GetValueByKey(currentType.Index, ParameterStore.ParameterCategory.Output));
                child.Tag = currentType.Index;
                // Settings with an empty group name go at the root. Their branch stays empty and
                // is never added.
                if (currentGroup == string.Empty)
                {
                    selectTypeWindow.GetChannelTree().Nodes.Add(child);
                }
                else
                {
                    branch.Nodes.Add(child);
                }
            }

            if (branch.Nodes.Count != 0)
            {
                selectTypeWindow.GetChannelTree().Nodes.Add(branch);
            }
        }

        // Only the root and one child level are visited, which matches the depth built above.
        foreach (TreeNode node in selectTypeWindow.GetChannelTree().Nodes)
        {
            UpdateType(initialType, node);
            foreach (TreeNode child in node.Nodes)
            {
                UpdateType(initialType, child);
            }
        }

        // Update view
        selectTypeWindow.GetChannelTree().Refresh();
        selectTypeWindow.SetCascadeEnabled(true);
        selectTypeWindow.Text = "FenleLin Type";

        if (DialogShadowHelper.ShowShadowedDialog(selectTypeWindow, null, 15, 0.5, 2, null, true) ==
            DialogResult.OK)
        {
            // The first checked node in tree order wins, with a root node checked before its
            // children.
            foreach (TreeNode node in selectTypeWindow.GetChannelTree().Nodes)
            {
                if ((node.Tag != null) && node.Checked && (node.Tag.GetType() == typeof(int)))
                {
                    return (int)node.Tag;
                }

                foreach (TreeNode child in node.Nodes)
                {
                    if ((child.Tag != null) && child.Checked && (child.Tag.GetType() == typeof(int)))
                    {
                        return (int)child.Tag;
                    }
                }
            }

            // User selected no type
            return 10;
        }
        else
        {
            // Any result other than OK, including a closed window, gives -1.
            return -1; // User closed window without selecting
        }
    }

    /// <summary>
    ///     Get the different groups that form a tree structure together with the types of the groups
    /// </summary>
    /// <param name="types">the types to categorize into groups</param>
    /// <returns>the sorted names of the different groups of the types</returns>
    private static List<string> GetGroups(List<FenleLin.Helpers.OutputFunctionTextIndex> types)
    {
        // Keeps the first occurrence of each name. The Contains check is linear, so the cost grows
        // with the square of the number of types.
        string currentGroup;
        List<string> currentGroups = new List<string>();
        foreach (var type in types)
        {
            currentGroup = type.Group;
            if (currentGroups.Contains(currentGroup))
            {
                continue;
            }

            currentGroups.Add(currentGroup);
        }

        currentGroups.Sort(AppUtilities.CompareNatural);
        return currentGroups;
    }

    /// <summary>
    /// Checks the node whose int Tag equals type and expands its parent so the mark is visible.
    /// </summary>
    private static void UpdateType(int type, TreeNode node)
    {
        if ((node.Tag != null) && (node.Tag.GetType() == typeof(int)) && (type == (int)node.Tag))
        {
            node.Checked = true;
            if ((node.Parent != null) && !node.Parent.IsExpanded)
            {
                node.Parent.Expand();
            }
        }
    }
}
