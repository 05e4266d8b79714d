/*
 * Abstract Contexts2 subclass that passes its tree node straight to the base.
 */
using App.TreeNodes;

namespace App.Controls
{
	public abstract class LayoutNode : Contexts2
	{
		protected LayoutNode(TreeNode node) : base(node)
		{
		}
	}
}
