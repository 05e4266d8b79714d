namespace App.Controls.Base;
public abstract class PanelBase : App.Rules.ViewBaseNode
{
    protected PanelBase(App.Core2.TreeNode node) : base(node)
    {
    }
}
public abstract class ModelBase : PanelBase
{
    protected ModelBase(App.Core2.TreeNode node) : base(node)
    {
    }
}
