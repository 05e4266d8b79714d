namespace App.Panels
{
	/// <summary>
	/// A selection being made in a store: whether it adds to what is selected or replaces it.
	/// </summary>
	public class SelectionContext
	{
		private readonly SelectionStore store;
		private readonly bool adding;

		public SelectionContext(SelectionStore store, bool adding)
		{
			this.store = store;
			this.adding = adding;
		}

		public SelectionStore GetStore()
		{
			return store;
		}
	}
}
