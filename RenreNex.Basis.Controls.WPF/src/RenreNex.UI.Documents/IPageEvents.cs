using Factories;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// A source of the clicks on a page whose changes are recorded: a click starts a record of
	/// the page's state and a double click completes it.
	/// </summary>
	public interface IPageEvents
	{
		event ValueChangedHandler Click;

		event ValueChangedHandler DoubleClick;
	}
}
