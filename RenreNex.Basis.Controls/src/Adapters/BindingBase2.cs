/*
 * Captures, at construction, the logger of the node's host, or null when the node has no host.
 */
using Nodes;

namespace Adapters
{
	public abstract class BindingBase2 : ActionLoggerBase
	{
		private readonly ActionLogger parentLogger;

		protected BindingBase2(App.TreeNodes.TreeNode node) : base(node)
		{
			this.parentLogger = node.GetHost() != null ? node.GetHost().GetLogger() : null;
		}
	}
}
