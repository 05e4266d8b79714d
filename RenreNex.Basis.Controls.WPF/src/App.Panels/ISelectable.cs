namespace App.Panels
{
	/// <summary>
	/// An element that may be selected: it is told when it is selected and deselected, and keeps
	/// the store of the selection it belongs to.
	/// </summary>
	public interface ISelectable
	{
		/// <summary>
		/// Selects the element in the context; returns whether it is selected.
		/// </summary>
		bool Select(SelectionContext context);

		/// <summary>
		/// Deselects the element in the context.
		/// </summary>
		void Deselect(SelectionContext context);

		/// <summary>
		/// Returns the store of the selection the element belongs to; null for none.
		/// </summary>
		SelectionStore GetStore();
	}
}
