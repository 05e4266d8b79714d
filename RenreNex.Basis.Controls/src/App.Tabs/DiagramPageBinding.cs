using Avalonia.Controls;
using App.Selection;
using Collections;
using RenreNex.UI.Documents;

namespace App.Tabs
{
	/// <summary>
	/// Binds a selection context to the diagram page shown in a diagram table.
	/// </summary>
	public abstract partial class DiagramPageBinding : SelectionContext
	{
		protected readonly DiagramTable diagramTable;
		protected readonly DiagramList diagramList;
		protected readonly App.Support.ViewPort document;

		/// <summary>
		/// Handles the diagram page found in the table.
		/// </summary>
		protected abstract void HandlePage(DiagramPage page);

		protected DiagramPageBinding(DiagramPage page)
		{
			// The tab item's parent must be a TabControl whose Tag holds the owning DiagramTable;
			// otherwise diagramTable stays null and Refresh does nothing.
			TabControl tabs = (TabControl)page.GetTabItem().Parent;
			diagramTable = tabs.Tag as DiagramTable;
			document = page.GetDocument();
			// Null when the document target is not a DiagramList.
			diagramList = document.GetTarget() as DiagramList;
		}

		/// <summary>
		/// Gets the diagram table.
		/// </summary>
		public DiagramTable GetTable()
		{
			return diagramTable;
		}

		/// <summary>
		/// Gets the diagram list.
		/// </summary>
		public DiagramList GetDiagramList()
		{
			return diagramList;
		}

		/// <summary>
		/// Looks the page up again on each refresh instead of keeping it, so a page rebuilt by the
		/// table is still found.
		/// </summary>
		public override void Refresh()
		{
			if (diagramTable != null) {
				DiagramPage page = diagramTable.FindPage(diagramList);
				if (page != null) {
					HandlePage(page);
				}
			}
		}
	}
}
