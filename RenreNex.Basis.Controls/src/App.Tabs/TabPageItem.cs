/*
 * Provides a base tab page whose only working state is its selection flag. Every capability flag
 * returns false, the title and tooltip are empty, the tag and content are null, Reset and Refresh
 * do nothing, and the other operations throw NotSupportedException. Setting IsSelected to a new
 * value raises OnSelectedChanged. When the page becomes selected, it finds its TabItem through
 * GetTabItem and brings that tab forward in its parent TabControl.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

using App.Selection;
using RenreNex.UI.Projects;

namespace App.Tabs
{
    /// <summary>Represents an abstract tab page.</summary>
    public abstract class TabPageItem : ITabPage
    {
        /// <summary>The selected state of the page.</summary>
        private bool isSelected;

        /// <summary>
        /// These capability flags all return false, so a page that supports any of these actions
        /// must override the matching flag.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                return false;
            }
        }

        public override bool CanDetach
        {
            get
            {
                return false;
            }
        }

        public override bool CanDrag
        {
            get
            {
                return false;
            }
        }

        public override bool CanDrop
        {
            get
            {
                return false;
            }
        }

        public override bool CanEdit
        {
            get
            {
                return false;
            }
        }

        public override bool CanFloat
        {
            get
            {
                return false;
            }
        }

        public override bool CanHide
        {
            get
            {
                return false;
            }
        }

        public override bool CanLock
        {
            get
            {
                return false;
            }
        }

        public override bool CanMaximize
        {
            get
            {
                return false;
            }
        }

        public override bool CanMinimize
        {
            get
            {
                return false;
            }
        }

        public override bool CanPin
        {
            get
            {
                return false;
            }
        }

        public override bool CanRename
        {
            get
            {
                return false;
            }
        }

        public override bool CanResize
        {
            get
            {
                return false;
            }
        }

        public override bool CanSave
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The page has no title or tooltip text, and no tag or content object, until a subclass
        /// overrides these.
        /// </summary>
        public override string Title
        {
            get
            {
                return "";
            }
        }

        public override string Tooltip
        {
            get
            {
                return "";
            }
        }

        public override object Tag
        {
            get
            {
                return null;
            }
        }

        public override object Content
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Both reading and writing throw, so callers must not touch Opacity unless a subclass
        /// overrides it.
        /// </summary>
        public override double Opacity
        {
            get
            {
                throw new NotSupportedException ();
            }
            set
            {
                throw new NotSupportedException ();
            }
        }

        /// <summary>
        /// Reset and Refresh are empty, so they can be called on any page. The operations below
        /// them throw.
        /// </summary>
        public override void Reset ()
        {
        }

        public override void Refresh ()
        {
        }

        /// <summary>
        /// Every project and lifecycle operation from here to GetHeaderControl throws
        /// NotSupportedException unless a subclass overrides it.
        /// </summary>
        public override void BindProject (ProjectForm form)
        {
            throw new NotSupportedException ();
        }

        public override void UnbindProject (ProjectForm form)
        {
            throw new NotSupportedException ();
        }

        public override void OpenProject (ProjectForm form)
        {
            throw new NotSupportedException ();
        }

        public override void CloseProject (ProjectForm form)
        {
            throw new NotSupportedException ();
        }

        public override void Validate ()
        {
            throw new NotSupportedException ();
        }

        public override void Save ()
        {
            throw new NotSupportedException ();
        }

        public override void Load ()
        {
            throw new NotSupportedException ();
        }

        public override void MoveTo (Point point)
        {
            throw new NotSupportedException ();
        }

        public override void Expand ()
        {
            throw new NotSupportedException ();
        }

        public override void Collapse ()
        {
            throw new NotSupportedException ();
        }

        public override void Show ()
        {
            throw new NotSupportedException ();
        }

        public override void Hide ()
        {
            throw new NotSupportedException ();
        }

        /// <summary>
        /// A parent selection context cannot be found through this base type, because GetParentItem
        /// throws.
        /// </summary>
        public override SelectionContext GetParentItem ()
        {
            throw new NotSupportedException ();
        }

        public override Control GetHeaderControl
        {
            get
            {
                throw new NotSupportedException ();
            }
        }

        /// <summary>Get or set whether the page is selected; selecting it brings its tab forward.</summary>
        public override bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Assigning the current value again does nothing: no event is raised and no tab is
                // activated.
                if (isSelected != value)
                {
                    isSelected = value;
                    // The event fires before the TabControl changes. On selection, handlers
                    // already see the new flag while the control still shows the previous tab.
                    OnSelectedChanged (EventArgs.Empty);
                    // Deselecting only updates the flag and raises the event. It never changes the
                    // TabControl or focus.
                    if (isSelected)
                    {
                        TabItem tabItem = GetTabItem ();
                        // If the tab item's parent is not a TabControl, the cast yields null and
                        // the tab is not brought forward.
                        TabControl tabControl = tabItem.Parent as TabControl;
                        if (tabControl != null)
                        {
                            // The ControlAdapter is read from the TabControl's Tag. Without one,
                            // the control's selected item is left unchanged, but the tab item
                            // still receives focus.
                            ControlAdapter adapter = tabControl.Tag as ControlAdapter;
                            if (adapter != null)
                            {
                                // The adapter is marked active before SelectedItem is set, so its
                                // state is already true when the control switches tabs.
                                adapter.IsActive = true;
                                tabControl.SelectedItem = tabItem;
                            }
                            // Focus is given with no navigation method and no key modifiers, as if
                            // set from code rather than by keyboard or pointer.
                            tabItem.Focus (NavigationMethod.Unspecified, KeyModifiers.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The constructor is protected and sets nothing, so the page always starts unselected.
        /// </summary>
        protected TabPageItem ()
        {
        }
    }
}
