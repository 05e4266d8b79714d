namespace App.Controls;
/// <summary>Represents a default panel.</summary>
public class DefaultPanel : LayoutNode
{
    public DefaultPanel(App.TreeNodes.TreeNode node) : base(node)
    {
        // Every default panel starts selected, once the base constructor has run.
        this.SetSelected(true);
    }
}
