/*
 * Keeps the project navigation tree and its context menu in step with the project form. A form
 * swap clears the menu first, then points the tree model at the new form and raises the project
 * and tree events in that order. Selecting a tree item tagged with a page shows that page in both
 * of the form's page tables. The menu is rebuilt for each selection from small entry objects, each
 * holding the navigation and the runtime or page its click acts on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Collections;
using RenreNex.UI.Documents;

namespace RenreNex.UI.Projects
{
	public partial class ProjectNavigation
	{
		/// <summary>
		/// The model of the tree: the root item of the project and an item for each page.
		/// </summary>
		private App.Tree.NavigationTreeModel navigationModel;

		/// <summary>
		/// The changing handlers still see the old form.
		/// </summary>
		protected virtual void OnProjectChanging(EventArgs e)
		{
			// Entries built for the old form hold its runtime and pages, so they are dropped
			// before the form goes.
			menu.Items.Clear();
		}

		/// <summary>
		/// The tree follows the new form before the changed handlers are called.
		/// </summary>
		protected virtual void OnProjectChanged(EventArgs e)
		{
			navigationModel.SetForm(form);
			if (projectChanged != null)
			{
				projectChanged(this, e);
			}
			// Raised after projectChanged, so tree listeners run once the project listeners have
			// seen the new form.
			if (treeChanged != null)
			{
				treeChanged(this, e);
			}
		}

		/// <summary>
		/// Shows the page of the selected item in both page tables of the form.
		/// </summary>
		private void doAction()
		{
			DiagramList page = SelectedPage();
			// The form is null between forms, and the page is null when the root or nothing is
			// selected.
			if (form != null && page != null)
			{
				SelectPage(form.Diagram(), page);
				SelectPage(form.SecondaryDiagram, page);
			}
		}

		private static void SelectPage(DiagramTable table, DiagramList page)
		{
			// A table with no tab for the page keeps its selection, and the other table is still
			// updated.
			DiagramPage diagramPage = table.FindPage(page);
			if (diagramPage != null)
			{
				table.SelectedItem = diagramPage.HostTab();
			}
		}

		private DiagramList SelectedPage()
		{
			TreeViewItem item = treeView.SelectedItem as TreeViewItem;
			// The root item is tagged with the runtime, not a page, so it yields null here.
			return item == null ? null : item.Tag as DiagramList;
		}

		/// <summary>
		/// Fills the menu for the selected item: the runtime's items for the root, the page's
		/// items for a page.
		/// </summary>
		private void createContextMenu()
		{
			// Cleared first, so nothing stale is left when nothing is selected or no form is set.
			menu.Items.Clear();
			TreeViewItem item = treeView.SelectedItem as TreeViewItem;
			if (item == null || form == null)
			{
				return;
			}
			if (item.Tag is ProjectRuntime)
			{
				addRuntimeItemsToMenu((ProjectRuntime)item.Tag);
			}
			else if (item.Tag is DiagramList)
			{
				DiagramList page = (DiagramList)item.Tag;
				// Opening a page's menu also shows that page in both tables.
				doAction();
				// The position sets which moves are allowed: with 3 pages, position 0 disables
				// Move Up and position 2 (Count - 1) disables Move Down, and a single page
				// disables both.
				int position = form.SecondaryDiagram.Store.IndexOf(page);
				MoveUpMenuEntry moveUp = new MoveUpMenuEntry(this, form.Runtime, page);
				MoveDownMenuEntry moveDown = new MoveDownMenuEntry(this, form.Runtime, page);
				moveUp.Item.IsEnabled = position > 0;
				moveDown.Item.IsEnabled = position < form.SecondaryDiagram.Store.Count - 1;
				menu.Items.Add(new SelectMenuEntry(this, form.Runtime).Item);
				menu.Items.Add(new Separator());
				menu.Items.Add(moveUp.Item);
				menu.Items.Add(moveDown.Item);
				menu.Items.Add(new DeleteMenuEntry(this, form.Runtime).Item);
			}
		}

		/// <summary>
		/// All entries use this helper, so each menu item gets its header and its click handler in
		/// one place.
		/// </summary>
		private static MenuItem CreateItem(string header, RoutedEventHandler click)
		{
			MenuItem item = new MenuItem();
			item.Header = header;
			item.Click += click;
			return item;
		}

		private partial class SelectMenuEntry
		{
			private readonly ProjectRuntime runtime;

			public SelectMenuEntry(ProjectNavigation navigation, ProjectRuntime runtime)
			{
				this.navigation = navigation;
				this.runtime = runtime;
				item = CreateItem(selectText, OnClick);
			}
		}

		private partial class EditMenuEntry
		{
			private readonly ProjectRuntime runtime;

			public EditMenuEntry(ProjectNavigation navigation, ProjectRuntime runtime)
			{
				this.navigation = navigation;
				this.runtime = runtime;
				item = CreateItem(editEqText, OnClick);
			}
		}

		private partial class RenameMenuItem
		{
			private readonly ProjectRuntime runtime;
		}

		private partial class ReplaceMenuEntry
		{
			private readonly ProjectRuntime runtime;

			public ReplaceMenuEntry(ProjectNavigation navigation, ProjectRuntime runtime)
			{
				this.navigation = navigation;
				this.runtime = runtime;
				item = CreateItem(renameText, OnClick);
			}
		}

		private partial class NewDiagramMenuItem
		{
			private readonly ProjectRuntime runtime;
		}

		private partial class DeleteMenuEntry
		{
			private readonly ProjectRuntime runtime;

			public DeleteMenuEntry(ProjectNavigation navigation, ProjectRuntime runtime)
			{
				this.navigation = navigation;
				this.runtime = runtime;
				item = CreateItem(deleteText, OnClick);
			}
		}

		private partial class MoveUpMenuEntry
		{
			private readonly DiagramList element;

			/// <summary>
			/// The entry keeps the navigation and the page it moves.
			/// </summary>
			public MoveUpMenuEntry(ProjectNavigation navigation, ProjectRuntime runtime, DiagramList element)
			{
				this.navigation = navigation;
				this.element = element;
				item = CreateItem(moveUpText, OnClick);
			}
		}

		private partial class MoveDownMenuEntry
		{
			private readonly DiagramList element;

			public MoveDownMenuEntry(ProjectNavigation navigation, ProjectRuntime runtime, DiagramList element)
			{
				this.navigation = navigation;
				this.element = element;
				item = CreateItem(moveDownText, OnClick);
			}
		}
	}
}
