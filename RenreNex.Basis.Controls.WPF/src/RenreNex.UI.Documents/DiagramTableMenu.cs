/*
 * Builds a context menu of diagram page commands and attaches it to a DiagramTable. Each menu
 * click forwards to the table's matching method and does nothing while no table is set. Assigning
 * Table first removes the menu and selection handler from the previous table, then installs them
 * on the new one. UpdateState then enables the move items from the table's selected index and item
 * count.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Model;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// Represents a context menu for table of pages containing the visual diagrams.
	/// </summary>
	public partial class DiagramTableMenu
	{
		private static readonly string renameText;
		private static readonly string deleteText;
		private static readonly string newDiagramText;
		private static readonly string moveToLeftText;
		private static readonly string moveToRightText;
		private static readonly string hideText;

		private MenuItem renameMenuItem;
		private MenuItem deleteMenuItem;
		private MenuItem newDiagramMenuItem;
		private MenuItem moveToLeftMenuItem;
		private MenuItem moveToRightMenuItem;
		private MenuItem hideMenuItem;
		private DiagramTable eventPageTab;

		/// <summary>
		/// Labels are loaded once per type from the resources named after DiagramTableMenu; a key
		/// absent from the resources yields a null header.
		/// </summary>
		static DiagramTableMenu ()
		{
			ResourceManager resources = new ResourceManager (typeof(DiagramTableMenu));
			renameText = resources.GetString ("renameText");
			deleteText = resources.GetString ("deleteText");
			newDiagramText = resources.GetString ("newDiagramText");
			moveToLeftText = resources.GetString ("moveToLeftText");
			moveToRightText = resources.GetString ("moveToRightText");
			hideText = resources.GetString ("hideText");
		}

		/// <summary>
		/// Represents a context menu for specified diagram table.
		/// </summary>
		public DiagramTableMenu ()
		{
			menu = new ContextMenu ();
			newDiagramMenuItem = new MenuItem ();
			newDiagramMenuItem.Header = newDiagramText;
			newDiagramMenuItem.Click += NewDiagramHandler;

			renameMenuItem = new MenuItem ();
			renameMenuItem.Header = renameText;
			renameMenuItem.Click += RenameMenuHandler;
			
			deleteMenuItem = new MenuItem ();
			deleteMenuItem.Header = deleteText;
			deleteMenuItem.Click += DeleteMenuHandler;

			moveToLeftMenuItem = new MenuItem ();
			moveToLeftMenuItem.Header = moveToLeftText;
			moveToLeftMenuItem.Click += MoveToLeftHandler;
			
			moveToRightMenuItem = new MenuItem ();
			moveToRightMenuItem.Header = moveToRightText;
			moveToRightMenuItem.Click += MoveToRightHandler;

			hideMenuItem = new MenuItem ();
			hideMenuItem.Header = hideText;
			hideMenuItem.Click += HideMenuHandler;

			// The array order is the visual order of the menu, with separators splitting creation,
			// editing and moving commands into groups.
			Control[] items = new Control[] 
			{ 
				newDiagramMenuItem,
				new Separator(), 
				renameMenuItem, 
				deleteMenuItem, 
				new Separator(), 
				moveToLeftMenuItem,
				moveToRightMenuItem
			};

			foreach (Control item in items) 
			{
				menu.Items.Add (item);
			}
		}

		private ContextMenu menu;

		/// <summary>
		/// Gets the context menu.
		/// </summary>
		public ContextMenu Menu
		{
			get
			{
				return menu;
			}
		}

		/// <summary>
		/// Gets the associated table of diagram pages.
		/// </summary>
		public DiagramTable Table
		{
			get
			{
				return eventPageTab;
			}
			set
			{
				// Reference comparison means assigning the same table again raises no events and
				// does not subscribe TableSelectionChanged a second time.
				if (!Object.ReferenceEquals (eventPageTab, value)) 
				{
					OnTableChanging (EventArgs.Empty);
					eventPageTab = value;
					OnTableChanged (EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raises when changing the associated table.
		/// </summary>
		public event EventHandler TableChanging;

		/// <summary>
		/// Raises when the associated table has been changed.
		/// </summary>
		public event EventHandler TableChanged;

		/// <summary>
		/// Raises when changing the associated table.
		/// </summary>
		protected virtual void OnTableChanging(EventArgs e)
		{
			if (eventPageTab != null) 
			{
                // This runs before the field is reassigned, so eventPageTab still refers to the
                // old table. Detaching here keeps the old table from showing this menu or updating
                // it after the switch.
                eventPageTab.Control.ContextMenu = null;
                eventPageTab.SelectionChanged -= TableSelectionChanged;
			}

			if (TableChanging != null) 
			{
				TableChanging (this, e);
			}
		}

		/// <summary>
		/// Raises when the associated table has been changed.
		/// </summary>
		protected virtual void OnTableChanged(EventArgs e)
		{
			if (eventPageTab != null) 
			{
                eventPageTab.Control.ContextMenu = menu;
                eventPageTab.SelectionChanged += TableSelectionChanged;
			}

			// UpdateState runs before TableChanged is raised, so listeners already see item states
			// that match the new table. With a null table it returns early and leaves the previous
			// states unchanged.
			UpdateState ();

			if (TableChanged != null) 
			{
				TableChanged (this, e);
			}
		}
			
		private void NewDiagramHandler(object sender, RoutedEventArgs args)
		{
			if (eventPageTab != null) 
			{
				eventPageTab.NewPage ();
			}
		}
				
		private void RenameMenuHandler(object sender, RoutedEventArgs args)
		{
			if (eventPageTab != null) 
			{
				eventPageTab.RenameSelectedPage ();
			}
		}

		private void DeleteMenuHandler(object sender, RoutedEventArgs args)
		{
			if (eventPageTab != null) 
			{
				eventPageTab.DeleteSelectedPage ();
			}
		}

		private void MoveToLeftHandler(object sender, RoutedEventArgs args)
		{
			if (eventPageTab != null) 
			{
				eventPageTab.MoveSelectedLeft ();
			}
		}

		private void MoveToRightHandler(object sender, RoutedEventArgs args)
		{
			if (eventPageTab != null) 
			{
				eventPageTab.MoveSelectedRight ();
			}
		}

		private void TableSelectionChanged(object sender, EventArgs e)
		{
			UpdateState ();
		}

		private void UpdateState()
		{
			if (eventPageTab == null)
			{
				return;
			}

			// These checks match the bounds in DiagramTable.MoveSelectedLeft and
			// MoveSelectedRight. With three pages and index 0, left is disabled (0 > 0 fails) and
			// right is enabled (0 < 2). At index 2 the two swap. With no pages and index -1, both
			// are disabled because -1 < -1 fails.
			moveToLeftMenuItem.IsEnabled = eventPageTab.SelectedIndex > 0;
			moveToRightMenuItem.IsEnabled = eventPageTab.SelectedIndex < ((ItemsControl)eventPageTab.Control).Items.Count - 1;
		}
	}
}
