/*
 * Shows the project as a tree whose root item comes from a DiagramSetRootItem model, and builds a
 * context menu that fits the selected node. SetForm raises formChanging with the old form, hands
 * the new form to the root model, then raises formChanged. The model's form events, wired in the
 * constructor, clear the tree and then add and expand its root item. The menu is emptied and
 * rebuilt whenever the selection changes, an item is double-tapped or the menu opens. The Tag of
 * the selected TreeViewItem decides which entries appear. Each entry is a nested class owning one
 * MenuItem that calls back into the navigation or the project form.
 */
using System;
using System.ComponentModel;
using System.Resources;
using App;
using App.Selection;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Collections;
using RenreNex.UI.Utils;

namespace RenreNex.UI.Projects
{
    /// <summary>
    /// This control shows the project navigation tree view.
    /// </summary>
    public partial class ProjectNavigation : TreeView
    {
        /// <summary>
        /// Menu captions, read once from the resources in the static constructor and shared by
        /// every instance and every nested entry.
        /// </summary>
        private static readonly String selectText;
        private static readonly String renameText;
        private static readonly String deleteText;
        private static readonly String addText;
        private static readonly String newDiagramText;
        private static readonly String editEqText;
        private static readonly String hideText;
        private static readonly String moveUpText;
        private static readonly String moveDownText;
        /// <summary>
        /// Root model; its form events drive the clearing and refilling of tree.
        /// </summary>
        private DiagramSetRootItem diagramSetRootItem;
        private ProjectForm projectForm;
        private EventHandler formChanging;
        private EventHandler formChanged;

