/*
 * Abstract view that passes its tree node straight to ModelBase.
 */
using App.TreeNodes;

namespace App.Controls.Base
{
	public abstract class ViewBase : ModelBase
	{
		protected ViewBase(TreeNode node) : base(node)
		{
		}
	}
}
