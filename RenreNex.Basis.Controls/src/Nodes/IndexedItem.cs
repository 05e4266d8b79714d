/*
 * Event arguments that add one integer node value to NodeEventArgs; Node hides the base member of
 * the same name.
 */
namespace Nodes
{
	using Core;

	using System.Runtime.CompilerServices;

	public class IndexedItem : NodeEventArgs
	{
		private int node;

		[SpecialName]
		public new int Node()
		{
			return this.node;
		}

		public IndexedItem(IStorageProvider provider, int node) : base(provider)
		{
			this.node = node;
		}
	}
}