        /// <summary>
        /// The ResourceManager is keyed on this type, and GetString returns null for a name it
        /// cannot find, which would leave that caption empty.
        /// </summary>
        static ProjectNavigation()
        {
            ResourceManager res = new ResourceManager(typeof(ProjectNavigation));
            selectText = res.GetString("selectText");
            renameText = res.GetString("renameText");
            deleteText = res.GetString("deleteText");
            addText = res.GetString("addText");
            newDiagramText = res.GetString("newDiagramText");
            editEqText = res.GetString("editEqText");
            hideText = res.GetString("hideText");
            moveUpText = res.GetString("moveUpText");
            moveDownText = res.GetString("moveDownText");
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ProjectNavigation()
        {
            // init models
            diagramSetRootItem = new DiagramSetRootItem();
            // The changing handler clears the old items, and the changed handler adds the model's
            // root item and expands it.
            diagramSetRootItem.AddFormChanging(model_ProjectFormChanged);
            diagramSetRootItem.AddFormChanged(model_ItemCollectionChanged);

            // configure TreeView
            tree.ContextMenu = contextMenu;
            // Both events rebuild the menu at once, so it already fits the selection before it is
            // opened.
            tree.DoubleTapped += TreeView_DoubleTapped;
            tree.SelectionChanged += TreeView_SelectionChanged;

            // configure ContextMenu
            contextMenu.Opening += ContextMenu_Opening;

            // configure defaults
            tree.HorizontalAlignment = HorizontalAlignment.Stretch;
            tree.VerticalAlignment = VerticalAlignment.Stretch;

            // initalize items
            InitItems();
        }

        /// <summary>
        /// Gets the navigation tree.
        /// </summary>
        public TreeView GetTree()
        {
            return tree;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so tree and contextMenu already
        /// exist when the constructor configures them.
        /// </summary>
        private TreeView tree = new TreeView();
        private ContextMenu contextMenu = new ContextMenu();

        private void model_ProjectFormChanged(object sender, EventArgs e)
        {
            if (diagramSetRootItem.GetRootItem() != null)
            {
                // Clears the tree only when the model has a root item; with none, any existing
                // items are left in place.
                tree.Items.Clear();
            }
        }

        private void model_ItemCollectionChanged(object sender, EventArgs e)
        {
            if (diagramSetRootItem.GetRootItem() != null)
            {
                // Adds the model's root item, then expands it through InitItems, which acts only
                // on the first top-level item.
                tree.Items.Add(diagramSetRootItem.GetRootItem());
                InitItems();
            }            
        }

        /// <summary>
        /// Gets the current project form.
        /// </summary>
        public ProjectForm GetForm()
        {
            return projectForm;
        }

        /// <summary>
        /// Sets the current project form.
        /// </summary>
        public void SetForm(ProjectForm value)
        {
            // Setting the same form again raises no events and leaves the tree and the root model
            // untouched.
            if (projectForm != value)
            {
                OnFormChanging(EventArgs.Empty);
                projectForm = value;
                OnFormChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds a handler that is invoked before the project form changes.
        /// </summary>
        public void AddFormChanging(EventHandler handler)
        {
            // Plain delegate combine: a handler added twice runs twice, and one removal takes away
            // only its last copy.
            formChanging += handler;
        }

        /// <summary>
        /// Removes a handler that is invoked before the project form changes.
        /// </summary>
        public void RemoveFormChanging(EventHandler handler)
        {
            formChanging -= handler;
        }

        /// <summary>
        /// Adds a handler that is invoked after the project form has changed.
        /// </summary>
        public void AddFormChanged(EventHandler handler)
        {
            formChanged += handler;
        }

        /// <summary>
        /// Removes a handler that is invoked after the project form has changed.
        /// </summary>
        public void RemoveFormChanged(EventHandler handler)
        {
            formChanged -= handler;
        }

        /// <summary>
        /// A double-tap only rebuilds the menu; it neither opens it nor selects a diagram.
        /// </summary>
        private void TreeView_DoubleTapped(object sender, TappedEventArgs e)
        {
            // prepare the appropriate menu
            BuildContextMenu();
        }

        private void TreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // prepare the appropriate menu
            BuildContextMenu();
        }

        /// <summary>
        /// The menu is built again each time it opens, so its items match the selected item.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            BuildContextMenu();
        }

        /// <summary>
        /// The changing event still sees the old form.
        /// </summary>
        protected virtual void OnFormChanging(EventArgs e)
        {
            if (formChanging != null)
            {
                formChanging(this, e);
            }
        }

        /// <summary>
        /// The root item follows the new form before the changed event is raised.
        /// </summary>
        protected virtual void OnFormChanged(EventArgs e)
        {
            diagramSetRootItem.SetForm(projectForm);
            if (formChanged != null)
            {
                formChanged(this, e);
            }
        }

        /// <summary>
        /// Removing every entry first keeps entries from an earlier selection out of the rebuilt
        /// menu.
        /// </summary>
        private void ClearContextMenu()
        {
            contextMenu.Items.Clear();
        }

        /// <summary>
        /// Fills the menu for the selected item: the project's items for the root, the page's
        /// items for a page.
        /// </summary>
        private void BuildContextMenu()
        {
            ClearContextMenu();
            TreeViewItem item = tree.SelectedItem as TreeViewItem;
            // With nothing selected, a selection that is not a TreeViewItem, or no form set, the
            // menu stays empty after the clear.
            if (item == null || projectForm == null)
            {
                return;
            }
            // The Tag decides the entries: a SimulationState gets the project entries, a
            // DiagramList gets the page entries, and any other Tag gets an empty menu.
            if (item.Tag is SimulationState)
            {
                AddCommonMenuItems((SimulationState)item.Tag);
                AddDiagramSetRootMenuItems((SimulationState)item.Tag);
            }
            else if (item.Tag is DiagramList)
            {
                AddDiagramMenuItems((DiagramList)item.Tag);
            }
        }

        private void AddCommonMenuItems(SimulationState item)
        {
        }

        private void SelectDiagram(DiagramList diagram)
        {
            if (projectForm != null)
            {
                // With no form set, the selection is skipped.
                projectForm.MainDiagram.Select(diagram);
            }
        }

        private void AddDiagramSetRootMenuItems(SimulationState item)
        {
            RenameMenuItem renameMenuItem = new RenameMenuItem(this, item);
            NewDiagramMenuItem newDiagramMenuItem = new NewDiagramMenuItem(this, item);
            // The new-diagram entry sits under an add submenu, followed by the rename entry at the
            // top level.
            MenuItem newMenuItem = new MenuItem();
            newMenuItem.Header = addText;
            newMenuItem.Items.Add(newDiagramMenuItem.GetMenuItem());
            contextMenu.Items.Add(newMenuItem);
            contextMenu.Items.Add(renameMenuItem.GetMenuItem());
        }

        /// <summary>
        /// Adds page entries only while the secondary diagram's control is visible; otherwise the
        /// menu for a page stays empty. Positions come from the secondary diagram's model, not from
        /// the tree.
        /// </summary>
        private void AddDiagramMenuItems(DiagramList item)
        {
            // adds the editing commands
            if (projectForm.SecondaryDiagram.GetControl().IsVisible)
            {
                // stores some useful values
                DiagramList col = projectForm.SecondaryDiagram.GetModel();
                // pos is the page's place in that model and decides which move entries are
                // enabled.
                Int32 pos = col.IndexOf(item);

                // builds the context menu
                SelectMenuItem selectMenuItem = new SelectMenuItem(this, item);
                RefreshMenuItem refreshMenuItem = new RefreshMenuItem(this, item);
                MoveUpMenuItem moveUpMenuItem = new MoveUpMenuItem(this, item);
                MoveDownMenuItem moveDownMenuItem = new MoveDownMenuItem(this, item);
                DeleteMenuItem deleteMenuItem = new DeleteMenuItem(this, item);
                // Example with three pages: at pos 0, move up is disabled and move down is
                // enabled. At pos 2, move down is disabled, because 2 is not below Count - 1 = 2.
                moveUpMenuItem.GetMenuItem().IsEnabled = pos > 0;
                moveDownMenuItem.GetMenuItem().IsEnabled = pos < col.Count - 1;
                contextMenu.Items.Add(selectMenuItem.GetMenuItem());
                contextMenu.Items.Add(refreshMenuItem.GetMenuItem());
                // Separates the entries that select or refresh from those that reorder or delete
                // the page.
                contextMenu.Items.Add(new Separator());
                contextMenu.Items.Add(moveUpMenuItem.GetMenuItem());
                contextMenu.Items.Add(moveDownMenuItem.GetMenuItem());
                contextMenu.Items.Add(deleteMenuItem.GetMenuItem());
            }
        }

        private void InitItems()
        {
            // Expands the first top-level item and all of its descendants; that item must be a
            // TreeViewItem, or the cast throws.
            if (tree.Items.Count > 0)
            {
                TreeViewItem item = (TreeViewItem)tree.Items[0];
                tree.ExpandSubTree(item);
            }
        }

        private class SelectMenuItem
        {
            private ProjectNavigation navigation;
            private DiagramList diagram;
            private MenuItem tag;

            public SelectMenuItem(ProjectNavigation nav, DiagramList d)
            {
                navigation = nav;
                diagram = d;
                tag = new MenuItem();
                tag.Header = ProjectNavigation.selectText;
                // A click selects the page in the main diagram through SelectDiagram.
                tag.Click += tag_Click;
            }

            private void tag_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                navigation.SelectDiagram(diagram);
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private class ActionMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem tag;

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private partial class RenameMenuItem : MenuItem
        {
            private ProjectNavigation navigation;
            private SimulationState state;
            private MenuItem tag;

            public RenameMenuItem(ProjectNavigation nav, SimulationState s)
            {
                navigation = nav;
                state = s;
                // The entry placed in the menu is this inner MenuItem, returned by GetMenuItem,
                // not the RenameMenuItem itself.
                tag = new MenuItem();
                tag.Header = ProjectNavigation.renameText;
                tag.Click += tag_Click;
            }

            /// <summary>
            /// Asks for the new title of the project in a popup.
            /// </summary>
            private void tag_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                ProjectForm form = navigation.projectForm;
                // The lambda receives the popup and fills it with a prompt prefilled with the
                // project's current text.
                form.ShowPopup(p =>
                {
                    TextPromptControl prompt = new TextPromptControl(ProjectNavigation.renameText);
                    prompt.SetText(state.GetText());
                    prompt.ApplyBackground(form.MainDiagram.GetControl());
                    prompt.AddCancelHandler((s, args) => p.SetShown(false));
                    // OK hides the popup first, then writes the prompt's text to the state, empty
                    // text included. Cancel only hides the popup and leaves the text unchanged.
                    prompt.AddOkHandler((s, args) =>
                    {
                        p.SetShown(false);
                        state.SetText(prompt.GetText());
                    });
                    p.SetContent(prompt);
                });
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private class RefreshMenuItem
        {
            private ProjectNavigation navigation;
            private DiagramList diagram;
            private MenuItem tag;

            public RefreshMenuItem(ProjectNavigation nav, DiagramList d)
            {
                navigation = nav;
                diagram = d;
                tag = new MenuItem();
                tag.Header = ProjectNavigation.renameText;
                tag.Click += tag_Click;
            }

            private void tag_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                // Selects the page, then appends the page entries to the current menu again
                // without clearing it; the next BuildContextMenu call clears them.
                navigation.SelectDiagram(diagram);
                navigation.AddDiagramMenuItems(diagram);
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private class UnusedMenuItem
        {
            private ProjectNavigation navigation;
            private MenuItem tag;

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private partial class NewDiagramMenuItem
        {
            private ProjectNavigation navigation;
            private SimulationState state;
            private MenuItem tag;

            public NewDiagramMenuItem(ProjectNavigation nav, SimulationState s)
            {
                navigation = nav;
                state = s;
                tag = new MenuItem();
                tag.Header = ProjectNavigation.newDiagramText;
                tag.Click += tag_Click;
            }

            private void tag_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                // The new diagram is created by the secondary diagram, with no argument from this
                // entry.
                navigation.projectForm.SecondaryDiagram.CreateNewDiagram();
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private class DeleteMenuItem
        {
            private ProjectNavigation navigation;
            private DiagramList diagram;
            private MenuItem tag;

            public DeleteMenuItem(ProjectNavigation nav, DiagramList d)
            {
                navigation = nav;
                diagram = d;
                tag = new MenuItem();
                tag.Header = deleteText;
                tag.Click += tag_Click;
            }

            private void tag_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                // DeleteActivePage takes no page argument, so the page is first selected through
                // the main diagram and only then deleted.
                navigation.SelectDiagram(diagram);
                navigation.projectForm.SecondaryDiagram.DeleteActivePage();
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private class MoveUpMenuItem
        {
            private ProjectNavigation navigation;
            private DiagramList diagram;
            private MenuItem tag;

            public MoveUpMenuItem(ProjectNavigation nav, DiagramList d)
            {
                navigation = nav;
                diagram = d;
                tag = new MenuItem();
                tag.Header = moveUpText;
                tag.Click += Tag_Click;
            }

            private void Tag_Click(Object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                // The model is read at click time, and the cast below requires SecondaryDiagram to
                // be a ControlAdapter, or it throws.
                DiagramList col = navigation.projectForm.SecondaryDiagram.GetModel();
                // The position is looked up again at click time rather than taken from when the
                // menu was built, so a reordered list still moves the right page.
                Int32 pos = col.IndexOf(diagram);
                if (pos > 0)
                {
                    // Example: a page at pos 2 moves to 1, and index 1 is then selected, so the
                    // selection follows the moved page. At pos 0 nothing happens.
                    col.Move(pos, pos - 1);
                    ((ControlAdapter)navigation.projectForm.SecondaryDiagram).SetSelectedIndex(pos - 1);
                }
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }

        private class MoveDownMenuItem
        {
            private ProjectNavigation navigation;
            private DiagramList diagram;
            private MenuItem tag;

            public MoveDownMenuItem(ProjectNavigation nav, DiagramList d)
            {
                navigation = nav;
                diagram = d;
                tag = new MenuItem();
                tag.Header = moveDownText;
                tag.Click += Tag_Click;
            }

            private void Tag_Click(Object sender, Avalonia.Interactivity.RoutedEventArgs e)
            {
                DiagramList col = navigation.projectForm.SecondaryDiagram.GetModel();
                Int32 pos = col.IndexOf(diagram);
                // With three pages, pos 1 moves to 2 and index 2 is selected; pos 2 is the last
                // position, so nothing happens.
                if (pos < col.Count - 1)
                {
                    col.Move(pos, pos + 1);
                    ((ControlAdapter)navigation.projectForm.SecondaryDiagram).SetSelectedIndex(pos + 1);
                }
            }

            public MenuItem GetMenuItem()
            {
                return tag;
            }
        }
    }
}
