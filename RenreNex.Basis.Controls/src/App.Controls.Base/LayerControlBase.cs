/*
 * Abstract layer control that passes its tree node straight to LayerBase.
 */
using App.TreeNodes;
using App.Rules;

namespace App.Controls.Base
{
	public abstract class LayerControlBase : LayerBase
	{
		protected LayerControlBase(TreeNode node) : base(node)
		{
		}
	}
}
