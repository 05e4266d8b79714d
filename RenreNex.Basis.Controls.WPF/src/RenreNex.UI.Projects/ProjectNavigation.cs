using System;
using System.Text;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Controls;
using System.Windows.Media.Animation;

using System.Resources;
using System.Diagnostics;

using RenreNex.UI.Utils;

using Abstractions;
using Model;

namespace RenreNex.UI.Projects
{
    /// <summary>
    /// It represents the project navigation tree view.
    /// </summary>
    public partial class ProjectNavigation: TreeView
    {
        /// <summary>
        /// The label the text for the project navigation tree item Select context menu item.
        /// </summary>
        private static readonly String selectText;

        /// <summary>
        /// The label the text for the project navigation tree item Rename context menu item.
        /// </summary>
        private static readonly String renameText;

        /// <summary>
        /// The label the text for the project navigation tree item Delete context menu item.
        /// </summary>
        private static readonly String deleteText;

        /// <summary>
        /// The label the text for the project navigation tree item Add>> context menu item.
        /// </summary>
        private static readonly String addText;

        /// <summary>
        /// The label the text for the project navigation tree item New Diagram Type context menu item.
        /// </summary>
        private static readonly String newDiagramText;

        /// <summary>
        /// The label the text for the project navigation tree item Equation context menu item.
        /// </summary>
        private static readonly String editEqText;

        /// <summary>
        /// The label the text for the project navigation tree item Hide context menu item.
        /// </summary>
        private static readonly String hideText;

        /// <summary>
        /// The label the text for the project navigation tree item Move Up context menu item.
        /// </summary>
        private static readonly String moveUpText;

        /// <summary>
        /// The label the text for the project navigation tree item Move Down context menu item.
        /// </summary>
        private static readonly String moveDownText;

        private TreeView treeView;
        private ContextMenu menu;
        private ProjectForm form;
        private EventHandler projectChanged;
        private EventHandler treeChanged;

        /// <summary>
        /// Tha static initializer.
        /// </summary>
        static ProjectNavigation()
        {
            ResourceManager res = new ResourceManager(typeof(ProjectNavigation));
            selectText     = res.GetString(nameof(selectText));
            renameText     = res.GetString(nameof(renameText));
            deleteText     = res.GetString(nameof(deleteText));
            addText        = res.GetString(nameof(addText));
            newDiagramText = res.GetString(nameof(newDiagramText));
            editEqText     = res.GetString(nameof(editEqText));
            hideText       = res.GetString(nameof(hideText));
            moveUpText     = res.GetString(nameof(moveUpText));
            moveDownText   = res.GetString(nameof(moveDownText));
        }

        /// <summary>
        /// Get the tree view.
        /// </summary>
        public TreeView NavigationTree
        {
            get
            {
                return treeView;
            }
        }

        /// <summary>
        /// Create a new project navigation.
        /// </summary>
        public ProjectNavigation()
        {
            // create the tree view
            treeView = new TreeView();

            // create the context menu for the tree view
            menu = new ContextMenu();

            // link up with the navigation model
            navigationModel = new App.Tree.NavigationTreeModel();
            // The model's two notifications clear the tree and then add its root again, so the
            // tree shows only the model's current item.
            navigationModel.C(new EventHandler(navigationItemSelectedHandler));
            navigationModel.D(new EventHandler(navigationTreeChangedHandler));

            // update properties
            treeView.ContextMenu = menu;
            // Double-click and selection change both call the same action, so choosing an item
            // with the keyboard acts just as a double-click does.
            treeView.MouseDoubleClick += new MouseButtonEventHandler(mouseDoubleClickHandler);
            treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(navigationSelectedItemChanged);
            // The menu is rebuilt each time it opens, so its items match the item under the
            // pointer at that moment.
            treeView.ContextMenuOpening += new ContextMenuEventHandler(contextMenuOpeningHandler);
            
            treeView.HorizontalAlignment = HorizontalAlignment.Stretch;
            treeView.VerticalAlignment   = VerticalAlignment.Stretch;

            // expand the first root item
            doExpand();
        }        

        /// <summary>
        /// Handle the event.
        /// </summary>
        private void navigationItemSelectedHandler(object sender, EventArgs e)
        {
            // The tree is cleared only when the model has an item to show; otherwise the old
            // contents stay in place.
            if (navigationModel.a() != null)
            {
                treeView.Items.Clear();
            }
        }

