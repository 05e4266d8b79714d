using System;
using System.Windows.Controls;
using Collections;
using RenreNex.UI.Projects;

namespace App.Tree
{
	/// <summary>
	/// The model of the navigation tree: the root item of the project, with an item for each of
	/// its pages. The root item carries the project's runtime in its tag and each page item its
	/// page.
	/// </summary>
	public class NavigationTreeModel
	{
		private ProjectForm form;
		private TreeViewItem rootItem;
		private EventHandler formChanging;
		private EventHandler formChanged;

		/// <summary>
		/// Returns the root item of the current project, or null without a project.
		/// </summary>
		public TreeViewItem a()
		{
			return rootItem;
		}

		/// <summary>
		/// Follows the project of another form: the changing handlers are called while the old
		/// root item is still there, and the changed handlers once the new one is made.
		/// </summary>
		public void SetForm(ProjectForm value)
		{
			if (form != value)
			{
				if (formChanging != null)
				{
					formChanging(this, EventArgs.Empty);
				}
				if (form != null)
				{
					DiagramList pages = form.Runtime.GetDiagrams();
					pages.RemoveItemAdded(OnPagesChanged);
					pages.RemoveItemRemoved(OnPagesChanged);
					pages.RemoveItemMoved(OnPageMoved);
					pages.RemoveItemReplaced(OnPageReplaced);
					form.Runtime.RemoveTextChanged(OnTextChanged);
				}
				form = value;
				rootItem = null;
				if (form != null)
				{
					DiagramList pages = form.Runtime.GetDiagrams();
					pages.AddItemAdded(OnPagesChanged);
					pages.AddItemRemoved(OnPagesChanged);
					pages.AddItemMoved(OnPageMoved);
					pages.AddItemReplaced(OnPageReplaced);
					form.Runtime.AddTextChanged(OnTextChanged);
					rootItem = new TreeViewItem();
					rootItem.Tag = form.Runtime;
					Refresh();
				}
				if (formChanged != null)
				{
					formChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Adds a handler called before the project changes.
		/// </summary>
		public void C(EventHandler handler)
		{
			formChanging += handler;
		}

		/// <summary>
		/// Adds a handler called after the project has changed.
		/// </summary>
		public void D(EventHandler handler)
		{
			formChanged += handler;
		}

		/// <summary>
		/// Makes the items of the pages again, in the order of the pages.
		/// </summary>
		private void Refresh()
		{
			rootItem.Header = form.Runtime.GetText();
			rootItem.Items.Clear();
			DiagramList pages = form.Runtime.GetDiagrams();
			for (int index = 0; index < pages.Count; index++)
			{
				DiagramList page = pages.GetItem(index);
				if (page.IsShown())
				{
					TreeViewItem pageItem = new TreeViewItem();
					pageItem.Header = page.GetName().GetText();
					pageItem.Tag = page;
					rootItem.Items.Add(pageItem);
				}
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
