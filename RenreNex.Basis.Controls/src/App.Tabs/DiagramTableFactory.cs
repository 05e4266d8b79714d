using App.Selection;
using RenreNex.UI.Documents;

namespace App.Tabs
{
	/// <summary>
	/// Represents a factory of diagram tables.
	/// </summary>
	public class DiagramTableFactory: TabFactory
	{
		/// <summary>
		/// Creates a tab control.
		/// </summary>
		public override ControlAdapter CreateTabControl()
		{
			// The tab control adapter built by this factory is a DiagramTable.
			return new DiagramTable();
		}
	}
}
