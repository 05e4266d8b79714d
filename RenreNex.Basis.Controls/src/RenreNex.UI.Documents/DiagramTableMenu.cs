using System;
using System.Resources;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Collections;

namespace RenreNex.UI.Documents
{
    /// <summary>
    /// Represents a context menu of the diagram table.
    /// </summary>
    public class DiagramTableMenu
    {
        private static readonly string renameText;
        private static readonly string deleteText;
        private static readonly string newDiagramText;
        private static readonly string moveToLeftText;
        private static readonly string moveToRightText;
        private static readonly string hideText;
        
        /// <summary>
        /// Each item is created once and kept, so SetSelectedItemFeatures can enable or disable it
        /// later.
        /// </summary>
        private Avalonia.Controls.MenuItem newDiagramMenuItem;
        private Avalonia.Controls.MenuItem renameMenuItem;
        private Avalonia.Controls.MenuItem deleteMenuItem;
        private Avalonia.Controls.MenuItem moveToLeftMenuItem;
        private Avalonia.Controls.MenuItem moveToRightMenuItem;
        private Avalonia.Controls.MenuItem hideMenuItem;

        private EventHandler tableDetached;
        private EventHandler tableAttached;

        // The context menu
        private Avalonia.Controls.ContextMenu menu = new ContextMenu();
		
		/// <summary>
		/// Initializes the resources.
		/// </summary>
		static DiagramTableMenu()
		{
			ResourceManager resource = new ResourceManager(typeof(DiagramTableMenu));
            renameText = resource.GetString("renameText");
            deleteText = resource.GetString("deleteText");
            newDiagramText = resource.GetString("newDiagramText");
            moveToLeftText = resource.GetString("moveToLeftText");
            moveToRightText = resource.GetString("moveToRightText");
            hideText = resource.GetString("hideText");
        }

		/// <summary>
		/// Creates a new instance of the type.
		/// </summary>
        public DiagramTableMenu()
		{
            // Create the New Diagram menu item
            newDiagramMenuItem = new MenuItem() { Header = newDiagramText };
            newDiagramMenuItem.Click += NewDiagram_Click;

            // Create the Rename menu item
            renameMenuItem = new MenuItem() { Header = renameText };
            renameMenuItem.Click += Rename_Click;

            // Create the Delete menu item
            deleteMenuItem = new MenuItem() { Header = deleteText };
            deleteMenuItem.Click += Delete_Click;

            // Create the Move To Left menu item
            moveToLeftMenuItem = new MenuItem() { Header = moveToLeftText };
            moveToLeftMenuItem.Click += MoveToLeft_Click;

            // Create the Move To Right menu item
            moveToRightMenuItem = new MenuItem() { Header = moveToRightText };
            moveToRightMenuItem.Click += MoveToRight_Click;

            // Create the Hide menu item
            hideMenuItem = new MenuItem() { Header = hideText };
            // The Hide item is built and wired but not added to the list below, so the menu never
            // shows it.
            hideMenuItem.Click += Hide_Click;			
			
            // Add menu items to the menu
            foreach (Control item in new Control[] { newDiagramMenuItem, new Separator(), 
                                                        renameMenuItem, 
                                                        deleteMenuItem, 
                                                        new Separator(), 
                                                        moveToLeftMenuItem, 
                                                        moveToRightMenuItem}) {
                menu.Items.Add(item);
            }
		}
		
        /// <summary>
        /// Gets the context menu for the diagram table.
        /// </summary>
        public Avalonia.Controls.ContextMenu GetContextMenu()
        {
            return menu;
        }
		
        private DiagramTable diagramTable;
		/// <summary>
		/// Gets the diagram table.
		/// </summary>
		public DiagramTable GetTable()
		{
			return diagramTable;
		}
		
