using System.Windows.Forms;

/// <summary>
/// Tree node of the channel and type pickers (SelectLogChannelsDialog) that carries a description
/// (shown as its tooltip) besides its text. A dimmed node is one that does not apply to the
/// connected ECU: it is drawn greyed and cannot be checked (CheckTreeView).
/// </summary>
public sealed class ChannelGroupNode : TreeNode
{
    private readonly string description;

    public bool IsDimmed;

    public ChannelGroupNode(string text, string description) : base(text)
    {
        this.description = description;
    }

    public string GetDescription()
    {
        return description;
    }
}
