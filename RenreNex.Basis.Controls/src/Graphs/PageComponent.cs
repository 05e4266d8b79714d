using App.Selection;

namespace Graphs
{
	/// <summary>
	/// A part of a page that works for it.
	/// </summary>
	public abstract class PageComponent
	{
		private readonly ITabPage owner;

		protected PageComponent(ITabPage owner)
		{
			this.owner = owner;
		}

	}
}
