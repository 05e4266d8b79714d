/*
 * Abstract node that passes its tree node straight to BindingBase2.
 */
using App.TreeNodes;
using BindingBase2 = Adapters.BindingBase2;

namespace App.Rules
{
	public abstract class ViewBaseNode : BindingBase2
	{
		protected ViewBaseNode(TreeNode node) : base(node)
		{
		}
	}
}