        /// <summary>
        /// Handle the event.
        /// </summary>
        private void navigationTreeChangedHandler(object sender, EventArgs e)
        {
            if (navigationModel.a() != null)
            {
                // The model's item is added as the root, and it is expanded right away.
                treeView.Items.Add(navigationModel.a());
                doExpand();
            }
        }

        /// <summary>
        /// Get or set the project form.
        /// </summary>
        public ProjectForm CurrentProject
        {
            get
            {
                return form;
            }

            set
            {
                // Assigning the same form again raises no events.
                if (form != value)
                {
                    // Handlers of the changing event still see the old form, and handlers of the
                    // changed event see the new one.
                    OnProjectChanging(EventArgs.Empty);
                    form = value;
                    OnProjectChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Add a handler invoked when the project was changed.
        /// </summary>
        public void SubscribeProjectChanged(EventHandler value)
        {
            projectChanged += value;
        }

        /// <summary>
        /// Remove the handler invoked when the project was changed.
        /// </summary>
        public void UnsubscribeProjectChanged(EventHandler value)
        {
            projectChanged -= value;
        }

        /// <summary>
        /// Add a handler invoked when the navigation tree was changed.
        /// </summary>
        public void SubscribeTreeChanged(EventHandler value)
        {
            treeChanged += value;
        }

        /// <summary>
        /// Remove the handler invoked when the navigation tree was changed.
        /// </summary>
        public void UnsubscribeTreeChanged(EventHandler value)
        {
            treeChanged -= value;
        }

        /// <summary>
        /// Check whether the tract is relevant.
        /// </summary>
        private Boolean isTractIncluded(ProjectTract tract)
        {
            // This needs a current form; it throws if the form is null. It also leaves out the
            // tract whose a() is the form's own runtime.
            return tract.f() && (tract.a() != form.Runtime);
        }

        /// <summary>
        /// Get a new brush depending on the tract.
        /// </summary>
        private static Brush getTractBrush(ProjectTract tract)
        {
            if (tract.d())
            {
                return Brushes.Black;
            }
            else
            {
                return Brushes.Gray;
            }              
        }

        /// <summary>
        /// Report that the tract has no tree node.
        /// </summary>
        [Conditional("DEBUG")]
        private void tractNotFound(ProjectTract tract)
        {
            // The attribute removes calls to this method in builds without DEBUG, so the exception
            // is thrown only in debug builds.
            throw new InvalidOperationException("There is no tree node for variable space " + tract.A());
        }

        /// <summary>
        /// Handle a mouse double click.
        /// </summary>
        private void mouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            doAction();
        }

        /// <summary>
        /// Do an action.
        /// </summary>
        private void navigationSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            doAction();
        }

        /// <summary>
        /// Handle the context menu opening event.
        /// </summary>
        private void contextMenuOpeningHandler(object sender, ContextMenuEventArgs e)
        {
            createContextMenu();
        }

        /// <summary>
        /// Called before a menu command is carried out for the runtime.
        /// </summary>
        private void selectRuntime(ProjectRuntime runtime)
        {
        }

        /// <summary>
        /// Add the menu items of the runtime to the menu.
        /// </summary>
        private void addRuntimeItemsToMenu(ProjectRuntime runtime)
        {
            // create the menu items
            var renameItem = new RenameMenuItem(this, runtime);
            var newDiagramItem = new NewDiagramMenuItem(this, runtime);

            // create the submenu
            var menuItem = new MenuItem();
            // New Diagram sits under an Add submenu, while Rename goes directly in the context
            // menu after it.
            menuItem.Header = addText;
            menuItem.Items.Add(newDiagramItem.Item);

            // Add the menu items to the context menu
            menu.Items.Add(menuItem);
            menu.Items.Add(renameItem.Item);
        }

        /// <summary>
        /// Expand the first root item.
        /// </summary>
        private void doExpand()
        {
            // The cast requires the first root item to be a TreeViewItem; any other item type
            // throws here.
            if (treeView.Items.Count > 0)
            {
                ((TreeViewItem) treeView.Items[0]).ExpandSubtree();
            }
        }

        /// <summary>
        /// The context menu item Select.
        /// </summary>
        private partial class SelectMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Handle the click.
            /// </summary>
            private void OnClick(object sender, RoutedEventArgs e)
            {
                navigation.selectRuntime(runtime);
            }
        }

        /// <summary>
        /// The context menu item Edit.
        /// </summary>
        private partial class EditMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Handle the click.
            /// </summary>
            private void OnClick(object sender, RoutedEventArgs e)
            {
                navigation.selectRuntime(runtime);
            }
        }

