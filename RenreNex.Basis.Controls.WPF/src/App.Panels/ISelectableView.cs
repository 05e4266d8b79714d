namespace App.Panels
{
	/// <summary>
	/// The view of an element that may be selected.
	/// </summary>
	public interface ISelectableView
	{
		/// <summary>
		/// Returns the element the view shows.
		/// </summary>
		ISelectable GetLink();
	}
}
