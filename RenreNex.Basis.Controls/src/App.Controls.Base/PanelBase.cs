namespace App.Controls.Base;
public abstract class PanelBase : App.Rules.ViewBaseNode
{
    protected PanelBase(App.TreeNodes.TreeNode node) : base(node)
    {
    }
}
/// <summary>
/// ModelBase only passes the node on to PanelBase.
/// </summary>
public abstract class ModelBase : PanelBase
{
    protected ModelBase(App.TreeNodes.TreeNode node) : base(node)
    {
    }
}