        /// <summary>
        /// The context menu item Rename.
        /// </summary>
        private partial class RenameMenuItem : MenuItem
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Create the context menu item Rename.
            /// </summary>
            public RenameMenuItem(ProjectNavigation navigation, ProjectRuntime runtime)
            {
                this.navigation = navigation;
                this.runtime = runtime;

                item = new MenuItem();
                item.Header = renameText;

                item.Click += delegate
                {
                    // Passing null as the second argument means nothing runs after the popup
                    // closes.
                    navigation.form.ShowPopupThen(delegate(ProjectPopup popup)
                    {
                        var control = new TextPromptControl(renameText);
                        control.SetAnswer(runtime.GetText());
                        // The prompt takes its background from the secondary diagram control, so
                        // that diagram must be a DiagramCommandSet and must not be null.
                        control.SetBackgroundFrom(navigation.form.SecondaryDiagram.Host());
                        // Both cancel and accept only hide the popup; the prompt's answer is not
                        // applied to the runtime here.
                        control.AddCancelled(delegate
                        {
                            popup.IsShown = false;
                        });
                        control.AddAccepted(delegate
                        {
                            popup.IsShown = false;
                        });
                        popup.Content = control;
                    }, null);
                };
            }
        }

        /// <summary>
        /// The context menu item Replace.
        /// </summary>
        private partial class ReplaceMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Handle the click.
            /// </summary>
            private void OnClick(object sender, RoutedEventArgs e)
            {
                navigation.selectRuntime(runtime);
                // The runtime's items are added on top of the entries already in the menu.
                navigation.addRuntimeItemsToMenu(runtime);
            }
        }

        /// <summary>
        /// The empty context menu item.
        /// </summary>
        private class EmptyMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// The context menu item New Diagram.
        /// </summary>
        private partial class NewDiagramMenuItem
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Create the context menu item New Diagram.
            /// </summary>
            public NewDiagramMenuItem(ProjectNavigation navigation, ProjectRuntime runtime)
            {
                this.navigation = navigation;
                this.runtime = runtime;

                item = new MenuItem();
                item.Header = newDiagramText;

                item.Click += delegate
                {
                    // This acts on the form's secondary diagram, not on the runtime passed in.
                    navigation.form.SecondaryDiagram.NewPage();
                };
            }
        }

        /// <summary>
        /// The context menu item Delete.
        /// </summary>
        private partial class DeleteMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Handle the click.
            /// </summary>
            private void OnClick(object sender, RoutedEventArgs e)
            {
                navigation.selectRuntime(runtime);
                navigation.form.SecondaryDiagram.DeleteSelectedPage();
            }
        }

        /// <summary>
        /// The context menu item Move Up.
        /// </summary>
        private partial class MoveUpMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Handle the click.
            /// </summary>
            private void OnClick(object sender, RoutedEventArgs e)
            {
                var list = navigation.form.SecondaryDiagram.Store;
                // The index guard only works if a() returns a non-positive value, such as -1, when
                // the element is missing; in that case nothing moves.
                var i = list.IndexOf(element);

                // The element at index 0 is already first, so nothing happens.
                if (i > 0)
                {                    
                    // Swaps positions i and i - 1; for example, with i = 3 the element moves to 2,
                    // and the selection follows it to 2.
                    list.MoveTo(i, i - 1);
                    navigation.form.SecondaryDiagram.SelectedIndex = i - 1;
                }
            }
        }

        /// <summary>
        /// The context menu item Move Down.
        /// </summary>
        private partial class MoveDownMenuEntry
        {
            private ProjectNavigation navigation;
            private MenuItem item;

            /// <summary>
            /// Get the menu item.
            /// </summary>
            public MenuItem Item
            {
                get
                {
                    return item;
                }
            }

            /// <summary>
            /// Handle the click.
            /// </summary>
            private void OnClick(object sender, RoutedEventArgs e)
            {
                var list = navigation.form.SecondaryDiagram.Store;
                var i = list.IndexOf(element);

                // The last element, at Count - 1, stays where it is. For example, with Count = 5
                // and i = 4, nothing happens.
                if (i < list.Count - 1)
                {                    
                    list.MoveTo(i, i + 1);
                    // The selection follows the moved element, so repeated clicks keep moving the
                    // same element.
                    navigation.form.SecondaryDiagram.SelectedIndex = i + 1;
                }
            }
        }
    }
}
