using App.Selection;

namespace App.Tabs
{
	/// <summary>
	/// Makes the tab control adapter of a kind of page.
	/// </summary>
	public abstract class TabFactory
	{
		public abstract ControlAdapter CreateTabControl();
	}
}
