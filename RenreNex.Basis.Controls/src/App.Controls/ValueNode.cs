namespace App.Controls
{
	public abstract class ValueNode : LinkBase
	{
		/// <summary>The activation the node reports as its loaded state.</summary>
		protected readonly App.TreeNodes.ItemRegistry flag = new App.TreeNodes.ItemRegistry();

		protected ValueNode(App.Contexts.TrackedCollectionBase source, global::Nodes.IStorageRecord record) : base(source, record)
		{
		}

		public override bool IsLoaded()
		{
			// Mirrors the active state of the flag.
			return flag.IsActive();
		}
	}
}