		/// <summary>
		/// Sets the diagram table.
		/// </summary>
		public void SetTable(DiagramTable table)
		{
			// Setting the same table again does nothing; otherwise the old table loses the menu
			// and handler before the new one gets them.
			if (diagramTable != table) {
				OnTableDetached(EventArgs.Empty);
				diagramTable = table;
				OnTableAttached(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Adds a handler called when the diagram table is detached from the menu.
		/// </summary>
		public void AddTableDetached(EventHandler handler)
		{
			tableDetached += handler;
		}

		/// <summary>
		/// Removes a handler called when the diagram table is detached from the menu.
		/// </summary>
		public void RemoveTableDetached(EventHandler handler)
		{
			tableDetached -= handler;
		}

		/// <summary>
		/// Adds a handler called when the diagram table is attached to the menu.
		/// </summary>
		public void AddTableAttached(EventHandler handler)
		{
			tableAttached += handler;
		}

		/// <summary>
		/// Removes a handler called when the diagram table is attached to the menu.
		/// </summary>
		public void RemoveTableAttached(EventHandler handler)
		{
			tableAttached -= handler;
		}
		
		/// <summary>
		/// Raises an event when the diagram table is detached from the menu.
		/// </summary>
		protected virtual void OnTableDetached(EventArgs e)
		{
			if (diagramTable != null) {
                diagramTable.GetControl().ContextMenu = null;
				// An equal delegate is removed, undoing the subscription from OnTableAttached.
				diagramTable.SelectionChanged -= SelectedDiagramPageIndexChanged;
			}
			if (tableDetached != null) {
				tableDetached(this, e);
			}
		}
		
		/// <summary>
		/// Raises an event when the diagram table is attached to the menu.
		/// </summary>
		protected virtual void OnTableAttached(EventArgs e)
		{
			if (diagramTable != null) {
                diagramTable.GetControl().ContextMenu = menu;
				diagramTable.SelectionChanged += SelectedDiagramPageIndexChanged;
			}
			// Runs even when the table is null; the method then returns without changing the
			// items.
			SetSelectedItemFeatures();
			if (tableAttached != null) {
				tableAttached(this, e);
			}
		}

        /// <summary>
        /// Handles click on the New Diagram menu item.
        /// </summary>
        private void NewDiagram_Click(Object sender, RoutedEventArgs e)
        {
            if (diagramTable != null) {
				diagramTable.CreateNewDiagram();
            }
        }

        /// <summary>
        /// Handles click on the Rename menu item.
        /// </summary>
        private void Rename_Click(Object sender, RoutedEventArgs e)
        {
            if (diagramTable != null) {
				diagramTable.RenameActivePage();
            }
        }

        /// <summary>
        /// Handles click on the Delete menu item.
        /// </summary>
        private void Delete_Click(Object sender, RoutedEventArgs e)
        {
            if (diagramTable != null) {
				diagramTable.DeleteActivePage();
            }
        }

        /// <summary>
        /// Handles click on the Move To Left menu item.
        /// </summary>
        private void MoveToLeft_Click(Object sender, RoutedEventArgs e)
        {
            if (diagramTable != null) {
				diagramTable.MovePageLeft();
            }
        }

        /// <summary>
        /// Handles click on the Move To Right menu item.
        /// </summary>
        private void MoveToRight_Click(Object sender, RoutedEventArgs e)
        {
            if (diagramTable != null) {
				diagramTable.MovePageRight();
            }
        }

        /// <summary>
        /// Handles click on the Hide menu item.
        /// </summary>
        private void Hide_Click(Object sender, RoutedEventArgs e)
        {
            if (diagramTable != null) {
                DiagramPage diagramPage = diagramTable.GetCurrentDocument() as DiagramPage;
                // The diagram comes from the page's document target, not the page model; null when
                // either is missing.
                DiagramList diagram = (diagramPage != null) ? diagramPage.GetDocument().GetTarget() as DiagramList : null;
                if (diagram != null) {
                    // Flips visibility; the page's changed event then refreshes its header with or
                    // without the hidden text.
                    diagram.SetShown(!diagram.IsShown());
                }
            }
        }

        /// <summary>
        /// Set features of the context menu
        /// </summary>
        private void SelectedDiagramPageIndexChanged(Object sender, EventArgs e)
        {
            // Called on every selection change so the move items match the new position.
            SetSelectedItemFeatures();
        }

        /// <summary>
        /// Set features of the context menu
        /// </summary>
        private void SetSelectedItemFeatures()
        {
            if (diagramTable == null) {
                return;
            }

            // Add the Move To Left menu item
            moveToLeftMenuItem.IsEnabled = diagramTable.GetSelectedTabIndex() > 0;

            // Add the Move To Right menu item
            moveToRightMenuItem.IsEnabled = diagramTable.GetSelectedTabIndex() < ((ItemsControl)diagramTable.GetControl()).Items.Count - 1;
        }
    }
}
