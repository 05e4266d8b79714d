using App.TreeNodes;


namespace Nodes
{
	/// <summary>Represents a base item that wraps a tree node.</summary>
	public abstract class ActionLoggerBase : TreeItem
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ActionLoggerBase" /> class.</summary>
		protected ActionLoggerBase(TreeNode node)
			: base(node)
		{
		}

		#endregion
	}
}
