namespace App.Controls;
/// <summary>Represents a default panel.</summary>
public class DefaultPanel : LayoutNode
{
    public DefaultPanel(App.Core2.TreeNode node) : base(node)
    {
        this.SetSelected(true);
    }
}
