using Nodes;

namespace Adapters
{
	public abstract class BindingBase2 : ActionLoggerBase
	{
		protected BindingBase2(App.Core2.TreeNode node) : base(node)
		{
			// The decompiled body stored the host's logger in a field that nothing reads; no
			// element here has a logger, so the entry keeps none.
		}
	}
}
