using System;
using Avalonia.Controls;

using App.Selection;
using Collections;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The root of the navigation tree: the project, with an item for each of its pages. The root
	/// item carries the project's state in its tag and each page item its page.
	/// </summary>
	public class DiagramSetRootItem
	{
		private ProjectForm form;
		private TreeViewItem rootItem;
		private EventHandler formChanging;
		private EventHandler formChanged;

		/// <summary>
		/// The root item of the current project, or null without a project.
		/// </summary>
		public TreeViewItem GetRootItem()
		{
			return rootItem;
		}

		public ProjectForm GetForm()
		{
			return form;
		}

		/// <summary>
		/// Follows the project of another form: the changing event is raised while the old root
		/// item is still there, and the changed event once the new one is made.
		/// </summary>
		public void SetForm(ProjectForm value)
		{
			if (form != value)
			{
				formChanging?.Invoke(this, EventArgs.Empty);
				if (form != null)
				{
					DiagramList pages = form.SimulationState.GetDiagrams();
					pages.RemoveItemAdded(OnPagesChanged);
					pages.RemoveItemRemoved(OnPagesChanged);
					pages.RemoveItemMoved(OnPageMoved);
					pages.RemoveItemReplaced(OnPageReplaced);
					form.SimulationState.RemoveTextChanged(OnTextChanged);
				}
				form = value;
				rootItem = null;
				if (form != null)
				{
					DiagramList pages = form.SimulationState.GetDiagrams();
					pages.AddItemAdded(OnPagesChanged);
					pages.AddItemRemoved(OnPagesChanged);
					pages.AddItemMoved(OnPageMoved);
					pages.AddItemReplaced(OnPageReplaced);
					form.SimulationState.AddTextChanged(OnTextChanged);
					rootItem = new TreeViewItem();
					rootItem.Tag = form.SimulationState;
					Refresh();
				}
				formChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void AddFormChanging(EventHandler handler)
		{
			formChanging += handler;
		}

		public void RemoveFormChanging(EventHandler handler)
		{
			formChanging -= handler;
		}

		public void AddFormChanged(EventHandler handler)
		{
			formChanged += handler;
		}

		public void RemoveFormChanged(EventHandler handler)
		{
			formChanged -= handler;
		}

		/// <summary>
		/// Makes the items of the pages again, in the order of the pages.
		/// </summary>
		private void Refresh()
		{
			SimulationState state = form.SimulationState;
			rootItem.Header = state.GetDiagrams().GetInfo().GetTitle();
			rootItem.Items.Clear();
			DiagramList pages = state.GetDiagrams();
			for (int i = 0; i < pages.Count; i++)
			{
				DiagramList page = pages.GetItem(i);
				TreeViewItem pageItem = new TreeViewItem();
				pageItem.Header = page.GetInfo().GetTitle();
				pageItem.Tag = page;
				rootItem.Items.Add(pageItem);
			}
			rootItem.IsExpanded = true;
		}

		private void OnPagesChanged(object sender, ItemChangeArgs e)
		{
			Refresh();
		}

		private void OnPageMoved(object sender, ItemMovedArgs e)
		{
			Refresh();
		}

		private void OnPageReplaced(object sender, ItemReplacedArgs e)
		{
			Refresh();
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			Refresh();
		}
	}
}
